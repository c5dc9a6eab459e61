using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertHighUserDefinedView.xaml
    /// </summary>
    public partial class AlertHighUserDefinedView : LocalizableView
    {
        #region Construction and Initialization

        public AlertHighUserDefinedView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Placed after InitializeComponent so the XAML-defined elements already exist when
            // their resources are checked.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
