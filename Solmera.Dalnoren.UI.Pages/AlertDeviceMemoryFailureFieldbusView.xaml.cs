/*
 * Code-behind for an alert view that builds its markup content in the constructor and then submits
 * the view to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertDeviceMemoryFailureFieldbusView.xaml
    /// </summary>
    public partial class AlertDeviceMemoryFailureFieldbusView : LocalizableView
    {
        #region Construction and Initialization

        public AlertDeviceMemoryFailureFieldbusView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Placed after InitializeComponent so the built element tree is present.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
