using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
	/// <summary>
	/// Interaction logic for AllVariablesView.xaml.
	/// </summary>
	public partial class AllVariablesView : LocalizableView
	{
		/// <summary>
		/// Initializes a new instance of the AllVariablesView class.
		/// </summary>
		public AllVariablesView()
		{
			// InitializeComponent must run first so the XAML-defined strings exist when
			// CheckResources inspects them.
			InitializeComponent();

			// Ensure, that all user-defined strings are defined in resource file
			ResourceManager.CheckResources(this);
		}
	}
}
