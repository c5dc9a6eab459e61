/*
 * Code-behind for the bit field details view, which loads its XAML-defined content and then passes
 * the view to the resource manager's check.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for BitfieldDetailsView.xaml
    /// </summary>
    public partial class BitfieldDetailsView : LocalizableView
    {
        public BitfieldDetailsView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
