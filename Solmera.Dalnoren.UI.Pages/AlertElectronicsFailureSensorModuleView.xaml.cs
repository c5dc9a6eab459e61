/*
 * Code-behind for an alert view that loads its XAML content during construction and then gives the
 * completed view to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertElectronicsFailureSensorModuleView.xaml
    /// </summary>
    public partial class AlertElectronicsFailureSensorModuleView : LocalizableView
    {
        #region Construction and Initialization

        public AlertElectronicsFailureSensorModuleView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Keep this after InitializeComponent; earlier, the view's content would still be
            // empty.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
