/*
 * Code-behind for the supply voltage low view: it builds the XAML content and then passes the view
 * to ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertSetupSupplyVoltageLowView.xaml
    /// </summary>
    public partial class AlertSetupSupplyVoltageLowView : LocalizableView
    {
        /// <inheritdoc />
        public AlertSetupSupplyVoltageLowView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the loaded elements exist when they are checked.
            ResourceManager.CheckResources(this);
        }
    }
}
