using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    /// <summary>
    /// Interaction logic for DeviceSetupView.xaml: the tabs of the device setup (General, Security, Device information).
    /// </summary>
    public partial class DeviceSetupView : LocalizableView
    {
        public DeviceSetupView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the elements declared in the XAML already exist
            // when this view is checked.
            ResourceManager.CheckResources(this);
        }
    }
}
