namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for the MoreSoftwareRevisionsHartView page view.
    /// </summary>
    public partial class MoreSoftwareRevisionsHartView
    {
        /// <summary>
        /// Initializes a new instance of the MoreSoftwareRevisionsHartView class.
        /// </summary>
        public MoreSoftwareRevisionsHartView()
        {
            this.InitializeComponent();
            // Checks the view's resources once InitializeComponent has built its content.
            ResourceManager.CheckResources(this);
        }
    }
}
