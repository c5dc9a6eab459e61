/*
 * Code-behind for the calculated response time view: it builds the XAML content and then passes
 * the view to ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for CalculatedResponseTimeView.xaml
    /// </summary>
    public partial class CalculatedResponseTimeView : LocalizableView
    {
        /// <inheritdoc />
        public CalculatedResponseTimeView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the loaded elements exist when they are checked.
            ResourceManager.CheckResources(this);
        }
    }
}
