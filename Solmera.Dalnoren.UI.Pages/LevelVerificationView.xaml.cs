using System.Windows.Controls;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>Interaction logic for LevelVerificationView.xaml.</summary>
    public partial class LevelVerificationView : LocalizableView
    {
        /// <summary>Initializes a new instance of the LevelVerificationView class.</summary>
        public LevelVerificationView()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the check sees the resources referenced by
            // the loaded XAML.
            ResourceManager.CheckResources(this);
        }
    }
}
