namespace Solmera.Dalnoren.Communication.Hart
{
    /// <summary>
    /// The state of a hart command frame.
    /// </summary>
    public enum HartStatus
    {
        Undefined,
        Success,
        /// <summary>
        /// ToStrings shows the data of a CommError frame as "Error".
        /// </summary>
        CommError
    }
}
