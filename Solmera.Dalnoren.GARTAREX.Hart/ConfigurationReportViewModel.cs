/*
 * Backs up every readable device register to a ".rmbak" text file and can also produce a PDF
 * configuration report next to it. The constructor registers the tag and serial-number parameters
 * and wires the commands. RefreshValuesCallback proposes a file name and folder. Browse can
 * replace that path and pre-confirm overwriting it. StartBackupReportCommandExecute runs its
 * checks in order and then queues Backup on a thread-pool thread behind a progress dialog. Backup
 * reads registers in batches, writes the file, then polls the report creator. CancelBackup talks
 * to the worker only through the shared cancelRequested flag, and the methods share fullPath and
 * overwriteConfirmedFilePath.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;

using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Converters;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
	public class ConfigurationReportViewModel : DevicePageBase
	{
		#region fields

		/// <summary>
		/// Set from the progress dialog's cancel callback and read by Backup on the worker thread,
		/// which resets it to false at start. Cancellation is only noticed between read batches and
		/// inside the report wait loop.
		/// </summary>
		private bool cancelRequested = false;

		private bool isReportRequested;
		/// <summary>
		/// Holds the exact full path the user accepted in the save dialog. While it equals
		/// fullPath, StartBackupReportCommandExecute skips its own overwrite prompt. It is cleared
		/// on every start attempt, so a confirmation applies to one attempt only.
		/// </summary>
		private string overwriteConfirmedFilePath;
		private string fileName;
		private string fileFolder;
		/// <summary>
		/// Built as FileFolder + FileName + ".rmbak" with no separator inserted, so the folder
		/// string has to carry its own trailing separator for the result to name a file inside it.
		/// </summary>
		private string fullPath;

		/// <summary>
		/// Lets RefreshValuesCallback build the default file name only once, so later refreshes do
		/// not overwrite a name the user has typed.
		/// </summary>
		private bool isFirstTimeFileName;

		#endregion

		#region ctor

		public ConfigurationReportViewModel(UipUiTools uipTools, IPage parentPage)
			: base(uipTools, parentPage)
		{
			this.overwriteConfirmedFilePath = string.Empty;
			this.Label.Reference = "STR_SaveConfiguration";

			Parameters.AddParameter("CM_HART-Tag", ParameterHandling.ReadWrite);
			Parameters.AddParameter("CM_Factory-FinalAssemblySerialNo_0", ParameterHandling.Read);

			// Start is enabled only when StartBackupReportCommandCanExecute finds both a folder
			// and a name.
			StartBackupReportCommand = new RelayCommand<string>(this.StartBackupReportCommandExecute, this.StartBackupReportCommandCanExecute);
			CancelCommand = new RelayCommand<string>(this.CancelCommandExecute);
			BrowseCommand = new RelayCommand<string>(this.BrowseCommandExecute);

			this.IsReportRequested = true;

			// The Count check keeps History[0] from being read on an empty history.
			if (this.UipTools.Navigation.History.Count > 0 && this.UipTools.Navigation.History[0].Label.Reference == "STR_Configure")
			{
				this.Label.Reference = "STR_PrintSaveFullReport";
			}

			this.isFirstTimeFileName = true;
		}

		#endregion

		#region properties

		public override string Name
		{
			get
			{
				return "ConfigurationReport";
			}
		}

		public ICommand StartBackupReportCommand { get; }
		public ICommand CancelCommand { get; }
		public ICommand BrowseCommand { get; }

		public bool IsReportRequested
		{
			get { return this.isReportRequested; }
			set
			{
				this.Set("IsReportRequested", ref this.isReportRequested, value);
			}
		}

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
		/// True only when the path about to be written is the one confirmed in Browse. An empty
		/// confirmed path cannot match fullPath, because fullPath always ends in ".rmbak".
		/// </summary>
		private bool IsOverwriteConfirmationActual
		{
			get
			{
				return this.fullPath == this.overwriteConfirmedFilePath;
			}
		}
		#endregion

		#region methods

		/// <summary>
		/// Builds the default name as tag, "_#", serial, date and time, then passes the whole
		/// string through ReplaceForbiddenCharsForFileName. For example, tag "T1", serial "42" and
		/// a time of "14:30" give "T1_#42_&lt;date&gt;_14-30" before that last step.
		/// </summary>
		protected override void RefreshValuesCallback()
		{
			var activeTag = Parameters["CM_HART-Tag"].DisplayValueText;
			var finalAssemblySerialNumber = Parameters["CM_Factory-FinalAssemblySerialNo_0"].DisplayValueText;
			var currentDate = this.ReplaceDateSeparator(DateTime.Now.ToShortDateString());
			var currentTime = this.ReplaceTimeSeparator(DateTime.Now.ToShortTimeString());

			if (this.isFirstTimeFileName)
			{
				this.FileName = (activeTag + "_#" + finalAssemblySerialNumber + "_" + currentDate + "_" + currentTime).ReplaceForbiddenCharsForFileName('_');
				this.isFirstTimeFileName = false;
			}

			var uipSettings = (R5408UipSettings)this.UipTools.Settings;

			// set / get foldername
			this.FileFolder = uipSettings.BackupReportFolder;

			// A configured report folder that no longer exists falls back to the restore folder.
			// That folder is not checked here; StartBackupReportCommandExecute creates it if
			// needed.
			if (!Directory.Exists(this.FileFolder))
			{
				this.FileFolder = uipSettings.RestoreFolderPath;
			}

			// fullPath is refreshed on every refresh, so it tracks FileFolder even after the name
			// has been fixed.
			this.fullPath = this.FileFolder + this.FileName + ".rmbak";

			base.RefreshValuesCallback();
		}

		/// <summary>
		/// Turns any short-date separator into '-', because '/' and '\' cannot appear in a file
		/// name. A culture format such as dd.MM.yyyy or dd/MM/yyyy comes out as dd-MM-yyyy.
		/// </summary>
		private string ReplaceDateSeparator(string date)
		{
			foreach (var ch in new[] { '/', '\\', '.', '_', ' ' })
			{
				date = date.Replace(ch, '-');
			}

			return date;
		}

		/// <summary>
		/// Same idea for times: "14:30" becomes "14-30", and "2:30 PM" becomes "2-30-PM" because
		/// the space is replaced too.
		/// </summary>
		private string ReplaceTimeSeparator(string time)
		{
			foreach (var ch in new[] { ':', '/', '\\', '.', '_', ' ' })
			{
				time = time.Replace(ch, '-');
			}

			return time;
		}

		/// <summary>
		/// Runs its checks in a fixed order, and any failure shows a modal and returns. The order
		/// is: path length, name clean-up, folder creation, overwrite prompt, access check on the
		/// ".rmbak" file, then on the ".pdf" when a report is requested. Only when every check
		/// passes does the backup start.
		/// </summary>
		private void StartBackupReportCommandExecute(string str)
		{
			// refresh path
			this.fullPath = this.FileFolder + this.FileName + ".rmbak";
			// 260 characters is the classic Windows MAX_PATH limit. The length is checked on the
			// name as typed, before forbidden characters are replaced.
			if (this.fullPath.Length >= 260)
			{
				this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigurationFailed"), ResourceManager.FindString("STR_ConfigReportPathTooLong"), this.FileFolder + this.FileName + ".rmbak", MessageButtonPreset.Ok, MessageIcon.Warning);
				return;
			}

			this.FileName = this.FileName.ReplaceForbiddenCharsForFileName('_');

			// Rebuilt because the clean-up above may have changed FileName.
			this.fullPath = this.FileFolder + this.FileName + ".rmbak";

			// check path
			if (!Directory.Exists(this.FileFolder))
			{
				// Any exception while creating the folder, such as a bad path or missing rights,
				// ends the attempt with the cannot-create-folder message.
				try
				{
					Directory.CreateDirectory(this.FileFolder);
				}
				catch
				{
					this.UipTools.Dialog.Message.ShowModal(
						ResourceManager.FindString("STR_SaveConfigurationFailed"),
						ResourceManager.FindString("STR_ConfigReportCantCreateFolder"),
						this.FileFolder,
						MessageButtonPreset.Ok,
						MessageIcon.Warning);

					return;
				}
			}

			// check override
			if ((!this.IsOverwriteConfirmationActual && File.Exists(this.fullPath))
				|| ((!this.IsOverwriteConfirmationActual && this.IsReportRequested && File.Exists(this.fullPath.Remove(this.fullPath.Length - 6, 6) + ".pdf"))))
			{
				// The prompt appears if the ".rmbak" exists, or if a report is requested and the
				// ".pdf" exists, unless Browse already confirmed this path. Remove(Length - 6, 6)
				// strips the six characters of ".rmbak", turning "C:\R\a.rmbak" into "C:\R\a". Any
				// answer other than Yes, including No and Cancel, aborts.
				if (this.UipTools.Dialog.Message.ShowModal(
					ResourceManager.FindString("STR_SaveConfiguration"),
					ResourceManager.FindString("STR_ConfigReportFileExistMsg"),
					this.fullPath.Remove(this.fullPath.Length - 6, 6),
					MessageButtonPreset.YesNoCancel,
					MessageIcon.Question) != MessageResult.Yes)
				{
					this.overwriteConfirmedFilePath = string.Empty;

					return;
				}
			}

			// Cleared here as well, so the next click on Start asks again about the same existing
			// file.
			this.overwriteConfirmedFilePath = string.Empty;

			// check access with result (throws no exception)
			var path = File.Exists(this.fullPath) ? this.fullPath : Path.GetDirectoryName(this.fullPath);
			// An existing file is checked itself. Otherwise only its directory is checked, flagged
			// by checkOnlyDirectory, because there is no file yet whose access could be tested.
			var checkOnlyDirectory = !File.Exists(this.fullPath);
			var pathState = this.UipTools.FileAccess.CheckPathForAccessByACL(path, checkOnlyDirectory);

			switch (pathState)
			{
				case FileCheckState.ItemNotFound:
					this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigurationFailed"), ResourceManager.FindString("STR_CantSaveFileNotFound"), ResourceManager.FindString("STR_CantSaveFileNotFoundDetails"), MessageButtonPreset.Ok, MessageIcon.Warning);
					return;
				case FileCheckState.FileBusy:
					this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigurationFailed"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), ResourceManager.FindString("STR_CantSaveFileNoAccessDetails"), MessageButtonPreset.Ok, MessageIcon.Warning);
					return;
				case FileCheckState.NoAccess:
					this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigurationFailed"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), ResourceManager.FindString("STR_CantSaveFileNoAccessDetails"), MessageButtonPreset.Ok, MessageIcon.Warning);
					return;
				case FileCheckState.TooLong:
					this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigurationFailed"), ResourceManager.FindString("STR_CantSavePathTooLong"), ResourceManager.FindString("STR_CantSavePathTooLongDetails"), MessageButtonPreset.Ok, MessageIcon.Warning);
					return;
				case FileCheckState.Writable:
					// The PDF goes to the same base path with ".pdf". It gets the same
					// existing-file-or-directory access check, and its failures use the
					// report-specific title.
					if (this.IsReportRequested)
					{
						// PDF: check access
						var pathPdf = this.fullPath.Remove(this.fullPath.Length - 6, 6) + ".pdf";

						var pathPdfAux = File.Exists(pathPdf) ? pathPdf : Path.GetDirectoryName(pathPdf);
						var checkOnlyDirectoryPdf = !File.Exists(pathPdf);
						var pathStatePdf = this.UipTools.FileAccess.CheckPathForAccessByACL(pathPdfAux, checkOnlyDirectoryPdf);

						switch (pathStatePdf)
						{
							case FileCheckState.Writable:
								break;
							case FileCheckState.ItemNotFound:
								this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigReportFailed"), ResourceManager.FindString("STR_CantSaveFileNotFound"), ResourceManager.FindString("STR_CantSaveFileNotFoundDetails"), MessageButtonPreset.Ok, MessageIcon.Warning);
								return;
							case FileCheckState.FileBusy:
								this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigReportFailed"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), ResourceManager.FindString("STR_CantSaveFileNoAccessDetails"), MessageButtonPreset.Ok, MessageIcon.Warning);
								return;
							case FileCheckState.NoAccess:
								this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigReportFailed"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), ResourceManager.FindString("STR_CantSaveFileNoAccessDetails"), MessageButtonPreset.Ok, MessageIcon.Warning);
								return;
							case FileCheckState.TooLong:
								this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigReportFailed"), ResourceManager.FindString("STR_CantSavePathTooLong"), ResourceManager.FindString("STR_CantSavePathTooLongDetails"), MessageButtonPreset.Ok, MessageIcon.Warning);
								return;
							default:
								this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigReportFailed"), ResourceManager.FindString("STR_CantSaveConfigFileBusy"), ResourceManager.FindString("STR_CantSaveConfigFileBusyDetails"), MessageButtonPreset.Ok, MessageIcon.Warning);
								return;
						}
					}

					// all checks green, start saving
					this.UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_GeneratingDeviceBackup") + " 0%", this.CancelBackup);
					// The progress dialog is shown first, with 0% and CancelBackup as its cancel
					// action. The lambda reads this.fullPath when the work item runs, not when it
					// is queued.
					ThreadPool.QueueUserWorkItem(obj => this.Backup(this.fullPath));
					break;
				default:
					this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigurationFailed"), ResourceManager.FindString("STR_CantSaveConfigFileBusy"), ResourceManager.FindString("STR_CantSaveConfigFileBusyDetails"), MessageButtonPreset.Ok, MessageIcon.Warning);
					return;
			}
		}

		/// <summary>
		/// IsNullOrWhiteSpace already rejects null and empty strings, so this returns true only
		/// when both folder and name contain a non-whitespace character.
		/// </summary>
		private bool StartBackupReportCommandCanExecute(object param)
		{
			return !string.IsNullOrWhiteSpace(this.FileFolder) && !string.IsNullOrEmpty(this.FileFolder) &&
				   !string.IsNullOrWhiteSpace(this.FileName) && !string.IsNullOrEmpty(this.FileName);
		}

		private void CancelCommandExecute(string str)
		{
			this.UipTools.Navigation.ExecuteNavigateBack();
		}

		/// <summary>
		/// Repeats the save dialog, starting in BackupReportFolder, for as long as the user answers
		/// Retry to an access problem. Abort returns with all state unchanged. A writable choice
		/// sets the path, marks it confirmed and saves the settings. Cancel on an error message
		/// leaves the loop without changing anything.
		/// </summary>
		private void BrowseCommandExecute(string str)
		{
			var uipSettings = (R5408UipSettings)this.UipTools.Settings;
			var fileAccess = (IUiFileAccessService)this.UipTools.FileAccess;

			var result = MessageResult.None;

			do
			{
				// -> writable
				var saveDialogResult = fileAccess.OpenFileSaveDialog(
					uipSettings.BackupReportFolder,
					"RRM Backup files | *.rmbak",
					"rmbak",
					 ResourceManager.FindString("STR_SaveFileDialogTitle"),
					this.FileName);

				if (saveDialogResult.DialogState == FileDialogState.Abort)
				{
					return;
				}

				switch (saveDialogResult.FileState)
				{
					case FileCheckState.Writable:
						this.fullPath = saveDialogResult.FileFullPath;
						this.FileName = Path.GetFileNameWithoutExtension(saveDialogResult.FileFullPath);
						this.FileFolder = saveDialogResult.FolderPath;
						// Marks this exact path as confirmed, so StartBackupReportCommandExecute
						// will not prompt again about overwriting it.
						this.overwriteConfirmedFilePath = this.fullPath;

						// Saved to settings so the next RefreshValuesCallback and the next dialog
						// start in the chosen folder.
						uipSettings.BackupReportFolder = this.FileFolder;
						uipSettings.DefaultSavePath = saveDialogResult.FolderPath;
						uipSettings.SaveSettings();

						result = MessageResult.Ok;
						break;
					case FileCheckState.FileBusy:
						result = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), saveDialogResult.FileFullPath, MessageButtonPreset.RetryCancel, MessageIcon.Warning);
						break;
					case FileCheckState.ItemNotFound:
						result = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"), ResourceManager.FindString("STR_CantSaveFileNotFound"), saveDialogResult.FileFullPath, MessageButtonPreset.RetryCancel, MessageIcon.Warning);
						break;
					case FileCheckState.NoAccess:
						result = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), saveDialogResult.FileFullPath, MessageButtonPreset.RetryCancel, MessageIcon.Warning);
						break;
					case FileCheckState.TooLong:
						result = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"), ResourceManager.FindString("STR_CantSavePathTooLong"), saveDialogResult.FileFullPath, MessageButtonPreset.RetryCancel, MessageIcon.Warning);
						break;
					default:
						result = this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveToFile"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), saveDialogResult.FileFullPath, MessageButtonPreset.RetryCancel, MessageIcon.Warning);
						break;
				}
			}
			while (result == MessageResult.Retry);
		}

		/// <summary>
		/// Only raises the flag and changes the dialog text. Backup finishes the current batch read
		/// before it notices.
		/// </summary>
		private void CancelBackup()
		{
			this.cancelRequested = true;
			this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_CancellingMsg"));
		}

		/// <summary>
		/// Works in three phases: collect register IDs, read their values in batches, and write the
		/// file. Then, when IsReportRequested is set, it waits for the PDF creator. Every failure
		/// or cancellation path hides the progress dialog with a success flag of false.
		/// </summary>
		private void Backup(string fileName)
		{
			var backupIsOk = true;
			var executionOk = true;
			var saveReportOk = true;
			// Each BeginReadParameters call asks for at most this many registers.
			var maxRegistersPerCall = 90;

			var address = string.Empty;
			var tag = string.Empty;
			var unitId = string.Empty;
			var appSwVersion = string.Empty;

			Dictionary<string, IParameter> allParameters = this.UipTools.Device.GetAllParameters();
			var currentParameters = new List<string>();

			this.cancelRequested = false;

			// skip run-only registers
			foreach (var parameterId in allParameters.Keys)
			{
				IParameter parameter;
				if (allParameters.TryGetValue(parameterId, out parameter))
				{
					// Only registers are kept; other parameters are skipped. A register is dropped
					// when its access flags contain every bit of TransparentReadOnly. The
					// resulting order is the dictionary's enumeration order, and the writing phase
					// relies on the values keeping that same order.
					var register = parameter as IRegister;
					if (parameter != null && register != null
						&& (register.RegisterInfo.Access & RegisterAccess.TransparentReadOnly) != RegisterAccess.TransparentReadOnly)
					{
						currentParameters.Add(parameterId);
					}
				}
			}

			var valueList = new List<string>();
			// Becomes true when a read fails. The outer loop condition then stops further batches.
			var barThreadOk = false;

			// read all parameters
			for (var i = 0; i < currentParameters.Count && !this.cancelRequested && !barThreadOk; i += maxRegistersPerCall)
			{
				var paramList = new List<string>();

				// Size of this batch. With 200 IDs, i takes 0, 90 and 180, giving batches of 90,
				// 90 and 20.
				var paramNumber = currentParameters.Count - i >= maxRegistersPerCall ? maxRegistersPerCall : currentParameters.Count - i;

				for (var j = 0; j < paramNumber; j++)
				{
					paramList.Add(currentParameters[i + j]);
				}

				// End is called right after Begin, so the worker blocks until the batch is read.
				// Results are then indexed by position j, matching the order of paramList.
				var asyncResult = this.UipTools.Device.BeginReadParameters(paramList, QueuePriority.Low, null, null);
				var valueDictionary = this.UipTools.Device.EndReadParameters(asyncResult);

				// put the results to actual state list
				for (var j = 0; j < paramNumber; j++)
				{
					// A null value or a non-Ok status ends this batch and marks the backup failed.
					// Values already collected are never written, because backupIsOk is now false.
					if (valueDictionary[j].Value == null || valueDictionary[j].Status != ReadStatus.Ok)
					{
						barThreadOk = true;
						backupIsOk = false;

						break;
					}

					// Doubles are parsed back from their current-culture text, rounded to six
					// decimals and written with the invariant culture: 0.12345678 becomes
					// "0.123457". Writing with the invariant culture keeps '.' as the decimal
					// separator whatever the user's locale.
					if (valueDictionary[j].Value is double)
					{
						double value;
						double.TryParse(valueDictionary[j].Value.ToString(), out value);
						value = Math.Round(value, 6);

						valueList.Add(value.ToString(CultureInfo.InvariantCulture));
					}
					else if (valueDictionary[j].Value is DateTime)
					{
						// Dates are written day/month/year. The invariant culture keeps '/' as the
						// separator.
						valueList.Add(((DateTime)valueDictionary[j].Value).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
					}
					else if (valueDictionary[j].Value is float)
					{
						valueList.Add(((float)valueDictionary[j].Value).ToString(CultureInfo.InvariantCulture));
					}
					else
					{
						valueList.Add(valueDictionary[j].Value.ToString());
					}

					// The header fields are collected while the values stream past, so no separate
					// read is needed for them.
					if (paramList[j] == "CM_DefaultProtected-HartPollAddress")
					{
						address = valueDictionary[j].Value.ToString();
					}
					if (paramList[j] == "CM_HART-Tag")
					{
						tag = valueDictionary[j].Value.ToString();
					}
					if (paramList[j] == "CM_Factory-FinalAssemblySerialNo_0")
					{
						unitId = valueDictionary[j].Value.ToString();
					}
					if (paramList[j] == "DeviceInfo-ApplSWVerNum")
					{
						appSwVersion = IniFileInfo.FromConvertedString((string)new GswRevisionConverter().Convert(valueDictionary[j].Value.ToString(), typeof(string), null, null)).VersionString;
					}
				}

				// With a report, reading fills 0–90% and the report fills the rest; without one,
				// reading fills 0–100%. The value uses i, the batch start, so with 200 IDs and a
				// report the last update reads 180 / 200 × 90 = 81%.
				var autoReport = this.IsReportRequested ? 90 : 100;
				var percentDone = (int)((((float)i) / ((float)currentParameters.Count)) * autoReport);

				this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_GeneratingDeviceBackup") + " " + percentDone.ToString() + "%");
			}

			// The file is written only when every read succeeded and nobody cancelled, which also
			// means valueList lines up one-to-one with currentParameters.
			if (backupIsOk && !this.cancelRequested)
			{
				// write config file
				StreamWriter sw = null;
				try
				{
					// The StreamWriter(string) constructor creates the file or overwrites an
					// existing one.
					sw = new StreamWriter(fileName);

					sw.WriteLine("[INFO]");
					sw.WriteLine("Protocol=" + ResourceManager.FindString("STR_Hart"));
					sw.WriteLine("Address=" + address);
					sw.WriteLine("DeviceTag=" + tag);
					sw.WriteLine("DeviceType=5408");
					sw.WriteLine("Version=" + IniFileInfo.FromConvertedString(appSwVersion).VersionString);

					sw.WriteLine("IniVersion=" + IniFileInfo.FromConvertedString(((SolmeraFieldDeviceInfo)this.UipTools.Device.DeviceInformation).GswRevision).VersionString);

					sw.WriteLine("SensorBusConnection=0");
					sw.WriteLine("UnitID=" + unitId);
					sw.WriteLine("Time_Stamp=" + DateTime.Now.ToString(CultureInfo.InvariantCulture));
					sw.WriteLine(string.Empty);
					sw.WriteLine("[HREG]");

					// Registers start in the [HREG] section. At the first register whose type is
					// Slave, an [IREG] header is written once, and every register after it lands
					// there whatever its type, so the section split depends on the collection
					// order.
					var startIreg = false;

					for (var x = 0; x < valueList.Count; x++)
					{
						if (!startIreg)
						{
							IParameter param;

							allParameters.TryGetValue(currentParameters[x], out param);

							var reg = param as IRegister;
							if (param != null && reg != null && reg.RegisterInfo.RegisterType == RegisterType.Slave)
							{
								sw.WriteLine(string.Empty);
								sw.WriteLine("[IREG]");
								startIreg = true;
							}
						}

						sw.WriteLine(currentParameters[x] + "=" + valueList[x]);
					}
				}
				catch (Exception ex)
				{
					// The exception is logged and the dialog hidden as failed. Unless the user
					// cancelled, the message depends on the error: an IOException gets the
					// file-busy message, other exceptions the general one.
					Logger.Trace(ex, "Error while saving configuration file.");

					this.UipTools.Dialog.Progress.Hide(false, 2000);

					if (!this.cancelRequested)
					{
						if (barThreadOk)
						{
							this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigurationFailed"), ResourceManager.FindString("STR_SaveConfigurationReadFailed"), string.Empty, MessageButtonPreset.Ok, MessageIcon.Warning);
						}
						else if (ex is IOException)
						{
							this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigurationFailed"), ResourceManager.FindString("STR_CantSaveFileBusy"), string.Empty, MessageButtonPreset.Ok, MessageIcon.Warning);
						}
						else
						{
							this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigurationFailed"), ResourceManager.FindString("STR_ErrorDuringSaveConfig"), string.Empty, MessageButtonPreset.Ok, MessageIcon.Warning);
						}
					}

					return;
				}
				finally
				{
					// The finally block closes the file on success and also after the catch
					// block's return.
					if (sw != null)
					{
						sw.Close();
					}
				}

				// start report generating
				if (this.IsReportRequested)
				{
					// change bar content
					this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_GeneratingConfigurationReport") + " 90%");

					// open the report generator
					var savePath = this.fullPath.Remove(this.fullPath.Length - 6, 6) + ".pdf";

					ConfigurationReportCreator toPdf = null;

					// The creator receives this view model. After a two-second pause, StartReport
					// runs and the loop below polls it.
					toPdf = new ConfigurationReportCreator(this.UipTools, this);

					// let the close go
					Thread.Sleep(2000);

					// and start
					toPdf.StartReport(savePath);

					// wait for the report thread while the execution is OK
					do
					{
						// Polls every 30 ms. Cancelling calls CancelReport and leaves the loop at
						// once. The creator's Progress is mapped onto 90–100%: 50 shows as 95%,
						// and 101 as 100%. The loop ends when ExecutionOk turns false or Progress
						// reaches 101.
						if (this.cancelRequested)
						{
							toPdf.CancelReport();
							break;
						}

						Thread.Sleep(30);

						// set new bar percentage
						var autoBackupPercent = 90 + (int)(toPdf.Progress / 10.0f);

						this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_GeneratingConfigurationReport") + " " + autoBackupPercent.ToString() + "%");
					}
					while (toPdf.ExecutionOk && toPdf.Progress != 101);

					// Copied out so the result messages below can tell a failed PDF save from a
					// failed report run.
					executionOk = toPdf.ExecutionOk;
					saveReportOk = toPdf.SaveReportOk;
				}
				this.UipTools.Dialog.Progress.UpdateText(string.Empty);

				// ok
				this.UipTools.Dialog.Progress.Hide(!this.cancelRequested && executionOk, 2000);

				// A failed PDF save takes priority over a failed run. Otherwise the page navigates
				// back, even after a cancel, with a two-second pause only when not cancelled.
				if (!saveReportOk)
				{
					this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigReportFailed"), ResourceManager.FindString("STR_CantSaveFileBusy"), this.fullPath.Remove(this.fullPath.Length - 6, 6) + ".pdf", MessageButtonPreset.Ok, MessageIcon.Warning);
				}
				else if (!executionOk)
				{
					this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_SaveConfigReportFailed"), ResourceManager.FindString("STR_SaveConfigurationReportFailed"), string.Empty, MessageButtonPreset.Ok, MessageIcon.Warning);
				}
				else
				{
					if (!this.cancelRequested)
					{
						// let the progress bar go
						Thread.Sleep(2000);
					}

					this.UipTools.Navigation.ExecuteNavigateBack();
				}
			}
			else
			{
				// Reached after a failed read or a cancel during reading. Messages appear only
				// when the user did not cancel, and the page stays open.
				this.UipTools.Dialog.Progress.Hide(false, 2000);

				if (!this.cancelRequested)
				{
					if (barThreadOk)
					{
						this.UipTools.Dialog.Message.ShowModal(
							ResourceManager.FindString("STR_SaveConfigurationFailed"),
							ResourceManager.FindString("STR_SaveConfigurationReadFailed"),
							string.Empty,
							MessageButtonPreset.Ok,
							MessageIcon.Warning);
					}
					else
					{
						this.UipTools.Dialog.Message.ShowModal(
							ResourceManager.FindString("STR_SaveConfigurationFailed"),
							ResourceManager.FindString("STR_ErrorDuringSaveConfig"),
							string.Empty,
							MessageButtonPreset.Ok,
							MessageIcon.Warning);
					}
				}
			}
		}

		/// <summary>
		/// Blocks for eight seconds, hides the progress dialog as successful, then waits two more
		/// seconds so its fade-out can finish.
		/// </summary>
		private void RestartMeasurementSync()
		{
			Thread.Sleep(8000);
			this.UipTools.Dialog.Progress.Hide(true, 2000);

			// give the progress dialog a chance to fade out for sure
			Thread.Sleep(2000);
		}
		#endregion
	}
}
