using System;
using System.Globalization;
using System.IO;
using global::Fdi.DeviceAccess;
using Solmera.Dalnoren.Fdi;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Hart;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// The FENVANOR HART UIP below its view, as <see cref="UserInterface"/> starts it: the FDI HART connection over the
    /// host's device access, the device with its data service, the settings, the UIP tools, the navigation and the
    /// root page of the mode. It touches no WPF type, so that the start runs without the view.
    /// </summary>
    public static class UipStart
    {
        /// <summary>
        /// Gets the device the UIP is made for.
        /// </summary>
        public static FieldDeviceInfo DeviceInformation
        {
            // A new instance is built on every get. The version is this assembly's version, so the
            // info follows the built UIP.
            get { return new SolmeraFieldDeviceInfo(ProtocolType.Hart, 0x26, 0x93, 1, "1B0", typeof(UipStart).Assembly.GetName().Version.ToString()); }
        }

        /// <summary>
        /// Creates the UIP's tools and its root page.
        /// </summary>
        /// <param name="deviceAccess">The host's device access.</param>
        /// <param name="currentCulture">The culture the host asked for.</param>
        /// <param name="closeUip">Asks the host to close the UIP.</param>
        /// <param name="dialog">The dialog service.</param>
        /// <param name="uipMode">The mode: the device, a backup file or a history database.</param>
        /// <returns>The root page, holding the UIP tools.</returns>
        public static UserInterfaceViewModel CreateRootPage(IDeviceAccess deviceAccess, CultureInfo currentCulture, CloseUipHandler closeUip, IUiDialogService dialog, UipMode uipMode)
        {
            var assembly = typeof(UipStart).Assembly;
            // This is the machine-wide common application data folder. It holds Settings.xml and
            // serves as both folders of the file access service.
            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Solmera", "Dalnoren", "FENVANOR.Hart");

            var connection = new FdiHartConnection(deviceAccess);
            // The device and the UIP tools get the same connection instance, so both talk over one
            // link to the host's device access.
            var device = new R3408HartDevice(connection, new R3408DeviceOptions()) { DataService = new SolmeraHartDeviceDataService() };
            var settings = new HartUipSettings(new XmlFileSettingsSource(Path.Combine(dataFolder, "Settings.xml")));
            // Settings are read here, before the tools that carry them are built.
            settings.ReadSettings();

            // The navigation is created new for each start; the root page reaches it only through
            // these tools.
            var uipTools = new UipUiTools(connection, device, assembly, new UiFileAccessService(dataFolder, dataFolder), settings,
                currentCulture, closeUip, new UipNavigation(), dialog, new R3408HartUipUiCommands());
            return new UserInterfaceViewModel(uipTools, uipMode);
        }
    }
}
