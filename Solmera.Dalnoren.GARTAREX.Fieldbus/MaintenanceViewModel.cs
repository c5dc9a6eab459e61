/*
 * Tabbed maintenance page for the fieldbus device, holding the backup, reset/restore and upgrade
 * tabs in that order and opening on the backup tab.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    public class MaintenanceViewModel : TabbedDevicePageBase
    {
        public MaintenanceViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Maintenance";
            // The backup tab's builder receives the device short name and the parameter names for
            // the length, volume, velocity and temperature units.
            Pages.Add(((PageBuilder<MaintenanceBackupViewModel>)new MaintenanceBackupViewModelBuilder(UipTools, this, DeviceTypeProvider.GetShortName(DeviceType.GARTAREX))
                .SetLengthVolumeUnits("MTB.LENGTH_UNITS", "MTB.VOLUME_UNITS")
                .SetVelocityTemperatureUnits("MTB.VELOCITY_UNITS", "MTB.TEMPERATURE_UNITS"))
                .Build());
            Pages.Add(new MaintenanceResetRestoreViewModel(UipTools, this));
            // The upgrade tab is created in fieldbus mode.
            Pages.Add(new UpgradeViewModel(UipTools, this, isFieldbus: true));
            CurrentPageInternal = Pages[0];
        }
        public override string Name => "Maintenance";
    }
}
