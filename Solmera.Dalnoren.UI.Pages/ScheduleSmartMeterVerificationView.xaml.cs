namespace Solmera.Dalnoren.UI.Pages
{
	/// <summary>
	/// Interaction logic for ScheduleSmartMeterVerificationView.xaml.
	/// </summary>
	public partial class ScheduleSmartMeterVerificationView : LocalizableView
	{
		/// <summary>
		/// Initializes a new instance of the ScheduleSmartMeterVerificationView class.
		/// </summary>
#pragma warning disable CA2214 // Do not call overridable methods in constructors
		public ScheduleSmartMeterVerificationView()
		{
			this.InitializeComponent();

			// Runs after InitializeComponent so the resource check sees the elements the XAML has
			// just created.
			ResourceManager.CheckResources(this);
		}
#pragma warning restore CA2214 // Do not call overridable methods in constructors
	}
}
