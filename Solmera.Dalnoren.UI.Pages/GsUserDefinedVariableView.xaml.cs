/*
 * Code-behind for the user-defined-variable view: it loads its XAML content and then has
 * ResourceManager check the view's resources.
 */
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public partial class GsUserDefinedVariableView : LocalizableView
    {
        public GsUserDefinedVariableView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
