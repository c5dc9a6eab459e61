using Fdi.Dtm.Ui;
using Solmera.Dalnoren.Fdi.UI;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Pages;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// Interaction logic for UserInterface.xaml
    /// </summary>
    [UIPActivationClass]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public partial class UserInterface
    {
        private static readonly DummyClass DummyItem = new DummyClass();

        public UserInterface()
        {
            InitializeComponent();

            // This runs after InitializeComponent, so the content loaded from XAML already exists.
            ResourceManager.CheckResources(this);
        }

        /// <summary>
        /// Starts the UIP: the FDI HART connection over the host's device access, the FENVANOR device with its
        /// data service and device files, the UIP tools, the navigation and the root page of the mode that
        /// <paramref name="fileName"/> gives (none: the device; a backup file; a history database).
        /// </summary>
        /// <param name="fileName">The file to open, or empty for the device.</param>
        /// <param name="translateCallback">The host's translation callback (not used).</param>
        protected override void Init(string fileName, TranslateUipEventHandler translateCallback)
        {
            // The mode comes from the file name's extension. An empty name means the connected
            // device.
            UipMode uipMode = GetUipMode(fileName);
            var rootPage = UipStart.CreateRootPage(this.DeviceAccess, this.CurrentCulture, this.CloseUip, new UiDialogService(this), uipMode);
            // The alert categories come from a provider passed as a method group. The translation
            // callback is never passed on.
            this.Start(rootPage.UipTools, UipStart.DeviceInformation, uipMode, rootPage, new UserInterfaceView(), fileName, new AlertInformationProvider().ProvideAlertCategory);
        }
    }
}
