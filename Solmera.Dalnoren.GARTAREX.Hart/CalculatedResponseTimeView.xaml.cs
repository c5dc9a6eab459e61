/*
 * Code-behind for a localizable view that loads its XAML content and then hands the finished view
 * to ResourceManager.CheckResources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaktionslogik für CalculatedResponseTimeView.xaml
    /// </summary>
    public partial class CalculatedResponseTimeView : LocalizableView
    {
        public CalculatedResponseTimeView()
        {
            this.InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
