namespace Solmera.Dalnoren.FENVANOR.Hart
{
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Code behind for the guided setup view.
    /// </summary>
    public partial class GuidedSetupView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GuidedSetupView"/> class.
        /// </summary>
        public GuidedSetupView()
        {
            this.InitializeComponent();
            // Resources can be checked only after InitializeComponent has built the XAML elements,
            // so this call must stay second.
            ResourceManager.CheckResources(this);
        }
    }
}
