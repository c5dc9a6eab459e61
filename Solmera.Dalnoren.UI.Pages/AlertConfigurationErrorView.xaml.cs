/*
 * Code-behind of the configuration error alert view: it loads the view's XAML, then has its
 * resources checked.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertConfigurationErrorView.xaml
    /// </summary>
    public partial class AlertConfigurationErrorView : LocalizableView
    {
        public AlertConfigurationErrorView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the check sees the view with its XAML already
            // loaded.
            ResourceManager.CheckResources(this);
        }
    }
}
