namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.UI;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public partial class InputRegistersView : LocalizableView
    {
        public InputRegistersView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, once the XAML content exists.
            ResourceManager.CheckResources(this);
        }
    }
}
