using System.Windows;
using UI = Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Interaction logic for AlertSetupHighUserDefinedView.xaml
	/// </summary>
    public partial class AlertSetupHighUserDefinedView : UI.LocalizableView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AlertSetupHighUserDefinedView"/> class.
		/// </summary>
		public AlertSetupHighUserDefinedView()
		{
			InitializeComponent();
			// Runs after InitializeComponent, so the content defined in XAML exists when this
			// view's resources are checked.
			UI.ResourceManager.CheckResources(this);
		}
	}
}
