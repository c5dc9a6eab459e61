namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Interaction logic for DeviceInformationView.xaml
    /// </summary>
    public partial class DeviceInformationView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the DeviceInformationView class
        /// </summary>
        public DeviceInformationView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so the elements loaded from the XAML exist when
            // resources are checked.
            ResourceManager.CheckResources(this);
        }
    }
}
