/*
 * Code-behind for the device information view: the constructor loads the XAML markup, then has the
 * resource manager check the view's resources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// Interaction logic for DeviceInformationView.xaml
    /// </summary>
    public partial class DeviceInformationView : LocalizableView
    {
        public DeviceInformationView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
