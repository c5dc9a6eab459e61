/*
 * Code-behind for the fieldbus variables view: it loads its XAML content and then has
 * ResourceManager check the view's resources.
 */
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public partial class GsVariablesFieldbusView : LocalizableView
    {
        public GsVariablesFieldbusView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
