/*
 * Code-behind for the signal quality view: it builds the XAML content and then passes the view to
 * ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertSetupSignalQualityView.xaml
    /// </summary>
    public partial class AlertSetupSignalQualityView : LocalizableView
    {
        /// <inheritdoc />
        public AlertSetupSignalQualityView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the loaded elements exist when they are checked.
            ResourceManager.CheckResources(this);
        }
    }
}
