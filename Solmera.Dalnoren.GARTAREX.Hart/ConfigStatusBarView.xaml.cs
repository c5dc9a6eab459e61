namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Config status bar view.
    /// </summary>
    public partial class ConfigStatusBarView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigStatusBarView"/> class.
        /// </summary>
        public ConfigStatusBarView()
        {
            this.InitializeComponent();
            // This runs after InitializeComponent, so the XAML-defined elements exist when
            // resources are checked.
            ResourceManager.CheckResources(this);
        }
    }
}
