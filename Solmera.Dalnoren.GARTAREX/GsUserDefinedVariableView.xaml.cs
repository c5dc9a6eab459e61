using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Interaction logic for GsUserDefinedVariableView.xaml
	/// </summary>
	public partial class GsUserDefinedVariableView : LocalizableView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GsUserDefinedVariableView" /> class
		/// </summary>
		public GsUserDefinedVariableView()
		{
			// The resource check runs after the XAML content has been loaded.
			InitializeComponent();
			ResourceManager.CheckResources(this);
		}
	}
}
