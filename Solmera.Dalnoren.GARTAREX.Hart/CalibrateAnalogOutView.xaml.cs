/*
 * Initializes the analog-output calibration view from its XAML, then checks its localization
 * resources.
 */
namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using Solmera.Dalnoren.UI;

    public partial class CalibrateAnalogOutView : LocalizableView
    {
        public CalibrateAnalogOutView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
