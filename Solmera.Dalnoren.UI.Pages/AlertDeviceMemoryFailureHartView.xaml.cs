/*
 * Code-behind for an alert view; construction loads the XAML content first and only then calls
 * ResourceManager.CheckResources on the view.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertDeviceMemoryFailureHartView.xaml
    /// </summary>
    public partial class AlertDeviceMemoryFailureHartView : LocalizableView
    {
        #region Construction and Initialization

        public AlertDeviceMemoryFailureHartView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Before InitializeComponent the view would have no XAML elements to check.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
