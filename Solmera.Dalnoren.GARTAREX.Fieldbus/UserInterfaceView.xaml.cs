using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    /// <summary>
    /// Interaction logic for UserInterfaceView
    /// </summary>
    public partial class UserInterfaceView
    {
        #region Construtors

        /// <summary>
        /// UserInterfaceView Constructor
        /// </summary>
        public UserInterfaceView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since before that call the XAML-defined content
            // does not exist.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
