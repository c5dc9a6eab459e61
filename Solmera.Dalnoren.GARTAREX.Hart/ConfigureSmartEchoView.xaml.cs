/*
 * Initializes the smart-echo configuration view from its XAML, then checks its localization
 * resources.
 */
namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using Solmera.Dalnoren.UI;

    public partial class ConfigureSmartEchoView : LocalizableView
    {
        public ConfigureSmartEchoView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
