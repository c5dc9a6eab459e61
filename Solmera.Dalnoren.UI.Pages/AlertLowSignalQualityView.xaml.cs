using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertLowSignalQualityView.xaml
    /// </summary>
    public partial class AlertLowSignalQualityView : LocalizableView
    {
        #region Construction and Initialization

        public AlertLowSignalQualityView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Kept after InitializeComponent so that the loaded XAML tree is complete when its
            // resources are checked.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
