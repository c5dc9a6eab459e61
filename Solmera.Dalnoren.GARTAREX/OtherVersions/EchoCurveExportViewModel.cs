/*
 * Exports logged trend records for a chosen time window into a new database file with the ".rmdb"
 * extension. The constructor registers the tag and serial parameters, creates two date parameters
 * with their own validators, and subscribes to the shared DatabaseManager found under
 * "DataManager" in UipTools.CustomTools. RefreshValuesCallback builds a default file name and
 * path. Date edits, range changes and synchronization events all re-run IsExportAllowed, which
 * reads raw trends for the window, estimates how complete they are by counting gaps, and sets
 * IsExportEnabled and RangeDownloadPercentage. ExportSync runs on the thread pool: it checks the
 * path, asks before overwriting, checks access and lets ExportTimelineData write the header and
 * trends through a second DatabaseManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Threading;
using System.Windows.Input;
using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.Database.GARTAREX;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Device page view model for the export. Its state is shared between the UI thread and thread
    /// pool work items started by the commands and the date handlers.
    /// </summary>
    public class EchoCurveExportViewModel : DevicePageBase
    {
        /// <summary>
        /// The shared database that supplies trends, the header, the synchronization percent and
        /// the log ranges. This class only subscribes to its events and removes those subscriptions
        /// in Dispose; it never disposes the manager itself.
        /// </summary>
        private readonly DatabaseManager databaseManager;

        /// <summary>
        /// Target file path, always built as FileFolder + FileName + ".rmdb" with no separator
        /// inserted, so the folder string must already end with a separator for the file to land
        /// inside that folder.
        /// </summary>
        private string exportPath = string.Empty;
        private string fileName;
        private string fileFolder;
        /// <summary>
        /// Stays true until the first RefreshValuesCallback has generated the default name, so
        /// later refreshes keep whatever name the user typed.
        /// </summary>
        private bool isFirstTimeFileName;
        private bool isExportEnabled;
        private bool isExportWheelVisible;
        private bool disposed;
        /// <summary>
        /// The path the user picked and accepted in the save dialog. While it equals exportPath,
        /// IsExportPathValid skips the replace prompt. ExportSync clears it once the path checks
        /// pass, so a second export to the same file asks again.
        /// </summary>
        private string overwriteConfirmedFilePath = string.Empty;
        /// <summary>
        /// TimeSpan.MaxValue selects custom mode, where the start and end date parameters define
        /// the window. Any other value means a window that ends now. The constructor replaces this
        /// initial value with one hour.
        /// </summary>
        private TimeSpan exportTimespan = TimeSpan.MaxValue;
        /// <summary>
        /// Text of the overall synchronization progress, refreshed from
        /// databaseManager.SynchronizationPercent.
        /// </summary>
        private string downloadPercentage = "0 %";
        /// <summary>
        /// Text showing how complete the data in the selected window is, written by IsExportAllowed
        /// as a whole percent followed by an optional marker.
        /// </summary>
        private string rangeDownloadPercentage = "... %";

        /// <summary>
        /// The order matters. Parameters and date view models exist before their handlers and
        /// validators are attached, and the commands exist before the database subscription, which
        /// can call IsExportAllowed as soon as an event fires.
        /// </summary>
        public EchoCurveExportViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Export";

            // Break parameters
            if (UipTools.Device.DeviceInformation.Protocol == ProtocolType.HCF_HART)
            {
                // Only HART and PROFIBUS devices get a tag parameter. For any other protocol
                // RefreshValuesCallback leaves the tag empty, and the generated name starts with
                // "_#".
                Parameters.AddParameter("CM_HART-Tag", ParameterHandling.Read);
            }
            else if (UipTools.Device.DeviceInformation.Protocol == ProtocolType.PROFIBUS_DPV1)
            {
                Parameters.AddParameter("RB.PD_TAG", ParameterHandling.Read);
            }

            Parameters.AddParameter("CM_Factory-FinalAssemblySerialNo_0", ParameterHandling.Read);
            // Both dates start at today's date at midnight. The start date is given its value
            // before the handler is attached, so setting it raises no StartTimeChanged.
            StartTimeParameter = new DateParameterViewModel(UipTools.Device.GetParameter("ExportStartDate"), ParameterHandling.Read | ParameterHandling.Write);
            ((DateParameterViewModel)StartTimeParameter).DeviceParameter.Value.SetDeviceValue(DateTime.Now.Date);
            // Both handlers only react to the ValidatedDisplayValue notification.
            StartTimeParameter.PropertyChanged += StartTimeChanged;
            ((DateParameterViewModel)StartTimeParameter).ValidateValue = ValidateStartDate;

            EndTimeParameter = new DateParameterViewModel(UipTools.Device.GetParameter("ExportEndDate"), ParameterHandling.Read | ParameterHandling.Write);
            ((DateParameterViewModel)EndTimeParameter).DeviceParameter.Value.SetDeviceValue(DateTime.Now.Date);
            EndTimeParameter.PropertyChanged += EndTimeChanged;
            ((DateParameterViewModel)EndTimeParameter).ValidateValue = ValidateEndDate;

            // Each command receives a string argument. Only ChangeExportRangeCommand uses it,
            // reading it as a number of hours.
            ExportCommand = new RelayCommand<string>(ExportCommandExecute);
            BrowseCommand = new RelayCommand<string>(BrowseCommandExecute);
            ChangeExportRangeCommand = new RelayCommand<string>(ChangeExportRangeCommandExecute);

            isFirstTimeFileName = true;

            // The default is a one-hour window ending now. Until a non-numeric range is chosen,
            // the date parameters are ignored by IsTimeRangeValid and IsExportAllowed.
            exportTimespan = TimeSpan.FromHours(1);

            // Seeds DownloadPercentage from the shared manager. SynchronizationChanged and
            // Initialized both route to OnSynchronizationChanged, which refreshes the percent and
            // re-evaluates IsExportEnabled.
            databaseManager = (DatabaseManager)UipTools.CustomTools["DataManager"];
            downloadPercentage = string.Format("{0} %", databaseManager.SynchronizationPercent);
            databaseManager.SynchronizationChanged += OnSynchronizationChanged;
            databaseManager.Initialized += OnSynchronizationChanged;

            // Builds a placeholder parameter whose read result is NA_NotSupported and which has no
            // read or write handling. It only carries the "no data" quality status that
            // SetNoDataStatus and ClearNoDataStatus switch on and off.
            IParameter baseParam = ParameterFactory.Create("UnsupportedParameter");
            ReadResult result = new ReadResult("UnsupportedParameter");
            result.SetResult((uint)0, ReadStatus.NA_NotSupported, DateTime.Now);
            baseParam.Value.SetDeviceValue(result);
            IncorrectRangeIconParameter = new UndefinedParameterViewModel(baseParam, ParameterHandling.None);
        }

        public override string Name
        {
            get
            {
                return "EchoCurveExport";
            }
        }

        public string ExportPath
        {
            get
            {
                return exportPath;
            }

            // Only this assembly can set the path. Inside this class it is rebuilt from FileFolder
            // and FileName, or set from the save dialog's result.
            internal set
            {
                Set<string>(nameof(ExportPath), ref exportPath, value);
            }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }

            set
            {
                Set<string>(nameof(FileName), ref fileName, value);
            }
        }

        public string FileFolder
        {
            get
            {
                return fileFolder;
            }

            set
            {
                Set<string>(nameof(FileFolder), ref fileFolder, value);
            }
        }

        public IParameterViewModel StartTimeParameter { get; set; }

        public IParameterViewModel EndTimeParameter { get; set; }

        public ICommand ExportCommand { get; }

        public ICommand BrowseCommand { get; }

        public ICommand ChangeExportRangeCommand { get; }

        public TimeSpan ExportTimeSpan
        {
            get
            {
                return exportTimespan;
            }

            set
            {
                Set<TimeSpan>(nameof(ExportTimeSpan), ref exportTimespan, value);
            }
        }

        public string DownloadPercentage
        {
            get
            {
                return downloadPercentage;
            }

            set
            {
                Set<string>(nameof(DownloadPercentage), ref downloadPercentage, value);
            }
        }

        public string RangeDownloadPercentage
        {
            get
            {
                return rangeDownloadPercentage;
            }

            // Written only by IsExportAllowed after each evaluation.
            internal set
            {
                Set<string>(nameof(RangeDownloadPercentage), ref rangeDownloadPercentage, value);
            }
        }

        public bool IsExportEnabled
        {
            get
            {
                return isExportEnabled;
            }

            // Set from IsExportAllowed results and cleared by DisableExportButton, often from
            // thread pool threads.
            internal set
            {
                Set<bool>(nameof(IsExportEnabled), ref isExportEnabled, value);
            }
        }

        /// <summary>
        /// True only while ValidateIsExportAllowed is computing. OnSynchronizationChanged and
        /// ExportSync re-evaluate without showing it.
        /// </summary>
        public bool IsExportWheelVisible
        {
            get
            {
                return isExportWheelVisible;
            }

            set
            {
                Set<bool>(nameof(IsExportWheelVisible), ref isExportWheelVisible, value);
            }
        }

        /// <summary>
        /// Placeholder parameter whose quality secondary info shows the "no data in selected range"
        /// warning.
        /// </summary>
        public IParameterViewModel IncorrectRangeIconParameter { get; }

        /// <summary>
        /// Ordinal string comparison, so a path that differs only in letter case still triggers the
        /// replace prompt. IsExportPathValid rebuilds exportPath just before reading this, so the
        /// case where both strings start empty does not arise there.
        /// </summary>
        private bool IsOverwriteConfirmationActual
        {
            get
            {
                return exportPath == overwriteConfirmedFilePath;
            }
        }

        /// <summary>
        /// When the no-data warning is shown, SetNoDataStatus is called again so that its text and
        /// tooltip are looked up in the current language; the check reads the quality text after
        /// the placeholder has been translated.
        /// </summary>
        public override void Translate()
        {
            StartTimeParameter.Translate();
            EndTimeParameter.Translate();
            IncorrectRangeIconParameter.Translate();
            if (!string.IsNullOrEmpty(IncorrectRangeIconParameter.ErrorStatus.Quality.Text))
            {
                SetNoDataStatus();
            }

            base.Translate();
        }

        /// <summary>
        /// The disposed flag stops a second call from unsubscribing twice. It is also checked by
        /// OnSynchronizationChanged so that an event arriving during or after disposal does
        /// nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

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
        /// Rebuilds the folder and path on every refresh, but generates the file name only on the
        /// first refresh. For example, tag T1 and serial 42 give
        /// "T1_#42_&lt;date&gt;_&lt;time&gt;". The date and time have their separators turned into
        /// '-', and the whole name is passed through ReplaceForbiddenCharsForFileName with '_'.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            string tag = string.Empty;
            if (UipTools.Device.DeviceInformation.Protocol == ProtocolType.HCF_HART)
            {
                tag = Parameters["CM_HART-Tag"].DisplayValueText;
            }
            else if (UipTools.Device.DeviceInformation.Protocol == ProtocolType.PROFIBUS_DPV1)
            {
                tag = Parameters["RB.PD_TAG"].DisplayValueText;
            }

            string serial = Parameters["CM_Factory-FinalAssemblySerialNo_0"].DisplayValueText;
            string date = ReplaceDateSeparator(DateTime.Now.ToShortDateString());
            string time = ReplaceTimeSeparator(DateTime.Now.ToShortTimeString());
            if (isFirstTimeFileName)
            {
                FileName = (tag + "_#" + serial + "_" + date + "_" + time).ReplaceForbiddenCharsForFileName('_');
                isFirstTimeFileName = false;
            }

            // The settings are read again on each refresh, so a save folder chosen in
            // BrowseCommandExecute becomes the default here. If DefaultSavePath does not exist,
            // RestoreFolderPath is used without checking it.
            R5408UipSettings uipSettings = (R5408UipSettings)UipTools.Settings;
            uipSettings.ReadSettings();
            FileFolder = uipSettings.DefaultSavePath;
            if (!Directory.Exists(FileFolder))
            {
                FileFolder = uipSettings.RestoreFolderPath;
            }

            ExportPath = FileFolder + FileName + ".rmdb";

            // Clears write protection on both date parameters so the user can edit them.
            StartTimeParameter.DeviceParameter.Access.IsWriteProtected = false;
            EndTimeParameter.DeviceParameter.Access.IsWriteProtected = false;

            //// Is export button enabled.
            ValidateIsExportAllowed();

            // ValidateIsExportAllowed has already run synchronously above with the new path, so
            // IsExportEnabled reflects it before the base refresh.
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Each of '/', '\', '.', '_' and space becomes '-'. For example "1/2/3" becomes "1-2-3",
        /// which keeps the date usable in a file name.
        /// </summary>
        private string ReplaceDateSeparator(string date)
        {
            //// Replace any date delimiters.
            foreach (char s in new char[] { '/', '\\', '.', '_', ' ' })
            {
                date = date.Replace(s, '-');
            }

            return date;
        }

        /// <summary>
        /// Same as ReplaceDateSeparator, but ':' is also replaced. For example "10:30 PM" becomes
        /// "10-30-PM".
        /// </summary>
        private string ReplaceTimeSeparator(string time)
        {
            //// Replace any time delimiters.
            foreach (char s in new char[] { ':', '/', '\\', '.', '_', ' ' })
            {
                time = time.Replace(s, '-');
            }

            return time;
        }

        /// <summary>
        /// The end date's display value is assigned to itself so that the paired date is touched
        /// again after the start date changes; ValidateEndDate uses the start date as its lower
        /// bound.
        /// </summary>
        private void StartTimeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ValidatedDisplayValue")
            {
                EndTimeParameter.DisplayValue = EndTimeParameter.DisplayValue;
                // Both steps are queued to the thread pool rather than run inline.
                // DisableExportButton clears IsExportEnabled, and ValidateIsExportAllowed queries
                // the database and sets it again.
                ThreadPool.QueueUserWorkItem(obj => DisableExportButton());
                ThreadPool.QueueUserWorkItem(obj => ValidateIsExportAllowed());
            }
        }

        /// <summary>
        /// Mirror of StartTimeChanged. ValidateStartDate uses the end date as its upper bound when
        /// the end date is before today.
        /// </summary>
        private void EndTimeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ValidatedDisplayValue")
            {
                StartTimeParameter.DisplayValue = StartTimeParameter.DisplayValue;
                ThreadPool.QueueUserWorkItem(obj => DisableExportButton());
                ThreadPool.QueueUserWorkItem(obj => ValidateIsExportAllowed());
            }
        }

        /// <summary>
        /// The argument is ignored. All work, including the modal dialogs, happens in ExportSync on
        /// a thread pool thread.
        /// </summary>
        private void ExportCommandExecute(string str)
        {
            ThreadPool.QueueUserWorkItem(obj => ExportSync());
        }

        /// <summary>
        /// The order is: path checks and overwrite prompt, progress dialog, a fresh IsExportAllowed
        /// (which also returns the trends to write), access check, then writing. The progress
        /// dialog is hidden after the switch, whichever case ran.
        /// </summary>
        private void ExportSync()
        {
            string checkedPath;
            bool isExportFileExists;
            if (!IsExportPathValid(out checkedPath, out isExportFileExists))
            {
                return;
            }

            // Clears the confirmation once the path checks pass, so the next export to the same
            // file asks again.
            overwriteConfirmedFilePath = string.Empty;
            //// Show exporting wait.
            string text = string.Format(ResourceManager.FindString("STR_ExportTimelineInProgress"), ExportPath);
            UipTools.Dialog.Progress.Show(text);

            //// Get timeline.
            uint startMcuTimestamp = 0;
            uint endMcuTimestamp = 0;
            List<Trend> trends;
            // Re-evaluates with the current time. In window mode the range ends at DateTime.Now,
            // so the trends exported here can differ from those seen when the button was enabled.
            // If export is not allowed, nothing is written and no message is shown.
            IsExportEnabled = IsExportAllowed(out startMcuTimestamp, out endMcuTimestamp, out trends);
            if (IsExportEnabled)
            {
                //// Export to file.
                switch (UipTools.FileAccess.CheckPathForAccessByACL(checkedPath, !isExportFileExists))
                {
                    // CheckPathForAccessByACL receives the file path when the file exists and
                    // otherwise its directory, together with a flag that is true when the file
                    // does not exist yet.
                    case FileCheckState.Ok:
                        ExportTimelineData(trends);
                        break;

                    // InvalidPath and UnauthorizedAccess show the same no-access message.
                    case FileCheckState.InvalidPath:
                        UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            ResourceManager.FindString("STR_CantSaveFileNoAccessDetails"),
                            MessageButtonPreset.OK,
                            MessageIcon.Error);
                        break;

                    case FileCheckState.DirectoryOrDriveNotFound:
                        UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNotFound"),
                            ResourceManager.FindString("STR_CantSaveFileNotFoundDetails"),
                            MessageButtonPreset.OK,
                            MessageIcon.Error);
                        break;

                    case FileCheckState.UnauthorizedAccess:
                        UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            ResourceManager.FindString("STR_CantSaveFileNoAccessDetails"),
                            MessageButtonPreset.OK,
                            MessageIcon.Error);
                        break;

                    case FileCheckState.PathTooLongError:
                        UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSavePathTooLong"),
                            ResourceManager.FindString("STR_CantSavePathTooLongDetails"),
                            MessageButtonPreset.OK,
                            MessageIcon.Error);
                        break;

                    // Any other check state is reported as the file being busy.
                    default:
                        UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileBusy"),
                            ResourceManager.FindString("STR_CantSaveFileBusyDetails"),
                            MessageButtonPreset.OK,
                            MessageIcon.Error);
                        break;
                }
            }

            //// Hide wait message
            UipTools.Dialog.Progress.Hide();
            return;
        }

        /// <summary>
        /// Writes the export by creating a separate DatabaseManager on ExportPath. Any existing
        /// file is deleted first; replacing it was already accepted either in IsExportPathValid or
        /// in the save dialog.
        /// </summary>
        private void ExportTimelineData(List<Trend> trends)
        {
            DatabaseManager db = null;
            try
            {
                if (File.Exists(ExportPath))
                {
                    File.Delete(ExportPath);
                }

                // A new McuTimestampConverterTool is constructed from the shared one, rather than
                // handing the shared instance to the export manager. Init and Run must come before
                // SetHeader and SetRawTrendData.
                db = new DatabaseManager(new McuTimestampConverterTool((McuTimestampConverterTool)UipTools.CustomTools["McuTimestampConverter"]));
                db.Init(UipTools);
                db.Run(ExportPath, false);

                // With no trends the file is still created, but no header or data is written to
                // it.
                if (trends != null && trends.Count > 0)
                {
                    // The header comes from the shared manager and is wrapped in a new DbHeader.
                    // Each trend goes through the Trend constructor into a new list, so the
                    // caller's list is not handed over.
                    DbHeader hdr = new DbHeader(databaseManager.GetHeader());
                    db.SetHeader(hdr);
                    List<Trend> copy = new List<Trend>();
                    foreach (Trend trend in trends)
                    {
                        Trend copyTrend = new Trend(trend);
                        copy.Add(copyTrend);
                    }

                    db.SetRawTrendData(copy);
                }

                // Disposed inside the try so that the completion message appears only after
                // disposal has finished. The finally block covers paths where an exception skips
                // this line.
                db.Dispose();

                //// Show result information.
                string text = ResourceManager.FindString("STR_ExportTimelineComplete");
                UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_Export"),
                    text,
                    string.Empty,
                    MessageButtonPreset.OK,
                    MessageIcon.Information);
            }
            catch (IOException e)
            {
                Logger.Trace(e, "Export error.");
                UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_CantSaveToFile"),
                    ResourceManager.FindString("STR_CantSaveFileBusy"),
                    ExportPath,
                    MessageButtonPreset.OK,
                    MessageIcon.Error);
            }
            catch (UnauthorizedAccessException e)
            {
                Logger.Trace(e, "Export error.");
                UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_CantSaveToFile"),
                    ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                    ExportPath,
                    MessageButtonPreset.OK,
                    MessageIcon.Error);
            }
            catch (SecurityException e)
            {
                Logger.Trace(e, "Export error.");
                UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_CantSaveToFile"),
                    ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                    ExportPath,
                    MessageButtonPreset.OK,
                    MessageIcon.Error);
            }
            catch (Exception e)
            {
                Logger.Trace(e, "Export error.");
                UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_CantSaveToFile"),
                    ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                    ExportPath,
                    MessageButtonPreset.OK,
                    MessageIcon.Error);
            }
            finally
            {
                db?.Dispose();
            }
        }

        /// <summary>
        /// Loops only while an error dialog returns Retry, reopening the save dialog each time.
        /// Cancel, Abort and Ignore all leave without changes. The Ok case sets errorResult to
        /// Abort only to end the loop.
        /// </summary>
        private void BrowseCommandExecute(string str)
        {
            R5408UipSettings uipSettings = (R5408UipSettings)UipTools.Settings;
            uipSettings.ReadSettings();
            IUiFileAccessService file = (IUiFileAccessService)UipTools.FileAccess;
            MessageResult errorResult = MessageResult.None;
            do
            {
                // The dialog opens in the saved default folder with the current FileName suggested
                // and "rmdb" as the default extension.
                FileDialogResult result = file.OpenFileSaveDialog(
                    uipSettings.DefaultSavePath,
                    "Radar Master History Timeline data | *.rmdb",
                    "rmdb",
                    null,
                    FileName);
                if (result.DialogState == FileDialogState.Canceled)
                {
                    return;
                }

                switch (result.FileState)
                {
                    case FileCheckState.Ok:
                        // Takes the file name without its extension and the folder from the
                        // dialog. The picked path is marked as confirmed so ExportSync does not
                        // ask to replace it. The folder is stored as the new default save path.
                        ExportPath = result.FileFullPath;
                        FileName = Path.GetFileNameWithoutExtension(result.FileFullPath);
                        FileFolder = result.FolderPath;
                        overwriteConfirmedFilePath = exportPath;
                        uipSettings.DefaultSavePath = result.FolderPath;
                        uipSettings.SaveSettings();
                        errorResult = MessageResult.Abort;
                        break;

                    // Unlike ExportSync, each error here shows the chosen full path as details and
                    // offers Abort, Retry and Ignore.
                    case FileCheckState.InvalidPath:
                        errorResult = UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            result.FileFullPath,
                            MessageButtonPreset.AbortRetryIgnore,
                            MessageIcon.Error);
                        break;

                    case FileCheckState.DirectoryOrDriveNotFound:
                        errorResult = UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNotFound"),
                            result.FileFullPath,
                            MessageButtonPreset.AbortRetryIgnore,
                            MessageIcon.Error);
                        break;

                    case FileCheckState.UnauthorizedAccess:
                        errorResult = UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            result.FileFullPath,
                            MessageButtonPreset.AbortRetryIgnore,
                            MessageIcon.Error);
                        break;

                    case FileCheckState.PathTooLongError:
                        errorResult = UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSavePathTooLong"),
                            result.FileFullPath,
                            MessageButtonPreset.AbortRetryIgnore,
                            MessageIcon.Error);
                        break;

                    default:
                        errorResult = UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            result.FileFullPath,
                            MessageButtonPreset.AbortRetryIgnore,
                            MessageIcon.Error);
                        break;
                }
            }
            while (errorResult == MessageResult.Retry);
        }

        /// <summary>
        /// A numeric argument is read as hours with the current culture, so "24" gives a one-day
        /// window ending now. Any text that does not parse, including null or empty, selects custom
        /// date mode (MaxValue).
        /// </summary>
        private void ChangeExportRangeCommandExecute(string range)
        {
            double hours;
            if (double.TryParse(range, out hours))
            {
                ExportTimeSpan = TimeSpan.FromHours(hours);
            }
            else
            {
                ExportTimeSpan = TimeSpan.MaxValue;
            }

            // As in the date handlers, the button is cleared and re-evaluated on thread pool
            // threads.
            ThreadPool.QueueUserWorkItem(obj => DisableExportButton());
            ThreadPool.QueueUserWorkItem(obj => ValidateIsExportAllowed());
        }

        /// <summary>
        /// Runs for both SynchronizationChanged and Initialized. It refreshes the progress text and
        /// re-evaluates export without showing the wait wheel, and does nothing once the object is
        /// disposed.
        /// </summary>
        private void OnSynchronizationChanged(object sender, EventArgs e)
        {
            if (!disposed)
            {
                DownloadPercentage = string.Format("{0} %", databaseManager.SynchronizationPercent);

                //// Is export button enabled.
                uint tmpMcuTimestamp1;
                uint tmpMcuTimestamp2;
                List<Trend> tmpTrends;
                IsExportEnabled = IsExportAllowed(out tmpMcuTimestamp1, out tmpMcuTimestamp2, out tmpTrends);
            }
        }

        /// <summary>
        /// Returns the parsed DateTime or null, and sets or clears the validation error on the
        /// parameter. The allowed range is from info.MinValue up to today, or up to the end date
        /// when that date is before today. For example, with an end date three days back, a start
        /// date two days back is out of range. Comparisons use the date part only.
        /// </summary>
        private object ValidateStartDate(IParameterViewModel parameter, string value)
        {
            //// Validate Start time
            object validatedValue = null;
            string errorInfo = string.Empty;
            string addInfo = string.Empty;
            ValueParameterValidation<DateTime> info = (ValueParameterValidation<DateTime>)parameter.ValidationInfo;

            if (string.IsNullOrEmpty(value))
            {
                errorInfo = ResourceManager.FindString("STR_ValidationValueCannotBeEmpty");
                addInfo = ResourceManager.FindString("STR_ValidationEnterDateValue");
                parameter.ErrorStatus.Validation.SetInfo(errorInfo, addInfo);
                return validatedValue;
            }

            DateTime maxTime = DateTime.Now;
            // The end date's validated value can be null, for example before its first validation,
            // and then the upper bound stays at today.
            if (EndTimeParameter != null && EndTimeParameter.ValidatedDisplayValue != null)
            {
                object valueEnd = EndTimeParameter.ValidatedDisplayValue;
                if (valueEnd is DateTime)
                {
                    DateTime dateEnd = (DateTime)valueEnd;
                    if (dateEnd.Date < DateTime.Now.Date)
                    {
                        maxTime = dateEnd;
                    }
                }
            }

            // The hint with both bounds is built before parsing but is only shown when the value
            // fails.
            addInfo = string.Format(ResourceManager.FindString("STR_ValidationValueBetweenMinAndMax"), info.MinValue.ToShortDateString(), maxTime.ToShortDateString());

            DateTime tempValue;
            if (DateTime.TryParse(value, out tempValue))
            {
                if (tempValue.Date < info.MinValue.Date || tempValue.Date > maxTime.Date)
                {
                    errorInfo = ResourceManager.FindString("STR_ValidationValueIsOutOfRange");
                    parameter.ErrorStatus.Validation.SetInfo(errorInfo, addInfo);
                }
                else
                {
                    validatedValue = tempValue;
                    parameter.ErrorStatus.Validation.ClearInfo();
                }
            }
            else
            {
                errorInfo = ResourceManager.FindString("STR_ValidationValueDataTypeIsInvalid");
                parameter.ErrorStatus.Validation.SetInfo(errorInfo, addInfo);
            }

            return validatedValue;
        }

        /// <summary>
        /// Same contract as ValidateStartDate. The allowed range is from the start date up to
        /// today. The start date replaces info.MinValue only when the start date is later than it.
        /// </summary>
        private object ValidateEndDate(IParameterViewModel parameter, string value)
        {
            //// Validate End time
            object validatedValue = null;
            string errorInfo = string.Empty;
            string addInfo = string.Empty;
            ValueParameterValidation<DateTime> info = (ValueParameterValidation<DateTime>)parameter.ValidationInfo;

            if (string.IsNullOrEmpty(value))
            {
                errorInfo = ResourceManager.FindString("STR_ValidationValueCannotBeEmpty");
                addInfo = ResourceManager.FindString("STR_ValidationEnterDateValue");
                parameter.ErrorStatus.Validation.SetInfo(errorInfo, addInfo);
                return validatedValue;
            }

            DateTime minTime = info.MinValue;
            if (StartTimeParameter != null && StartTimeParameter.ValidatedDisplayValue != null)
            {
                object valueStart = StartTimeParameter.ValidatedDisplayValue;
                if (valueStart is DateTime)
                {
                    DateTime dateStart = (DateTime)valueStart;
                    if (dateStart.Date > info.MinValue)
                    {
                        minTime = dateStart;
                    }
                }
            }

            // The upper bound is always today; a later end date is rejected, not clamped.
            addInfo = string.Format(ResourceManager.FindString("STR_ValidationValueBetweenMinAndMax"), minTime.ToShortDateString(), DateTime.Now.ToShortDateString());

            DateTime tempValue;
            if (DateTime.TryParse(value, out tempValue))
            {
                if (tempValue.Date < minTime.Date || tempValue.Date > DateTime.Now.Date)
                {
                    errorInfo = ResourceManager.FindString("STR_ValidationValueIsOutOfRange");
                    parameter.ErrorStatus.Validation.SetInfo(errorInfo, addInfo);
                }
                else
                {
                    validatedValue = tempValue;
                    parameter.ErrorStatus.Validation.ClearInfo();
                }
            }
            else
            {
                errorInfo = ResourceManager.FindString("STR_ValidationValueDataTypeIsInvalid");
                parameter.ErrorStatus.Validation.SetInfo(errorInfo, addInfo);
            }

            return validatedValue;
        }

        /// <summary>
        /// Shows the wait wheel only for the length of the synchronous evaluation. The out values
        /// are thrown away.
        /// </summary>
        private void ValidateIsExportAllowed()
        {
            IsExportWheelVisible = true;
            uint startMcuTime;
            uint endMcuTime;
            List<Trend> trends;
            IsExportEnabled = IsExportAllowed(out startMcuTime, out endMcuTime, out trends);
            IsExportWheelVisible = false;
        }

        /// <summary>
        /// Returns true only when the path and name are set, the dates are valid in custom mode,
        /// the window is not empty, at least one of four record types is found and the estimated
        /// coverage is above 99.9 %. On the way it updates RangeDownloadPercentage and the no-data
        /// icon. On early exits the outs stay 0, 0 and null, and both displays keep their previous
        /// state.
        /// </summary>
        private bool IsExportAllowed(out uint startMcuTime, out uint endMcuTime, out List<Trend> trends)
        {
            startMcuTime = 0;
            endMcuTime = 0;
            trends = null;
            // Checks the fileName field, not FileName; the two hold the same value.
            if (string.IsNullOrWhiteSpace(ExportPath) || string.IsNullOrEmpty(ExportPath) ||
                string.IsNullOrWhiteSpace(fileName) || string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            // Date validation errors only block export in custom mode; a fixed window ignores the
            // date parameters.
            if (ExportTimeSpan == TimeSpan.MaxValue)
            {
                if (StartTimeParameter.ErrorStatus.Validation.IsSet || EndTimeParameter.ErrorStatus.Validation.IsSet)
                {
                    return false;
                }
            }

            if (!IsTimeRangeValid(out startMcuTime, out endMcuTime))
            {
                return false;
            }

            // Fetches all raw trends between the two MCU times and splits them by record type.
            // QscFft records measure the short log, and QscFftHarmonicComponents records measure
            // the long log.
            trends = databaseManager.GetRawTrendData(startMcuTime, endMcuTime);
            List<Trend> trend1 = trends.FindAll(t => t.RecordType == RecordType.Acceleration);
            List<Trend> trend2 = trends.FindAll(t => t.RecordType == RecordType.EchoAnalysis);
            List<Trend> fftTrend = trends.FindAll(t => t.RecordType == RecordType.QscFft);
            List<Trend> fftHcTrend = trends.FindAll(t => t.RecordType == RecordType.QscFftHarmonicComponents);
            // The short log part is the window clamped to the short log's first and last
            // timestamps. If it is empty, accTotalPoints is 0. Otherwise 1400 points are assumed,
            // all counted as gaps, until QscFft records inside the range replace both numbers with
            // counted values.
            long shortLogMin = databaseManager.ShortLogInfo.FirstMcuTimestamp;
            long shortLogMax = databaseManager.ShortLogInfo.LastMcuTimestamp;
            long startRangeMcuTime = startMcuTime < shortLogMin ? shortLogMin : startMcuTime;
            long endRangeMcuTime = endMcuTime > shortLogMax ? shortLogMax : endMcuTime;
            long accTotalPoints = startRangeMcuTime < endRangeMcuTime ? 1400 : 0;
            long accGapsPoints = accTotalPoints;
            if (fftTrend != null && fftTrend.Count > 0 && startRangeMcuTime < endRangeMcuTime)
            {
                // Only records strictly inside the range count. The expected interval comes from
                // the first such record's DataLogInterval.
                List<Trend> fftTrendInside = fftTrend.FindAll(t => t.McuTimestamp > startRangeMcuTime && t.McuTimestamp < endRangeMcuTime);
                if (fftTrendInside.Count > 0)
                {
                    long interval = fftTrendInside[0].TimeContextInfo.DataLogInterval;
                    IsTrendHasGaps(fftTrendInside, interval, startRangeMcuTime, endRangeMcuTime, out accTotalPoints, out accGapsPoints);
                }
            }

            // The long log part runs from the long log's first timestamp up to where the short log
            // begins (shortLogMin), so the two parts do not overlap.
            long longLogMin = databaseManager.LongLogInfo.FirstMcuTimestamp;
            startRangeMcuTime = startMcuTime < longLogMin ? longLogMin : startMcuTime;
            endRangeMcuTime = endMcuTime > shortLogMin ? shortLogMin : endMcuTime;
            // 500 assumed points when the long log has data, meaning not both its first and last
            // timestamps are zero, and 0 when the range is empty. All of them count as gaps until
            // harmonic records are found.
            long echoTotalPoints = (databaseManager.LongLogInfo.FirstMcuTimestamp == 0 && databaseManager.LongLogInfo.LastMcuTimestamp == 0) ? 0 : 500;
            echoTotalPoints = startRangeMcuTime < endRangeMcuTime ? echoTotalPoints : 0;
            long echoGapsPoints = echoTotalPoints;
            if (fftHcTrend != null && fftHcTrend.Count > 0 && startRangeMcuTime < endRangeMcuTime)
            {
                List<Trend> fftHcTrendInside = fftHcTrend.FindAll(t => t.McuTimestamp > startRangeMcuTime && t.McuTimestamp < endRangeMcuTime);
                if (fftHcTrendInside.Count > 0)
                {
                    // Long log records are spaced by DataLogInterval multiplied by DataLogScaling.
                    long interval = fftHcTrendInside[0].TimeContextInfo.DataLogInterval * fftHcTrendInside[0].TimeContextInfo.DataLogScaling;
                    IsTrendHasGaps(fftHcTrendInside, interval, startRangeMcuTime, endRangeMcuTime, out echoTotalPoints, out echoGapsPoints);
                }
            }

            // Coverage = 100 × (total − gaps) ÷ total. For example 100 short log points with 5
            // gaps and 50 long log points with no gaps give 145 ÷ 150 = 96.67 %, shown as "96 %
            // (!)". A total of 0 or 1 leaves 100 %. At most two gaps in each part forces 100 %.
            double percent = 100;
            long total = accTotalPoints + echoTotalPoints;
            if (total > 1)
            {
                percent = 100.0 * (total - accGapsPoints - echoGapsPoints) / total;
            }

            percent = accGapsPoints <= 2 && echoGapsPoints <= 2 ? 100 : percent;
            // Marker thresholds: 98 % or more shows none, 70 % or more shows "(!)", 10 % or more
            // shows "(X)", and anything lower shows "(-)".
            string str = percent >= 98 ? string.Empty : percent >= 70 ? "(!)" : percent >= 10 ? "(X)" : "(-)";
            RangeDownloadPercentage = string.Format("{0:0} % {1}", Math.Floor(percent), str);

            // When none of the four record types is found, export is refused. The no-data icon is
            // set only when neither part of the range expected any points.
            if (fftHcTrend?.Count == 0 && trend1?.Count == 0 && trend2?.Count == 0 && fftTrend?.Count == 0)
            {
                if (accTotalPoints > 0 || echoTotalPoints > 0)
                {
                    ClearNoDataStatus();
                }
                else
                {
                    SetNoDataStatus();
                }

                return false;
            }

            ClearNoDataStatus();
            // Only a complete range (above 99.9 %, in practice 100 % or the forced 100 %) enables
            // export.
            return percent > 99.9;
        }

        /// <summary>
        /// On success, checkedPath is the file when it already exists and otherwise its directory,
        /// ready for the access check in ExportSync. Every failure shows its own dialog and returns
        /// false.
        /// </summary>
        private bool IsExportPathValid(out string checkedPath, out bool isExportFileExists)
        {
            checkedPath = string.Empty;
            isExportFileExists = false;
            ExportPath = FileFolder + FileName + ".rmdb";
            // The length limit is checked on the name before forbidden characters are replaced;
            // replacing one character with another does not change the length.
            if (ExportPath.Length >= 252)
            {
                //// Message: сan't save export file. Path too long.
                UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_CantSaveToFile"),
                    ResourceManager.FindString("STR_CantSavePathTooLong"),
                    FileFolder + FileName + ".rmdb",
                    MessageButtonPreset.OK,
                    MessageIcon.Error);
                return false;
            }

            FileName = FileName.ReplaceForbiddenCharsForFileName('_');
            ExportPath = FileFolder + FileName + ".rmdb";
            // A missing folder is created. Any exception while creating it is reported as the
            // folder not being creatable.
            if (!Directory.Exists(FileFolder))
            {
                try
                {
                    Directory.CreateDirectory(FileFolder);
                }
                catch
                {
                    //// Message: can't save export file, no access.
                    UipTools.Dialog.Message.ShowModal(
                        ResourceManager.FindString("STR_CantSaveToFile"),
                        ResourceManager.FindString("STR_ExportTimelineCantCreateFolder"),
                        FileFolder,
                        MessageButtonPreset.OK,
                        MessageIcon.Error);

                    return false;
                }
            }

            //// Message before overwriting.
            if (!IsOverwriteConfirmationActual && File.Exists(ExportPath))
            {
                if (UipTools.Dialog.Message.ShowModal(
                                ResourceManager.FindString("STR_ExportTimelineFileExist"),
                                ResourceManager.FindString("STR_ExportTimelineWantReplace"),
                                ExportPath.Remove(ExportPath.Length - 5, 5),
                                MessageButtonPreset.YesNo,
                                MessageIcon.Warning) != MessageResult.Yes)
                {
                    overwriteConfirmedFilePath = string.Empty;
                    return false;
                }
            }

            isExportFileExists = File.Exists(ExportPath);
            checkedPath = isExportFileExists ? ExportPath : Path.GetDirectoryName(ExportPath);
            return true;
        }

        /// <summary>
        /// In custom mode the window runs from midnight of the start date to 23:59:59 of the end
        /// date (86399 seconds later). Otherwise it is [now − span, now]. The end is clamped to now
        /// in both modes. For example, picking today as both dates gives 00:00 today until now. The
        /// emptiness check compares the DateTimes, not the converted MCU values.
        /// </summary>
        private bool IsTimeRangeValid(out uint startMcuTime, out uint endMcuTime)
        {
            DateTime startTime;
            DateTime endTime;
            if (ExportTimeSpan == TimeSpan.MaxValue)
            {
                startTime = (DateTime)StartTimeParameter.ValidatedDisplayValue;
                endTime = ((DateTime)EndTimeParameter.ValidatedDisplayValue).AddSeconds(86399);
            }
            else
            {
                endTime = DateTime.Now;
                startTime = endTime - ExportTimeSpan;
            }

            if (endTime > DateTime.Now)
            {
                endTime = DateTime.Now;
            }

            startMcuTime = databaseManager.GetMcuTime(startTime);
            endMcuTime = databaseManager.GetMcuTime(endTime);
            return endTime > startTime;
        }

        /// <summary>
        /// Estimates expected and missing samples around sorted records. Leading and trailing steps
        /// of one interval count as gaps while they stay more than 60 % of an interval inside the
        /// range. Between records, RecordId differences count the gaps. For example, with interval
        /// 100, range start 0 and first record at 250: step 150 counts (150 − 60 &gt; 0), but step
        /// 50 does not. The outputs are both 0 for an empty list.
        /// </summary>
        private bool IsTrendHasGaps(List<Trend> trend, long interval, long startMcuTime, long endMcuTime, out long totalNumPoints, out long gapNumPoints)
        {
            totalNumPoints = 0;
            gapNumPoints = 0;
            if (trend == null || trend.Count == 0)
            {
                return false;
            }

            totalNumPoints++;
            long delta = interval * 6 / 10;
            for (long t = trend[0].McuTimestamp - interval; t - delta > startMcuTime; t -= interval)
            {
                gapNumPoints++;
                totalNumPoints++;
            }

            for (int i = 1; i < trend.Count; i++)
            {
                // Consecutive record IDs add one point and no gap. A jump of 3 adds three points
                // and two gaps.
                long count = trend[i].RecordId - trend[i - 1].RecordId;
                totalNumPoints += count;
                gapNumPoints += count - 1;
            }

            for (long t = trend[trend.Count - 1].McuTimestamp + interval; t + delta < endMcuTime; t += interval)
            {
                gapNumPoints++;
                totalNumPoints++;
            }

            return gapNumPoints > 0;
        }

        /// <summary>
        /// Shows the "no data" text and tooltip as a warning on the placeholder parameter.
        /// Translate checks this text to decide whether to refresh it.
        /// </summary>
        private void SetNoDataStatus()
        {
            string text = ResourceManager.FindString("STR_NoData");
            string tooltipText = ResourceManager.FindString("STR_ThereIsNoDataInSelectedTimeRange");
            IncorrectRangeIconParameter.ErrorStatus.Quality.SetSecondaryInfo(text, tooltipText, ErrorDetailsQualityState.Warning);
        }

        private void ClearNoDataStatus()
        {
            IncorrectRangeIconParameter.ErrorStatus.Quality.ClearSecondaryInfo();
        }

        /// <summary>
        /// Clears the export flag. It is queued together with ValidateIsExportAllowed whenever the
        /// range changes.
        /// </summary>
        private void DisableExportButton()
        {
            IsExportEnabled = false;
        }
    }
}
