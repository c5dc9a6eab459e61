/*
 * Code-behind for the debug menu view: it builds the XAML content, then checks the view's
 * localized resources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public partial class DebugMainMenuView : LocalizableView
    {
        public DebugMainMenuView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
