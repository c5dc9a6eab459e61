namespace Solmera.Dalnoren.UI.Pages
{
	/// <summary>
	/// Interaction logic for PerformSmartMeterVerificationView.xaml: the page that starts a verification and shows its result.
	/// </summary>
	public partial class PerformSmartMeterVerificationView : LocalizableView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PerformSmartMeterVerificationView"/> class.
		/// </summary>
		public PerformSmartMeterVerificationView()
		{
			InitializeComponent();
			// Runs after InitializeComponent, so the elements loaded from XAML exist when their
			// resources are checked.
			ResourceManager.CheckResources(this);
		}
	}
}
