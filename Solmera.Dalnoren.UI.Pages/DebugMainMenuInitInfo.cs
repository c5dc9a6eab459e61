/*
 * Holds the four parameter names that DebugMainMenuViewModel binds to, fixed at construction. A
 * null or empty name makes that view model skip the matching parameter and leave its property
 * null.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public class DebugMainMenuInitInfo
    {
        public DebugMainMenuInitInfo(
            string writeProtection,
            string hardwareConfigurationSupported,
            string softwareOptionsActive,
            string activeAlerts)
        {
            WriteProtection = writeProtection;
            HardwareConfigurationSupported = hardwareConfigurationSupported;
            SoftwareOptionsActive = softwareOptionsActive;
            ActiveAlerts = activeAlerts;
        }

        public string WriteProtection
        {
            get;
        }

        public string HardwareConfigurationSupported
        {
            get;
        }

        public string SoftwareOptionsActive
        {
            get;
        }

        public string ActiveAlerts
        {
            get;
        }
    }
}
