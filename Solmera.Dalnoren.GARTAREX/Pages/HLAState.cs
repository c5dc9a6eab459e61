using Solmera.Dalnoren.Framework;
using System.Windows;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    public enum HLAState : uint
    {
        Inactive = 0x00000000,
        Starting = 0x00000001,
        /// <summary>
        /// Two alias names below share the values of Awaiting and LockedOn. For these values
        /// ToString and Enum.GetName can return either name, so compare by value, not by name.
        /// </summary>
        Awaiting = 0x00000002,
        Expecting = 0x00000003,
        LockedOn = 0x00000004,
        Stopping = 0x00000005,

        // Names of the Smart Echo mode switcher: the phases of a running test.

        /// <summary>
        /// The first phase of a running Smart Echo test: same as <see cref="Awaiting"/>.
        /// </summary>
        LevelTestingStepping = Awaiting,

        /// <summary>
        /// The last phase of a running Smart Echo test: same as <see cref="LockedOn"/>.
        /// </summary>
        VelocityTestingRetry = LockedOn
    }

    /// <summary>
    /// Each member is a single bit from 0x100 to 0x2000, above HLAState's 0–5, so several can share
    /// one status word and be tested by mask. Without a [Flags] attribute, a combined value formats
    /// as a plain number.
    /// </summary>
    public enum HLAStatus : uint
    {
        EchoOutsideTankGeometry = 0x00000100,
        EchoAmplitudeBelowThreshold = 0x00000200,
        SurfaceTooCloseToSmartEcho = 0x00000400,
        LevelRateTooHigh = 0x00000800,
        StrongInterferencePresent = 0x00001000,
        SmartEchoNotFound = 0x00002000
    }
}
