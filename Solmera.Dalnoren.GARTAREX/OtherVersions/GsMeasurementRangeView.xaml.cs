/*
 * Code-behind for the measurement range view: builds the XAML-defined content, then hands the view
 * to ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using System.Windows;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls.Tank;

    /// <summary>
    /// Interaction logic for GsMeasurementRangeView.
    /// </summary>
    public partial class GsMeasurementRangeView : LocalizableView
    {
        public GsMeasurementRangeView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
