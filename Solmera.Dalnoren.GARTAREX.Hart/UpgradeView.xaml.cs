using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaction logic for Upgrade page.
    /// </summary>
    public partial class UpgradeView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeView"/> class.
        /// </summary>
        public UpgradeView()
        {
            // InitializeComponent must run first so XAML elements exist before resource checking.
            InitializeComponent();

            // Check resolved resources
            ResourceManager.CheckResources(this);
        }
    }
}
