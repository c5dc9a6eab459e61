/*
 * Code-behind for a localizable WPF view. Its constructor loads the XAML content, then passes the
 * finished view to ResourceManager.CheckResources.
 */
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
	/// <summary>
	/// Interaction logic for AlertBluetoothElectronicsErrorView.xaml
	/// </summary>
	public partial class AlertBluetoothElectronicsErrorView : LocalizableView
	{
	    public AlertBluetoothElectronicsErrorView()
	    {
	        InitializeComponent();
            // This call comes after InitializeComponent, so the view it receives already has its
            // XAML elements.
            ResourceManager.CheckResources(this);
	    }
	}
}
