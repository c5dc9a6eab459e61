namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;
    using Solmera.Dalnoren.Framework;

    /// <summary>
    /// The backup tab of the maintenance page: saves the configuration of the device to a backup file (.RMBAK,
    /// written by the configuration report page) and lists the backups of this device type in the backup folder,
    /// telling whether each holds its values in the units the device uses now.
    /// </summary>
    public class MaintenanceBackupViewModel : DevicePageBase
    {
        #region Constants

        /// <summary>
        /// Pattern of the backup files.
        /// </summary>
        private const string BackupFilePattern = "*.rmbak";

        #endregion

        #region Fields

        private List<MaintenanceBackupFile> backups = new List<MaintenanceBackupFile>();
        private string backupFolder = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceBackupViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">Convenience class that combines the most common tools to access device, framework and settings.</param>
        /// <param name="parentPage">Reference to parent page.</param>
        /// <param name="deviceTypeShortName">The short name of the device type, as the backup files name it ("DeviceType=").</param>
        internal MaintenanceBackupViewModel(UipUiTools uipTools, IPage parentPage, string deviceTypeShortName)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Backup";
            // Null becomes empty, so the device type comparison in FindBackups never receives
            // null.
            this.DeviceTypeShortName = deviceTypeShortName ?? string.Empty;

            this.SaveBackupCommand = new RelayCommand<string>(this.SaveBackupCommandExecute, this.SaveBackupCommandCanExecute);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the internal name of the page.
        /// </summary>
        public override string Name => "Backup";

        /// <summary>
        /// Gets the short name of the device type whose backups are listed.
        /// </summary>
        public string DeviceTypeShortName { get; }

        /// <summary>
        /// Gets the length unit of the device.
        /// </summary>
        public IParameterViewModel LengthUnitParameter { get; internal set; }

        /// <summary>
        /// Gets the volume unit of the device.
        /// </summary>
        public IParameterViewModel VolumeUnitParameter { get; internal set; }

        /// <summary>
        /// Gets the velocity unit of the device.
        /// </summary>
        public IParameterViewModel VelocityUnitParameter { get; internal set; }

        /// <summary>
        /// Gets the temperature unit of the device.
        /// </summary>
        public IParameterViewModel TemperatureUnitParameter { get; internal set; }

        /// <summary>
        /// Gets the folder of the backups (settings).
        /// </summary>
        public string BackupFolder
        {
            get => this.backupFolder;
            private set => this.Set(nameof(this.BackupFolder), ref this.backupFolder, value);
        }

        /// <summary>
        /// Gets the backups of this device type in the backup folder, the newest first.
        /// </summary>
        public List<MaintenanceBackupFile> Backups
        {
            get => this.backups;
            private set => this.Set(nameof(this.Backups), ref this.backups, value);
        }

        /// <summary>
        /// Gets the command that opens the page saving the configuration (and optionally a report) to a backup file.
        /// </summary>
        public ICommand SaveBackupCommand { get; }

        #endregion

        #region Protected methods

        /// <summary>
        /// Reads the unit registers and the backups of the backup folder (runs off the UI thread).
        /// </summary>
        /// <param name="operationCallback">Completion of the operation.</param>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Settings are read again on every refresh, so a changed backup folder is picked up.
            base.RefreshValuesSync(() =>
            {
                string folder = string.Empty;
                // With any other settings type the folder stays empty, which yields an empty list.
                var settings = this.UipTools.Settings as GeneralUipSettings;
                if (settings != null)
                {
                    settings.ReadSettings();
                    folder = settings.BackupReportFolder ?? string.Empty;
                }

                List<MaintenanceBackupFile> found = this.FindBackups(folder);

                // Bound properties are assigned on the UI thread; the file scan above stays off
                // it.
                this.DispatchToUi(() =>
                {
                    this.BackupFolder = folder;
                    this.Backups = found;
                });

                operationCallback?.Invoke();
            });
        }

        #endregion

        #region Private methods

        private List<MaintenanceBackupFile> FindBackups(string folder)
        {
            var found = new List<MaintenanceBackupFile>();
            // An unset or missing folder gives an empty list instead of an error.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return found;
            }

            IEnumerable<string> files;
            try
            {
                // ToList runs the lazy sort inside the try, so the last write times are read here;
                // the newest file comes first.
                files = Directory.GetFiles(folder, BackupFilePattern).OrderByDescending(File.GetLastWriteTime).ToList();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // Only IO and access errors are caught. Any other exception propagates to the
                // caller.
                Logger.Trace(ex, "Listing the backups of '{0}' failed.", folder);
                return found;
            }

            // Unit parameters that are unset or have no Info are left out and never count against
            // a backup. With none left, every backup counts as having device units.
            var units = new[] { this.LengthUnitParameter, this.VolumeUnitParameter, this.VelocityUnitParameter, this.TemperatureUnitParameter }
                .Where(unit => unit?.DeviceParameter?.Info != null)
                .ToList();

            foreach (string file in files)
            {
                var reader = new BackupFileReader(this.UipTools);
                // Unreadable files and backups of other device types are skipped without notice;
                // the type name is compared ignoring case.
                if (!reader.Read(file) || !string.Equals(reader.Header.DeviceType, this.DeviceTypeShortName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                bool hasDeviceUnits = units.All(unit =>
                {
                    // The first backup item with the register's name is used.
                    BackupItem item = reader.Items.FirstOrDefault(i => i.Name == unit.DeviceParameter.Info.Name);
                    object deviceValue = unit.DeviceParameter.Value.DeviceValue;
                    // A unit absent from the backup, or a device value of null, counts as a match.
                    // Values compare as unsigned integers, e.g. backup "3" and device 3 match. A
                    // non-numeric or negative value throws.
                    return item?.Value == null || deviceValue == null
                        || Convert.ToUInt32(item.Value, CultureInfo.InvariantCulture) == Convert.ToUInt32(deviceValue, CultureInfo.InvariantCulture);
                });

                found.Add(new MaintenanceBackupFile(file, reader.Header, hasDeviceUnits));
            }

            return found;
        }

        private bool SaveBackupCommandCanExecute(object param)
        {
            // Disabled while the device communication is busy.
            return !this.IsCommunicationBusy;
        }

        private void SaveBackupCommandExecute(string str)
        {
            // The file itself is written by the configuration report page.
            this.UipTools.Navigation.ExecuteNavigate("ConfigurationReport", true);
        }

        #endregion
    }
}
