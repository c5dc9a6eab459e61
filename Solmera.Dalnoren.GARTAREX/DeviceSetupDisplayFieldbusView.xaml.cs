/*
 * Code-behind for the fieldbus display setup view: it builds the XAML content, then passes the
 * view to ResourceManager.CheckResources.
 */
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{

    public partial class DeviceSetupDisplayFieldbusView : LocalizableView
    {
        public DeviceSetupDisplayFieldbusView()
        {
            InitializeComponent();

            Solmera.Dalnoren.UI.ResourceManager.CheckResources(this);
        }
    }
}
