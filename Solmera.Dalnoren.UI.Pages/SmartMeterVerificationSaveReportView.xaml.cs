using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
	/// <summary>
	/// Interaction logic for SmartMeterVerificationSaveReportView.xaml
	/// </summary>
	public partial class SmartMeterVerificationSaveReportView : LocalizableView
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the SmartMeterVerificationSaveReportView class.
		/// </summary>
		#pragma warning disable CA2214 // Do not call overridable methods in constructors
		public SmartMeterVerificationSaveReportView()
		{
			this.InitializeComponent();

			// Runs after InitializeComponent so the resource check covers the elements loaded from
			// XAML.
			ResourceManager.CheckResources(this);
		}
		#pragma warning restore CA2214 // Do not call overridable methods in constructors

		#endregion Constructor
	}
}
