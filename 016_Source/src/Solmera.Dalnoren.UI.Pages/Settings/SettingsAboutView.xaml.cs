using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.UI.Pages.Settings
{
    /// <summary>
    /// Interaction logic for SettingsAboutView.xaml
    /// </summary>
    public partial class SettingsAboutView : LocalizableView
    {
        public SettingsAboutView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
