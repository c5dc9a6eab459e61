using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.UI.Pages.Settings
{
    /// <summary>
    /// Interaction logic for SettingsAboutView.xaml: the About tab of the settings.
    /// </summary>
    public partial class SettingsAboutView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsAboutView"/> class.
        /// </summary>
        public SettingsAboutView()
        {
            InitializeComponent();
            // InitializeComponent must run first so that the resource check sees the built view.
            ResourceManager.CheckResources(this);
        }
    }
}
