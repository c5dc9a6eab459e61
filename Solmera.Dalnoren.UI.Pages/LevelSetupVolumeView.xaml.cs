using System.Windows.Controls;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for LevelSetupVolumeView.xaml.
    /// </summary>
    public partial class LevelSetupVolumeView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LevelSetupVolumeView"/> class.
        /// </summary>
        public LevelSetupVolumeView()
        {
            InitializeComponent();

            // InitializeComponent must run first so the XAML content and resources exist when
            // CheckResources inspects this view.
            ResourceManager.CheckResources(this);
        }
    // End of class.
    }
// End of namespace.
}
