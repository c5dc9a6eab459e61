namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows;

    /// <summary>
    /// UpgradeDeviceView provides the user interface for the UpgradeDevice.
    /// </summary>
    public partial class UpgradeDeviceView : LocalizableView
    {
        #region Construction 

        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeDeviceView"/> class.
        /// </summary>
        public UpgradeDeviceView()
        {
            // Components are created first, so the resource dictionaries declared in XAML exist
            // when they are checked below.
            this.InitializeComponent();

            // Check resource dictionaries.
            ResourceManager.CheckResources(this);
        }
        #endregion
    }
}
