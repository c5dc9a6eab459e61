namespace Solmera.Dalnoren.GARTAREX
{
	using UI;

	/// <summary>
	/// Interaction logic for RunDeviceCommandView.xaml.
	/// </summary>
	public partial class RunDeviceCommandView : LocalizableView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RunDeviceCommandView"/> class.
		/// </summary>
		public RunDeviceCommandView()
		{
			this.InitializeComponent();
			// Called after InitializeComponent so the loaded XAML elements are present for the
			// check.
			ResourceManager.CheckResources(this);
		}
	}
}
