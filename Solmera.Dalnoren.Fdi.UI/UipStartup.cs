using System;
using System.IO;
using Solmera.Dalnoren.Database.GARTAREX;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.Fdi.UI
{
    /// <summary>
    /// The start of a UIP below its view (<see cref="UserInterfaceBase"/> runs it; it touches no WPF type): the shared
    /// tools, the connection, the device files and the first page of the mode.
    /// </summary>
    public static class UipStartup
    {
        /// <summary>
        /// Registers and starts the shared tools, connects to the device (the device mode) and loads the device files,
        /// from the UIP's device folder first, else from the UIP assembly.
        /// </summary>
        /// <param name="uipTools">The UIP's tools.</param>
        /// <param name="deviceInformation">The device the UIP is made for.</param>
        /// <param name="uipMode">The mode: the device, a backup file or a history database.</param>
        /// <param name="connect">Whether there is a device to connect to.</param>
        /// <param name="fileName">The file to open, or empty for the device.</param>
        /// <param name="provideAlertCategory">The category of each alert of the UIP's device, for the history database.</param>
        /// <returns>The path of the first page to navigate to.</returns>
        public static string Start(UipUiTools uipTools, FieldDeviceInfo deviceInformation, UipMode uipMode, bool connect, string fileName, Func<uint, int> provideAlertCategory)
        {
            // The tools the pages share: the device's time base and the history database

            var timeConverter = new McuTimestampConverterTool();
            // One converter instance goes to both the tool map and the database manager, so both
            // use the same time base. The indexer replaces any tool already under these keys.
            uipTools.CustomTools["McuTimestampConverter"] = timeConverter;
            uipTools.CustomTools["DataManager"] = new DatabaseManager(timeConverter, provideAlertCategory);
            // Every tool is initialised once both are registered, including tools added before
            // this call.
            foreach (var tool in uipTools.CustomTools.Values)
            {
                tool.Init(uipTools);
            }

            // A device is connected and loaded; a file is read by the startup pages of its mode

            if (uipMode == UipMode.Standard && connect)
            {
                // Only the standard mode with host device access connects. File modes never
                // connect here.
                uipTools.Connection.Connect();
            }

            // Device files are looked up as embedded resources under "<assembly
            // name>.DeviceFiles." and in the device folder. The folder path gets a trailing
            // separator.
            var deviceInitInfo = new FieldDeviceInitInfo(
                uipTools.DeviceAssembly.GetName().Name + ".DeviceFiles.",
                uipTools.FileAccess.DeviceFolderPath + Path.DirectorySeparatorChar);
            uipTools.Device.InternalDeviceLocation = deviceInitInfo.InternalDeviceLocation;
            uipTools.Device.ExternalDeviceLocation = deviceInitInfo.ExternalDeviceLocation;
            // Both locations are set first, so the load can use them.
            uipTools.Device.LoadDeviceInfo(deviceInformation, uipTools.DeviceAssembly);

            if (uipMode == UipMode.Diagnostics)
            {
                // The page name and the file name are joined with a backslash. For example,
                // "a.RMBAK" gives "DiagBackupStartupDeviceCheck\a.RMBAK".
                return "DiagBackupStartupDeviceCheck\\" + fileName;
            }

            if (uipMode == UipMode.ParticularDiagnostics)
            {
                return "DiagEchoCurveStartupDeviceCheck\\" + fileName;
            }

            // The standard mode starts here whether or not a device was connected.
            return "StartupRefreshSettings";
        }
    }
}
