using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaction logic for Maintenance page.
    /// </summary>
    public partial class MaintenanceView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceView"/> class.
        /// </summary>
        public MaintenanceView()
        {
            // InitializeComponent must run first so XAML elements exist before resource checking.
            InitializeComponent();

            // Check resolved resources
            ResourceManager.CheckResources(this);
        }
    }
}
