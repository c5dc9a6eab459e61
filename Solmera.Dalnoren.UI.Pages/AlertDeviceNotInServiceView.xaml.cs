/*
 * Code-behind for an alert view whose constructor initializes the markup-defined content and then
 * runs ResourceManager.CheckResources on it.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertDeviceNotInServiceView.xaml
    /// </summary>
    public partial class AlertDeviceNotInServiceView : LocalizableView
    {
        #region Construction and Initialization

        public AlertDeviceNotInServiceView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Must follow InitializeComponent, which creates the elements this check receives.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
