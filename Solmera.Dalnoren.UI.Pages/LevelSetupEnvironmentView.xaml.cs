using System.Windows.Controls;
using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for LevelSetupEnvironmentView.xaml
    /// </summary>
    public partial class LevelSetupEnvironmentView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LevelSetupEnvironmentView"/> class.
        /// </summary>
        public LevelSetupEnvironmentView()
        {
            // XAML must be loaded before resources are checked, so this call stays ahead of
            // CheckResources.
            InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
