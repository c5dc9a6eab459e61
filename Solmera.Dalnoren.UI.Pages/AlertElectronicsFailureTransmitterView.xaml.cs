/*
 * Code-behind for an alert view whose constructor builds the XAML-declared content and then passes
 * the finished view to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertElectronicsFailureTransmitterView.xaml
    /// </summary>
    public partial class AlertElectronicsFailureTransmitterView : LocalizableView
    {
        #region Construction and Initialization

        public AlertElectronicsFailureTransmitterView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Called after InitializeComponent so the element tree it receives is complete.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
