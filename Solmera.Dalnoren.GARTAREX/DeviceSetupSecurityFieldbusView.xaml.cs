/*
 * Code-behind for the fieldbus security setup view: it builds the XAML content, then passes the
 * view to ResourceManager.CheckResources.
 */
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{

    public partial class DeviceSetupSecurityFieldbusView : LocalizableView
    {
        public DeviceSetupSecurityFieldbusView()
        {
            InitializeComponent();

            Solmera.Dalnoren.UI.ResourceManager.CheckResources(this);
        }
    }
}
