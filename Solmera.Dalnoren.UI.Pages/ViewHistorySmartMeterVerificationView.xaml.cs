namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for ViewHistorySmartMeterVerificationView.xaml.
    /// </summary>
    public partial class ViewHistorySmartMeterVerificationView : LocalizableView
    {
        /// <summary>
        /// Creates a view for the <see cref="ViewHistorySmartMeterVerificationViewModel"/> model.
        /// </summary>
        public ViewHistorySmartMeterVerificationView()
        {
            // Resources are checked only after InitializeComponent has built the XAML element
            // tree.
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
