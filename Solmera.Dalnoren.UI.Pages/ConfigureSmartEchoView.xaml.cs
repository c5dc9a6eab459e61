/*
 * Code-behind for the smart echo configuration view: builds the XAML-defined controls, then has
 * ResourceManager check the view's localizable resources.
 */
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// ConfigureSmartEchoView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigureSmartEchoView : LocalizableView
    {
        public ConfigureSmartEchoView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
