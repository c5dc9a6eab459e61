/*
 * Code-behind for the measurement recovery view: it builds the XAML content and then passes the
 * view to ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertSetupMeasurementRecoveryView.xaml
    /// </summary>
    public partial class AlertSetupMeasurementRecoveryView : LocalizableView
    {
        /// <inheritdoc />
        public AlertSetupMeasurementRecoveryView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the loaded elements exist when they are checked.
            ResourceManager.CheckResources(this);
        }
    }
}
