namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for the MoreSoftwareRevisionsFieldbusView page view.
    /// </summary>
    public partial class MoreSoftwareRevisionsFieldbusView
    {
        /// <summary>
        /// Initializes a new instance of the MoreSoftwareRevisionsFieldbusView class.
        /// </summary>
        public MoreSoftwareRevisionsFieldbusView()
        {
            this.InitializeComponent();
            // Checks the view's resources once InitializeComponent has built its content.
            ResourceManager.CheckResources(this);
        }
    }
}
