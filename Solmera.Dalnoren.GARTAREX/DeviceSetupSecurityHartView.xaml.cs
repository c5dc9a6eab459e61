/*
 * Code-behind for the HART security setup view: it builds the XAML content, then passes the view
 * to ResourceManager.CheckResources.
 */
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{

    public partial class DeviceSetupSecurityHartView : LocalizableView
    {
        public DeviceSetupSecurityHartView()
        {
            InitializeComponent();

            Solmera.Dalnoren.UI.ResourceManager.CheckResources(this);
        }
    }
}
