namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// The transmitter models of the GARTAREX a variable mapping provider serves.
    /// </summary>
    public enum SupportedTransmitterModels
    {
        /// <summary>
        /// The guided wave radar transmitter.
        /// </summary>
        GWR
    }
}
