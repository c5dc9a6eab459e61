using System.CodeDom.Compiler;
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaction logic for DiagOverviewView.xaml.
    /// </summary>
    public partial class DiagOverviewView
    {
        #region Construction

        /// <summary>
        /// Constructor of the DiagOverviewView class.
        /// </summary>
        public DiagOverviewView()
        {
            InitializeComponent();
            // Called after InitializeComponent, so the XAML-defined elements and resources already
            // exist when checked.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
