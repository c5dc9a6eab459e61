namespace Solmera.Dalnoren.GARTAREX
{
	using Framework;
	using UI;

	/// <summary>
	/// Warning Screen.
	/// </summary>
	public partial class GsAntennaView : LocalizableView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GsAntennaView"/> class.
		/// </summary>
		public GsAntennaView()
		{
			this.InitializeComponent();
			// Runs after InitializeComponent so the elements loaded from XAML exist when checked.
			ResourceManager.CheckResources(this);
		}
	}
}
