namespace Solmera.Dalnoren.GARTAREX
{
    using System;

    /// <summary>
    /// Bits of the auto configuration measurement function parameter ("PM_Sip-AutoConfMeasFunc"): a set bit
    /// leaves the echo tracking function to the device's automatic configuration, a clear one to the user's
    /// setting in the echo configuration (<see cref="EchoConfig"/>).
    /// </summary>
    [Flags]
    public enum MeasFunc : uint
    {
        /// <summary>
        /// Surface echo tracking is automatic (not user defined).
        /// </summary>
        StopTrackingToggled = 0x08,

        /// <summary>
        /// Overfill prevention is automatic (not user defined).
        /// </summary>
        IncreasedPreventionUd = 0x40,

        /// <summary>
        /// Double surface handling is automatic (not user defined).
        /// </summary>
        LowerSurfaceUd = 0x80,

        /// <summary>
        /// Double bounce handling is automatic (not user defined).
        /// </summary>
        IgnoreDoubleBounceUd = 0x100
    }
}
