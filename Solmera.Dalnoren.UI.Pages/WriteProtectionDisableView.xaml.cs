namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for WriteProtectionDisableView.xaml
    /// </summary>
    public partial class WriteProtectionDisableView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteProtectionDisableView"/> class.
        /// </summary>
        public WriteProtectionDisableView()
        {
            // CheckResources runs after InitializeComponent so that the elements it inspects
            // already exist.
            this.InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
