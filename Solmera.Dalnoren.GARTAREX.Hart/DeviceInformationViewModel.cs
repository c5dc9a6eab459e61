/*
 * Builds the tabbed Device Information page for the HART device. Four sub-pages are added in
 * order: identification, revisions, setup and security, and a headerless upgrade page. Each
 * builder maps its fields to parameter names, and the identification page also gets a URL field
 * when the GSW revision supports it.
 */
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.UI.Pages.ServiceTools;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Representation model of Device Information page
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
            Label.Reference = "STR_DeviceInformation";
            // The chain is held as the base builder type, so the calls below cast it back to
            // IdentificationHartViewModelBuilder to use the URL setter or Build.
            PageBuilder<IdentificationHartViewModel> identificationView = new IdentificationHartViewModelBuilder(UipTools, this)
            .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
            .DeviceControlInformation(DeviceControlTransmitterHeadType.Combined, new DeviceControlInformationProvider())
            .DeviceModel("CM_Factory-FinalAssemblySerialNo_0", "CM_Factory-ModelCode_0")
            .Date("CM_HART-Date")
            .Tags("CM_HART-Tag", "CM_HART-LongTag")
            .DeviceName("STR_Pelvato5408LevelTransmitter")
            .Descriptor("CM_HART-Descriptor")
            .Message("CM_HART-Message")
            ;

            // Only add URL field if supported by GSW (1D0 onward).
            if (uipTools != null && GswRevisionHelper.IsGswRevisionActual(UipTools, "1D0"))
            {
                // Both branches add the identification page at index 0, with or without the URL
                // parameter.
                Pages.Add(((IdentificationHartViewModelBuilder)identificationView)
                .SetMyAssetUrlParameter("CM_Factory-UrlString_0")
                .Build());
            }
            else
            {
                Pages.Add(((IdentificationHartViewModelBuilder)identificationView)
                .Build());
            }

            Pages.Add(new DeviceInfoRevisionsHartViewModelBuilder(UipTools, this)
            .DeviceHardwareRevision("CM_HartInfo-Cmd0HardwareRevision")
            .DeviceSoftwareRevision("DeviceInfo-ApplSWVerNum")
            .DeviceRevision("CM_HartInfo-Cmd0DeviceRevision")
            .HartProtocolRevision("CM_HART-HartVersion")
            .Build()
            );

            // The setup page's SIS and safety fields share the operational mode and safety mode
            // parameters that the configuration report derives.
            Pages.Add(new DeviceSetupSecurityViewModelBuilder(UipTools, this)
            .DeviceOptions("DeviceInfo-SwFuncActive")
            .WriteProtection("Status-WriteProtectStatus", "IsWriteProtectedSoftware")
            .Alarm("AoutCtrl-AlarmCurrentConfig", "AoutCtrl-HighAlarmCurrent", "AoutCtrl-LowAlarmCurrent", "AoutCtrl-HighSaturationCurrent", "AoutCtrl-LowSaturationCurrent")
            .Sis("PM_SystemInfo-OperationalMode", "CM_HostData-Scratch_0", "PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter")
            .OperationalMode("OperationalMode", "OperationalMode")
            .SafetyMode("SafetyMode", "IsSafetyModeEnabled",
                "IsSisEnabled", "IsSisCapable")
            .Build()
            );

            // false hides the upgrade page's header in this tab.
            Pages.Add(new UpgradeViewModel(UipTools, this, false));

            // The identification page is selected first.
            CurrentPageInternal = Pages[0];
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            // The page name stays fixed and is not localized; the displayed label comes from
            // STR_DeviceInformation.
            get { return "DeviceInformation"; }
        }
    }
}
