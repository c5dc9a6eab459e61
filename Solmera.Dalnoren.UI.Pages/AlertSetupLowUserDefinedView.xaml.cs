/*
 * Code-behind for a localizable WPF view that builds its XAML content and then checks its resource
 * references.
 */
using Solmera.Dalnoren.UI.Controls;
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public partial class AlertSetupLowUserDefinedView : LocalizableView
    {
        public AlertSetupLowUserDefinedView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
