namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for DeviceSetupSecurityView.xaml
    /// </summary>
    public partial class DeviceSetupSecurityView : LocalizableView
    {
        /// <inheritdoc />
        public DeviceSetupSecurityView()
        {
            InitializeComponent();
            // Resources are checked after InitializeComponent has created the elements.
            ResourceManager.CheckResources(this);
        }
    }
}
