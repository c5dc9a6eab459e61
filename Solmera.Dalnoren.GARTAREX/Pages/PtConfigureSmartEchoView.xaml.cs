/*
 * Code-behind for a localizable view: it loads its XAML content and then has ResourceManager check
 * its resources.
 */
namespace Solmera.Dalnoren.GARTAREX.Pages
{
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Interaction logic for PtConfigureSmartEcho.xaml.
    /// </summary>
    public partial class PtConfigureSmartEchoView : LocalizableView
    {
        public PtConfigureSmartEchoView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
