/*
 * Code-behind for a localizable view: loads its XAML markup, then has ResourceManager check its
 * resources.
 */
using System.Windows.Controls;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR
{
    public partial class AlertSetupView : LocalizableView
    {
        public AlertSetupView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
