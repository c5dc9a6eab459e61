/*
 * Code-behind for a localizable HART device setup view; InitializeComponent builds the XAML
 * controls before ResourceManager.CheckResources receives the view.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.UI.Pages {


    /// <summary>
    /// Interaction logic for DeviceSetupHartView.xaml
    /// </summary>
    public partial class DeviceSetupHartView : LocalizableView {

        public DeviceSetupHartView() {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }


}
