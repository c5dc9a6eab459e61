/*
 * Exports a chosen time range of trend records from the shared database manager into a new .rmdb
 * database file. It also reports how complete the recorded data is for that range. The range is
 * either a fixed number of hours back from now or a start and end date pair. Every range change
 * disables export and re-runs IsExportAllowed on the thread pool, which queries the trends,
 * estimates the share of expected points present, and sets the enabled flag, the percentage and
 * the no-data icon. Export runs on the thread pool in this order: IsExportPathValid,
 * IsExportAllowed again, an access check, then ExportTimelineData. RefreshValuesCallback needs
 * TagParameter and SerialNumberParameter assigned, and it builds the default name and path that
 * export uses.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;

using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.Framework;

using DbTrend = Solmera.Dalnoren.Database.GARTAREX.Trend;
using DbManager = Solmera.Dalnoren.Database.GARTAREX.DatabaseManager;
using DbHeader = Solmera.Dalnoren.Database.DbHeader;
using RecordType = Solmera.Dalnoren.Database.GARTAREX.RecordType;
using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Pages
{
    public class EchoCurveEagleExportViewModel : DevicePageBase
    {

        #region Private fields

        /// <summary>
        /// Shared database manager taken from the custom tools in the constructor. It supplies
        /// trends, header, log spans, MCU time conversion and synchronization progress. Its two
        /// events are unsubscribed in Dispose.
        /// </summary>
        private readonly DbManager databaseManager;

        private string fileName;

        private string fileFolder;

        /// <summary>
        /// True until the first RefreshValuesCallback builds the default file name, so later
        /// refreshes keep a name the user has typed or picked.
        /// </summary>
        private bool isFirstTimeFileName;

        private bool isExportEnabled;

        private bool isExportWheelVisible;

        /// <summary>
        /// Makes a second Dispose a no-op and stops OnSynchronizationChanged from updating state
        /// after disposal.
        /// </summary>
        private bool disposed;

        private string exportPath = string.Empty;

        /// <summary>
        /// Path the user picked through the save dialog. While it equals exportPath,
        /// IsExportPathValid skips its own overwrite question. ExportSync clears it at the start of
        /// each export, so a second export to the same path asks again.
        /// </summary>
        private string overwriteConfirmedFilePath = string.Empty;

        /// <summary>
        /// TimeSpan.MaxValue selects the start/end date mode; any other value is a span that ends
        /// now. The constructor starts it at one hour.
        /// </summary>
        private TimeSpan exportTimespan = TimeSpan.MaxValue;

        private string downloadPercentage = "0 %";

        private string rangeDownloadPercentage = "... %";

        #endregion Private fields

        #region Public properties

        public override string Name => "EchoCurveExport";

        public IParameterViewModel StartTimeParameter { get; }

        public IParameterViewModel EndTimeParameter { get; }

        /// <summary>
        /// Read without a null check in RefreshValuesCallback, so it must be assigned before the
        /// first refresh; the same holds for SerialNumberParameter.
        /// </summary>
        public IParameterViewModel TagParameter { get; internal set; }

        public IParameterViewModel SerialNumberParameter { get; internal set; }

        public ICommand ExportCommand { get; }

        public ICommand BrowseCommand { get; }

        public ICommand ChangeExportRangeCommand { get; }

        public string ExportPath
        {
            get { return exportPath; }
            internal set { Set(nameof(ExportPath), ref exportPath, value); }
        }

        public string FileName
        {
            get { return fileName; }
            set { Set(nameof(FileName), ref fileName, value); }
        }

        public string FileFolder
        {
            get { return fileFolder; }
            set { Set(nameof(FileFolder), ref fileFolder, value); }
        }

        public TimeSpan ExportTimeSpan
        {
            get { return exportTimespan; }
            set { Set(nameof(ExportTimeSpan), ref exportTimespan, value); }
        }

        public string DownloadPercentage
        {
            get { return downloadPercentage; }
            set { Set(nameof(DownloadPercentage), ref downloadPercentage, value); }
        }

        /// <summary>
        /// Share of the expected data points found in the selected range, floored to a whole
        /// percent and set by IsExportAllowed.
        /// </summary>
        public string RangeDownloadPercentage
        {
            get { return rangeDownloadPercentage; }
            internal set { Set(nameof(RangeDownloadPercentage), ref rangeDownloadPercentage, value); }
        }

        /// <summary>
        /// Written from pool threads, from ExportSync and from the synchronization handler; the
        /// last writer wins.
        /// </summary>
        public bool IsExportEnabled
        {
            get { return isExportEnabled; }
            internal set { Set(nameof(IsExportEnabled), ref isExportEnabled, value); }
        }

        /// <summary>
        /// True only while ValidateIsExportAllowed is evaluating the range.
        /// </summary>
        public bool IsExportWheelVisible
        {
            get { return isExportWheelVisible; }
            set { Set(nameof(IsExportWheelVisible), ref isExportWheelVisible, value); }
        }

        /// <summary>
        /// Shows the no-data state through its secondary quality info, which SetNoDataStatus and
        /// ClearNoDataStatus set and clear.
        /// </summary>
        public IParameterViewModel IncorrectRangeIconParameter { get; }

        /// <summary>
        /// The overwrite question is skipped only while the current path matches the confirmed one
        /// character for character.
        /// </summary>
        private bool IsOverwriteConfirmationActual => exportPath == overwriteConfirmedFilePath;

        #endregion Public properties

        /// <summary>
        /// Builds the two date parameters, the commands and the no-data icon, and subscribes to the
        /// database manager. The "DataManager" entry in the custom tools must be a DbManager, or
        /// the cast throws here.
        /// </summary>
        internal EchoCurveEagleExportViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Export";

            // Both date parameters share this range check; ValidateStartDate and ValidateEndDate
            // narrow it further against each other and against today.
            ValueParameterValidation<DateTime> validation = new ValueParameterValidation<DateTime>(new DateTime(1900, 1, 1), new DateTime(2155, 12, 31), new DateTime(1900, 1, 1));

            IParameter parameter = ParameterFactory.Create("StartDate", ParameterType.DateParameter);
            parameter.Validation.Update(validation);
            StartTimeParameter = new DateParameterViewModel(parameter, ParameterHandling.ReadWrite);
            // Both dates default to today's date at midnight.
            StartTimeParameter.DeviceParameter.Value.SetDeviceValue(DateTime.Now.Date);
            StartTimeParameter.PropertyChanged += StartTimeChanged;
            // The cast exposes ValidateValue; assigning it routes user input through the custom
            // validators below instead of the plain range check.
            ParameterViewModelBase vm = (ParameterViewModelBase)StartTimeParameter;
            vm.ValidateValue = ValidateStartDate;

            parameter = ParameterFactory.Create("EndDate", ParameterType.DateParameter);
            parameter.Validation.Update(validation);
            EndTimeParameter = new DateParameterViewModel(parameter, ParameterHandling.ReadWrite);
            EndTimeParameter.DeviceParameter.Value.SetDeviceValue(DateTime.Now.Date);
            EndTimeParameter.PropertyChanged += EndTimeChanged;
            vm = (ParameterViewModelBase)EndTimeParameter;
            vm.ValidateValue = ValidateEndDate;

            ExportCommand = new RelayCommand<string>(ExportCommandExecute);

            BrowseCommand = new RelayCommand<string>(BrowseCommandExecute);

            ChangeExportRangeCommand = new RelayCommand<string>(ChangeExportRangeCommandExecute);

            isFirstTimeFileName = true;

            // Assigned to the field, not the property, so no change notification is raised during
            // construction.
            exportTimespan = TimeSpan.FromHours(1);

            databaseManager = (DbManager)UipTools.CustomTools["DataManager"];
            // Seeded from the current progress so the page shows a value before the first
            // SynchronizationChanged event.
            downloadPercentage = string.Format("{0} %", databaseManager.SynchronizationPercent);
            databaseManager.SynchronizationChanged += OnSynchronizationChanged;
            // Initialized goes to the same handler, so the percentage and the enabled state are
            // recomputed once the database is ready.
            databaseManager.Initialized += OnSynchronizationChanged;

            // The icon view model sits over a parameter whose device value is a read result with
            // value 0 and status FailedBitError. Only the secondary quality info of that parameter
            // is changed afterwards.
            parameter = ParameterFactory.Create("UnsupportedParameter");
            ReadResult result = new ReadResult("UnsupportedParameter");
            result.SetResult(0u, ReadStatus.FailedBitError, DateTime.Now);
            parameter.Value.SetDeviceValue(result);

            IncorrectRangeIconParameter = new UndefinedParameterViewModel(parameter, ParameterHandling.ReadOnly);
        }

        /// <summary>
        /// Translates the child view models. When the icon currently carries quality text,
        /// SetNoDataStatus runs again so its text and details are looked up again in the current
        /// language.
        /// </summary>
        public override void Translate()
        {
            ((ILocalizable)StartTimeParameter).Translate();

            ((ILocalizable)EndTimeParameter).Translate();

            ((ILocalizable)IncorrectRangeIconParameter).Translate();

            if (!string.IsNullOrEmpty(IncorrectRangeIconParameter.ErrorStatus.Quality.Text))
            {
                SetNoDataStatus();
            }

            base.Translate();
        }

        /// <summary>
        /// Unhooks the handlers from both date parameters and from the long-lived database manager.
        /// Without this, its events would keep referencing this view model and keep calling
        /// OnSynchronizationChanged.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            { return; }

            if (disposing)
            {
                StartTimeParameter.PropertyChanged -= StartTimeChanged;

                EndTimeParameter.PropertyChanged -= EndTimeChanged;

                databaseManager.SynchronizationChanged -= OnSynchronizationChanged;

                databaseManager.Initialized -= OnSynchronizationChanged;
            }
            disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs on each page refresh. It builds the default file name once, re-reads the settings,
        /// picks the folder, rebuilds ExportPath, unlocks the date fields and evaluates export
        /// synchronously.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            string tag = TagParameter.DisplayValueText;

            string sn = SerialNumberParameter.DisplayValueText;

            // Short date and time depend on the current culture. Their separators become '-', for
            // example a short time of "14:30" becomes "14-30".
            string date = ReplaceDateSeparator(DateTime.Now.ToShortDateString());

            string time = ReplaceTimeSeparator(DateTime.Now.ToShortTimeString());

            if (isFirstTimeFileName)
            {
                // The name has the form tag_#serial_date_time. Characters still forbidden in file
                // names, for example from the tag text, are replaced with '_'.
                FileName = StringExtensions.ReplaceForbiddenCharsForFileName($"{tag}_#{sn}_{date}_{time}", '_');

                isFirstTimeFileName = false;
            }

            GeneralUipSettings settings = (GeneralUipSettings)UipTools.Settings;

            // Settings are read again on each refresh, so a save path changed through
            // BrowseCommandExecute is picked up.
            settings.ReadSettings();

            FileFolder = settings.DefaultSavePath;

            // Falls back to RestoreFolderPath when the default save folder does not exist.
            if (!System.IO.Directory.Exists(FileFolder))
            { FileFolder = settings.RestoreFolderPath; }

            // Folder and name are joined by plain concatenation, so the stored folder paths need a
            // trailing directory separator for the name to land inside the folder.
            ExportPath = FileFolder + FileName + ".rmdb";

            StartTimeParameter.DeviceParameter.Access.IsWriteProtected = false;

            EndTimeParameter.DeviceParameter.Access.IsWriteProtected = false;

            ValidateIsExportAllowed();

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Replaces each listed separator character with '-'. For example, a short date written
        /// with dots or slashes comes out as digit groups joined by dashes.
        /// </summary>
        private string ReplaceDateSeparator(string date)
        {
            char[] dateSeparators = { '/', '\\', '.', '_', ' ' };

            foreach (char symbol in dateSeparators)
            { date = date.Replace(symbol, '-'); }

            return date;
        }

        private string ReplaceTimeSeparator(string time)
        {
            // Adds ':' to the date set. A culture whose short time is "2:30 PM" gives "2-30-PM",
            // because the space is replaced as well.
            char[] timeSeparators = { ':', '/', '\\', '.', '_', ' ' };

            foreach (char symbol in timeSeparators)
            { time = time.Replace(symbol, '-'); }

            return time;
        }

        /// <summary>
        /// Reacts only after the start date has passed validation. It then re-checks the end date
        /// and re-evaluates export.
        /// </summary>
        private void StartTimeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ValidatedDisplayValue")
            { return; }

            // ValidateEndDate uses the start date as its lower bound, so the end value is assigned
            // back to itself to put it through its setter again after the start changes.
            EndTimeParameter.DisplayValue = EndTimeParameter.DisplayValue;

            // The button is disabled in one work item and the database query runs in another. This
            // keeps both off the thread that raised the change.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                DisableExportButton();
            }
            );

            ThreadPool.QueueUserWorkItem(obj =>
            {
                ValidateIsExportAllowed();
            }
            );
        }

        /// <summary>
        /// Mirror of StartTimeChanged: ValidateStartDate caps the start at the end date, so the
        /// start value is fed back through its setter.
        /// </summary>
        private void EndTimeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ValidatedDisplayValue")
            { return; }

            StartTimeParameter.DisplayValue = StartTimeParameter.DisplayValue;

            ThreadPool.QueueUserWorkItem(obj =>
            {
                DisableExportButton();
            }
            );

            ThreadPool.QueueUserWorkItem(obj =>
            {
                ValidateIsExportAllowed();
            }
            );
        }

        /// <summary>
        /// Ignores the command argument and runs the whole export on a pool thread. The modal
        /// dialogs and file work inside therefore do not run on the calling thread.
        /// </summary>
        private void ExportCommandExecute(string str)
        {
            ThreadPool.QueueUserWorkItem(obj =>
            {
                ExportSync();
            }
            );
        }

        /// <summary>
        /// Checks the path and overwrite choice, shows progress, recomputes the range and its
        /// trends, checks file access, then writes the file. When the path check fails it returns
        /// before the progress dialog is shown, so there is nothing to hide.
        /// </summary>
        private void ExportSync()
        {
            // check if export allowed
            if (!IsExportPathValid(out string checkedPath, out bool isExportFileExists))
            { return; }

            // reset overwrite flag
            overwriteConfirmedFilePath = string.Empty;

            // The format string receives ExportPath, so the progress text names the target file.
            string textInProgress = string.Format(ResourceManager.FindString("STR_ExportTimelineInProgress"), ExportPath);
            UipTools.Dialog.Progress.Show(textInProgress);

            // Evaluated again here, not taken from the last cached flag, so the trend list
            // exported is fresh for the current moment.
            IsExportEnabled = IsExportAllowed(out uint startMcuTime, out uint endMcuTime, out List<DbTrend> trends);

            if (IsExportEnabled)
            {
                // Checks the existing file or, for a new file, its folder; the second argument is
                // true when the file does not yet exist. Only the Exists state leads to writing.
                switch (UipTools.FileAccess.CheckPathForAccessByACL(checkedPath, !isExportFileExists))
                {
                    case FileCheckState.Exists:
                        ExportTimelineData(trends);
                        break;
                    // A locked target gets the same access-denied texts as an access violation.
                    case FileCheckState.Locked:
                        UipTools.Dialog.Message.ShowModal(
                            //Can't save to file
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            //Can't save to file. Access denied.
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            //Check read/write access permissions to the target directory for file operations.
                            ResourceManager.FindString("STR_CantSaveFileNoAccessDetails"),
                            MessageButtonPreset.Ok,
                            MessageIcon.Error
                        );
                        break;
                    case FileCheckState.FolderNotFound:
                        UipTools.Dialog.Message.ShowModal(
                            //Can't save to file
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            //Can't save to file. Folder not found.
                            ResourceManager.FindString("STR_CantSaveFileNotFound"),
                            //Provide a valid path to create file.
                            ResourceManager.FindString("STR_CantSaveFileNotFoundDetails"),
                            MessageButtonPreset.Ok,
                            MessageIcon.Error
                        );
                        break;
                    case FileCheckState.AccessViolation:
                        UipTools.Dialog.Message.ShowModal(
                            //Can't save to file
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            //Can't save to file. Access denied.
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            //Check read/write access permissions to the target directory for file operations.
                            ResourceManager.FindString("STR_CantSaveFileNoAccessDetails"),
                            MessageButtonPreset.Ok,
                            MessageIcon.Error
                        );
                        break;
                    // Path-length rejection at this stage comes from the access check, separate
                    // from the length check in IsExportPathValid.
                    case FileCheckState.TooLongPath:
                        UipTools.Dialog.Message.ShowModal(
                            //Can't save to file
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            //Insufficient length of a string buffer for a file path destination.
                            ResourceManager.FindString("STR_CantSavePathTooLong"),
                            //Reduce file path length.
                            ResourceManager.FindString("STR_CantSavePathTooLongDetails"),
                            MessageButtonPreset.Ok,
                            MessageIcon.Error
                        );
                        break;
                    // Any other state gets the file-busy texts with an Ok button only, so there is
                    // no retry here.
                    default:
                        UipTools.Dialog.Message.ShowModal(
                            //Can't save to file
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            //Can't save to file. File might be opened by another application.
                            ResourceManager.FindString("STR_CantSaveFileBusy"),
                            //If you want to repeat file writing operation select the action "Try again".
                            ResourceManager.FindString("STR_CantSaveFileBusyDetails"),
                            MessageButtonPreset.Ok,
                            MessageIcon.Error
                        );
                        break;
                }
            }

            UipTools.Dialog.Progress.Hide();
        }

        /// <summary>
        /// Writes a new database at ExportPath through a second DbManager. It uses a copy of the
        /// shared MCU timestamp converter and the same alert category provider, then copies the
        /// header and each trend through their copy constructors. With null or empty trends, only
        /// an empty database is created and success is still reported.
        /// </summary>
        private void ExportTimelineData(List<DbTrend> trends)
        {
            DbManager exportDatabaseManager = null;

            try
            {
                // in case of file exists is not deleted by OpenFileSaveDialog
                if (System.IO.File.Exists(ExportPath))
                {
                    // Run opens the path given to it, so an existing file is removed first to
                    // start a fresh database.
                    System.IO.File.Delete(ExportPath);
                }

                McuTimestampConverterTool mcuTsConverter = new McuTimestampConverterTool((McuTimestampConverterTool)UipTools.CustomTools["McuTimestampConverter"]);

                exportDatabaseManager = new DbManager(mcuTsConverter, databaseManager.ProvideAlertCategory);

                exportDatabaseManager.Init(UipTools);

                // Init must come before Run, and Run must come before SetHeader and
                // SetRawTrendData, because both write to the opened file.
                exportDatabaseManager.Run(ExportPath, false);

                if (trends != null && trends.Count > 0)
                {
                    DbHeader dbHeader = databaseManager.GetHeader();

                    DbHeader newHeader = new DbHeader(dbHeader);

                    exportDatabaseManager.SetHeader(newHeader);

                    List<DbTrend> newTrends = new List<DbTrend>();

                    foreach (DbTrend trend in trends)
                    {
                        DbTrend newTrend = new DbTrend(trend);

                        newTrends.Add(newTrend);
                    }

                    exportDatabaseManager.SetRawTrendData(newTrends);
                }

                // Disposed before the success message, so the file is closed while the user reads
                // it. The finally block disposes again, which also covers exceptions thrown before
                // this point.
                exportDatabaseManager.Dispose();
                // Export complete
                string message = ResourceManager.FindString("STR_ExportTimelineComplete");
                UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_Export"), message, string.Empty, MessageButtonPreset.Ok, MessageIcon.Information);
            }
            catch (System.IO.IOException ex)
            {
                Logger.Trace(ex, "Export error.");

                UipTools.Dialog.Message.ShowModal(
                    //Can't save to file
                    ResourceManager.FindString("STR_CantSaveToFile"),
                    //Can't save to file. File might be opened by another application.
                    ResourceManager.FindString("STR_CantSaveFileBusy"),
                    ExportPath,
                    MessageButtonPreset.Ok,
                    MessageIcon.Error
                );
            }
            catch (UnauthorizedAccessException uaex)
            {
                Logger.Trace(uaex, "Export error.");

                UipTools.Dialog.Message.ShowModal(
                    //Can't save to file
                    ResourceManager.FindString("STR_CantSaveToFile"),
                    //Can't save to file. Access denied.
                    ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                    ExportPath,
                    MessageButtonPreset.Ok,
                    MessageIcon.Error
                );
            }
            catch (System.Security.SecurityException sex)
            {
                Logger.Trace(sex, "Export error.");

                UipTools.Dialog.Message.ShowModal(
                // Can't save to file
                ResourceManager.FindString("STR_CantSaveToFile"),
                //Can't save to file. Access denied.
                ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                ExportPath,
                MessageButtonPreset.Ok,
                MessageIcon.Error
            );
            }
            catch (Exception ex)
            {
                Logger.Trace(ex, "Export error.");
                UipTools.Dialog.Message.ShowModal(
                    //Can't save to file
                    ResourceManager.FindString("STR_CantSaveToFile"),
                    //Can't save to file. Access denied.
                    ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                    ExportPath,
                    MessageButtonPreset.Ok,
                    MessageIcon.Error
                );
            }
            finally
            {
                exportDatabaseManager?.Dispose();
            }
        }

        /// <summary>
        /// Opens the save dialog at the default folder with the current name. Cancel leaves
        /// everything unchanged, Retry on an error message reopens the dialog, and any other choice
        /// ends the loop.
        /// </summary>
        private void BrowseCommandExecute(string str)
        {
            GeneralUipSettings settings = (GeneralUipSettings)UipTools.Settings;

            settings.ReadSettings();

            IUiFileAccessService fileAccess = (IUiFileAccessService)UipTools.FileAccess;

            MessageResult userChoice = MessageResult.None;

            do
            {
                FileDialogResult fileDialogResult = fileAccess.OpenFileSaveDialog(settings.DefaultSavePath, "Radar Master History Timeline data | *.rmdb", "rmdb", null, FileName);

                if (fileDialogResult.DialogState == FileDialogState.Canceled)
                { break; }

                // The state describes the path the user chose in the dialog. Only Exists is
                // accepted; every other state shows an error with Retry and Cancel.
                switch (fileDialogResult.FileState)
                {
                    case FileCheckState.Exists:
                        // ExportSync later rebuilds the path as FileFolder + FileName + ".rmdb".
                        // The confirmation below holds only if that rebuilt string equals this
                        // full path, which needs FolderPath to end with a separator.
                        ExportPath = fileDialogResult.FileFullPath;
                        FileName = System.IO.Path.GetFileNameWithoutExtension(fileDialogResult.FileFullPath);
                        FileFolder = fileDialogResult.FolderPath;
                        overwriteConfirmedFilePath = exportPath;
                        // The chosen folder is saved as the new default, so later refreshes and
                        // dialogs start there.
                        settings.DefaultSavePath = fileDialogResult.FolderPath;
                        settings.SaveSettings();
                        userChoice = MessageResult.Ok;
                        break;
                    case FileCheckState.AccessViolation:
                        userChoice = UipTools.Dialog.Message.ShowModal(
                            //Can't save to file
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            //Can't save to file. Access denied.
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            fileDialogResult.FileFullPath,
                            MessageButtonPreset.RetryCancel,
                            MessageIcon.Error
                        );
                        break;
                    case FileCheckState.FolderNotFound:
                        userChoice = UipTools.Dialog.Message.ShowModal(
                            //Can't save to file
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            //Can't save to file. Folder not found.
                            ResourceManager.FindString("STR_CantSaveFileNotFound"),
                            fileDialogResult.FileFullPath,
                            MessageButtonPreset.RetryCancel,
                            MessageIcon.Error
                        );
                        break;
                    case FileCheckState.Locked:
                        userChoice = UipTools.Dialog.Message.ShowModal(
                            //Can't save to file
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            //Can't save to file. Access denied.
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            fileDialogResult.FileFullPath,
                            MessageButtonPreset.RetryCancel,
                            MessageIcon.Error
                        );
                        break;
                    case FileCheckState.TooLongPath:
                        userChoice = UipTools.Dialog.Message.ShowModal(
                            //Can't save to file
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            //Insufficient length of a string buffer for a file path destination.
                            ResourceManager.FindString("STR_CantSavePathTooLong"),
                            fileDialogResult.FileFullPath,
                            MessageButtonPreset.RetryCancel,
                            MessageIcon.Error
                        );
                        break;
                    default:
                        userChoice = UipTools.Dialog.Message.ShowModal(
                            //Can't save to file
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            //Can't save to file. Access denied.
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            fileDialogResult.FileFullPath,
                            MessageButtonPreset.RetryCancel,
                            MessageIcon.Error
                        );
                        break;
                }
            } while (userChoice == MessageResult.Retry);
        }

        /// <summary>
        /// The argument is a number of hours: "24" gives one day and "0.5" gives thirty minutes,
        /// parsed in the current culture. Any non-numeric text selects the date mode through
        /// TimeSpan.MaxValue. A number beyond TimeSpan's range makes FromHours throw.
        /// </summary>
        private void ChangeExportRangeCommandExecute(string range)
        {
            if (Double.TryParse(range, out double timespanValue))
            {
                ExportTimeSpan = TimeSpan.FromHours(timespanValue);
            }
            else
            {
                ExportTimeSpan = TimeSpan.MaxValue;
            }

            ThreadPool.QueueUserWorkItem(obj =>
            {
                DisableExportButton();
            }
            );

            ThreadPool.QueueUserWorkItem(obj =>
            {
                ValidateIsExportAllowed();
            }
            );
        }

        /// <summary>
        /// Handles both SynchronizationChanged and Initialized. It runs on whichever thread the
        /// database manager raises them, updates the percentage, and re-evaluates export without
        /// showing the busy wheel. The out values are discarded.
        /// </summary>
        private void OnSynchronizationChanged(object sender, EventArgs e)
        {
            if (!disposed)
            {
                DownloadPercentage = string.Format("{0} %", databaseManager.SynchronizationPercent);

                IsExportEnabled = IsExportAllowed(out uint startMcuTime, out uint endMcuTime, out List<DbTrend> trends);
            }
        }

        /// <summary>
        /// Returns the parsed date, or null with error info set on the parameter. Valid dates run
        /// from the shared minimum to now. If the end date lies before today, the start is capped
        /// at the end date instead, so the start can never pass the end.
        /// </summary>
        private object ValidateStartDate(IParameterViewModel parameter, string value)
        {
            object validatedValue = null;
            string message = string.Empty;
            string details = string.Empty;
            ValueParameterValidation<DateTime> validation = (ValueParameterValidation<DateTime>)parameter.ValidationInfo;

            if (string.IsNullOrEmpty(value))
            {
                //Value cannot be empty.
                message = ResourceManager.FindString("STR_ValidationValueCannotBeEmpty");
                //Please enter date value.
                details = ResourceManager.FindString("STR_ValidationEnterDateValue");
                parameter.ErrorStatus.Validation.SetInfo(message, details);
                return validatedValue;
            }

            DateTime maxValue = DateTime.Now;
            // Null-conditional, so when the end parameter or its validated value is missing, the
            // cap stays at now.
            object endValue = EndTimeParameter?.ValidatedDisplayValue;

            if (endValue is DateTime)
            {
                // The boxed value is known to be a DateTime here, so the nullable cast only
                // unboxes it.
                DateTime endDate = ((DateTime?)endValue).Value;
                if (endDate.Date < DateTime.Now.Date)
                { maxValue = endDate; }
            }
            //Value must be between minValue and maxValue.
            details = string.Format(ResourceManager.FindString("STR_ValidationValueBetweenMinAndMax"), validation.MinValue.ToShortDateString(), maxValue.ToShortDateString());

            // Parsing uses the current culture. Bounds are compared on dates only, so the time of
            // day in the input never affects the range check.
            if (DateTime.TryParse(value, out DateTime dateValue))
            {
                if (dateValue.Date < validation.MinValue.Date || dateValue.Date > maxValue.Date)
                {
                    //Value is out of range.
                    message = ResourceManager.FindString("STR_ValidationValueIsOutOfRange");
                    parameter.ErrorStatus.Validation.SetInfo(message, details);
                }
                else
                {
                    validatedValue = dateValue;
                    parameter.ErrorStatus.Validation.ClearInfo();
                }
            }
            else
            {
                //Invalid value value datatype.
                message = ResourceManager.FindString("STR_ValidationValueDataTypeIsInvalid");
                parameter.ErrorStatus.Validation.SetInfo(message, details);
            }

            return validatedValue;
        }

        /// <summary>
        /// Returns the parsed date, or null with error info set. Valid dates run from the start
        /// date, when it is later than the shared minimum, up to today's date. A start of three
        /// days ago therefore allows end dates from that day through today.
        /// </summary>
        private object ValidateEndDate(IParameterViewModel parameter, string value)
        {
            object validatedValue = null;
            string message = string.Empty;
            string details = string.Empty;
            ValueParameterValidation<DateTime> validation = (ValueParameterValidation<DateTime>)parameter.ValidationInfo;

            if (string.IsNullOrEmpty(value))
            {
                //Value cannot be empty.
                message = ResourceManager.FindString("STR_ValidationValueCannotBeEmpty");
                //Please enter date value.
                details = ResourceManager.FindString("STR_ValidationEnterDateValue");
                parameter.ErrorStatus.Validation.SetInfo(message, details);
                return validatedValue;
            }

            DateTime minValue = validation.MinValue;
            // When the start parameter or its validated value is missing, the lower bound stays at
            // the shared minimum.
            object startValue = StartTimeParameter?.ValidatedDisplayValue;

            if (startValue is DateTime)
            {
                DateTime startDate = ((DateTime?)startValue).Value;
                if (startDate.Date > validation.MinValue)
                { minValue = startDate; }
            }
            //Value must be between minValue and maxValue.
            details = string.Format(ResourceManager.FindString("STR_ValidationValueBetweenMinAndMax"), minValue.ToShortDateString(), DateTime.Now.ToShortDateString());

            if (DateTime.TryParse(value, out DateTime dateValue))
            {
                if (dateValue.Date < minValue.Date || dateValue.Date > DateTime.Now.Date)
                {
                    //Value is out of range.
                    message = ResourceManager.FindString("STR_ValidationValueIsOutOfRange");
                    parameter.ErrorStatus.Validation.SetInfo(message, details);
                }
                else
                {
                    validatedValue = dateValue;
                    parameter.ErrorStatus.Validation.ClearInfo();
                }
            }
            else
            {
                //Invalid value value datatype.
                message = ResourceManager.FindString("STR_ValidationValueDataTypeIsInvalid");
                parameter.ErrorStatus.Validation.SetInfo(message, details);
            }

            return validatedValue;
        }

        /// <summary>
        /// Shows the busy wheel for the duration of one evaluation. It is called synchronously from
        /// RefreshValuesCallback and on pool threads after range changes.
        /// </summary>
        private void ValidateIsExportAllowed()
        {
            IsExportWheelVisible = true;

            IsExportEnabled = IsExportAllowed(out uint startMcuTime, out uint endMcuTime, out List<DbTrend> trends);

            IsExportWheelVisible = false;
        }

        /// <summary>
        /// Decides whether export is possible and publishes RangeDownloadPercentage and the no-data
        /// icon as side effects. It splits the trends of the range by record type and counts
        /// expected and missing points separately for the short log and the long log. It allows
        /// export when no more than two points are missing in each log or when over 99.9 % are
        /// present. The outputs are reset first, so every early return leaves zero times and a null
        /// list.
        /// </summary>
        private bool IsExportAllowed(out uint startMcuTime, out uint endMcuTime, out List<DbTrend> trends)
        {
            startMcuTime = 0;

            endMcuTime = 0;

            trends = null;

            // An empty or whitespace path or file name blocks export before any database query.
            if (string.IsNullOrWhiteSpace(ExportPath) | string.IsNullOrEmpty(ExportPath)
                | string.IsNullOrWhiteSpace(fileName) | string.IsNullOrEmpty(fileName))
            { return false; }

            // Date validation errors count only in date mode; in span mode the date fields are
            // ignored.
            if (ExportTimeSpan == TimeSpan.MaxValue)
            {
                if (StartTimeParameter.ErrorStatus.Validation.IsSet || EndTimeParameter.ErrorStatus.Validation.IsSet)
                { return false; }
            }

            if (!IsTimeRangeValid(out startMcuTime, out endMcuTime))
            { return false; }

            trends = databaseManager.GetRawTrendData(startMcuTime, endMcuTime);

            // The slow and fast cycle lists are used only in the final emptiness check.
            var slowCycles = trends.FindAll(t => t.RecordType == RecordType.SlowCycle);

            var lowResCycles = trends.FindAll(t => t.RecordType == RecordType.LowResCycle);

            var gapCycles = trends.FindAll(t => t.RecordType == RecordType.Gap);

            var fastCycles = trends.FindAll(t => t.RecordType == RecordType.FastCycle);


            long shortLogFirstMcuTime = databaseManager.ShortLogInfo.FirstMcuTimestamp;

            long shortLogLastMcuTime = databaseManager.ShortLogInfo.LastMcuTimestamp;

            // The short-log window is the requested range clipped to the first and last short-log
            // timestamps. A non-empty window expects 1400 points.
            long startRangeMcuTime = startMcuTime < shortLogFirstMcuTime ? shortLogFirstMcuTime : startMcuTime;

            long endRangeMcuTime = endMcuTime > shortLogLastMcuTime ? shortLogLastMcuTime : endMcuTime;

            long totalNumPoints = startRangeMcuTime < endRangeMcuTime ? 1400 : 0;

            // Starts fully missing. With no Gap records strictly inside the window, all 1400
            // expected points count as gaps, which stops export unless the window is empty.
            long gapNumPoints = totalNumPoints;


            if (gapCycles != null && gapCycles.Count > 0 && startRangeMcuTime < endRangeMcuTime)
            {
                var currentRangeGapCycles = gapCycles.FindAll(t => t.McuTimestamp > startRangeMcuTime
                                                                && t.McuTimestamp < endRangeMcuTime);

                if (currentRangeGapCycles.Count > 0)
                {
                    // Gap records are assumed to share the interval of the first one found in the
                    // window.
                    long interval = currentRangeGapCycles[0].TimeContextInfo.DataLogInterval;

                    IsTrendHasGaps(currentRangeGapCycles, interval, startRangeMcuTime, endRangeMcuTime, out totalNumPoints, out gapNumPoints);
                }
            }

            long longLogFirstMcuTime = databaseManager.LongLogInfo.FirstMcuTimestamp;

            long longLogLastMcuTime = databaseManager.LongLogInfo.LastMcuTimestamp;

            // The long-log window starts at the first long-log timestamp and ends where the short
            // log begins, so it covers only the period before the short log.
            startRangeMcuTime = startMcuTime < longLogFirstMcuTime ? longLogFirstMcuTime : startMcuTime;

            endRangeMcuTime = endMcuTime > shortLogFirstMcuTime ? shortLogFirstMcuTime : endMcuTime;

            // When the long-log span is all zero, no long-log points are expected.
            bool isLongLogApproximated = databaseManager.LongLogInfo.FirstMcuTimestamp == 0
                                         && databaseManager.LongLogInfo.LastMcuTimestamp == 0;

            long longLogNumPoints = isLongLogApproximated ? 0 : 500;

            long longLogTotalNumPoints = startRangeMcuTime < endRangeMcuTime ? longLogNumPoints : 0;

            long longLogGapNumPoints = longLogTotalNumPoints;


            if (lowResCycles != null && lowResCycles.Count > 0 && startRangeMcuTime < endRangeMcuTime)
            {
                var currentRangeLowResCycles = lowResCycles.FindAll(t => t.McuTimestamp > startRangeMcuTime && t.McuTimestamp < endRangeMcuTime);

                if (currentRangeLowResCycles.Count > 0)
                {
                    // Low-resolution records are spaced by the log interval times its scaling
                    // factor.
                    long interval = currentRangeLowResCycles[0].TimeContextInfo.DataLogInterval
                                    * currentRangeLowResCycles[0].TimeContextInfo.DataLogScaling;

                    IsTrendHasGaps(currentRangeLowResCycles, interval, startRangeMcuTime, endRangeMcuTime, out longLogTotalNumPoints, out longLogGapNumPoints);
                }
            }

            double downloadRangePercents = 100;

            long exportRecords = totalNumPoints + longLogTotalNumPoints;


            // For example, 1400 short-log points with 19 missing and 500 long-log points with none
            // missing give 100 × 1881 / 1900 = 99.0 %. With at most one expected point, the value
            // stays at 100.
            if (exportRecords > 1)
            { downloadRangePercents = 100d * (exportRecords - gapNumPoints - longLogGapNumPoints) / exportRecords; }

            // At most two missing points per log is tolerated. For example, 2 and 1 missing force
            // 100 % regardless of the computed share.
            bool allowable = gapNumPoints <= 2 && longLogGapNumPoints <= 2;

            downloadRangePercents = allowable ? 100 : downloadRangePercents;

            string allowableMsg = string.Empty;

            // Floored, so 99.96 % shows as "99 %" while still passing the 99.9 check below. The
            // suffix is empty, which leaves a trailing space.
            RangeDownloadPercentage = string.Format("{0:0} % {1}", Math.Floor(downloadRangePercents), allowableMsg);

            // FindAll never returns null, so the null-conditionals never skip these checks. With
            // no records of any of the four types, export is refused. The no-data icon is set only
            // when neither log expects any points either.
            if (slowCycles?.Count == 0 && fastCycles?.Count == 0 && gapCycles?.Count == 0 && lowResCycles?.Count == 0)
            {
                if (totalNumPoints > 0 || longLogTotalNumPoints > 0)
                { ClearNoDataStatus(); }
                else
                { SetNoDataStatus(); }

                return false;
            }

            ClearNoDataStatus();

            return downloadRangePercents > 99.9;
        }

        /// <summary>
        /// Builds the final path and validates it, asking the user when needed. The outputs give
        /// ExportSync the access-check target and whether the file already exists. A false result
        /// means a message was already shown or the user declined to overwrite.
        /// </summary>
        private bool IsExportPathValid(out string checkedPath, out bool isExportFileExists)
        {
            checkedPath = string.Empty;
            isExportFileExists = false;
            ExportPath = FileFolder + FileName + ".rmdb";

            // The length is checked before forbidden characters are replaced. For example, a
            // 200-character folder plus a 47-character name plus ".rmdb" reaches 252 and is
            // rejected.
            if (ExportPath.Length >= 252)
            {
                UipTools.Dialog.Message.ShowModal(
                    //Can't save to file
                    ResourceManager.FindString("STR_CantSaveToFile"),
                    //Insufficient length of a string buffer for a file path destination.
                    ResourceManager.FindString("STR_CantSavePathTooLong"),
                    FileFolder + FileName + ".rmdb",
                    MessageButtonPreset.Ok,
                    MessageIcon.Error
                );

                return false;
            }

            // FileName is sanitized in place, so the page shows the name actually used, and the
            // path is rebuilt from it.
            FileName = StringExtensions.ReplaceForbiddenCharsForFileName(FileName, '_');
            ExportPath = FileFolder + FileName + ".rmdb";

            if (!System.IO.Directory.Exists(FileFolder))
            {
                try
                {
                    // Any failure creating the folder, whatever the exception, ends in the same
                    // message and a false result.
                    System.IO.Directory.CreateDirectory(FileFolder);
                }
                catch
                {
                    UipTools.Dialog.Message.ShowModal(
                        //Can't save to file
                        ResourceManager.FindString("STR_CantSaveToFile"),
                        //Not possible to create a folder. Please ensure the correct path is set.
                        ResourceManager.FindString("STR_ExportTimelineCantCreateFolder"),
                        FileFolder,
                        MessageButtonPreset.Ok,
                        MessageIcon.Error
                    );
                    return false;
                }
            }

            // Asks only when the file exists and the path was not already chosen through the save
            // dialog. The shown path drops its last five characters, the ".rmdb" extension.
            if (!IsOverwriteConfirmationActual && System.IO.File.Exists(ExportPath))
            {
                //File exist
                MessageResult overwriteRequest = UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_ExportTimelineFileExist"),
                    //Do you want to replace it?
                    ResourceManager.FindString("STR_ExportTimelineWantReplace"),
                    ExportPath.Remove(ExportPath.Length - 5, 5),
                    MessageButtonPreset.YesNo,
                    MessageIcon.Question
                );

                if (overwriteRequest != MessageResult.Yes)
                {
                    // Declining clears any confirmation, so the next attempt asks again.
                    overwriteConfirmedFilePath = string.Empty;
                    return false;
                }
            }

            isExportFileExists = System.IO.File.Exists(ExportPath);
            // For a new file the folder is the access-check target, since the file itself cannot
            // be checked yet.
            checkedPath = isExportFileExists ? ExportPath : System.IO.Path.GetDirectoryName(ExportPath);

            return true;
        }

        /// <summary>
        /// Turns the selected range into MCU times through the database manager. In date mode the
        /// casts need both validated values to be DateTime; IsExportAllowed checks the validation
        /// errors first in this mode. The range is judged valid on the DateTime values, not on the
        /// converted MCU times.
        /// </summary>
        private bool IsTimeRangeValid(out uint startMcuTime, out uint endMcuTime)
        {
            DateTime startTime;

            DateTime endTime;

            if (ExportTimeSpan == TimeSpan.MaxValue)
            {
                startTime = (DateTime)StartTimeParameter.ValidatedDisplayValue;

                // Adds 86399 seconds, moving the end to the last second of the end day, so a
                // single-day range covers that whole day.
                endTime = ((DateTime)EndTimeParameter.ValidatedDisplayValue).AddSeconds(86399);   // 60 * 60 * 24 - 1
            }
            else
            {
                endTime = DateTime.Now;

                // For example, a one-hour span ending now starts one hour before now.
                startTime = endTime - ExportTimeSpan;
            }

            // Clipping to now means a start and end of today give midnight up to the present
            // moment.
            if (endTime > DateTime.Now)
            { endTime = DateTime.Now; }

            startMcuTime = databaseManager.GetMcuTime(startTime);

            endMcuTime = databaseManager.GetMcuTime(endTime);

            return endTime > startTime;
        }

        /// <summary>
        /// Estimates expected and missing points for records spaced by interval across
        /// startMcuTime–endMcuTime, including points missing before the first record and after the
        /// last one. Callers use only the out values. Example: interval 100, window 0–700, records
        /// at 250, ids 5, 6, 9, last at 450 give 7 points with 4 missing.
        /// </summary>
        private bool IsTrendHasGaps(List<DbTrend> trend, long interval, long startMcuTime, long endMcuTime, out long totalNumPoints, out long gapNumPoints)
        {
            totalNumPoints = 0;

            gapNumPoints = 0;

            if (trend == null || trend.Count == 0)
            { return false; }

            totalNumPoints = 1;

            // Integer arithmetic, so an interval of 15 gives 9. A slot is counted only if its
            // timestamp is more than this margin inside the window.
            long viewLowerBoundary = interval * 6 / 10;    // 60% of interval.

            long nextTimestamp;

            // Walks backward from the first record. With interval 100, first record at 250 and
            // start 0, slot 150 counts because 150 − 60 > 0, and slot 50 stops the loop, so one
            // point is missing.
            for (nextTimestamp = trend[0].McuTimestamp - interval; nextTimestamp - viewLowerBoundary > startMcuTime; nextTimestamp -= interval)
            {
                gapNumPoints++;

                totalNumPoints++;
            }

            for (int i = 1; i < trend.Count; i++)
            {
                // Record ids are taken as one per interval: ids 6 then 9 add 3 points, 2 of them
                // missing. Ids must ascend; a repeated id adds nothing and lowers the gap count by
                // one.
                long gapContinuation = trend[i].RecordId - trend[i - 1].RecordId;

                totalNumPoints += gapContinuation;

                gapNumPoints += gapContinuation - 1;
            }

            // Walks forward from the last record. With last at 450 and end 700, slot 550 counts
            // because 550 + 60 < 700, and slot 650 stops the loop.
            for (nextTimestamp = trend[trend.Count - 1].McuTimestamp + interval; nextTimestamp + viewLowerBoundary < endMcuTime; nextTimestamp += interval)
            {
                gapNumPoints++;

                totalNumPoints++;
            }

            return gapNumPoints > 0;
        }

        /// <summary>
        /// Marks the icon with the no-data text and details in the Error state; Translate calls it
        /// again after a language change.
        /// </summary>
        private void SetNoDataStatus()
        {
            string text = ResourceManager.FindString("STR_NoData");

            string details = ResourceManager.FindString("STR_ThereIsNoDataInSelectedTimeRange");

            IncorrectRangeIconParameter.ErrorStatus.Quality.SetSecondaryInfo(text, details, ErrorDetailsQualityState.Error);
        }

        private void ClearNoDataStatus()
        {
            IncorrectRangeIconParameter.ErrorStatus.Quality.ClearSecondaryInfo();
        }

        /// <summary>
        /// Queued ahead of each re-evaluation, so the button turns off while the database is being
        /// queried.
        /// </summary>
        private void DisableExportButton()
        {
            IsExportEnabled = false;
        }
    }
}
