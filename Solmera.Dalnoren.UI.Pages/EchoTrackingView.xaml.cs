/*
 * Code-behind for the echo tracking view. It builds the XAML component tree first, then asks
 * ResourceManager to check the view's resources.
 */
using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for EchoTrackingView.xaml
    /// </summary>
    public partial class EchoTrackingView : LocalizableView
    {
        #region Constructors
        public EchoTrackingView()
        {
            InitializeComponent();

            ResourceManager.CheckResources(this);
        }
        #endregion
    }
}
