/*
 * Code-behind for an alert view: the constructor builds its XAML-defined elements, then hands
 * itself to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertConfigErrorThresholdView.xaml
    /// </summary>
    public partial class AlertConfigErrorThresholdView : LocalizableView
    {
        #region Construction and Initialization

        public AlertConfigErrorThresholdView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // This order matters because the elements exist only after InitializeComponent.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
