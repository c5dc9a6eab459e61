/*
 * Code-behind for a localizable device setup view: it loads its XAML, then passes itself to
 * ResourceManager.CheckResources.
 */
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaction logic for DeviceSetupView.xaml
    /// </summary>
    public partial class DeviceSetupView : LocalizableView
    {
        public DeviceSetupView()
        {
            InitializeComponent();
            // This runs after InitializeComponent so that it sees the elements the XAML created.
            ResourceManager.CheckResources(this);
        }
    }
}
