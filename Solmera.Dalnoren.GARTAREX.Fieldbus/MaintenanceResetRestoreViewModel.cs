using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
  public class MaintenanceResetRestoreViewModel : DevicePageBase
  {
    /// <summary>
    /// Initializes a new instance of the MaintenanceResetRestoreViewModel class.
    /// </summary>
    public MaintenanceResetRestoreViewModel(UipUiTools uipTools, IPage parentPage)
      : base(uipTools, parentPage)
    {
      // The label is looked up by resource key, while Name stays the fixed string "Reset/Restore".
      Label.Reference = "STR_ResetRestore";
    }

    /// <inheritdoc />
    public override string Name => "Reset/Restore";
  }
}
