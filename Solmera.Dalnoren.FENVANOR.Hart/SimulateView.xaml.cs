/*
 * Code-behind for the simulate view: it builds the XAML content, then passes the view to
 * ResourceManager.CheckResources.
 */
using System.Windows;

using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// Interaction logic for SimulateView.xaml
    /// </summary>
    public partial class SimulateView : LocalizableView
    {
        public SimulateView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
