namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Tools provided by UIP Framework
    /// </summary>
    public class UipToolName
    {
        /// <summary>
        /// Tool for convert device time to real time
        /// </summary>
        public const string McuTimestampConverter = "McuTimestampConverter";

        /// <summary>
        /// Tool for managing trends
        /// </summary>
        public const string DataManager = "DataManager";
    }
}
