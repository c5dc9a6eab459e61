/*
 * Code-behind for a localizable display setup view; InitializeComponent builds the XAML controls
 * before ResourceManager.CheckResources receives the finished view.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR.Hart {


    /// <summary>
    /// Interaction logic for DeviceSetupDisplayView.xaml
    /// </summary>
    public partial class DeviceSetupDisplayView : LocalizableView {

        public DeviceSetupDisplayView() {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }

    }


}
