/*
 * Code-behind for a localizable view that loads its XAML components and then has the resource
 * manager check them.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public partial class DeviceSetupAnalogOutputView : Solmera.Dalnoren.UI.LocalizableView
    {
        public DeviceSetupAnalogOutputView()
        {
            InitializeComponent();
            Solmera.Dalnoren.UI.ResourceManager.CheckResources(this);
        }
    }
}
