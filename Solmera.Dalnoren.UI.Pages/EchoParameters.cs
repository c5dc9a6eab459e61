namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    ///   Holds the identifier, level and amplitude of a single echo.
    /// </summary>
    public class EchoParameters
    {
        /// <summary>
        /// Values are stored exactly as passed, with no checks; null or empty strings are kept as
        /// they are.
        /// </summary>
        public EchoParameters(string echoId, string echoLevel, string echoAmplitude)
        {
            this.EchoId = echoId;
            this.EchoLevel = echoLevel;
            this.EchoAmplitude = echoAmplitude;
        }

        public string EchoId { get; }

        public string EchoLevel { get; }

        public string EchoAmplitude { get; }
    }
}
