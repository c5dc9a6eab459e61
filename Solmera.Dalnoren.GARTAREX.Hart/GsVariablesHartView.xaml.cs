/*
 * Code-behind for a localizable view that loads its XAML content and then hands the finished view
 * to ResourceManager.CheckResources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaction logic for GsVariablesHartView.xaml
    /// </summary>
    public partial class GsVariablesHartView : LocalizableView
    {
        public GsVariablesHartView()
        {
            this.InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
