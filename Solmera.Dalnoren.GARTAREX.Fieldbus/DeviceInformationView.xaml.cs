using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    /// <summary>
    /// Interaction logic for DeviceInformationView
    /// </summary>
    public partial class DeviceInformationView
    {
        #region Construtors
        /// <summary>
        /// DeviceInformationView Constructor
        /// </summary>
        public DeviceInformationView()
        {
            InitializeComponent();
            // Called after InitializeComponent, so the view passed in already holds its XAML-built
            // content.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
