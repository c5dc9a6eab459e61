namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// The [INFO] section of a backup file (.RMBAK): the device the configuration was read from.
    /// </summary>
    public class BackupFileHeader
    {
        /// <summary>
        /// Gets or sets the name of the protocol ("HART", "FF").
        /// </summary>
        public string Protocol { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the polling address of the device.
        /// </summary>
        public string Address { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the tag of the device.
        /// </summary>
        public string DeviceTag { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the short name of the device type.
        /// </summary>
        public string DeviceType { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the software (GSW) revision of the device ("1D0").
        /// </summary>
        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the revision of the device INI file the UIP used ("1D0").
        /// </summary>
        public string IniVersion { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the (final assembly) serial number of the device.
        /// </summary>
        public string UnitID { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the time the backup was saved, as the file holds it.
        /// </summary>
        public string TimeStamp { get; set; } = string.Empty;
    }
}
