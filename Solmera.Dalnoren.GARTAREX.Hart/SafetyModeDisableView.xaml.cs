namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Implements the Operational Mode Safety Mode Disable view.
    /// </summary>
    public partial class SafetyModeDisableView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SafetyModeDisableView" /> class.
        /// </summary>
        public SafetyModeDisableView()
        {
            // InitializeComponent loads the XAML content, so it must run before CheckResources
            // receives this view.
            this.InitializeComponent();

            // Check resources - Used only for Windows application.
            // not called for device as resources should be checked on Win4Dev only
            ResourceManager.CheckResources(this);
        }
    }
}
