using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Pages;


namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Command that creates the proof-test verification report at the file path
    /// given by an <see cref="IFilePath"/>.
    /// </summary>
    public class ProofTestVerificationReport : ICommand, IDisposable
    {
        private readonly IConfigurationReportCreator ptwReportCreator;
        private readonly IFilePath filePath;
        private readonly UipUiTools uipTools;
        private bool canBeExecuted;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProofTestVerificationReport"/> class.
        /// </summary>
        /// <param name="reportCreator"></param>
        /// <param name="filePathHolder"></param>
        /// <param name="uipTools"></param>
        public ProofTestVerificationReport(IConfigurationReportCreator reportCreator, IFilePath filePathHolder, UipUiTools uipTools)
        {
            ptwReportCreator = reportCreator;
            filePath = filePathHolder;
            this.uipTools = uipTools;
            filePath.PropertyChanged += OnFilePathPropertyChanged;
        }

        /// <summary>
        /// Ocurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        private bool CanBeExecuted
        {
            get
            {
                return canBeExecuted;
            }
            set
            {
                // The event is raised only on a real change.
                if(CanBeExecuted != value)
                {
                    canBeExecuted = value;
                    CanExecuteChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// An overwrite counts as confirmed only while FilePath still equals the recorded confirmed
        /// path. Choosing another path cancels it.
        /// </summary>
        private bool IsOverwriteConfirmationActual => filePath.FilePath == filePath.OverwriteConfirmedFilePath;

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data
        /// to be passed, this object can be set to null.</param>
        public void Execute(object parameter)
        {
            var fileName = filePath.FilePath;
            if(!CheckFileAndPath(fileName))
            {
                return;
            }

            // All checks and the overwrite prompt run before queuing. The path is captured first,
            // so the report goes to the checked file even if FilePath changes later. Creation runs
            // on a pool thread, so Execute returns at once.
            ThreadPool.QueueUserWorkItem(obj => CreateReport(fileName));
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its
        /// current state.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data
        /// to be passed, this object can be set to null. </param>
        /// <returns>
        /// true if this command can be executed; otherwise, false.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            return CanBeExecuted;
        }

        public void Dispose()
        {
            // Removes the handler so the path holder no longer keeps this command alive.
            filePath.PropertyChanged -= OnFilePathPropertyChanged;
        }

        #region create report

        private bool CheckFileAndPath(string fileName)
        {
            // Paths of 260 characters or more are rejected before any folder is created.
            if(fileName.Length >= 260)
            {
                // path too long
                ShowError("STR_SaveReportFailed", "STR_ConfigReportPathTooLong", fileName);
                return false;
            }

            // The folder is created here, before CheckAccess, so that check can test the
            // directory. Any exception from creating it aborts with an error.
            if(!Directory.Exists(filePath.FileFolder))
            {
                try
                {
                    Directory.CreateDirectory(filePath.FileFolder);
                }
                catch
                {
                    // can't create folder
                    ShowError("STR_SaveReportFailed", "STR_ConfigReportCantCreateFolder", filePath.FileFolder);
                    return false;
                }
            }

            // No prompt is shown when the file does not exist yet or the overwrite is already
            // confirmed for this path.
            if(!IsOverwriteConfirmationActual && File.Exists(fileName))
            {
                // file exists and we are not yet sure if the existing file can be overwritten
                var resultOverwrite = uipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_SaveReport"),
                    ResourceManager.FindString("STR_ReportFileExistMsg"),
                    fileName,
                    MessageButtonPreset.CancelYesNo,
                    MessageIcon.Question);

                // Cancel and No both abort; only Yes continues.
                if(resultOverwrite != MessageResult.Yes)
                {
                    // do not overwrite
                    filePath.OverwriteConfirmedFilePath = string.Empty;
                    return false;
                }
            }

            // The confirmation is used up by each check. A later Execute on the same existing file
            // prompts again unless OverwriteConfirmedFilePath is set again.
            filePath.OverwriteConfirmedFilePath = string.Empty;

            if(!CheckAccess(fileName))
            {
                return false;
            }

            return true;
        }

        private void CreateReport(string fileName)
        {
            ptwReportCreator.StartReport(fileName);
            var executionOk = ptwReportCreator.ExecutionOk;
            var saveOk = ptwReportCreator.SaveReportOk;

            // The save result is checked first, so the busy-file message wins when both results
            // fail.
            if(!saveOk)
            {
                ShowError("STR_SaveReportFailed", "STR_CantSaveFileBusy", filePath.FilePath);
                return;
            }

            if(!executionOk)
            {
                ShowError("STR_SaveReportFailed", "STR_SaveReportFailedDetails", string.Empty);
                return;
            }

            Thread.Sleep(2000);     // Open-Preview shows sometimes "file not found" directly after report was generated.

            // Navigation back happens only after a successful report.
            uipTools.Navigation.ExecuteNavigateBack();
        }

        private void ShowError(string title, string message, string details)
        {
            var r = uipTools.Dialog.Message.ShowModal(
                ResourceManager.FindString(title),
                ResourceManager.FindString(message),
                details,
                MessageButtonPreset.Close,
                MessageIcon.Error);
        }

        private bool CheckAccess(string fileFullPath)
        {
            // An existing file is checked itself; otherwise its directory is checked, and the flag
            // says whether the file is new.
            var access = uipTools.FileAccess.CheckPathForAccessByACL(
                File.Exists(fileFullPath) ? fileFullPath : Path.GetDirectoryName(fileFullPath),
                !File.Exists(fileFullPath));
            switch(access)
            {
                // Only Ok goes on to the lock test. Every other state shows an error and returns
                // false, and unlisted states are reported as busy.
                case FileCheckState.Ok:
                    return IsPdfFileOpen(fileFullPath);
                case FileCheckState.NotFound:
                    ShowError("STR_SaveReportFailed", "STR_CantSaveFileNotFound", ResourceManager.FindString("STR_CantSaveFileNotFoundDetails"));
                    break;
                case FileCheckState.LackPermissions:
                case FileCheckState.NoAccess:
                    ShowError("STR_SaveReportFailed", "STR_CantSaveFileNoAccess", ResourceManager.FindString("STR_CantSaveFileNoAccessDetails"));
                    break;
                case FileCheckState.TooManyCharacters:
                    ShowError("STR_SaveReportFailed", "STR_CantSavePathTooLong", ResourceManager.FindString("STR_CantSavePathTooLongDetails"));
                    break;
                default:
                    ShowError("STR_SaveReportFailed", "STR_CantSaveConfigFileBusy", ResourceManager.FindString("STR_CantSaveConfigFileBusyDetails"));
                    break;
            }

            return false;
        }

        private bool IsPdfFileOpen(string fileFullPath)
        {
            var fi = new FileInfo(fileFullPath);
            if(File.Exists(fileFullPath))
            {
                try
                {
                    // FileShare.None makes the open throw IOException while another process holds
                    // the file, such as a viewer showing an earlier report. A file that does not
                    // exist passes.
                    using(var FileStream = fi.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        FileStream.Close();
                    }
                }
                catch(IOException)
                {
                    ShowError("STR_SaveReportFailed", "STR_CantSaveConfigFileBusy", ResourceManager.FindString("STR_CantSaveConfigFileBusyDetails"));
                    return false;
                }
            }

            return true;
        }

        private void OnFilePathPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other properties are ignored. Because canBeExecuted starts false, the command stays
            // disabled until one of these two changes.
            if(e.PropertyName == "FilePath" || e.PropertyName == "FileFolder")
            {
                CanBeExecuted = !string.IsNullOrWhiteSpace(filePath.FileFolder)
                                && !string.IsNullOrEmpty(filePath.FileFolder)
                                && !string.IsNullOrWhiteSpace(filePath.FilePath)
                                && !string.IsNullOrEmpty(filePath.FilePath);
            }
        }

        #endregion
    }
}
