/*
 * Code-behind of the maintenance backup view, which loads its XAML and then checks its resources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for MaintenanceBackupView.xaml
    /// </summary>
    public partial class MaintenanceBackupView : LocalizableView
    {
        public MaintenanceBackupView()
        {
            InitializeComponent();
            // Must follow InitializeComponent so there are elements to check.
            ResourceManager.CheckResources(this);
        }
    }
}
