namespace Solmera.Dalnoren.GARTAREX
{
	using System.Windows;
	using System.Windows.Controls;
	using UI;

	/// <summary>
	/// LevelSetupAdvancedView.xaml class.
	/// </summary>
	public partial class LevelSetupAdvancedView : LocalizableView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LevelSetupAdvancedView"/> class.
		/// </summary>
		public LevelSetupAdvancedView()
		{
			this.InitializeComponent();
			// Must follow InitializeComponent, because the resources are checked on the elements
			// it creates.
			ResourceManager.CheckResources(this);
		}
	}
}
