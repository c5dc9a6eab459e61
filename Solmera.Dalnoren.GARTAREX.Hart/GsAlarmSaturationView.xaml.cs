/*
 * Code-behind for a localizable view that loads its XAML content and then hands the finished view
 * to ResourceManager.CheckResources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaction logic for GsAlarmSaturationView.xaml
    /// </summary>
    public partial class GsAlarmSaturationView : LocalizableView
    {
        public GsAlarmSaturationView()
        {
            this.InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
