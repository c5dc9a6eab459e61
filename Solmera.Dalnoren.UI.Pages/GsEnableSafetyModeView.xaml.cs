using System.Windows;
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for GsEnableSafetyModeView.xaml.
    /// </summary>
    public partial class GsEnableSafetyModeView : LocalizableView
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GsEnableSafetyModeView"/> class.
        /// </summary>
        public GsEnableSafetyModeView()
        {
            InitializeComponent();

            // Runs after InitializeComponent so the resource check covers the elements the XAML
            // has just created.
            ResourceManager.CheckResources(this);
        }

        #endregion Constructors
    }
}
