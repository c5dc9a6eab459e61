using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for RunDeviceCommandView.xaml
    /// </summary>
    public partial class RunDeviceCommandView : LocalizableView
    {
        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="RunDeviceCommandView" /> class.
        /// </summary>
        public RunDeviceCommandView()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the resource check sees the elements the XAML has
            // just created.
            ResourceManager.CheckResources(this);
        }
        #endregion
    }
}
