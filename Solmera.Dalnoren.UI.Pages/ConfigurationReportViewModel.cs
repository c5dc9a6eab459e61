namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows.Input;
    using Controls.Dialog;
    using Converters;
    using Solmera.Dalnoren.UI.Converters;
    using Framework;

    /// <summary>
    /// ViewModel for save configuration report page.
    /// </summary>
    public class ConfigurationReportViewModel : DevicePageBase
    {
        /// <summary>Filter extension in save and open dialogs.</summary>
        private const string BackupFilterExtension = "rmbak";

        /// <summary>Backup file extension.</summary>
        private const string BackupFileExtension = ".rmbak";

        /// <summary>Report file extension.</summary>
        private const string ReportFileExtension = ".pdf";

        /// <summary>Indicate that user requested to cancel backup.</summary>
        private bool cancelRequested;

        /// <summary>Indicate if user requested a report.</summary>
        private bool isReportRequested;

        /// <summary>Backup file name without extension.</summary>
        private string fileName;

        /// <summary>Folder path to store backup file.</summary>
        private string fileFolder;

        /// <summary>
        /// Previously confirmed file path with the intention of overwrtiting the file. 
        /// In other words, user approved to use this file path and override it, if it exists.
        /// </summary>
        private string overwriteConfirmedFilePath = string.Empty;

        /// <summary>Backup file full path.</summary>
        private string fullPath;

        /// <summary>Flag first time suggest file name.</summary>
        private bool isFirstTimeFileName;

        /// <summary>Indicate if report parameters translate is pending.</summary>
        private bool needReportParametersTranslate;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationReportViewModel" /> type.
        /// </summary>
        /// <param name="uipTools">UIP Tools object.</param>
        /// <param name="parentPage">Parent page (default is the current device page).</param>
        internal ConfigurationReportViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Set page title.
            this.Label.Reference = "STR_SaveConfiguration";

            // Prepare commands.
            this.StartBackupReportCommand = new RelayCommand<string>(new Action<string>(this.StartBackupReportCommandExecute), new Predicate<object>(this.StartBackupReportCommandCanExecute));
            // Cancel and Browse are given no CanExecute predicate, so they are always enabled.
            this.CancelCommand = new RelayCommand<string>(new Action<string>(this.CancelCommandExecute));
            this.BrowseCommand = new RelayCommand<string>(new Action<string>(this.BrowseCommandExecute));

            // Set IsReport by default.
            this.IsReportRequested = true;

            // An empty history keeps the default title; only a first history entry labelled
            // STR_Configure switches the title to the full report text.
            List<PathElement> history = this.UipTools.Navigation.History;
            if (history.Count > 0 && history[0].Label.Reference == "STR_Configure")
            {
                this.Label.Reference = "STR_PrintSaveFullReport";
            }

            // Flag for the first time we suggest a file name.
            this.isFirstTimeFileName = true;
        }

        // Properties

        /// <summary>
        /// Gets the name of the page.
        /// </summary>
        public override string Name
        {
            get { return "ConfigurationReport"; }
        }

        /// <summary>
        /// Gets the start the backup of configuration command.
        /// </summary>
        public ICommand StartBackupReportCommand { get; private set; }

        /// <summary>
        /// Gets the command that starts the cancelling of backup report process asynchronously.
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Gets the command that starts the browse destination folder for backup file.
        /// </summary>
        public ICommand BrowseCommand { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether report generation is required.
        /// </summary>
        public bool IsReportRequested
        {
            get
            {
                return this.isReportRequested;
            }

            set
            {
                this.Set("IsReportRequested", ref this.isReportRequested, value);
            }
        }

        /// <summary>
        /// Gets or sets backup file name without extension.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.fileName;
            }

            set
            {
                this.Set("FileName", ref this.fileName, value);
            }
        }

        /// <summary>
        /// Gets or sets folder path to store backup file.
        /// </summary>
        public string FileFolder
        {
            get
            {
                return this.fileFolder;
            }

            set
            {
                this.Set("FileFolder", ref this.fileFolder, value);
            }
        }

        /// <summary>
        /// Gets or sets tag parameter view model.
        /// </summary>
        internal IParameterViewModel TagParameter { private get; set; }

        /// <summary>
        /// Gets or sets assembly serial number/ID parameter view model.
        /// </summary>
        internal IParameterViewModel AssemblySerialParameter { private get; set; }

        /// <summary>
        /// Gets or sets configuration report creator object.
        /// </summary>
        internal IConfigurationReportCreator ReportCreator { private get; set; }

        /// <summary>
        /// Gets or sets the name of the hart polling address of the device.
        /// </summary>
        internal string HartPollingAddressRegisterName { private get; set; }

        /// <summary>
        /// Gets or sets the name of the software version number register of the devices.
        /// </summary>
        internal string SoftwareVersionNumberRegisterName { private get; set; }

        /// <summary>Gets a value indicating whether file path is the confirmed path from the user.</summary>
        private bool IsOverwriteConfirmationActual
        {
            // The overwrite confirmation counts only while the current full path is exactly the
            // one chosen in the browse dialog; any change to the folder or name text makes it
            // stale.
            get { return this.fullPath == this.overwriteConfirmedFilePath; }
        }

        // Methods

        /// <summary>
        /// On language changed dynamically translate report 
        /// parameter with known labels and translate it.
        /// </summary>
        public override void Translate()
        {
            // Call the base class Translate function.
            base.Translate();

            // When language change translate report parameters again.
            this.needReportParametersTranslate = true;
        }

        /// <summary>
        /// Handles refresh of dynamic values.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Read parameters with tag and serial as file name.
            string tagString = this.TagParameter.DisplayValueText;
            // These display values form the suggested file name, so TagParameter and
            // AssemblySerialParameter must be set before the first refresh or this throws.
            string serialString = this.AssemblySerialParameter.DisplayValueText;

            // Read date, it will be part of the title.
            string date = this.ReplaceDateSeparator(DateTime.Now.ToShortDateString());
            // Separators are turned into '-' so the date and time can sit in a file name, e.g. a
            // short time of "10:30" becomes "10-30".
            string time = this.ReplaceTimeSeparator(DateTime.Now.ToShortTimeString());

            // Read the parameters online values and create a backup file.
            if (this.isFirstTimeFileName)
            {
                // Only the first refresh suggests a name, so later refreshes keep whatever the
                // user typed; the result has the form tag_#serial_date_time.
                this.FileName = (tagString + "_#" + serialString + "_" + date + "_" + time).ReplaceForbiddenCharsForFileName('_');
                this.isFirstTimeFileName = false;
            }

            GeneralUipSettings settings = (GeneralUipSettings)this.UipTools.Settings;
            // The folder is reloaded from the settings on every refresh, so a folder typed by hand
            // is replaced by the last folder saved from the browse dialog.
            this.FileFolder = settings.BackupReportFolder;

            // If path doesn't exist, use default.
            if (!Directory.Exists(this.FileFolder))
            {
                // The fallback folder is used without checking that it exists;
                // StartBackupReportCommandExecute creates a missing folder.
                this.FileFolder = settings.RestoreFolderPath;
            }

            // Plain concatenation, so the folder must end with a path separator: "C:\Data" and
            // "tag" give "C:\Datatag.rmbak".
            this.fullPath = this.FileFolder + this.FileName + ConfigurationReportViewModel.BackupFileExtension;

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Build a list of all the names of parameters of type <see cref="IRegister"/> registers from all device parameters
        /// and add it to the given collection, excluding transparent mode read-only registers.
        /// </summary>
        /// <param name="allParameters">The list of all device parameters.</param>
        /// <returns>The list of all register names.</returns>
        private static IList<string> GetRegistersNameList(Dictionary<string, IParameter> allParameters)
        {
            // The names keep the enumeration order of the dictionary keys; CreateBackup reads and
            // writes registers in this same order and pairs values with names by index.
            List<string> registerNames = new List<string>();

            foreach (string parameterName in allParameters.Keys)
            {
                IParameter parameter;
                if (allParameters.TryGetValue(parameterName, out parameter))
                {
                    IRegister register = parameter as IRegister;
                    // A register is left out only when every TransparentReadOnly bit is set in its
                    // access flags; parameters that are not registers are always left out.
                    if (parameter != null && register != null && (register.RegisterInfo.Access & RegisterAccess.TransparentReadOnly) != RegisterAccess.TransparentReadOnly)
                    {
                        registerNames.Add(parameterName);
                    }
                }
            }

            return registerNames;
        }

        /// <summary>
        /// Replace different date separator with '-' town separator.
        /// </summary>
        /// <param name="date">The dat string.</param>
        /// <returns>The date with town char separator.</returns>
        private string ReplaceDateSeparator(string date)
        {
            // Every listed character becomes '-', e.g. "01.02.03" becomes "01-02-03".
            char[] dateSeparators = { '/', '\\', '.', '_', ' ' };
            foreach (char c in dateSeparators)
            {
                date = date.Replace(c, '-');
            }

            return date;
        }

        /// <summary>
        /// Replace different time separator with '-' town separator.
        /// </summary>
        /// <param name="time">The time string.</param>
        /// <returns>The date with town char separator.</returns>
        private string ReplaceTimeSeparator(string time)
        {
            // Same as the date, plus ':' which no file name may contain.
            char[] timeSeparators = { ':', '/', '\\', '.', '_', ' ' };
            foreach (char c in timeSeparators)
            {
                time = time.Replace(c, '-');
            }

            return time;
        }

        /// <summary>
        /// Execute the start backup configuration command.
        /// </summary>
        /// <param name="str">The command string.</param>
        private void StartBackupReportCommandExecute(string str)
        {
            // Create full file path.
            this.fullPath = this.FileFolder + this.FileName + ConfigurationReportViewModel.BackupFileExtension;

            // Check for total path allowed.
            if (this.fullPath.Length >= 260)
            {
                // File is too long, show message and exit.
                this.ShowError(
                    "STR_SaveConfigurationFailed",
                    "STR_ConfigReportPathTooLong",
                    this.fullPath);

                return;
            }

            // Set file name, that backup finally happens.
            this.FileName = this.FileName.ReplaceForbiddenCharsForFileName('_');

            // Create full file path.
            this.fullPath = this.FileFolder + this.FileName + ConfigurationReportViewModel.BackupFileExtension;

            // If folder doesn't exist, create it silently.
            if (!Directory.Exists(this.FileFolder))
            {
                // Any failure while creating the folder ends the command with an error message;
                // nothing is written.
                try
                {
                    Directory.CreateDirectory(this.FileFolder);
                }
                catch
                {
                    // Error creating folder, show message and exit.
                    this.ShowError(
                        "STR_SaveConfigurationFailed",
                        "STR_ConfigReportCantCreateFolder",
                        this.FileFolder);

                    return;
                }
            }

            // Check if current selected file path was not approved by confirmation.
            if ((!this.IsOverwriteConfirmationActual && File.Exists(this.fullPath)) ||
                (!this.IsOverwriteConfirmationActual && this.IsReportRequested && File.Exists(this.fullPath.Remove(this.fullPath.Length - ConfigurationReportViewModel.BackupFileExtension.Length, ConfigurationReportViewModel.BackupFileExtension.Length) + ConfigurationReportViewModel.ReportFileExtension)))
            {
                // Ask the user if he wants to overwrite it.
                MessageResult result = this.UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_SaveConfiguration"),
                    ResourceManager.FindString("STR_ConfigReportFileExistMsg"),
                    this.fullPath.Remove(this.fullPath.Length - ConfigurationReportViewModel.BackupFileExtension.Length, ConfigurationReportViewModel.BackupFileExtension.Length),
                    MessageButtonPreset.YesNo,
                    MessageIcon.Question);

                // If user select NO, can't backup, select another file.
                if (result != MessageResult.Yes)
                {
                    // Invalidate the confirmation.
                    this.overwriteConfirmedFilePath = string.Empty;

                    return;
                }
            }

            // Clear previously confirmed file path.
            this.overwriteConfirmedFilePath = string.Empty;

            // Make sure the file we want to save is not in use and there is write persmission.
            if (!this.CheckAccess(this.fullPath))
            {
                return;
            }

            // Check if required we also have to verify that report file is not busy, if we're
            // about to save a report file as well.
            if (this.IsReportRequested)
            {
                // Create report full file path. We check if report exist in order to show
                // specific message.
                string report = this.fullPath.Remove(this.fullPath.Length - ConfigurationReportViewModel.BackupFileExtension.Length, ConfigurationReportViewModel.BackupFileExtension.Length) + ConfigurationReportViewModel.ReportFileExtension;

                // Check if we have to wait to release in use report file, or there is no permission.
                if (!this.CheckAccess(report))
                {
                  return;
                }
            }

            // Show progress.
            this.UipTools.Dialog.Progress.Show(
                ResourceManager.FindString("STR_GeneratingDeviceBackup") + " 0%",
                new CancelProgressCallback(this.CancelBackup));

            // Create a backup on new thread.
            ThreadPool.QueueUserWorkItem(
                delegate(object obj)
                {
                    this.Backup(this.fullPath);
                });
        }

        /// <summary>
        /// Checks if path for writing exists also in case of out of box repair sets of strings and checks if file is in use and 
        /// displays message to the user.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <returns>A value indicating whether access is ok.</returns>
        private bool CheckAccess(string filePath)
        {
            // An existing file has its own ACL checked; for a new file the containing folder is
            // checked and a missing file is not reported as an error.
            string accessControlListFilePath = File.Exists(filePath) ? filePath : Path.GetDirectoryName(filePath);
            bool supressFileNotFound = !File.Exists(filePath);

            switch (this.UipTools.FileAccess.CheckPathForAccessByACL(accessControlListFilePath, supressFileNotFound))
            {
                case FileCheckState.Ok:
                    // A passing ACL check still fails if the file is held open by another process.
                    return this.IsPdfFileOpen(filePath);

                case FileCheckState.FolderNotFound:
                    this.ShowError("STR_SaveConfigurationFailed", "STR_CantSaveFileNotFound",  ResourceManager.FindString("STR_CantSaveFileNotFoundDetails"));
                    return false;

                case FileCheckState.PathNoAccess:
                case FileCheckState.FileNoAccess:
                    this.ShowError("STR_SaveConfigurationFailed", "STR_CantSaveFileNoAccess", ResourceManager.FindString("STR_CantSaveFileNoAccessDetails"));
                    return false;

                case FileCheckState.PathTooLong:
                    this.ShowError("STR_SaveConfigurationFailed", "STR_CantSavePathTooLong", ResourceManager.FindString("STR_CantSavePathTooLongDetails"));
                    return false;

                // Any state not listed above is reported as a busy file.
                default:
                    this.ShowError("STR_SaveConfigurationFailed", "STR_CantSaveConfigFileBusy", ResourceManager.FindString("STR_CantSaveConfigFileBusyDetails"));
                    return false;
            }
        }

        /// <summary>
        /// Checks if the file is not in use.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <returns>A value indicating whether operation is permitted according to accessibility of file.</returns>
        private bool IsPdfFileOpen(string filePath)
        {
            // Despite its name, this returns true when the file is free to use: it does not exist,
            // or it can be opened with FileShare.None.
            FileInfo file = new FileInfo(filePath);

            if (File.Exists(filePath))
            {
                try
                {
                    using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        stream.Close();
                    }
                }
                catch (IOException)
                {
                    this.ShowError("STR_SaveReportFailed", "STR_CantSaveConfigFileBusy", ResourceManager.FindString("STR_CantSaveConfigFileBusyDetails"));

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Check that command to save configuration can be executed.
        /// </summary>
        /// <param name="param">The parameters of the method.</param>
        /// <returns>A value indicating whether command can be executed.</returns>
        private bool StartBackupReportCommandCanExecute(object param)
        {
            // The command is enabled only when both the folder and the name contain non-whitespace
            // text.
            return !string.IsNullOrWhiteSpace(this.FileFolder) && !string.IsNullOrEmpty(this.FileFolder) &&
                !string.IsNullOrWhiteSpace(this.FileName) && !string.IsNullOrEmpty(this.FileName);
        }

        /// <summary>
        /// Execute the cancel command.
        /// </summary>
        /// <param name="str">The command string.</param>
        private void CancelCommandExecute(string str)
        {
            // Go back.
            this.UipTools.Navigation.ExecuteNavigateBack();
        }

        /// <summary>
        /// Execute the browse command.
        /// </summary>
        /// <param name="str">The command string.</param>
        private void BrowseCommandExecute(string str)
        {
            GeneralUipSettings settings = (GeneralUipSettings)this.UipTools.Settings;
            IUiFileAccessService fileAccess = (IUiFileAccessService)this.UipTools.FileAccess;
            MessageResult messageResult;
            // The save dialog opens again each time the user chooses Retry on an error message; a
            // canceled dialog leaves every value unchanged.
            do
            {
                FileDialogResult result = fileAccess.OpenFileSaveDialog(
                    settings.BackupReportFolder,
                    ResourceManager.FindString("STR_RmbakFilesFilter"),
                    ConfigurationReportViewModel.BackupFilterExtension,
                    ResourceManager.FindString("STR_SaveFileDialogTitle"),
                    this.FileName);

                if (result.DialogState == FileDialogState.Canceled)
                {
                    return;
                }

                switch (result.FileState)
                {
                    case FileCheckState.Ok:
                        // The chosen path is recorded as confirmed, so starting the backup with it
                        // does not ask about overwriting; if FolderPath has no trailing separator,
                        // the path rebuilt at start differs and the question is asked again.
                        this.fullPath = result.FileFullPath;
                        this.FileName = Path.GetFileNameWithoutExtension(result.FileFullPath);
                        this.FileFolder = result.FolderPath;

                        // Remember the confirmed selected file path to know if to overwrite the file when backuping.
                        this.overwriteConfirmedFilePath = this.fullPath;

                        // Save last selected folder for next time dialog opens up.
                        settings.BackupReportFolder = this.FileFolder;
                        // The folder is saved in the settings because every refresh reloads
                        // FileFolder from BackupReportFolder; without saving, the next refresh
                        // would undo the choice.
                        settings.DefaultSavePath = result.FolderPath;
                        settings.SaveSettings();

                        return;

                    case FileCheckState.FileNoAccess:
                        // Every error state offers Retry or Cancel; any answer other than Retry
                        // ends the loop.
                        messageResult = this.UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            result.FileFullPath,
                            MessageButtonPreset.RetryCancel,
                            MessageIcon.Error);

                        break;
                    case FileCheckState.FolderNotFound:
                        messageResult = this.UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNotFound"),
                            result.FileFullPath,
                            MessageButtonPreset.RetryCancel,
                            MessageIcon.Error);

                        break;
                    case FileCheckState.PathNoAccess:
                        messageResult = this.UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            result.FileFullPath,
                            MessageButtonPreset.RetryCancel,
                            MessageIcon.Error);

                        break;
                    case FileCheckState.PathTooLong:
                        messageResult = this.UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSavePathTooLong"),
                            result.FileFullPath,
                            MessageButtonPreset.RetryCancel,
                            MessageIcon.Error);

                        break;
                    // Unlisted states show the same no-access text as PathNoAccess.
                    default:
                        messageResult = this.UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            result.FileFullPath,
                            MessageButtonPreset.RetryCancel,
                            MessageIcon.Error);

                        break;
                }
            } while (messageResult == MessageResult.Retry);
        }

        /// <summary>
        /// Cancel backup process.
        /// </summary>
        private void CancelBackup()
        {
            // Mark cancel requested. Don't cancel progress yet, because_general update
            // could not be ready yet and fill in the text we change.
            this.cancelRequested = true;

            // Update text only.
            this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_CancellingMsg"));
        }

        /// <summary>
        /// Backup all registers.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        private void Backup(string filePath)
        {
            // Backup configuration and check everything is fine.
            // If it's ok, create a report.
            if (this.CreateBackup(filePath) && !this.cancelRequested)
            {
                // Report could be said valid also if user didn't ask for it.
                bool isReportOk = true;
                // Both flags start true so that a backup without a report counts as fully
                // successful.
                bool saveReportOk = true;
                if (this.IsReportRequested)
                {
                    // Create a report.
                    this.CreateReport();

                    // Check if report generation succeeded.
                    isReportOk = this.ReportCreator.ExecutionOk;

                    // Check if it was possible to save the report file.
                    saveReportOk = this.ReportCreator.SaveReportOk;
                }

                // Clear should be safe, because all other text is changed by backup/reporter.
                this.UipTools.Dialog.Progress.UpdateText(string.Empty);

                // Hide progress with OK message according if user canceled also or not.
                this.UipTools.Dialog.Progress.Hide(!this.cancelRequested & isReportOk, 2000);

                // Check if the report did not succeed to save the file, which means in use.
                if (!saveReportOk)
                {
                    // Show PDF file saving error.
                    this.ShowError(
                        "STR_SaveConfigReportFailed",
                        "STR_CantSaveFileBusy",
                        this.fullPath.Remove(this.fullPath.Length - ConfigurationReportViewModel.BackupFileExtension.Length, ConfigurationReportViewModel.BackupFileExtension.Length) + ConfigurationReportViewModel.ReportFileExtension);
                }
                else
                {
                    // If backup went wrong, embed the actually report error message.
                    if (!isReportOk)
                    {
                        this.ShowError(
                            "STR_SaveConfigReportFailed",
                            "STR_SaveConfigurationReportFailed",
                            string.Empty);
                    }
                    else
                    {
                        // All went well, go back after some time to show the process finished.
                        if (!this.cancelRequested)
                        {
                            // The wait matches the 2000 ms the progress dialog stays visible
                            // before the page goes back; after a cancel it goes back at once.
                            Thread.Sleep(2000);
                        }

                        // Go back.
                        this.UipTools.Navigation.ExecuteNavigateBack();
                    }
                }
            }
        }

        /// <summary>
        /// Show error message.
        /// </summary>
        /// <param name="title">The title label reference.</param>
        /// <param name="message">The message label reference.</param>
        /// <param name="details">The details string.</param>
        private void ShowError(string title, string message, string details)
        {
            this.UipTools.Dialog.Message.ShowModal(
                ResourceManager.FindString(title),
                ResourceManager.FindString(message),
                details,
                MessageButtonPreset.OK,
                MessageIcon.Error);
        }

        /// <summary>
        /// Create a backup file with all registers.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>A value indicating whether backup was made with no fail.</returns>
        private bool CreateBackup(string filePath)
        {
            // Indicate that backup succeed.
            bool isSucceed = true;

            // Store active and future setted HART polling addresses.
            string activeHartPollingAddress = string.Empty;
            // For HART the tag is taken from the register read below; for other protocols the tag
            // display text is used and the address stays empty.
            string futureHartPollingAddress = this.UipTools.Device.DeviceInformation.Protocol == ProtocolType.Hart ? string.Empty : this.TagParameter.DisplayValueText;

            // Indicate assembly/serial value.
            string assemblyValue = string.Empty;

            // Store software version string (in IMC file format).
            string softwareVersion = string.Empty;

            // Read all device parameters.
            Dictionary<string, IParameter> allParameters = this.UipTools.Device.GetAllParameters();

            // Set cancel flag to false to be able to detect if it was requested.
            this.cancelRequested = false;

            // Get all registers but exclude transparent mode read-only registers.
            IList<string> registersNames = GetRegistersNameList(allParameters);

            // Actual register values.
            List<string> registerValues = new List<string>();

            // Flag to exit when register reading fails.
            bool hadErrors = false;

            // Loop in all registers and read them. Note that we can't read all together
            // because of queue limitation.
            for (int index = 0; index < registersNames.Count && !this.cancelRequested && !hadErrors; /* Done in the loop */)
            {
                // Prepare the names of the registers to read in the next transaction.
                List<string> registersToRead = new List<string>();
                // At most 90 registers are read per transaction; 200 registers are read as 90, 90
                // and 20.
                int noOfRegisters = registersNames.Count - index >= 90
                    ? 90
                    : registersNames.Count - index;
                for (int iteration = 0; iteration < noOfRegisters; iteration++)
                {
                    registersToRead.Add(registersNames[index + iteration]);
                }

                // Read the register(s) options.
                IAsyncResult ar = this.UipTools.Device.BeginReadParameters(registersToRead, QueuePriority.Medium, null, null);
                // EndReadParameters waits for the batch, and the loop below pairs result i with
                // registersToRead[i].
                List<ReadResult> registers = this.UipTools.Device.EndReadParameters(ar);

                // Go over the registers read in the transaction.
                for (int i = 0; i < noOfRegisters; i++)
                {
                    // Check that register read was successful and value is not null.
                    if (registers[i].Value == null || registers[i].Status != ReadStatus.Ok)
                    {
                        // Indicate that we can't backup, exit loop.
                        hadErrors = true;
                        isSucceed = false;

                        break;
                    }

                    // Check if parameter option type is double.
                    if (registers[i].Value is double)
                    {
                        // Read the value and round it to match length restriction in registers.
                        double value;
                        // The double is parsed back from its own string form, rounded to 6
                        // decimals and written with '.' as the decimal separator, e.g. 1.23456789
                        // becomes "1.234568".
                        double.TryParse(registers[i].Value.ToString(), out value);
                        value = Math.Round(value, 6);
                        registerValues.Add(value.ToString(CultureInfo.InvariantCulture));
                    }
                    else if (registers[i].Value is DateTime)
                    {
                        // Write date in day/month/year format.
                        registerValues.Add(((DateTime)registers[i].Value).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
                    }
                    else if (registers[i].Value is float)
                    {
                        // Write float with invariant culture always.
                        registerValues.Add(((float)registers[i].Value).ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        // Convert value to string (should cover bool and string only).
                        registerValues.Add(registers[i].Value.ToString());
                    }

                    // For the HART, we will need to write back the active polling address and the tag.
                    if (this.UipTools.Device.DeviceInformation.Protocol == ProtocolType.Hart)
                    {
                        // Store the active polling address and the tag that we will need back
                        // after the backup is finished.
                        if (registersToRead[i] == this.HartPollingAddressRegisterName)
                        {
                            // The active polling address is written later as Address in the INFO
                            // section.
                            activeHartPollingAddress = registers[i].Value.ToString();
                        }

                        if (registersToRead[i] == this.TagParameter.DeviceParameter.Info.Name)
                        {
                            // This holds the tag value read from the device and is written later
                            // as DeviceTag.
                            futureHartPollingAddress = registers[i].Value.ToString();
                        }
                    }

                    // Store Unit ID and software versions for backup reporting with settings.
                    if (registersToRead[i] == this.AssemblySerialParameter.DeviceParameter.Info.Name)
                    {
                        assemblyValue = registers[i].Value.ToString();
                    }

                    if (registersToRead[i] == this.SoftwareVersionNumberRegisterName)
                    {
                        GswRevisionConverter converter = new GswRevisionConverter();
                        // The raw register value is converted to a revision string before its
                        // version string is taken for the INFO section.
                        string convertedVersion = (string)converter.Convert(registers[i].Value.ToString(), typeof(string), null, null);
                        softwareVersion = IniFileInfo.FromConvertedString(convertedVersion).VersionString;
                    }
                }

                // Move current index.
                int maxProgress = this.IsReportRequested ? 90 : 100;
                // Progress uses the index from before this batch, so it trails by one batch; with
                // 200 registers and a report it shows 0%, 40% and 81%, leaving 90–100% for the
                // report.
                int progress = (int)(((float)index / (float)registersNames.Count) * maxProgress);
                this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_GeneratingDeviceBackup") + " " + progress + "%");

                // Move to next loop batch.
                index += noOfRegisters;
            }

            // If everything went well write file, or remove file otherwise.
            if (isSucceed && !this.cancelRequested)
            {
                TextWriter file = null;

                try
                {
                    // StreamWriter replaces an existing file at this path.
                    file = new StreamWriter(filePath);

                    // Write info section.
                    file.WriteLine("[INFO]");
                    // Protocols other than HART and FF write no Protocol line.
                    switch (this.UipTools.Device.DeviceInformation.Protocol)
                    {
                        case ProtocolType.Hart:
                            file.WriteLine("Protocol=" + ResourceManager.FindString("STR_Hart"));
                            break;
                        case ProtocolType.FF:
                            file.WriteLine("Protocol=" + ResourceManager.FindString("STR_FF"));
                            break;
                    }

                    file.WriteLine("Address=" + activeHartPollingAddress);
                    file.WriteLine("DeviceTag=" + futureHartPollingAddress);
                    DeviceType deviceType = DeviceTypeProvider.GetDeviceType(this.UipTools.Device.DeviceInformation.Protocol, (long)this.UipTools.Device.DeviceInformation.ManufacturerId, (long)this.UipTools.Device.DeviceInformation.DeviceType);
                    file.WriteLine("DeviceType=" + DeviceTypeProvider.GetShortName(deviceType));
                    file.WriteLine("Version=" + IniFileInfo.FromConvertedString(softwareVersion).VersionString);
                    file.WriteLine("IniVersion=" + IniFileInfo.FromConvertedString(this.UipTools.Device.DeviceInformation.GswRevision).VersionString);
                    file.WriteLine("SensorBusConnection=0");
                    file.WriteLine("UnitID=" + assemblyValue);
                    // The time stamp uses the invariant culture so it reads the same whatever the
                    // user's culture.
                    file.WriteLine("Time_Stamp=" + DateTime.Now.ToString(CultureInfo.InvariantCulture));
                    file.WriteLine(string.Empty);

                    // Write registers.
                    file.WriteLine("[HREG]");

                    // Indicate if input registers already start to write.
                    bool inputRegistersStarted = false;

                    // Values were added in name order and any failed read stopped the backup
                    // before this point, so registerValues[i] belongs to registersNames[i].
                    for (int i = 0; i < registerValues.Count; i++)
                    {
                        // Check if input section has yel started.
                        if (!inputRegistersStarted)
                        {
                            // Read the parameter assuming it is registers.
                            IParameter basicParameter;
                            // The [IREG] header is written once, before the first input register;
                            // every register after it lands in that section, so the order must
                            // list holding registers before input registers.
                            allParameters.TryGetValue(registersNames[i], out basicParameter);
                            IRegister parameter = basicParameter as IRegister;

                            // Check if it's an input register.
                            if (parameter != null && parameter.RegisterInfo.RegisterType == RegisterType.Input)
                            {
                                // Write the input register section separator.
                                file.WriteLine(string.Empty);
                                file.WriteLine("[IREG]");

                                inputRegistersStarted = true;
                            }
                        }

                        file.WriteLine(registersNames[i] + "=" + registerValues[i]);
                    }
                }
                catch (Exception backupException)
                {
                    // Indicate backup failure.
                    Logger.Trace(backupException, "Error while saving configuration file.");

                    // Hide progress with fail message, show a generic error message later only if
                    // it happened because of fail and not because of someone's canceling.
                    this.UipTools.Dialog.Progress.Hide(false, 2000);

                    // A cancel still hides the progress dialog as failed but shows no message; an
                    // IOException is reported as a busy file.
                    if (!this.cancelRequested)
                    {
                        if (hadErrors)
                        {
                            this.ShowError(
                                "STR_SaveConfigurationFailed",
                                "STR_SaveConfigurationReadFailed",
                                string.Empty);
                        }
                        else
                        {
                            this.ShowError(
                                "STR_SaveConfigurationFailed",
                                backupException is IOException ? "STR_CantSaveFileBusy" : "STR_ErrorDuringSaveConfig",
                                string.Empty);
                        }
                    }

                    // Returning here skips the error handling below; the file is closed in the
                    // finally block and whatever was written before the failure stays on disk.
                    return false;
                }
                finally
                {
                    // Close the writer.
                    if (file != null)
                    {
                        file.Close();
                    }
                }
            }

            // If backup had errors, or user canceled save.
            if (!isSucceed || this.cancelRequested)
            {
                // Hide progress with error or cancel message.
                this.UipTools.Dialog.Progress.Hide(false, 2000);

                // A read failure shows the read error; a cancel only closes the progress dialog.
                if (!this.cancelRequested)
                {
                    // Show error message.
                    this.ShowError(
                        "STR_SaveConfigurationFailed",
                        hadErrors ? "STR_SaveConfigurationReadFailed" : "STR_ErrorDuringSaveConfig",
                        string.Empty);
                }
            }

            // After a cancel this can still be true, which is why Backup also checks
            // cancelRequested.
            return isSucceed;
        }

        /// <summary>
        /// Create report for the backup we just made.
        /// </summary>
        private void CreateReport()
        {
            // Calculate report parameters (files and backups process is 90%).
            this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_GeneratingConfigurationReport") + " 90%");

            // Create report path.
            string reportPath = this.fullPath.Remove(this.fullPath.Length - ConfigurationReportViewModel.BackupFileExtension.Length, ConfigurationReportViewModel.BackupFileExtension.Length) + ConfigurationReportViewModel.ReportFileExtension;

            // Give some time to report to do its work.
            Thread.Sleep(2000);

            // Check if need to translate report.
            if (this.needReportParametersTranslate)
            {
                ((DevicePageBase)this.ReportCreator).Translate();
            }

            // Start the report generation process.
            this.ReportCreator.StartReport(reportPath);

            // Wait for report completition.
            while (true)
            {
                // Check if user canceled and cancel request needs to be forwarded.
                if (this.cancelRequested)
                {
                    // The cancel is passed to the report creator before leaving, so report
                    // generation is stopped as well.
                    this.ReportCreator.CancelReport();

                    break;
                }

                // Sleep for next examination, In this way we don't flood the communication,
                // also the report calculations are mainly on its own thread.
                Thread.Sleep(30);

                // Examine progress.
                int progress = 90 + (int)(this.ReportCreator.Progress / 10d);
                this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_GeneratingConfigurationReport") + " " + progress + "%");

                // Check if we finished or fail.
                if (!this.ReportCreator.ExecutionOk || this.ReportCreator.Progress >= 100)
                {
                    // Finish process.
                    break;
                }
            }
        }
    }
}
