/*
 * Code-behind for a localizable WPF view. Its constructor builds the XAML tree, then hands the
 * view to ResourceManager.CheckResources.
 */
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
	/// <summary>
	/// Interaction logic for AlertBluetoothFirmwareOutOfDateView.xaml
	/// </summary>
	public partial class AlertBluetoothFirmwareOutOfDateView : LocalizableView
	{
	    public AlertBluetoothFirmwareOutOfDateView()
	    {
	        InitializeComponent();
            // The order matters: InitializeComponent must run first so the view's XAML content
            // exists when it is checked.
            ResourceManager.CheckResources(this);
	    }
	}
}
