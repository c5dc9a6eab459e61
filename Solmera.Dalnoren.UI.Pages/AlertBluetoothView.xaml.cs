/*
 * Code-behind for a localizable WPF view that loads its XAML content and then runs
 * ResourceManager.CheckResources on itself.
 */
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
	/// <summary>
	/// Interaction logic for AlertBluetoothView.xaml
	/// </summary>
	public partial class AlertBluetoothView : LocalizableView
	{
	    public AlertBluetoothView()
	    {
	        InitializeComponent();
            ResourceManager.CheckResources(this);
	    }
	}
}
