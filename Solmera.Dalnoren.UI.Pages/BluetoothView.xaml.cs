/*
 * Code-behind for the Bluetooth view; it builds the XAML-defined components before handing the
 * view to ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for BluetoothView.xaml
    /// </summary>
    public partial class BluetoothView : LocalizableView
    {
        public BluetoothView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
