using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.Database.GARTAREX;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Converters;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Startup page of the configuration mode that opens the history database (.RMDB) of the connected device:
    /// it reads the device's tag, serial number, model code, software revision and operation time, sets the
    /// origin of the MCU time converter, runs the history database manager ("DataManager") on the device's file
    /// (named after its serial number, in the device data folder; a volatile database when the file cannot be
    /// used), writes the database header, optionally converts the XML logs of older versions, and goes on with
    /// the startup.
    /// </summary>
    public class ConfigStartupHistoryDatabaseEagleViewModel : StartupViewModelBase
    {
        /// <summary>
        /// Resolution of the device's operation time (MCU timestamps), in milliseconds.
        /// </summary>
        private const uint McuResolution = 200;

        /// <summary>
        /// Format version of the databases the UIP writes.
        /// </summary>
        private const long DatabaseFormat = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigStartupHistoryDatabaseEagleViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="initInfo">Where the startup goes on.</param>
        public ConfigStartupHistoryDatabaseEagleViewModel(UipUiTools uipTools, IPage parentPage, StartupInitInfo initInfo)
            : base(uipTools, parentPage, initInfo)
        {
        }

        /// <summary>
        /// Gets the name of the page.
        /// </summary>
        public override string Name => NameProvider.StartupDeviceHistoryDatabase;

        /// <summary>
        /// Gets or sets the tag of the device.
        /// </summary>
        public IParameterViewModel TagParameter { get; set; }

        /// <summary>
        /// Gets or sets the (final assembly) serial number of the device, which names its database file.
        /// </summary>
        public IParameterViewModel SerialNumberParameter { get; set; }

        /// <summary>
        /// Gets or sets the model code of the device.
        /// </summary>
        public IParameterViewModel ModelCodeParameter { get; set; }

        /// <summary>
        /// Gets or sets the software (GSW) revision number of the device.
        /// </summary>
        public IParameterViewModel DeviceRevisionParameter { get; set; }

        /// <summary>
        /// Gets or sets the operation time of the device (MCU time), the origin of the time converter.
        /// </summary>
        public IParameterViewModel OperationTimeParameter { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer id written into the database header.
        /// </summary>
        public int ManufacturerId { get; set; }

        /// <summary>
        /// Gets or sets the device type code written into the database header.
        /// </summary>
        public int DeviceType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the XML log files of older versions are converted into the
        /// database.
        /// </summary>
        public bool IsConversionEnabled { get; set; }

        /// <summary>
        /// Reads the parameters, and opens the database.
        /// </summary>
        /// <param name="operationCallback">Called when done.</param>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Communication is unlocked right after the reads, so the database steps below, which
            // can wait on modal messages, run without holding it.
            this.Parameters.ForceRefresh();
            this.UnlockCommunication();

            // On a read error, the time origin and database are skipped and the callback closes
            // the UIP.
            if (!this.HasStatusErrorRead)
            {
                this.SetTimeOrigin();
                this.RunDatabase();
            }

            // Called in both cases so the callback always runs.
            operationCallback?.Invoke();
        }

        /// <summary>
        /// Goes on with the startup, or closes the UIP when the parameters could not be read.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            if (this.HasStatusErrorRead)
            {
                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_CantInitializeRadarMaster"),
                    ResourceManager.FindString("STR_RadarMasterWillBeClosedCheckConnectionAndTryAgainMsg"),
                    ResourceManager.FindString("STR_ErrorReadingCriticalParametersMsg"),
                    MessageButtonPreset.Ok,
                    MessageIcon.Warning);

                this.UipTools.CloseUip();
                return;
            }

            base.RefreshValuesCallback();
        }

        private static string GetText(IParameterViewModel parameter)
        {
            object value = parameter?.DeviceValue;
            // A null value gives empty text. Spaces and trailing NUL padding go: "TANK1\0\0"
            // becomes "TANK1".
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture).Trim().TrimEnd('\0');
        }

        private void SetTimeOrigin()
        {
            IUipTool tool;
            // Without the parameter, its value or the converter tool, the origin stays unset.
            if (this.OperationTimeParameter == null || this.OperationTimeParameter.DeviceValue == null
                || !this.UipTools.CustomTools.TryGetValue("McuTimestampConverter", out tool))
            {
                return;
            }

            var converter = tool as McuTimestampConverterTool;
            if (converter != null)
            {
                IParameterValue value = this.OperationTimeParameter.DeviceParameter.Value;
                // Pairs the device's counter with the time it was read. At 200 ms per tick, a
                // counter of 18000 is one hour of operation.
                converter.SetOrigin(Convert.ToUInt32(value.DeviceValue, CultureInfo.InvariantCulture), value.Timestamp, McuResolution);
            }
        }

        private DbHeader CreateHeader(string serialNumber)
        {
            // The revision as the device files name it: "1.D0" without the point.
            string revision = string.Empty;
            if (this.DeviceRevisionParameter != null && this.DeviceRevisionParameter.DeviceValue != null)
            {
                var converter = new GswRevisionConverter();
                string text = (string)converter.Convert(this.DeviceRevisionParameter.DeviceValue.ToString(), typeof(string), null, CultureInfo.InvariantCulture);
                revision = IniFileInfo.FromConvertedString(text).VersionString;
            }

            return new DbHeader
            {
                ProtocolType = this.UipTools.Device.DeviceInformation.Protocol,
                Manufacturer = this.ManufacturerId,
                DeviceType = this.DeviceType,
                SerialNumber = serialNumber,
                ModelCode = GetText(this.ModelCodeParameter),
                Tag = GetText(this.TagParameter),
                DeviceRevision = revision,
                DbFormat = DatabaseFormat,
            };
        }

        private void RunDatabase()
        {
            IUipTool tool;
            // Without a registered DatabaseManager, the startup goes on with no history database.
            if (!this.UipTools.CustomTools.TryGetValue("DataManager", out tool) || !(tool is DatabaseManager))
            {
                Logger.Trace(TraceLevel.Warning, "No history database manager registered.");
                return;
            }

            var databaseManager = (DatabaseManager)tool;
            bool isOnline = this.UipTools.Connection.IsConnected && this.UipTools.Connection.IsOnline;

            string serialNumber = GetText(this.SerialNumberParameter);
            // Characters not allowed in file names become '_', so "AB/12" gives "AB_12".
            serialNumber = new string(serialNumber.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
            // The header takes the same cleaned serial number that names the file.
            DbHeader header = this.CreateHeader(serialNumber);

            string filePath = null;
            if (string.IsNullOrEmpty(serialNumber))
            {
                Logger.Trace(TraceLevel.Warning, "Final Assembly Serial Number is invalid.");
                this.UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_FinalAssemblyInvalid"),
                    ResourceManager.FindString("STR_FinalAssemblyInvalidMessage"),
                    string.Empty,
                    MessageButtonPreset.Ok,
                    MessageIcon.Warning);
            }
            else
            {
                filePath = this.GetDatabaseFilePath(serialNumber);
            }

            try
            {
                // Without a usable file the trends are kept in a volatile database.
                databaseManager.Run(filePath, isOnline);
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is UnauthorizedAccessException)
            {
                Logger.Trace(ex, "Error while opening the device history database '{0}'.", filePath);
                this.UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_CantAccessDeviceData"),
                    ResourceManager.FindString("STR_CantAccessDeviceDataMessage"),
                    filePath,
                    MessageButtonPreset.Ok,
                    MessageIcon.Warning);
                // Opens the database without a file once the user has been told.
                databaseManager.Run(isOnline);
            }

            // Set on whichever database was opened.
            databaseManager.SetHeader(header);

            if (this.IsConversionEnabled)
            {
                var converter = new XmlFileConverter();
                int count;
                // Looks up the old logs by the cleaned serial number.
                if (converter.IsNeedToConvert(serialNumber, out count))
                {
                    Logger.Trace(TraceLevel.Debug, "{0} XML log files of older versions are converted into the history database.", count);
                    converter.Run(databaseManager);
                }
            }
        }

        /// <summary>
        /// Gives the database file of the device in the device data folder, or null when the folder or the file
        /// cannot be written (the user is told).
        /// </summary>
        /// <param name="serialNumber">The serial number of the device.</param>
        /// <returns>The file path, or null.</returns>
        private string GetDatabaseFilePath(string serialNumber)
        {
            var fileAccess = this.UipTools.FileAccess as IUiFileAccessService;
            string folder = fileAccess != null ? fileAccess.RootDataFolderPath : string.Empty;
            if (string.IsNullOrEmpty(folder))
            {
                return null;
            }

            try
            {
                // Does nothing if the folder exists. A failure is only logged; the access check
                // below decides.
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                Logger.Trace(ex, "Error while creating the device data folder '{0}'.", folder);
            }

            FileCheckState state = this.UipTools.FileAccess.CheckPathForAccessByACL(folder, true);
            if (state != FileCheckState.Ok)
            {
                Logger.Trace(TraceLevel.Warning, "Error while checking device data folder access.");
                this.UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_CantAccessDeviceData"),
                    ResourceManager.FindString("STR_CantAccessDeviceDataMessage"),
                    ResourceManager.FindString("STR_CantAccessDeviceDataDetailsBegin") + " '" + folder + "'. " + ResourceManager.FindString("STR_CantAccessDeviceDataDetailsEnd"),
                    MessageButtonPreset.Ok,
                    MessageIcon.Warning);
                return null;
            }

            string filePath = Path.Combine(folder, serialNumber + ".rmdb");
            state = this.UipTools.FileAccess.CheckPathForAccessByACL(filePath, false);
            // FileNotFound is accepted, so a device with no database yet still gets a path.
            if (state != FileCheckState.Ok && state != FileCheckState.FileNotFound)
            {
                Logger.Trace(TraceLevel.Warning, "Device data file is read only.");
                this.UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_CantSaveDeviceData"),
                    ResourceManager.FindString("STR_CantSaveDeviceDataMessage"),
                    ResourceManager.FindString("STR_CantSaveDeviceDataDetails") + " '" + folder + "'.",
                    MessageButtonPreset.Ok,
                    MessageIcon.Warning);
                // A null path leads Run to the volatile database.
                return null;
            }

            return filePath;
        }
    }
}
