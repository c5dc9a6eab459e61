/*
 * Code-behind for the upgrade view: the constructor loads the XAML markup, then has the resource
 * manager check the view's resources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// Interaction logic for UpgradeView.xaml
    /// </summary>
    public partial class UpgradeView : LocalizableView
    {
        public UpgradeView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
