/*
 * Code-behind for the device identification view: it loads its XAML, then passes the view to
 * ResourceManager.CheckResources.
 */
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaction logic for DeviceInfoIdentificationView.xaml
    /// </summary>
    public partial class DeviceInfoIdentificationView : LocalizableView
    {
        public DeviceInfoIdentificationView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
