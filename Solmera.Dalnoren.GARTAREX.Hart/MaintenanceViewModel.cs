/*
 * Builds the tabbed Maintenance page, with routine maintenance, backup, reset/restore and upgrade
 * sub-pages in that order. Routine maintenance is selected first.
 */
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Representation model of a device Maintenance page
    /// </summary>
    public class MaintenanceViewModel : TabbedDevicePageBase
    {
        public MaintenanceViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Maintenance";

            Pages.Add(new MaintenanceRoutineViewModel(UipTools, this));
            // The backup page uses the device type's short name and the unit parameters for
            // length, volume, velocity and temperature.
            Pages.Add(new MaintenanceBackupViewModelBuilder(UipTools, this, Solmera.Dalnoren.Framework.DeviceTypeProvider.GetShortName(Solmera.Dalnoren.Framework.DeviceType.Pelvato5408))
                .SetLengthVolumeUnits("CM_Unit-LengthUnit", "CM_Unit-VolumeUnit")
                .SetVelocityTemperatureUnits("CM_Unit-VelocityUnit", "CM_Unit-TemperatureUnit")
                .Build());
            Pages.Add(new MaintenanceResetRestoreViewModel(UipTools, this));
            // true shows the upgrade page's header here, unlike on Device Information.
            Pages.Add(new UpgradeViewModel(UipTools, this, true));

            CurrentPageInternal = Pages[0];
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Maintenance"; }
        }
    }
}
