namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for ProofTestView.xaml.
    /// </summary>
    public partial class ProofTestView : LocalizableView
    {
        /// <summary>
        /// Creates a view for the <see cref="ProofTestViewModel"/> model.
        /// </summary>
        public ProofTestView()
        {
            InitializeComponent();
            // Resources are checked only after InitializeComponent has built the XAML element tree
            // they are looked up on.
            ResourceManager.CheckResources(this);
        }
    }
}
