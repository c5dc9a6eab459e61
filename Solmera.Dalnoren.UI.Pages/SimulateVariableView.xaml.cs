/*
 * Code-behind for the simulate-variable view: it builds the XAML content and then runs the
 * resource check on it.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SimulateVariableView.xaml
    /// </summary>
    public partial class SimulateVariableView : LocalizableView
    {
        public SimulateVariableView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
