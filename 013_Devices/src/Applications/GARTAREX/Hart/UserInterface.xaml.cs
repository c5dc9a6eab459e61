namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System;
    using System.IO;
    using Solmera.Dalnoren.Fdi;
    using Solmera.Dalnoren.Fdi.UI;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.Hart;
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
            ResourceManager.CheckResources(this);
        }

        /// <summary>
        /// Starts the UIP: the FDI HART connection over the host's device access, the GARTAREX device with its
        /// data service and device files, the UIP tools, the navigation and the root page of the mode that
        /// <paramref name="fileName"/> gives (none: the device; a backup file; a history database).
        /// </summary>
        /// <param name="fileName">The file to open, or empty for the device.</param>
        /// <param name="translateCallback">The host's translation callback (not used).</param>
        protected override void Init(string fileName, global::Fdi.Dtm.Ui.TranslateUipEventHandler translateCallback)
        {
            UipMode uipMode = GetUipMode(fileName);
            var assembly = typeof(UserInterface).Assembly;
            var deviceInformation = new SolmeraFieldDeviceInfo(ProtocolType.Hart, 0x26, 0x7A, 1, "1D0", assembly.GetName().Version.ToString());
            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Solmera", "Dalnoren", "GARTAREX.Hart");

            var connection = new FdiHartConnection(this.DeviceAccess);
            var device = new FieldDevice(connection, new R5408DeviceOptions()) { DataService = new SolmeraHartDeviceDataService() };
            var settings = new R5408UipSettings(new XmlFileSettingsSource(Path.Combine(dataFolder, "Settings.xml")));
            settings.ReadSettings();

            var uipTools = new UipUiTools(connection, device, assembly, new UiFileAccessService(dataFolder, dataFolder), settings,
                this.CurrentCulture, this.CloseUip, new UipNavigation(), new UiDialogService(this), new UiCommands());
            this.Start(uipTools, deviceInformation, uipMode, new UserInterfaceViewModel(uipTools, uipMode), new UserInterfaceView(), fileName, AlertCategoryProvider.ProvideAlertCategory);
        }
    }
}
