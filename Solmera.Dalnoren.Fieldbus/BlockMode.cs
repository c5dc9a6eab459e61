namespace Solmera.Dalnoren.Fieldbus
{
    /// <summary>
    /// Each mode is a single bit: 8 is 0x08 and 128 is 0x80.
    /// </summary>
    public enum BlockMode : uint
    {
        Auto = 8,
        OutOfService = 128,

        /// <summary>
        /// Out of service (same as <see cref="OutOfService"/>; the name the GARTAREX Fieldbus UIP uses).
        /// </summary>
        Oos = OutOfService
    }
}
