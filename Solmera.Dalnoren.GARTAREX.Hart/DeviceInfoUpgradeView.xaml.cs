/*
 * Code-behind for the device upgrade view: it loads its XAML, then passes the view to
 * ResourceManager.CheckResources.
 */
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaction logic for DeviceInfoUpgradeView.xaml
    /// </summary>
    public partial class DeviceInfoUpgradeView : LocalizableView
    {
        public DeviceInfoUpgradeView()
        {
            InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
