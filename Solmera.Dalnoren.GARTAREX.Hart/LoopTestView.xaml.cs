/*
 * Code-behind for the loop test view: builds the XAML content, then checks its resources through
 * ResourceManager.
 */
namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System.Windows;
    using System.Windows.Markup;
    using Solmera.Dalnoren.UI;

    public partial class LoopTestView : LocalizableView
    {
        public LoopTestView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
