/*
 * Code-behind for a localizable guided setup view: it loads its XAML, then passes itself to
 * ResourceManager.CheckResources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaction logic for GuidedSetupView.xaml
    /// </summary>
    public partial class GuidedSetupView : LocalizableView
    {
        public GuidedSetupView()
        {
            InitializeComponent();
            // This runs after InitializeComponent so that the elements the XAML created exist.
            ResourceManager.CheckResources(this);
        }
    }
}
