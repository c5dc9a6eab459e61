/*
 * Code-behind for an alert view; the constructor creates the elements declared in XAML and
 * afterwards passes the whole view to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertDielectricConstantEstimationDegradedView.xaml
    /// </summary>
    public partial class AlertDielectricConstantEstimationDegradedView : LocalizableView
    {
        #region Construction and Initialization

        public AlertDielectricConstantEstimationDegradedView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // The check comes last so every XAML-declared element already exists.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
