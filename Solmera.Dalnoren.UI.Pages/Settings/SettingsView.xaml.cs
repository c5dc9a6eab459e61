/*
 * Code-behind for the settings view: it builds the XAML content and then checks its resources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.UI.Pages.Settings
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : LocalizableView
    {
        public SettingsView()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the elements from the XAML already exist
            // when they are checked.
            ResourceManager.CheckResources(this);
        }
    }
}
