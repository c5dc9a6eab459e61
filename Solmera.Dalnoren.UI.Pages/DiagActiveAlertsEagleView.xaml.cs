/*
 * Code-behind for the active alerts view: it builds the XAML content, then checks the view's
 * localized resources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for DiagActiveAlertsEagleView.xaml
    /// </summary>
    public partial class DiagActiveAlertsEagleView : LocalizableView
    {
        public DiagActiveAlertsEagleView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
