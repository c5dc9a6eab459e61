/*
 * Code-behind that loads the parameters view markup and then has ResourceManager check the view's
 * resources.
 */
using System.Windows.Markup;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for DiagAllParametersView.xaml
    /// </summary>
    public partial class DiagAllParametersView : LocalizableView, IComponentConnector
    {
        public DiagAllParametersView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
