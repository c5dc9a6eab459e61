namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    using Solmera.Dalnoren.Fdi.UI;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls.Dialog;
    using Solmera.Dalnoren.UI.Pages;

    /// <summary>
    /// Interaction logic for UserInterface.xaml
    /// </summary>
    [global::Fdi.Dtm.Ui.UIPActivationClass]
    public partial class UserInterface : UserInterfaceBase
    {
        /// <summary>
        /// Dummy class to force compiler to use System.Object instead of dynamic
        /// </summary>
        private static readonly DummyClass DummyItem = new DummyClass();

        /// <summary>
        /// Initializes a new instance of the UserInterface class
        /// </summary>
        public UserInterface()
        {
            this.InitializeComponent();
            // Runs after the XAML is loaded, so the check sees the resources that
            // InitializeComponent brought in.
            ResourceManager.CheckResources(this);
        }

        /// <summary>
        /// Starts the UIP: the FDI Foundation Fieldbus connection over the host's device access, the GARTAREX device with its
        /// data service and device files, the UIP tools, the navigation and the root page of the mode that
        /// <paramref name="fileName"/> gives (none: the device; a backup file; a history database).
        /// </summary>
        /// <param name="fileName">The file to open, or empty for the device.</param>
        /// <param name="translateCallback">The host's translation callback (not used).</param>
        protected override void Init(string fileName, global::Fdi.Dtm.Ui.TranslateUipEventHandler translateCallback)
        {
            // The mode is decided from the file name first, because the root page and the start
            // below both need it.
            UipMode uipMode = GetUipMode(fileName);
            var rootPage = UipStart.CreateRootPage(this.DeviceAccess, this.CurrentCulture, this.CloseUip, new UiDialogService(this), uipMode);
            // The same mode and file name go to the root page and the start, so both open the same
            // source.
            this.Start(rootPage.UipTools, UipStart.DeviceInformation, uipMode, rootPage, new UserInterfaceView(), fileName, AlertCategoryProvider.ProvideAlertCategory);
        }
    }
}
