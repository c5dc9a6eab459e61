using System.Windows.Controls;
using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for LevelSetupGeometryView.xaml
    /// </summary>
    public partial class LevelSetupGeometryView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LevelSetupGeometryView"/> class.
        /// </summary>
        public LevelSetupGeometryView()
        {
            // XAML must be loaded before resources are checked, so this call stays ahead of
            // CheckResources.
            InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
