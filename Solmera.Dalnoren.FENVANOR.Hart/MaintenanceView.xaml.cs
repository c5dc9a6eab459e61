/*
 * Code-behind for the tabbed maintenance view: the constructor builds the XAML content first and
 * then checks its resources through ResourceManager.
 */
using System.Windows;

using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// Interaction logic for MaintenanceView.xaml
    /// </summary>
    public partial class MaintenanceView : LocalizableView
    {
        public MaintenanceView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
