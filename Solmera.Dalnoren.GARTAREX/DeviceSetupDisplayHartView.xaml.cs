/*
 * Code-behind for the HART display setup view: it builds the XAML content, then passes the view to
 * ResourceManager.CheckResources.
 */
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{

    public partial class DeviceSetupDisplayHartView : LocalizableView
    {
        public DeviceSetupDisplayHartView()
        {
            InitializeComponent();

            Solmera.Dalnoren.UI.ResourceManager.CheckResources(this);
        }
    }
}
