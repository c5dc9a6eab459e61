/*
 * Code-behind for the HART variables view: it loads its XAML content and then has ResourceManager
 * check the view's resources.
 */
using Solmera.Dalnoren.UI.Controls;
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public partial class GsVariablesHartView : LocalizableView
    {
        public GsVariablesHartView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
