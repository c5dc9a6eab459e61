using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Representation model of a device Maintenance page
    /// </summary>
    public class MaintenanceRoutineViewModel : DevicePageBase
    {
        /// <summary>
        /// Has no child pages; only the localized label key is set, while Name stays fixed.
        /// </summary>
        public MaintenanceRoutineViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_RoutineMaintenance";
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "RoutineMaintenance"; }
        }
    }
}
