/*
 * Code-behind that loads the simulate view's XAML and then checks its localized resources through
 * the resource manager.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    /// <summary>
    /// Interaction logic for SimulateView.xaml.
    /// </summary>
    public partial class SimulateView : LocalizableView
    {
        public SimulateView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
