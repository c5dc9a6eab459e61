namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// A backup file (.RMBAK) of the device type listed on the backup tab of the maintenance page.
    /// </summary>
    public class MaintenanceBackupFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceBackupFile"/> class.
        /// </summary>
        /// <param name="filePath">The full path of the file.</param>
        /// <param name="header">The [INFO] section of the file.</param>
        /// <param name="hasDeviceUnits">Whether the unit registers of the file equal the device's.</param>
        public MaintenanceBackupFile(string filePath, BackupFileHeader header, bool hasDeviceUnits)
        {
            this.FilePath = filePath;
            // The extension is dropped, e.g. "Backups\Tank1.rmbak" gives "Tank1".
            this.FileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
            this.Header = header;
            // The caller decides this by comparing each unit register of the backup with the
            // current device value.
            this.HasDeviceUnits = hasDeviceUnits;
        }

        /// <summary>
        /// Gets the full path of the file.
        /// </summary>
        public string FilePath { get; }

        /// <summary>
        /// Gets the file name without extension.
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// Gets the [INFO] section of the file (tag, versions, time stamp).
        /// </summary>
        public BackupFileHeader Header { get; }

        /// <summary>
        /// Gets a value indicating whether the backup holds its lengths, volumes, velocities and temperatures in
        /// the units the device uses now (the values of a backup are in the device units of its time).
        /// </summary>
        public bool HasDeviceUnits { get; }
    }
}
