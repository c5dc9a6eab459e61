using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaction logic for Maintenance page.
    /// </summary>
    public partial class MaintenanceResetRestoreView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceResetRestoreView"/> class.
        /// </summary>
        public MaintenanceResetRestoreView()
        {
            // InitializeComponent must run first so the XAML elements exist before their resources
            // are checked.
            InitializeComponent();

            // Check resolved resources
            ResourceManager.CheckResources(this);
        }
    }
}
