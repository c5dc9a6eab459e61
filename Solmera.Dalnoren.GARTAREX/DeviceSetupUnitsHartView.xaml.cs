using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{

    public partial class DeviceSetupUnitsHartView : LocalizableView
    {
        /// <summary>
        /// Code-behind for the HART units setup view: it builds the XAML content, then passes the
        /// view to ResourceManager.CheckResources.
        /// </summary>
        public DeviceSetupUnitsHartView()
        {
            InitializeComponent();

            Solmera.Dalnoren.UI.ResourceManager.CheckResources(this);
        }
    }
}
