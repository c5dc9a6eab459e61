/*
 * Tab page for device information with four sub-pages in tab order: identification, revisions,
 * security setup and upgrade. Fluent builders create the first three from device parameter names.
 * Each of those builders gets the hardware config parameter with mask 0x4000u next to its
 * Bluetooth parameters, the same bit ConfigStartupDeviceSpecificViewModel tests for the
 * Communications menu entry.
 */
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;
using System.Windows;
// ReSharper disable UnusedMember.Global

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    public class DeviceInformationViewModel : TabbedDevicePageBase
    {
        public DeviceInformationViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_DeviceInformation";

            // Identification tab. Antenna, model, serial number, date, tags, descriptor, message
            // and asset URL come from device parameters, while the device name is a string
            // resource key; the antenna's second parameter is null.
            Pages.Add(new IdentificationHartViewModelBuilder(UipTools, this)
                .Antenna("PM_Tank-AntennaType", null)
                .DeviceControlInformation(DeviceControlTransmitterHeadType.RotatedLm, new DeviceControlInformationProvider())
                .DeviceModel("CM_Factory-FinalAssemblySerialNo_0", "CM_Factory-ModelCode_0")
                .Date("CM_HART-Date")
                .Tags("CM_HART-Tag", "CM_HART-LongTag")
                .DeviceName("STR_Pelvato3408LevelTransmitter")
                .Descriptor("CM_HART-Descriptor")
                .Message("CM_HART-Message")
                .SetBluetoothParameters("DeviceInfo-DeviceHWConfig", 0x4000u, "CM_BLEComInfo-ble_radio_uid_0")
                .SetMyAssetUrlParameter("CM_Factory-UrlString_0")
                .Build());

            // Revisions tab. The Bluetooth firmware version is read alongside the hardware,
            // software, device and HART protocol revisions.
            Pages.Add(new DeviceInfoRevisionsHartViewModelBuilder(UipTools, this)
                .DeviceHardwareRevision("CM_HartInfo-Cmd0HardwareRevision")
                .DeviceSoftwareRevision("DeviceInfo-ApplSWVerNum")
                .DeviceRevision("CM_HartInfo-Cmd0DeviceRevision")
                .HartProtocolRevision("CM_HART-HartVersion")
                .SetBluetoothParameters("DeviceInfo-DeviceHWConfig", 0x4000u, "CM_BLEComInfo-ble_fw_ver")
                .Build());

            // Security setup tab. Unlike the other builders, it sets Bluetooth availability
            // (config parameter and mask) and the Bluetooth parameters in two separate calls.
            Pages.Add(new DeviceSetupSecurityViewModelBuilder(UipTools, this)
                .DeviceOptions("DeviceInfo-SwFuncActive")
                .WriteProtection("Status-WriteProtectStatus", "IsWriteProtectedSoftware", "IsWriteProtectedHardware")

                .Alarm("AoutCtrl-AlarmCurrentConfig", "AoutInfo-HighAlarmCurrent", "AoutInfo-LowAlarmCurrent", "AoutInfo-HighSaturationCurrent", "AoutInfo-LowSaturationCurrent")
                .Sis("PM_SystemInfo-OperationalMode", "CM_HostData-Scratch_0", "PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter")

                .OperationalMode("OperationalMode", "OperationalMode")

                .SafetyMode("SafetyMode", "IsSafetyModeEnabled", "IsSisEnabled", "IsSisCapable")

                .SetBluetoothAvailabilityParameters("DeviceInfo-DeviceHWConfig", 0x4000u, "CM_BLEComInfo-ble_wireless_host")
                .SetBluetoothParameters("CM_BLEComInfo-ble_radio_uid_0", "CM_BLEComInfo-ble_num_security_resets")

                .Build());

            // Passing false makes the upgrade page's IsHeaderVisible false when it appears inside
            // this tab page.
            Pages.Add(new UpgradeViewModel(UipTools, this, false));

            // Opens on the identification tab, the first page added.
            CurrentPageInternal = Pages[0];
        }

        public override string Name => "DeviceInformation";
    }
}
