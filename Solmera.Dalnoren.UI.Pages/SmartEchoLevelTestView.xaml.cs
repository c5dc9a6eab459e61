/*
 * Code-behind for the smart echo level test view: it builds the XAML content and then runs the
 * resource check on it.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using Solmera.Dalnoren.UI.Controls;

    /// <summary>
    /// Interaction logic for SmartEchoLevelTestView.xaml
    /// </summary>
    public partial class SmartEchoLevelTestView : LocalizableView
    {
        public SmartEchoLevelTestView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
