using System.Windows.Controls;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    using UI;

    /// <summary>
    ///     Interaction logic for ProofTestAndVerificationView.xaml
    /// </summary>
    public partial class ProofTestAndVerificationView : LocalizableView
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ProofTestAndVerificationView" /> class.
        /// </summary>
        public ProofTestAndVerificationView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so the controls built from the XAML already exist
            // when their resources are checked.
            ResourceManager.CheckResources(this);
        }
    }
}
