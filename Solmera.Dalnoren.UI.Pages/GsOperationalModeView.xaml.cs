/*
 * Code-behind that loads the view's XAML content and then passes the view to
 * ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public partial class GsOperationalModeView : LocalizableView
    {
        public GsOperationalModeView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
