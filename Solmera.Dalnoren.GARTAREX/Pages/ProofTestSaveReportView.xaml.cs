using System.Windows;
using System.Windows.Controls;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Interaction logic for ProofTestSaveReportView.xaml
    /// </summary>
    public partial class ProofTestSaveReportView : UI.LocalizableView
    {
        #region Construction and destruction

        /// <summary>
        /// Initializes a new instance of a view object.
        /// </summary>
        public ProofTestSaveReportView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so the resources referenced by the loaded XAML can be
            // checked.
            UI.ResourceManager.CheckResources(this);
        }
        #endregion
    }
}
