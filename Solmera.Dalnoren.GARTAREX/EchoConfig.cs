namespace Solmera.Dalnoren.GARTAREX
{
    using System;

    /// <summary>
    /// Bits of the echo configuration parameter ("PM_Echo-EchoConfig"): the user's echo tracking settings.
    /// </summary>
    [Flags]
    public enum EchoConfig : uint
    {
        /// <summary>
        /// Double bounce handling on.
        /// </summary>
        ApplyDbhMode = 0x08,

        /// <summary>
        /// Double surface handling on.
        /// </summary>
        ApplyMode = 0x20,

        /// <summary>
        /// Increased overfill prevention on.
        /// </summary>
        ConfigureIopR = 0x800,

        /// <summary>
        /// Double surface handling tracks the lower surface (else the upper one).
        /// </summary>
        TrackLowerSurface = 0x10000
    }
}
