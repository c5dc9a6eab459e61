using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Code behind for the <see cref="GsAlarmSaturationView"/>.
    /// </summary>
    public partial class GsAlarmSaturationView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GsAlarmSaturationView"/> class.
        /// </summary>
        public GsAlarmSaturationView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so that the elements loaded from XAML exist when
            // resources are checked.
            ResourceManager.CheckResources(this);
        }
    }
}
