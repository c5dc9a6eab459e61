/*
 * Code-behind for the device revisions view: it loads its XAML, then passes the view to
 * ResourceManager.CheckResources.
 */
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaction logic for DeviceInfoRevisionsView.xaml
    /// </summary>
    public partial class DeviceInfoRevisionsView : LocalizableView
    {
        public DeviceInfoRevisionsView()
        {
            InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
