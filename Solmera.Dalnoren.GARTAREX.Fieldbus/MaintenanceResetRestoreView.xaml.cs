/*
 * Code-behind that loads the reset/restore view's XAML and then checks its localized resources
 * through the resource manager.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    /// <summary>
    /// Interaction logic for MaintenanceResetRestoreView.xaml.
    /// </summary>
    public partial class MaintenanceResetRestoreView : LocalizableView
    {
        public MaintenanceResetRestoreView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
