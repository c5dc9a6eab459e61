/*
 * Code-behind for the analog output calibration view: builds the XAML-defined controls, then has
 * ResourceManager check the view's localizable resources.
 */
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// CalibrateAnalogOutView.xaml 的交互逻辑
    /// </summary>
    public partial class CalibrateAnalogOutView : LocalizableView
    {
        public CalibrateAnalogOutView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
