/*
 * Code-behind for an alert view whose constructor loads the XAML content and then passes the view
 * to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertConfigErrorStartCodeView.xaml
    /// </summary>
    public partial class AlertConfigErrorStartCodeView : LocalizableView
    {
        #region Construction and Initialization

        public AlertConfigErrorStartCodeView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Runs after InitializeComponent, so the check sees the loaded elements.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
