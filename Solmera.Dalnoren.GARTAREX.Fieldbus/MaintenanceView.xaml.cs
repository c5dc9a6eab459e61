/*
 * Code-behind that loads the maintenance view's XAML and then checks its localized resources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    public partial class MaintenanceView : LocalizableView
    {
        public MaintenanceView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
