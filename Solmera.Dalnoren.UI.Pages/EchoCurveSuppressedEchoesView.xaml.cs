/*
 * Code-behind of the suppressed echoes view, which loads its XAML and then checks its resources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for EchoCurveSuppressedEchoesView.xaml
    /// </summary>
    public partial class EchoCurveSuppressedEchoesView : LocalizableView
    {
        public EchoCurveSuppressedEchoesView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the XAML elements already exist.
            ResourceManager.CheckResources(this);
        }
    }
}
