/*
 * Code-behind for the root UI view: the constructor loads the XAML markup, then has the resource
 * manager check the view's resources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// Interaction logic for UserInterfaceView.xaml
    /// </summary>
    public partial class UserInterfaceView : LocalizableView
    {
        public UserInterfaceView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
