/*
 * Code-behind for an alert view: the constructor loads its markup content and afterwards hands the
 * view to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertOtherErrorDeviceStartupView.xaml
    /// </summary>
    public partial class AlertOtherErrorDeviceStartupView : LocalizableView
    {
        #region Construction and Initialization

        public AlertOtherErrorDeviceStartupView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Comes after InitializeComponent, which is what creates the elements being passed.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
