using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR.Hart {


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
