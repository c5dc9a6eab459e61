/*
 * Code-behind for the level verification view: builds the XAML content, then checks its resources
 * through ResourceManager.
 */
namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System.Windows;
    using System.Windows.Markup;
    using Solmera.Dalnoren.UI;

    public partial class LevelVerificationView : LocalizableView
    {
        public LevelVerificationView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
