/*
 * Collects the report metadata (performed by, approved by, contact information, location, notes)
 * and a PDF target path, then produces a proof test report from the results held by the
 * "PtwResults" tool. The builder attaches the five parameter view models through the internal
 * setters. Each setter subscribes a handler that copies the parameter's validated display value
 * into the shared report creator. When the page refreshes with no file name, it proposes one from
 * the tag, serial number, date and time. Browse picks the path through a save dialog, and apply
 * runs StartReportCommand before the base apply logic.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    public class ProofTestSaveReportViewModel : DevicePageBase, IFilePath
    {
        #region fields

        /// <summary>
        /// Created once in the constructor and shared with StartReportCommand; the change handlers
        /// below write metadata into it, so the command sees the latest values when it runs.
        /// </summary>
        private readonly ProofTestWizardReportCreator reportCreator;
        private string fileFolder;
        private string fileName;
        private string filePath;
        private IParameterViewModel performedByParameter;
        private IParameterViewModel contactInformationParameter;
        private IParameterViewModel locationParameter;
        private IParameterViewModel approvedByParameter;
        private IParameterViewModel notesParameter;

        #endregion

        #region Properties

        public override string Name => "PtSaveReport";

        /// <summary>
        /// Gets/sets to folder path for a generated test report file
        /// </summary>
        public string FileFolder
        {
            get => this.fileFolder;
            set => Set(nameof(FileFolder), ref fileFolder, value);
        }

        /// <summary>
        /// Gets/sets to file name for a generated test report file
        /// </summary>
        public string FileName
        {
            get => this.fileName;
            set
            {
                Set(nameof(FileName), ref fileName, value);
                // FilePath is recomputed only here, from the FileFolder value at this moment, so a
                // folder change must come before the name change to take effect (folder
                // "C:\Reports", name "T1_#42" gives "C:\Reports\T1_#42.pdf").
                FilePath = Path.Combine(FileFolder, FileName + ".pdf");
            }
        }

        /// <summary>
        /// Gets/sets to file path (folder path with file name) for a generated test report file
        /// </summary>
        public string FilePath
        {
            get => this.filePath;
            private set => Set(nameof(FilePath), ref filePath, value);
        }

        /// <summary>
        /// Set only by BrowseCommandExecute to the path the save dialog returned; stays empty until
        /// the user has browsed.
        /// </summary>
        public string OverwriteConfirmedFilePath { get; set; } = string.Empty;

        public ICommand BrowseCommand { get; }

        public ProofTestVerificationReport StartReportCommand { get; }
        
        public ICommand CancelCommand { get; }

        public IParameterViewModel PerformedByParameter
        {
            get => this.performedByParameter;
            internal set
            {
                // Set returns true only when the value changed, so assigning the same instance
                // again adds no second handler; clearing IsWriteProtected lets the user edit the
                // field on this page.
                if (Set(nameof(PerformedByParameter), ref performedByParameter, value))
                {
                    PerformedByParameter.PropertyChanged += PerformedByNameChanged;
                    PerformedByParameter.DeviceParameter.Access.IsWriteProtected = false;
                }
            }
        }

        public IParameterViewModel ApprovedByParameter
        {
            get => this.approvedByParameter;
            internal set
            {
                if (Set(nameof(ApprovedByParameter), ref approvedByParameter, value))
                {
                    ApprovedByParameter.PropertyChanged += ApprovedByNameChanged;
                    ApprovedByParameter.DeviceParameter.Access.IsWriteProtected = false;
                }
            }
        }

        public IParameterViewModel ContactInformationParameter
        {
            get => this.contactInformationParameter;
            internal set
            {
                if (Set(nameof(ContactInformationParameter), ref contactInformationParameter, value))
                {
                    ContactInformationParameter.PropertyChanged += ContactInformationChanged;
                    ContactInformationParameter.DeviceParameter.Access.IsWriteProtected = false;
                }
            }
        }

        public IParameterViewModel LocationParameter
        {
            get => this.locationParameter;
            internal set
            {
                if (Set(nameof(LocationParameter), ref locationParameter, value))
                {
                    LocationParameter.PropertyChanged += LocationChanged;
                    LocationParameter.DeviceParameter.Access.IsWriteProtected = false;
                }
            }
        }

        public IParameterViewModel NotesParameter
        {
            get => this.notesParameter;
            internal set
            {
                if (Set(nameof(NotesParameter), ref notesParameter, value))
                {
                    NotesParameter.PropertyChanged += NotesChanged;
                    NotesParameter.DeviceParameter.Access.IsWriteProtected = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// FileFolder starts from the saved report folder setting; the creator starts with empty
        /// contact and notes texts, which the change handlers fill in later; the casts require the
        /// settings type and a "PtwResults" entry of type ProofTestTool.
        /// </summary>
        internal ProofTestSaveReportViewModel(UipUiTools uipTools, IPage parentPage, SmvDeviceInfo deviceInfo) : base(uipTools, parentPage)
        {
            Label.Reference = "STR_SaveReport";
            FileFolder = ((GeneralUipSettings)this.UipTools.Settings).BackupReportFolder;
            var tool = (ProofTestTool)this.UipTools.CustomTools["PtwResults"];
            this.reportCreator = new ProofTestWizardReportCreatorBuilder(UipTools, ParentPage, deviceInfo)
                .ProofTestVerificationResults(tool.TestResults)
                .SetContactInformation(string.Empty, string.Empty, string.Empty, string.Empty)
                .SetNotes(string.Empty)
                .Build();
            this.BrowseCommand = new RelayCommand<string>(this.BrowseCommandExecute);
            this.StartReportCommand = new ProofTestVerificationReport(this.reportCreator, this, uipTools);
            this.CancelCommand = new RelayCommand<string>(this.CancelCommandExecute);
        }

        /// <summary>
        /// Reassigns the tool's current results to the creator before the base translation, so the
        /// report uses the results available at that time.
        /// </summary>
        public override void Translate()
        {
            var tool = (ProofTestTool)this.UipTools.CustomTools["PtwResults"];
            this.reportCreator.TestResults = tool.TestResults;
            base.Translate();
        }

        /// <summary>
        /// Detaches the five handlers so the parameter view models no longer call into this
        /// instance, then disposes the report command before the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.IsDisposed && disposing)
            {
                PerformedByParameter.PropertyChanged -= PerformedByNameChanged;
                ApprovedByParameter.PropertyChanged -= ApprovedByNameChanged;
                ContactInformationParameter.PropertyChanged -= ContactInformationChanged;
                LocationParameter.PropertyChanged -= LocationChanged;
                NotesParameter.PropertyChanged -= NotesChanged;
                this.StartReportCommand.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// A default name is built only while FileName is empty, so a name chosen or typed by the
        /// user survives later refreshes.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            if (string.IsNullOrEmpty(FileName))
            {
                var tool = (ProofTestTool)this.UipTools.CustomTools["PtwResults"];
                string tagParameterName = ResourceManager.FindString("STR_Tag");
                // Entries are matched by their localized label text; First throws if no entry
                // carries that label.
                SummaryEntryItem tagItem = tool.TestResults.First(item => item.Label == tagParameterName);
                string tagItemValue = tagItem.Value;
                string serialParameterName = ResourceManager.FindString("STR_SerialNumber");
                SummaryEntryItem serialItem = tool.TestResults.First(item => item.Label == serialParameterName);
                string serialNumber = serialItem.Value;
                
                DateTime now = DateTime.Now;
                // The culture's format info is cloned so the separators can be changed on a
                // writable copy without touching the shared culture instance.
                var dateTimeInfo = (DateTimeFormatInfo)DateTimeFormatInfo.GetInstance(CultureInfo.CurrentCulture).Clone();
                dateTimeInfo.DateSeparator = "-";
                // The short date pattern of the current culture is used, with '-' replacing its
                // date separator.
                string currentDateString = now.ToString("d", dateTimeInfo);
                dateTimeInfo.TimeSeparator = "-";
                // The short time pattern is used with '-' as the time separator, so e.g. a tag
                // "T1" and serial "42" give "T1_#42_<date>_<time>" before cleanup.
                string currentTimeString = now.ToString("t", dateTimeInfo);

                // Characters not allowed in file names are replaced by '_'; assigning FileName
                // also updates FilePath.
                FileName = (tagItemValue + "_#" + serialNumber + "_" + currentDateString + "_" + currentTimeString)
                    .ReplaceForbiddenCharsForFileName('_');
            }
            
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// The report is generated first, then the base apply operation continues with the
        /// callback.
        /// </summary>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            StartReportCommand.Execute(null);
            base.ApplyChangesSync(operationCallback);
        }

        /// <summary>
        /// Besides idle communication and no validation errors, a non-blank file name and the
        /// report command's own CanExecute are required.
        /// </summary>
        protected override bool ApplyChangesCommandCanExecute(object param)
        {
            return !IsCommunicationBusy && !HasValidationError && !string.IsNullOrWhiteSpace(FileName) &&
                StartReportCommand.CanExecute(param);
        }

        /// <summary>
        /// Shows the save dialog repeatedly for as long as the user answers Retry to an error
        /// message; Cancel in the dialog leaves all paths and settings unchanged.
        /// </summary>
        private void BrowseCommandExecute(string str)
        {
            var settings = (GeneralUipSettings)this.UipTools.Settings;
            var fileAccess = (IUiFileAccessService)this.UipTools.FileAccess;

            MessageResult messageResult;
            do
            {
                FileDialogResult result = fileAccess.OpenFileSaveDialog(settings.BackupReportFolder,
                    ResourceManager.FindString("STR_PdfFilesFilter"), 
                    "pdf",
                    ResourceManager.FindString("STR_SaveFileDialogTitle"),
                    FileName);

                if (result.DialogState == FileDialogState.Cancel)
                {
                    //Abort
                    return;
                }

                switch (result.FileState)
                {
                    // The folder is set before the name so that FilePath is built from the newly
                    // chosen folder; the chosen folder is then stored as both report folder and
                    // default save path and persisted.
                    case FileCheckState.Ok:
                        //Set save path
                        FileFolder = result.FolderPath;
                        FileName = Path.GetFileNameWithoutExtension(result.FileFullPath);
                        OverwriteConfirmedFilePath = FilePath;
                        //Save setting
                        settings.BackupReportFolder = FileFolder;
                        settings.DefaultSavePath = result.FolderPath;
                        settings.SaveSettings();

                        messageResult = MessageResult.Ok;
                        break;
                    case FileCheckState.NoAccess:
                        messageResult = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            result.FileFullPath, MessageButtonPreset.RetryCancel, MessageIcon.Warning);
                        break;
                    case FileCheckState.FileNotFound:
                        messageResult = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNotFound"),
                            result.FileFullPath, MessageButtonPreset.RetryCancel, MessageIcon.Warning);
                        break;
                    // An empty target name and any unlisted state show the same no-access text as
                    // FileCheckState.NoAccess.
                    case FileCheckState.TargetFileNameEmpty:
                        messageResult = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            result.FileFullPath, MessageButtonPreset.RetryCancel, MessageIcon.Warning);
                        break;
                    case FileCheckState.PathTooLong:
                        messageResult = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSavePathTooLong"),
                            result.FileFullPath, MessageButtonPreset.RetryCancel, MessageIcon.Warning);
                        break;
                    default:
                        messageResult = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"),
                            ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                            result.FileFullPath, MessageButtonPreset.RetryCancel, MessageIcon.Warning);
                        break;
                }

            } while (messageResult == MessageResult.Retry);
        }
        
        /// <summary>
        /// Navigates back without generating a report or changing the chosen path.
        /// </summary>
        private void CancelCommandExecute(string str)
        {
            this.UipTools.Navigation.ExecuteNavigateBack();
        }

        /// <summary>
        /// Reacts only to changes of ValidatedDisplayValueConverted and ignores events arriving
        /// after disposal; the four handlers below follow the same pattern for their own parameter.
        /// </summary>
        private void PerformedByNameChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                if (e.PropertyName == "ValidatedDisplayValueConverted" && this.reportCreator != null)
                {
                    this.reportCreator.PerformedByName = PerformedByParameter.ValidatedDisplayValueConverted.ToString();
                }
            }
        }

        private void ApprovedByNameChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                if (e.PropertyName == "ValidatedDisplayValueConverted" && this.reportCreator != null)
                {
                    this.reportCreator.ApprovedByName = ApprovedByParameter.ValidatedDisplayValueConverted.ToString();
                }
            }
        }

        /// <summary>
        /// Copies the validated contact information text into the report creator.
        /// </summary>
        private void ContactInformationChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                if (e.PropertyName == "ValidatedDisplayValueConverted" && this.reportCreator != null)
                {
                    this.reportCreator.ContactInformation = ContactInformationParameter.ValidatedDisplayValueConverted.ToString();
                }
            }
        }

        private void LocationChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                if (e.PropertyName == "ValidatedDisplayValueConverted" && this.reportCreator != null)
                {
                    this.reportCreator.Location = LocationParameter.ValidatedDisplayValueConverted.ToString();
                }
            }
        }

        /// <summary>
        /// Copies the validated notes text into the report creator, replacing the empty notes set
        /// at construction.
        /// </summary>
        private void NotesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                if (e.PropertyName == "ValidatedDisplayValueConverted" && this.reportCreator != null)
                {
                    this.reportCreator.Notes = NotesParameter.ValidatedDisplayValueConverted.ToString();
                }
            }
        }
    }
}
