namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The quality of a parameter value.
    /// </summary>
    public enum ParameterDataQuality
    {
        /// <summary>
        /// Uncertain is 0, so a quality that was never set reads as uncertain.
        /// </summary>
        Uncertain,
        Good,

        // Names used by the GARTAREX HART UIP.

        /// <summary>
        /// The parameter holds a valid value read from the device (same as <see cref="Good"/>).
        /// </summary>
        Value = Good
    }
}
