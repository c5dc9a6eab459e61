/*
 * Code-behind for an alert view whose constructor initializes the XAML-defined content and then
 * passes the view to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertLinearizedVariableOutOfRangeView.xaml
    /// </summary>
    public partial class AlertLinearizedVariableOutOfRangeView : LocalizableView
    {
        #region Construction and Initialization

        public AlertLinearizedVariableOutOfRangeView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Done after InitializeComponent so the loaded elements are there for the check.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
