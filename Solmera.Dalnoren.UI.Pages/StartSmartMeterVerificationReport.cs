using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
	/// <summary>
	/// Implementes the ICommand interface for starting report generation.
	/// </summary>
	public class StartSmartMeterVerificationReport : ICommand, IDisposable
	{
		private readonly IConfigurationReportCreator smvReportCreator;
		private readonly IFilePath filePath;
		private readonly UipUiTools uipTools;
		private bool canBeExecuted;
		private bool cancelRequested;

		/// <summary>
		/// Initializes a new instance of the StartSmartMeterVerificationReport class.
		/// </summary>
		/// <param name="reportCreator">The report creator.</param>
		/// <param name="filePathHolder">The File Path holder.</param>
		/// <param name="uipTools">The Uip Tools.</param>
		public StartSmartMeterVerificationReport(IConfigurationReportCreator reportCreator, IFilePath filePathHolder, UipUiTools uipTools)
		{
			this.smvReportCreator = reportCreator;
			this.filePath = filePathHolder;
			this.uipTools = uipTools;
			// Execution stays disabled until a FilePath or FileFolder change arrives. Dispose
			// removes this handler.
			this.filePath.PropertyChanged += this.OnFilePathPropertyChanged;
		}

		/// <summary>
		/// Occurs when changes occur that affect whether or not the command should execute.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		private bool CanBeExecuted
		{
			get
			{
				return this.canBeExecuted;
			}

			set
			{
				// CanExecuteChanged is raised only when the value actually changes.
				if (this.CanBeExecuted != value)
				{
					this.canBeExecuted = value;
					this.CanExecuteChanged?.Invoke(this, new EventArgs());
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether IsOverwriteConfirmationActual.
		/// Overwrite is confirmed in OkCommandExecute and if we do not start to actual prosess this value is changed, then overwrite confirmation is register and we can continue generating report for that overwrite confirmed file.
		/// </summary>
		private bool IsOverwriteConfirmationActual
		{
			// True only when the current path matches the one stored as confirmed.
			// CheckFileAndPath clears the stored path on every run that gets that far.
			get { return this.filePath.FilePath == this.filePath.OverwriteConfirmedFilePath; }
		}

		/// <summary>
		/// Define the method to be called when the command is invoked.
		/// </summary>
		/// <param name="parameter">
		/// Data used by the command. If the command does not require data to be passed, this object can be set to null.
		/// </param>
		public void Execute(object parameter)
		{
			// Reset on every run so a cancel from an earlier run does not stop this one.
			this.cancelRequested = false;
			string fileName = this.filePath.FilePath;

			if (!this.CheckFileAndPath(fileName))
			{
				return;
			}

			this.uipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_GeneratingReport") + " " + "0%", this.CancelBackup);

			// The report is built on a pool thread while the progress dialog stays up. The
			// captured name is passed so the worker uses this run's path.
			System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
			{
				this.CreateReport(fileName);
			});
		}

		/// <summary>
		/// Defines the method that determines whether the command can execute in its current state.
		/// </summary>
		/// <param name="parameter">
		/// Data used by the command.  If the command does not require data to be passed, this object can be set to <see langword="null" />.
		/// </param>
		/// <returns>A value indicating whether the command can be executed</returns>
		/// <remarks>
		/// Returns the can execute state.
		/// </remarks>
		public bool CanExecute(object parameter)
		{
			return this.CanBeExecuted;
		}

		/// <summary>
		/// Dispose the object and its attributes.
		/// </summary>
		public void Dispose()
		{
			this.filePath.PropertyChanged -= this.OnFilePathPropertyChanged;
		}

		private bool CheckFileAndPath(string fileName)
		{
			// Names of 260 characters or more are rejected before any folder is created.
			if (fileName.Length >= 260)
			{
				this.ShowError("STR_SaveReportFailed", "STR_ConfigReportPathTooLong", fileName);
				return false;
			}

			if (!Directory.Exists(this.filePath.FileFolder))
			{
				try
				{
					Directory.CreateDirectory(this.filePath.FileFolder);
				}
				catch
				{
					this.ShowError("STR_SaveReportFailed", "STR_ConfigReportCantCreateFolder", this.filePath.FileFolder);
					return false;
				}
			}

			// Asks only for an existing file that has not already been confirmed. No and Cancel
			// both clear the confirmation and abort.
			if (!this.IsOverwriteConfirmationActual && File.Exists(fileName))
			{
				var dialogresult = this.uipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveReport"), ResourceManager.FindString("STR_ReportFileExistMsg"), fileName, MessageButtonPreset.YesNoCancel, MessageIcon.Warning);
				if (dialogresult != MessageResult.Yes)
				{
					this.filePath.OverwriteConfirmedFilePath = string.Empty;
					return false;
				}
			}

			// The confirmation is used once, so the next run asks again.
			this.filePath.OverwriteConfirmedFilePath = string.Empty;
			if (!this.CheckAccess(fileName))
			{
				return false;
			}

			return true;
		}

		private void CreateReport(string fileName)
		{
			this.smvReportCreator.StartReport(fileName);

			// Polls every 30 ms and runs at least once. It stops on cancel, on a failed execution,
			// or when progress reaches 100.
			do
			{
				if (this.cancelRequested)
				{
					break;
				}

				Thread.Sleep(30);
				int progress = this.smvReportCreator.Progress;
				this.uipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_GeneratingReport") + " " + progress.ToString() + "%");
			}
			while (this.smvReportCreator.ExecutionOk && this.smvReportCreator.Progress < 100);

			var success = this.smvReportCreator.ExecutionOk;
			// Shown as a success only when the run was not cancelled and execution succeeded.
			this.uipTools.Dialog.Progress.Hide(!this.cancelRequested & success, 2000);

			bool saved = this.smvReportCreator.SaveReportOk;
			// A failed save is checked first, so it wins over a failed execution.
			if (!saved)
			{
				this.ShowError("STR_SaveReportFailed", "STR_CantSaveFileBusy", this.filePath.FilePath);
				return;
			}
			else if (!success)
			{
				this.ShowError("STR_SaveReportFailed", "STR_SaveReportFailedDetails", string.Empty);
				return;
			}

			// Only runs that were not cancelled wait 2 s before navigating back.
			if (!this.cancelRequested)
			{
				System.Threading.Thread.Sleep(2000);
			}

			this.uipTools.Navigation.ExecuteNavigateBack();
		}

		private void ShowError(string title, string message, string details)
		{
			this.uipTools.Dialog.Message.ShowModal(ResourceManager.FindString(title), ResourceManager.FindString(message), details, MessageButtonPreset.Accept, MessageIcon.Error);
		}

		private bool CheckAccess(string fileFullPath)
		{
			// Checks the file itself when it exists and otherwise its folder. checkForDir is true
			// in the folder case.
			var pathToCheck = File.Exists(fileFullPath) ? fileFullPath : Path.GetDirectoryName(fileFullPath);
			bool checkForDir = !File.Exists(fileFullPath);
			FileCheckState fileCheckResult = this.uipTools.FileAccess.CheckPathForAccessByACL(pathToCheck, checkForDir);
			switch (fileCheckResult)
			{
				// Accessible still fails if the existing file cannot be opened exclusively.
				case FileCheckState.Accessible:
					// check if an existing file is open
					return this.IsPdfFileOpen(fileFullPath);
				case FileCheckState.FileNotFound:
					this.ShowError("STR_SaveReportFailed", "STR_CantSaveFileNotFound", ResourceManager.FindString("STR_CantSaveFileNotFoundDetails"));
					return false;
				case FileCheckState.InvalidPath:
				case FileCheckState.NoAccess:
					this.ShowError("STR_SaveReportFailed", "STR_CantSaveFileNoAccess", ResourceManager.FindString("STR_CantSaveFileNoAccessDetails"));
					return false;
				case FileCheckState.PathTooLong:
					this.ShowError("STR_SaveReportFailed", "STR_CantSavePathTooLong", ResourceManager.FindString("STR_CantSavePathTooLongDetails"));
					return false;
				// Any other state is reported as the file being busy.
				default:
					this.ShowError("STR_SaveReportFailed", "STR_CantSaveConfigFileBusy", ResourceManager.FindString("STR_CantSaveConfigFileBusyDetails"));
					return false;
			}
		}

		private bool IsPdfFileOpen(string fileFullPath)
		{
			// Returns true when the file is absent or can be opened with no sharing. An
			// IOException, such as another process holding the file, gives false.
			var file = new FileInfo(fileFullPath);
			if (File.Exists(fileFullPath))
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

		private void CancelBackup()
		{
			// Set before the cancel call so the polling loop exits on its next pass.
			this.cancelRequested = true;
			this.smvReportCreator.CancelReport();

			this.uipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_CancellingMsg"));
		}

		private void OnFilePathPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "FilePath" || e.PropertyName == "FileFolder")
			{
				// Both the folder and the path must be non-blank.
				this.CanBeExecuted = !string.IsNullOrWhiteSpace(this.filePath.FileFolder) && !string.IsNullOrEmpty(this.filePath.FileFolder) && !string.IsNullOrWhiteSpace(this.filePath.FilePath) && !string.IsNullOrEmpty(this.filePath.FilePath);
			}
		}
	}
}
