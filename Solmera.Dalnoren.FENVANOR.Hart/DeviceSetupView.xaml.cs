namespace Solmera.Dalnoren.FENVANOR.Hart
{
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Code behind for the device setup view.
    /// </summary>
    public partial class DeviceSetupView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSetupView"/> class.
        /// </summary>
        public DeviceSetupView()
        {
            this.InitializeComponent();
            // Resources can be checked only after InitializeComponent has built the XAML elements,
            // so this call must stay second.
            ResourceManager.CheckResources(this);
        }
    }
}
