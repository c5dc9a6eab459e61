/*
 * Code-behind for a localizable view that loads its XAML components and then has the resource
 * manager check them.
 */
namespace Solmera.Dalnoren.FENVANOR.Hart
{
    public partial class ButtonsContainerView : Solmera.Dalnoren.UI.LocalizableView
    {
        public ButtonsContainerView()
        {
            InitializeComponent();
            Solmera.Dalnoren.UI.ResourceManager.CheckResources(this);
        }
    }
}
