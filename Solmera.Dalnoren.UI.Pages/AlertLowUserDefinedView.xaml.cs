using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertLowUserDefinedView.xaml
    /// </summary>
    public partial class AlertLowUserDefinedView : LocalizableView
    {
        #region Construction and Initialization

        public AlertLowUserDefinedView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Must come after InitializeComponent, because the XAML elements this check inspects
            // are created there.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
