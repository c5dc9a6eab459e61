namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    using System;
    using System.Globalization;
    using System.IO;
    using global::Fdi.DeviceAccess;
    using Solmera.Dalnoren.Fdi;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.Fieldbus;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls.Dialog;

    /// <summary>
    /// The GARTAREX Foundation Fieldbus UIP below its view, as <see cref="UserInterface"/> starts it: the FDI Foundation Fieldbus connection over the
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
            // A new info object is built on every get. Its version string comes from this
            // assembly's version, so it changes with each build of the UIP.
            get { return new SolmeraFieldDeviceInfo(ProtocolType.Fieldbus, 0x1151, 0x5408, 1, "1D0", typeof(UipStart).Assembly.GetName().Version.ToString()); }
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
            // The settings file and the file access service share this one folder under the
            // all-users application data, so every user of the machine works with the same files.
            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Solmera", "Dalnoren", "GARTAREX.Fieldbus");

            // The device and the UIP tools share this one connection.
            var connection = new FdiFieldbusConnection(deviceAccess);
            var device = new R5408FieldbusDevice(connection, new R5408DeviceOptions()) { DataService = new SolmeraFieldbusDeviceDataService() };
            var settings = new R5408UipSettings(new XmlFileSettingsSource(Path.Combine(dataFolder, "Settings.xml")));
            // Read here, before the tools are built, so the tools receive settings already loaded
            // from the file.
            settings.ReadSettings();

            var uipTools = new UipUiTools(connection, device, assembly, new UiFileAccessService(dataFolder, dataFolder), settings,
                currentCulture, closeUip, new UipNavigation(), dialog, new R5408FieldbusUipUiCommands());
            return new UserInterfaceViewModel(uipTools, uipMode, false);
        }
    }
}
