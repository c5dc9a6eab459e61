namespace Solmera.Dalnoren.GARTAREX
{
    using System.Linq;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Pages;

    /// <summary>
    /// Implements StartupDeviceSpecificViewModel for device GARTAREX (HART and Foundation Fieldbus)
    /// </summary>
    public class ConfigStartupDeviceSpecificViewModel : StartupViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the ConfigStartupDeviceSpecificViewModel class
        /// </summary>
        /// <param name="uipTools">A reference to a UIP toolset</param>
        /// <param name="parentPage">parent of this page</param>
        /// <param name="initInfo">Startup page initialization info</param>
        /// <param name="versionParameter">The version parameter of the protocol the page reads</param>
        public ConfigStartupDeviceSpecificViewModel(UipUiTools uipTools, IPage parentPage, StartupInitInfo initInfo, string versionParameter)
            : base(uipTools, parentPage, initInfo)
        {
            // The caller passes the version parameter of the connected protocol, so one page class
            // serves both HART and Fieldbus.
            this.Parameters.AddParameter(versionParameter);
        }

        /// <summary>
        /// Gets the unique page identifier
        /// </summary>
        public override string Name
        {
            get { return "StartupDeviceSpecific"; }
        }

        /// <summary>
        /// Refreshes the parameters
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // A missing menu entry gives null and is skipped. Entries are only ever made visible
            // here, never hidden, so an older revision keeps whatever visibility the menu already
            // had.
            MenuEntryBase smartMeterVerificationMenuEntry = this.UipTools.Navigation.Menu.MenuItems.FirstOrDefault<MenuEntryBase>(i => i.Name == "SmartMeterVerification");
            MenuEntryBase proofTestMenuEntry = this.UipTools.Navigation.Menu.MenuItems.FirstOrDefault<MenuEntryBase>(i => i.Name == "ProofTest");

            // Smart Meter Verification support starting with GSW 1D0
            if (GswRevisionHelper.IsGswRevisionActual(this.UipTools, "1D0") && smartMeterVerificationMenuEntry != null)
            {
                smartMeterVerificationMenuEntry.IsVisible = true;
            }

            // Proof Test support starting with GSW 1C0
            if (GswRevisionHelper.IsGswRevisionActual(this.UipTools, "1C0") && proofTestMenuEntry != null)
            {
                proofTestMenuEntry.IsVisible = true;
            }

            base.RefreshValuesCallback();
        }
    }
}
