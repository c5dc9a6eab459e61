/*
 * Code-behind for the measurement range page view: builds the component from its XAML, then has
 * ResourceManager check the view's resources.
 */
namespace Solmera.Dalnoren.UI.Pages {
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Tank;
    using System.Windows;

    public partial class GsMeasurementRangeView : LocalizableView {
        public GsMeasurementRangeView() {
            InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
