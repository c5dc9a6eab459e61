/*
 * A device page that adds no parameters or commands; it only sets its localized label reference
 * and reports a fixed page name.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    public class MaintenanceRoutineViewModel : DevicePageBase
    {
        #region Constructor

        public MaintenanceRoutineViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_RoutineMaintenance";
        }

        #endregion

        #region Properties

        #region Base properties

        public override string Name
        {
            // The Name value has no space, unlike the localized STR_RoutineMaintenance label set
            // in the constructor.
            get { return "RoutineMaintenance"; }
        }

        #endregion

        #endregion
    }
}
