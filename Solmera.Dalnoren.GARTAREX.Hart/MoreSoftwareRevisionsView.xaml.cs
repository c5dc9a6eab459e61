/*
 * Code-behind for the additional software revisions view: it loads its XAML, then passes the view
 * to ResourceManager.CheckResources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaction logic for MoreSoftwareRevisionsView.xaml
    /// </summary>
    public partial class MoreSoftwareRevisionsView : LocalizableView
    {
        public MoreSoftwareRevisionsView()
        {
            InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
