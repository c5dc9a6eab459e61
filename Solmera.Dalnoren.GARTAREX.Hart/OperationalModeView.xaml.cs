namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Implements the OperationalModeView.
    /// </summary>
    public partial class OperationalModeView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OperationalModeView" /> class.
        /// </summary>
        public OperationalModeView()
        {
            // InitializeComponent loads the XAML content and must come before CheckResources is
            // given this view.
            this.InitializeComponent();

            // Check resources - Used only for Windows application.
            // not called for device as resources should be checked on Win4Dev only
            ResourceManager.CheckResources(this);
        }
    }
}
