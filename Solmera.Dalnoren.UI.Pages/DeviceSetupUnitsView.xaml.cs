using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Code behind for the <see cref="DeviceSetupUnitsView"/>.
    /// </summary>
    public partial class DeviceSetupUnitsView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSetupUnitsView"/> class.
        /// </summary>
        public DeviceSetupUnitsView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, so the elements declared in the XAML already exist
            // when their resources are checked.
            ResourceManager.CheckResources(this);
        }
    }
}
