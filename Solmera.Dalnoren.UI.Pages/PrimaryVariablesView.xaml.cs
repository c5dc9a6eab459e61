namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for the overview/primaryvariables page view.
    /// </summary>
    public partial class PrimaryVariablesView
    {
        /// <summary>
        /// Initializes a new instance of the PrimaryVariablesView class.
        /// </summary>
        public PrimaryVariablesView()
        {
            this.InitializeComponent();
            // Checks the view's resources once InitializeComponent has built its content.
            ResourceManager.CheckResources(this);
        }
    }
}
