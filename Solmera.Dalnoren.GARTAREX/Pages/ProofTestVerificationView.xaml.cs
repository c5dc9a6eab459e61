using System.Windows.Controls;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    using UI;

    /// <summary>
    ///     Interaction logic for ProofTestVerificationView.xaml
    /// </summary>
    public partial class ProofTestVerificationView : LocalizableView
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ProofTestVerificationView" /> class.
        /// </summary>
        public ProofTestVerificationView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so the controls built from the XAML exist when their
            // resources are checked.
            ResourceManager.CheckResources(this);
        }
    }
}
