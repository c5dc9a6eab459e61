using Solmera.Dalnoren.UI;
using System.Windows;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
	/// <summary>
	/// Interaction logic for ConfigStatusBarView.xaml.
	/// </summary>
	public partial class ConfigStatusBarView : LocalizableView
	{
		/// <summary>
		/// Initializes a new instance of the ConfigStatusBarView class.
		/// </summary>
		public ConfigStatusBarView()
		{
			// InitializeComponent must run first so the XAML-defined strings exist when
			// CheckResources inspects them.
			InitializeComponent();

			// Ensure, that all user-defined strings are defined in resource file
			ResourceManager.CheckResources(this);
		}
	}
}
