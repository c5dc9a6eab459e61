/*
 * Code-behind for a localizable view: the constructor loads the XAML markup, then has the resource
 * manager check the view's resources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// Interaction logic for CommunicationsView.xaml
    /// </summary>
    public partial class CommunicationsView : LocalizableView
    {
        public CommunicationsView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
