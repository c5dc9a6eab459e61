namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for PerformSmartMeterVerificationView.xaml
    /// </summary>
    public partial class PerformSmartMeterVerificationView : LocalizableView
    {
        public PerformSmartMeterVerificationView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
