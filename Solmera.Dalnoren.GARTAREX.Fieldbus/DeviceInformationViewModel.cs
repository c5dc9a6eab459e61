using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    /// <summary>
    /// Representation model of Device Information page: identification, revisions and upgrade of the Fieldbus device
    /// </summary>
    public class DeviceInformationViewModel : TabbedDevicePageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInformationViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public DeviceInformationViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_DeviceInformation";

            // The identification tab is always built. Only the URL parameter depends on the
            // revision check below.
            IdentificationFieldbusViewModelBuilder identification = new IdentificationFieldbusViewModelBuilder(this.UipTools, this)
                .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                .DeviceControlInformation(DeviceControlTransmitterHeadType.Fieldbus, new DeviceControlInformationProvider())
                .DeviceName("STR_Pelvato5408LevelTransmitter")
                .DeviceModel("CM_Factory-FinalAssemblySerialNo_0", "CM_Factory-ModelCode_0")
                .Tag("RB.PD_TAG");

            // Only add URL field if supported by GSW (1D0 onward).
            if (uipTools != null && GswRevisionHelper.IsGswRevisionActual(this.UipTools, "1D0"))
            {
                // The null test is on the argument, while the revision check reads this.UipTools.
                this.Pages.Add(identification.SetMyAssetUrlParameter("CM_Factory-UrlString_0").Build());
            }
            else
            {
                this.Pages.Add(identification.Build());
            }

            this.Pages.Add(new DeviceInfoRevisionsViewModel(this.UipTools, this));
            this.Pages.Add(new DeviceInfoUpgradeViewModel(this.UipTools, this));

            // The identification tab is always added first, so index 0 selects it.
            this.CurrentPageInternal = this.Pages[0];
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "DeviceInformation"; }
        }
    }
}
