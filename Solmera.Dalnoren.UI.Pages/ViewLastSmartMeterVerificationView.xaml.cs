namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for ViewLastSmartMeterVerificationView.xaml.
    /// </summary>
    public partial class ViewLastSmartMeterVerificationView : LocalizableView
    {
        /// <summary>
        /// Creates a view for the <see cref="ViewLastSmartMeterVerificationViewModel"/> model.
        /// </summary>
        public ViewLastSmartMeterVerificationView()
        {
            // Resources are checked only after InitializeComponent has built the XAML element
            // tree.
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
