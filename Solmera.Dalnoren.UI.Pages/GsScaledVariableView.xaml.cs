using System.Windows;
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for GsScaledVariableView.xaml.
    /// </summary>
    public partial class GsScaledVariableView : LocalizableView
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GsScaledVariableView"/> class.
        /// </summary>
        public GsScaledVariableView()
        {
            InitializeComponent();

            // Placed after InitializeComponent so the resource check covers the elements the XAML
            // has just created.
            ResourceManager.CheckResources(this);
        }

        #endregion Constructors
    }
}
