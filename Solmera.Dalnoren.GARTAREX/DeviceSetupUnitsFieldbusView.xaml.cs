/*
 * Code-behind for the fieldbus units setup view: it builds the XAML content, then passes the view
 * to ResourceManager.CheckResources.
 */
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{

    public partial class DeviceSetupUnitsFieldbusView : LocalizableView
    {
        public DeviceSetupUnitsFieldbusView()
        {
            InitializeComponent();

            Solmera.Dalnoren.UI.ResourceManager.CheckResources(this);
        }
    }
}
