namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Interaction logic for UserInterfaceView.xaml
    /// </summary>
    public partial class UserInterfaceView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the UserInterfaceView class
        /// </summary>
        public UserInterfaceView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so the elements loaded from the XAML exist when
            // resources are checked.
            ResourceManager.CheckResources(this);
        }
    }
}
