/*
 * Code-behind for a localizable view: components are initialized first, then checked through
 * ResourceManager.CheckResources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Interaction logic for PtStepsView.xaml
    /// </summary>
    public partial class PtStepsView : LocalizableView
    {
        public PtStepsView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
