/*
 * Constructs the echo curve options view by building its XAML-defined controls, then passing the
 * view to ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for EchoCurveOptionsView.xaml
    /// </summary>
    public partial class EchoCurveOptionsView : LocalizableView
    {
        public EchoCurveOptionsView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
