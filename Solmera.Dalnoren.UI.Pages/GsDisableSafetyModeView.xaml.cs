/*
 * Code-behind that loads the view's XAML content and then passes the view to
 * ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for GsDisableSafetyModeView.xaml
    /// </summary>
    public partial class GsDisableSafetyModeView : LocalizableView
    {
        public GsDisableSafetyModeView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
