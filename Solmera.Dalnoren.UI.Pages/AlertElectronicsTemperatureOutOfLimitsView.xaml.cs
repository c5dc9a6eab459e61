/*
 * Code-behind for an alert view; the constructor loads the markup-defined elements and then hands
 * the view to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertElectronicsTemperatureOutOfLimitsView.xaml
    /// </summary>
    public partial class AlertElectronicsTemperatureOutOfLimitsView : LocalizableView
    {
        #region Construction and Initialization

        public AlertElectronicsTemperatureOutOfLimitsView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Must stay after InitializeComponent, because only then does the view hold its XAML
            // content.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
