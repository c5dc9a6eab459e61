/*
 * Code-behind for a localizable WPF view that builds its XAML content and then checks its resource
 * references when constructed.
 */
using Solmera.Dalnoren.UI.Controls;
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public partial class AlertSetupHighUserDefinedView : LocalizableView
    {
        public AlertSetupHighUserDefinedView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
