namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// The names of the startup pages of the pages assembly: each is the page's <see cref="IPage.Name"/> and
    /// the key of its page map entry in the UIPs' navigations.
    /// </summary>
    public static class NameProvider
    {
        /// <summary>
        /// The startup page that reads and applies the UIP settings.
        /// </summary>
        public const string StartupRefreshSettings = "StartupRefreshSettings";

        /// <summary>
        /// The startup page that checks the connected device against the UIP and loads the device files of its revision.
        /// </summary>
        public const string StartupDeviceCheck = "StartupDeviceCheck";

        /// <summary>
        /// The startup page that reads the parameters the UIP cannot work without.
        /// </summary>
        public const string StartupReadCriticalParameters = "StartupReadCriticalParameters";

        /// <summary>
        /// The startup page that puts the status bar on the root page.
        /// </summary>
        public const string StartupStatusBar = "StartupStatusBar";

        /// <summary>
        /// The startup page that opens the history database of the device.
        /// </summary>
        public const string StartupDeviceHistoryDatabase = "StartupDeviceHistoryDatabase";

        /// <summary>
        /// The startup page of the backup file mode that checks the backup file against the UIP.
        /// </summary>
        public const string DiagBackupStartupDeviceCheck = "DiagBackupStartupDeviceCheck";

        /// <summary>
        /// The startup page of the backup file mode that loads the parameters of the backup file.
        /// </summary>
        public const string DiagBackupStartupDeviceLoad = "DiagBackupStartupDeviceLoad";
    }
}
