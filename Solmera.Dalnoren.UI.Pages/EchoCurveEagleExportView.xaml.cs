/*
 * Code-behind for the echo curve export view; it builds its XAML-defined components before handing
 * the view to ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for EchoCurveEagleExportView.xaml
    /// </summary>
    public partial class EchoCurveEagleExportView : LocalizableView
    {
        public EchoCurveEagleExportView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
