/*
 * Builds the tabbed maintenance page. The constructor adds four child pages in a fixed order
 * (routine maintenance, backup, reset/restore and upgrade) and makes the first one current.
 */
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    public class MaintenanceViewModel : TabbedDevicePageBase
    {
        #region Constructor

        public MaintenanceViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Maintenance";

            Pages.Add(new MaintenanceRoutineViewModel(UipTools, this));

            // The backup page is made by a builder keyed by the main device type's short name and
            // told which parameter references hold the length, volume, velocity and temperature
            // units.
            Pages.Add(new MaintenanceBackupViewModelBuilder(UipTools, this, DeviceTypeProvider.GetShortName(DeviceType.Main))
                .SetLengthVolumeUnits("CM_Unit-LengthUnit", "CM_Unit-VolumeUnit")
                .SetVelocityTemperatureUnits("CM_Unit-VelocityUnit", "CM_Unit-TemperatureUnit")
                .Build());

            Pages.Add(new MaintenanceResetRestoreViewModel(UipTools, this));
            Pages.Add(new UpgradeViewModel(UipTools, this, true));

            // Pages[0] is the routine maintenance page only because it is added first, so
            // reordering the Add calls changes which tab opens first.
            CurrentPageInternal = Pages[0];
        }

        #endregion

        #region Properties

        #region Base properties

        public override string Name
        {
            get { return "Maintenance"; }
        }

        #endregion

        #endregion
    }
}
