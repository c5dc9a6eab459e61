namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for WriteProtectionEnableView.xaml
    /// </summary>
    public partial class WriteProtectionEnableView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteProtectionEnableView"/> class.
        /// </summary>
        public WriteProtectionEnableView()
        {
            // CheckResources runs after InitializeComponent so that the elements it inspects
            // already exist.
            this.InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
