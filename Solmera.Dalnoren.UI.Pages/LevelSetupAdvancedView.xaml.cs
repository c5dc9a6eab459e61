using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for LevelSetupAdvancedView.xaml
    /// </summary>
    public partial class LevelSetupAdvancedView : LocalizableView
    {
        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LevelSetupAdvancedView" /> class.
        /// </summary>
        public LevelSetupAdvancedView()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the resource check sees the elements the XAML has
            // just created.
            ResourceManager.CheckResources(this);
        }
        #endregion
    }
}
