/*
 * Initializes the upgrade view from its XAML, then checks its localization resources.
 */
namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using Solmera.Dalnoren.UI;

    public partial class MaintenanceUpgradeView : LocalizableView
    {
        public MaintenanceUpgradeView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
