/*
 * Builds the XAML-defined volume view, then passes it to resource checking.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Interaction logic for GsVolumeView.xaml
    /// </summary>
    public partial class GsVolumeView : LocalizableView
    {
        public GsVolumeView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the loaded elements already exist.
            ResourceManager.CheckResources(this);
        }
    }
}
