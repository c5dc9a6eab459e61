using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertConfigErrorSisView.xaml
    /// </summary>
    public partial class AlertConfigErrorSisView : LocalizableView
    {
        #region Construction and Initialization

        public AlertConfigErrorSisView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Must follow InitializeComponent, because the elements declared in the XAML exist
            // only after it has run.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
