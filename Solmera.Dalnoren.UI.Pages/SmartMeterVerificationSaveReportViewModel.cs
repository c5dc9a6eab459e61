using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
	/// <summary>
	/// View Model for Save Smart Meter Verification Report View.
	/// </summary>
	public class SmartMeterVerificationSaveReportViewModel : DevicePageBase, IFilePath, INotifyPropertyChanged
	{
		#region Fields

		/// <summary>
		/// Built once in the constructor and kept for the page's lifetime; contact, location,
		/// notes, appendix and test results are pushed into it as they change.
		/// </summary>
		private readonly SmartMeterVerificationReportCreator reportCreator;
		private string fileFolder;
		private string fileName;
		private string filePath;
		private bool addChanges;
		private IParameterViewModel contactNameParameter;
		private IParameterViewModel contactInformationParameter;
		private IParameterViewModel locationParameter;
		private IParameterViewModel notesParameter;

		#endregion Fields

		#region Constructor
		
		/// <summary>
		/// Initializes a new instance of the SmartMeterVerificationSaveReportViewModel class.
		/// Only the Builder class can create an instance.
		/// </summary>
		/// <param name="uipTools">The uip tools -- all UIPs have to have access to the UipTools.</param>
		/// <param name="parentPage">Defines parent page for the page when required.</param>
		/// <param name="unitHandler">The DynamicUnitParameterHandler.</param>
		internal SmartMeterVerificationSaveReportViewModel(UipUiTools uipTools, IPage parentPage, DynamicUnitParameterHandler unitHandler)
			: base(uipTools, parentPage)
		{
			this.Label.Reference = "STR_SaveReport";
			// This runs before reportCreator exists, so only the backing field is assigned here.
			this.AddChanges = true;

			this.BrowseCommand = new RelayCommand<string>(this.BrowseCommandExecute);

			var customTool = (SmvResultsTool)base.UipTools.CustomTools["SmvResults"];
			// Contact details and notes start empty; the ...Changed handlers below replace them
			// once the user edits the matching parameters.
			this.reportCreator = new SmartMeterVerificationReportCreatorBuilder(base.UipTools, base.ParentPage, unitHandler).SetMeterVerificationResults(customTool.Record, customTool.TestResults).SetContactInformation(string.Empty, string.Empty, string.Empty).SetNotes(string.Empty).Build();

			// Must be set before FileName, because the FileName setter combines it into FilePath,
			// and Path.Combine throws on a null part.
			this.FileFolder = base.UipTools.Settings.BackupReportFolder;
			this.StartReportCommand = new StartSmartMeterVerificationReport(this.reportCreator, this, uipTools);
			this.CancelCommand = new RelayCommand<string>((string s) => base.UipTools.Navigation.ExecuteNavigateBack());
		}

		#endregion Constructor

		/// <summary>
		/// Gets the name of this view model.
		/// </summary>
		public override string Name
		{
			get { return "SmartMeterVerificationSaveReport"; }
		}

		/// <summary>
		/// Gets or sets FileFolder.
		/// </summary>
		public string FileFolder
		{
			get
			{
				return this.fileFolder;
			}

			set
			{
				this.Set(nameof(this.FileFolder), ref this.fileFolder, value);
			}
		}

		/// <summary>
		/// Gets or sets FileName.
		/// </summary>
		public string FileName
		{
			get
			{
				return this.fileName;
			}

			set
			{
				this.Set(nameof(this.FileName), ref this.fileName, value);
				// FilePath is recomputed only when FileName is set, so changing FileFolder alone
				// leaves it stale. Example: folder "Reports" and name "TT1_#42" give
				// "Reports\TT1_#42.pdf".
				this.FilePath = Path.Combine(this.FileFolder, this.FileName + ".pdf");
			}
		}

		/// <summary>
		/// Gets FilePath.
		/// </summary>
		public string FilePath
		{
			get
			{
				return this.filePath;
			}
			private set
			{
				this.Set(nameof(this.FilePath), ref this.filePath, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether 'Add changes as appendix' is checked.
		/// </summary>
		public bool AddChanges
		{
			get
			{
				return this.addChanges;
			}

			set
			{
				if (this.AddChanges != value)
				{
					this.addChanges = value;

					// Null while the constructor runs, since AddChanges is assigned before the
					// creator is built.
					if (this.reportCreator != null)
					{
						this.reportCreator.AddAppendix = value;
					}
				}
			}
		}

		/// <summary>
		/// Gets the BrowseCommand.
		/// </summary>
		public ICommand BrowseCommand { get; }

		/// <summary>
		/// Gets the StartReportCommand.
		/// </summary>
		public StartSmartMeterVerificationReport StartReportCommand { get; }

		/// <summary>
		/// Gets the CancelCommand.
		/// </summary>
		public ICommand CancelCommand { get; }

		/// <summary>
		/// Gets or sets OverwriteConfirmedFilePath.
		/// </summary>
		public string OverwriteConfirmedFilePath { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the ContactNameParameter.
		/// </summary>
		public IParameterViewModel ContactNameParameter
		{
			get
			{
				return this.contactNameParameter;
			}

			internal set
			{
				// The handler is attached only when Set reports a change, so assigning the same
				// parameter again does not subscribe twice. The write protection is lifted so the
				// user can type in the field.
				if (this.Set(nameof(this.ContactNameParameter), ref this.contactNameParameter, value))
				{
					ContactNameParameter.PropertyChanged += this.ContactNameChanged;
					ContactNameParameter.DeviceParameter.Access.IsWriteProtected = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets the ContactInformationParameter.
		/// </summary>
		public IParameterViewModel ContactInformationParameter
		{
			get
			{
				return this.contactInformationParameter;
			}

			internal set
			{
				if (this.Set(nameof(this.ContactInformationParameter), ref this.contactInformationParameter, value))
				{
					ContactInformationParameter.PropertyChanged += this.ContactInformationChanged;
					ContactInformationParameter.DeviceParameter.Access.IsWriteProtected = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets the LocationParameter.
		/// </summary>
		public IParameterViewModel LocationParameter
		{
			get
			{
				return this.locationParameter;
			}

			internal set
			{
				if (this.Set(nameof(this.LocationParameter), ref this.locationParameter, value))
				{
					LocationParameter.PropertyChanged += this.LocationChanged;
					LocationParameter.DeviceParameter.Access.IsWriteProtected = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets the NotesParameter.
		/// </summary>
		public IParameterViewModel NotesParameter
		{
			get
			{
				return this.notesParameter;
			}

			internal set
			{
				if (this.Set(nameof(this.NotesParameter), ref this.notesParameter, value))
				{
					NotesParameter.PropertyChanged += this.NotesChanged;
					NotesParameter.DeviceParameter.Access.IsWriteProtected = false;
				}
			}
		}

		#region Methods

		/// <summary>
		/// Overridden to detect culture changes.
		/// </summary>
		public override void Translate()
		{
			base.Translate();

			var customTool = (SmvResultsTool)base.UipTools.CustomTools["SmvResults"];
			// After a culture change the creator gets the tool's current TestResults again.
			this.reportCreator.TestResults = customTool.TestResults;
		}

		/// <summary>
		/// Provides the default dispose mechanism to clean up unmanaged resources.
		/// </summary>
		/// <param name="disposing">Set true when called from Dispose() -- set false when called from Finalizer.</param>
		protected override void Dispose(bool disposing)
		{
			// All four parameters must have been assigned through the builder before disposal,
			// because each one is dereferenced here.
			if (!this.IsDisposed && disposing)
			{
				this.ContactNameParameter.PropertyChanged -= this.ContactNameChanged;
				this.ContactInformationParameter.PropertyChanged -= this.ContactInformationChanged;
				this.LocationParameter.PropertyChanged -= this.LocationChanged;
				this.NotesParameter.PropertyChanged -= this.NotesChanged;

				this.StartReportCommand.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// A sample implementation for refreshing the required parameter value.
		/// </summary>
		/// <remarks>
		/// Called by base class when active page changes.
		/// </remarks>
		protected override void RefreshValuesCallback()
		{
			// A name is generated only while none exists, so a name typed or browsed by the user
			// survives later page refreshes.
			if (string.IsNullOrEmpty(this.FileName))
			{
				var customTool = (SmvResultsTool)base.UipTools.CustomTools["SmvResults"];
				string tagParameterName = ResourceManager.FindString("STR_Tag");
				// Labels are matched against the current culture's resource string. First throws
				// InvalidOperationException if no result carries that label.
				var tagItem = customTool.TestResults.First(item => item.Label == tagParameterName);
				string tagValue = tagItem.Value;

				string serialParameterName = ResourceManager.FindString("STR_SerialNumber");
				var serialItem = customTool.TestResults.First(item => item.Label == serialParameterName);
				string serialValue = serialItem.Value;

				var currentTime = DateTime.Now;
				// The format info is cloned so that changing its separators never alters the
				// culture's own instance, which may be read-only.
				var cultureDateTimeInfo = (DateTimeFormatInfo)DateTimeFormatInfo.GetInstance(CultureInfo.CurrentCulture).Clone();
				// Separators become '-' so date and time avoid '/' and ':' in the file name.
				// Example: a short time of "2:05 PM" becomes "2-05 PM".
				cultureDateTimeInfo.DateSeparator = "-";
				string dateString = currentTime.ToString("d", cultureDateTimeInfo);
				cultureDateTimeInfo.TimeSeparator = "-";
				string timeString = currentTime.ToString("t", cultureDateTimeInfo);

				// Shape is "<tag>_#<serial>_<date>_<time>"; any remaining characters pass through
				// ReplaceForbiddenCharsForFileName with '_'.
				this.FileName = (tagValue + "_#" + serialValue + "_" + dateString + "_" + timeString).ReplaceForbiddenCharsForFileName('_');
			}

			base.RefreshValuesCallback();
		}

		/// <summary>
		/// Synchronous callback method that can be used to handle the required operation before communication related operations. This method is called on communication thread from PageViewModelBase. If there is no unexpected errors, need to call the RaiseAllCommandsCanExecuteChanged at the end of execution to update command's can execute state, if needed.
		/// </summary>
		/// <param name="operationCallback">The operation callback.</param>
		protected override void ApplyChangesSync(Action operationCallback)
		{
			// The report is produced synchronously on the communication thread before the base
			// apply runs.
			this.StartReportCommand.Execute(null);

			base.ApplyChangesSync(operationCallback);
		}

		/// <summary>
		/// A sample implementation for controlling the CanExecute state of the apply changes command.
		/// </summary>
		/// <param name="param">The parameter passed from CanExecute event.</param>
		/// <returns>The command can execute state.</returns>
		/// <remarks>
		/// Called by base class when there is a potential for the Apply Changes command CanExecute state change.
		/// </remarks>
		protected override bool ApplyChangesCommandCanExecute(object param)
		{
			// A blank FileName keeps Apply disabled even when the report command itself could run.
			return !base.IsCommunicationBusy && !base.HasValidationError && !string.IsNullOrWhiteSpace(this.FileName) && this.StartReportCommand.CanExecute(param);
		}

		#endregion Methods

		private void BrowseCommandExecute(string str)
		{
			var settings = this.UipTools.Settings;
			var dialog = (IUiFileAccessService)this.UipTools.FileAccess;

			MessageResult result;
			// The dialog is shown again only when an error message returns Retry.
			do
			{
				// The dialog opens in the saved settings folder, not in FileFolder, and suggests
				// the current FileName.
				var fileSaveDialogResult = dialog.OpenFileSaveDialog(settings.BackupReportFolder, ResourceManager.FindString("STR_PdfFilesFilter"), "pdf", ResourceManager.FindString("STR_SaveFileDialogTitle"), this.FileName);
				if (fileSaveDialogResult.DialogState == FileDialogState.Cancelled)
				{
					return;
				}

				switch (fileSaveDialogResult.FileState)
				{
					case FileCheckState.Accessible:
						// The folder is set before the name, so the FilePath derived from the name
						// uses the new folder.
						this.FileFolder = fileSaveDialogResult.FolderPath;
						this.FileName = Path.GetFileNameWithoutExtension(fileSaveDialogResult.FileFullPath);
						// Marks this exact path as already confirmed for overwrite. Typing a
						// different name afterwards produces a FilePath that no longer matches it.
						this.OverwriteConfirmedFilePath = this.FilePath;

						// The folder is persisted so later dialogs and new instances of this page
						// start there.
						settings.BackupReportFolder = this.FileFolder;
						settings.DefaultSavePath = fileSaveDialogResult.FolderPath;
						settings.SaveSettings();

						// Abort ends the retry loop after a successful choice.
						result = MessageResult.Abort;
						break;

					case FileCheckState.InvalidPath:
						result = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), fileSaveDialogResult.FileFullPath, MessageButtonPreset.Abort, MessageIcon.Error);
						break;

					case FileCheckState.FileNotFound:
						result = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"), ResourceManager.FindString("STR_CantSaveFileNotFound"), fileSaveDialogResult.FileFullPath, MessageButtonPreset.Abort, MessageIcon.Error);
						break;

					case FileCheckState.NoAccess:
						result = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), fileSaveDialogResult.FileFullPath, MessageButtonPreset.Abort, MessageIcon.Error);
						break;

					case FileCheckState.PathTooLong:
						result = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"), ResourceManager.FindString("STR_CantSavePathTooLong"), fileSaveDialogResult.FileFullPath, MessageButtonPreset.Abort, MessageIcon.Error);
						break;

					default:
						result = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), fileSaveDialogResult.FileFullPath, MessageButtonPreset.Abort, MessageIcon.Error);
						break;
				}
			}
			while (result == MessageResult.Retry);
		}

		private void ContactNameChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only changes to the validated value are forwarded. The IsDisposed check ignores
			// notifications that arrive after disposal.
			if (!this.IsDisposed && e.PropertyName == "ValidatedDisplayValueConverted")
			{
				if (this.reportCreator != null)
				{
					this.reportCreator.ContactName = this.ContactNameParameter.ValidatedDisplayValueConverted.ToString();
				}
			}
		}

		private void ContactInformationChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!this.IsDisposed && e.PropertyName == "ValidatedDisplayValueConverted")
			{
				if (this.reportCreator != null)
				{
					this.reportCreator.ContactInformation = this.ContactInformationParameter.ValidatedDisplayValueConverted.ToString();
				}
			}
		}

		private void LocationChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!this.IsDisposed && e.PropertyName == "ValidatedDisplayValueConverted")
			{
				if (this.reportCreator != null)
				{
					this.reportCreator.Location = this.LocationParameter.ValidatedDisplayValueConverted.ToString();
				}
			}
		}

		private void NotesChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!this.IsDisposed && e.PropertyName == "ValidatedDisplayValueConverted")
			{
				if (this.reportCreator != null)
				{
					this.reportCreator.Notes = this.NotesParameter.ValidatedDisplayValueConverted.ToString();
				}
			}
		}
	}
}
