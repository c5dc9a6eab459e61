/*
 * Builds the Fieldbus device setup as a tabbed page with three sub-pages: general, security
 * (software options and write protection) and device information. The constructor adds them to
 * Pages in a fixed order, and later steps index into that list. The identification page gets an
 * asset URL parameter only when the device revision check passes.
 */
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    /// <summary>
    /// The device setup page of the Fieldbus device: general (block modes), security and identification.
    /// </summary>
    public class DeviceSetupViewModel : TabbedDevicePageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSetupViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public DeviceSetupViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_DeviceSetup";

            this.Pages.Add(new DeviceSetupGeneralViewModel(this.UipTools, this));

            this.Pages.Add(new DeviceSetupSecurityViewModelBuilder(this.UipTools, this)
                .DeviceOptions("DeviceInfo-SwFuncActive")
                .WriteProtection("Status-WriteProtectStatus", "IsWriteProtectedFieldbusSoftware", "IsWriteProtectedHardware")
                .Build());

            IdentificationFieldbusViewModelBuilder identification = new IdentificationFieldbusViewModelBuilder(this.UipTools, this)
                .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                .DeviceControlInformation(DeviceControlTransmitterHeadType.Fieldbus, new DeviceControlInformationProvider())
                .DeviceName("STR_Pelvato5408LevelTransmitter")
                .DeviceModel("CM_Factory-FinalAssemblySerialNo_0", "CM_Factory-ModelCode_0")
                .Tag("RB.PD_TAG");

            // The && stops the revision check from running when uipTools is null. In that case the
            // identification page is built without the URL parameter.
            if (uipTools != null && GswRevisionHelper.IsGswRevisionActual(this.UipTools, "1D0"))
            {
                this.Pages.Add(identification.SetMyAssetUrlParameter("CM_Factory-UrlString_0").Build());
            }
            else
            {
                this.Pages.Add(identification.Build());
            }

            // Index 2 is the identification page added just above, and its label is replaced after
            // Build. Reordering the Add calls would relabel the wrong tab.
            this.Pages[2].Label.Reference = "STR_DeviceInformation";

            // The general tab is the one shown first.
            this.CurrentPageInternal = this.Pages[0];
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "DeviceSetup"; }
        }
    }
}
