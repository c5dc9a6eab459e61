/*
 * Code-behind for the routine maintenance view: the constructor loads the XAML content, then
 * passes the view to ResourceManager.CheckResources.
 */
using System.Windows;

using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// Interaction logic for MaintenanceRoutineView.xaml
    /// </summary>
    public partial class MaintenanceRoutineView : LocalizableView
    {
        public MaintenanceRoutineView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
