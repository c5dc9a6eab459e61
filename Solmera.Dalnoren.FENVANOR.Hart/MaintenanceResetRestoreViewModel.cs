/*
 * A device page with no parameters or commands of its own; it only sets its localized label
 * reference and reports a fixed page name.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    public class MaintenanceResetRestoreViewModel : DevicePageBase
    {
        #region Constructor

        public MaintenanceResetRestoreViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_ResetRestore";
        }

        #endregion

        #region Properties

        #region Base properties

        public override string Name
        {
            // This name string is fixed, while the caption shown to users comes from the
            // STR_ResetRestore label reference.
            get { return "Reset/Restore"; }
        }

        #endregion

        #endregion
    }
}
