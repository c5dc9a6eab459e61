namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.UI;
    using System.Windows.Controls;

    public partial class ExpertOptionsView : LocalizableView
    {
        public ExpertOptionsView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, once the XAML content exists.
            ResourceManager.CheckResources(this);
        }
    }
}
