/*
 * Code-behind for the reset and restore view: its constructor builds the XAML content first, then
 * hands the finished view to ResourceManager.CheckResources.
 */
using System.Windows;

using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// Interaction logic for MaintenanceResetRestoreView.xaml
    /// </summary>
    public partial class MaintenanceResetRestoreView : LocalizableView
    {
        public MaintenanceResetRestoreView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
