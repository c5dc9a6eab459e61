/*
 * Code-behind for the device output step view: it loads its XAML content and then asks
 * ResourceManager to check its resources.
 */
namespace Solmera.Dalnoren.GARTAREX.Pages
{
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Interaction logic for PtSetDeviceOutputView.xaml.
    /// </summary>
    public partial class PtSetDeviceOutputView : LocalizableView
    {
        public PtSetDeviceOutputView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
