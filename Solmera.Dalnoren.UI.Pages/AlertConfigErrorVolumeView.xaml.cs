using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertConfigErrorVolumeView.xaml
    /// </summary>
    public partial class AlertConfigErrorVolumeView : LocalizableView
    {
        #region Construction and Initialization

        public AlertConfigErrorVolumeView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Runs after InitializeComponent, since before it the elements declared in the XAML
            // are not created.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
