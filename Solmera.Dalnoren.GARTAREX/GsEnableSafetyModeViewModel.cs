/*
 * Wizard page that lets the user enable safety mode on the device with or without a PIN, or leave
 * it unchanged. The three buttons carry EnableSafetyButtonAction values. SelectButtonExecute turns
 * the chosen button into the isWithPassword and keepSafetyModeDisabled flags, and these flags then
 * control the apply command, validation and change detection. On apply, ApplyChangesSync calls
 * EnableSafetyMode, which writes the page parameters, sends the PIN to the device and re-reads the
 * mode and status parameters; any failure is shown as a modal error message. The counter and
 * timestamp parameters are watched so CounterAndTimestamp stays current, and Dispose detaches
 * those handlers.
 */
namespace Solmera.Dalnoren.GARTAREX
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Threading;
	using System.Windows.Input;

	using Solmera.Dalnoren.UI;
	using Solmera.Dalnoren.UI.Controls;
	using Solmera.Dalnoren.Framework;
	using Solmera.Dalnoren.UI.Controls.Dialog;

	public class GsEnableSafetyModeViewModel : WizardPageBase
	{
		/// <summary>
		/// True only while the "with password" button is selected; ApplyChangesSync then sends the
		/// validated PIN instead of 0, and CheckValidationError counts the PIN's validation error.
		/// </summary>
		private bool isWithPassword;
		private bool isPasswordVisible;
		private bool hasStatusErrorWrite;
		private string counterAndTimestamp;

		/// <summary>
		/// Set when "don't enable" is chosen; it disables the apply command, skips the device write
		/// and leaves change detection to the base class.
		/// </summary>
		private bool keepSafetyModeDisabled;
		/// <summary>
		/// Guards against a second disposal and makes OnCounterAndTimestampChanged ignore events
		/// that arrive after disposal.
		/// </summary>
		private bool disposed;

		public GsEnableSafetyModeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
			: base(uipTools, parentPage, isOptional)
		{
			this.Label.Reference = "STR_EnableSafetyMode";

			// Every parameter except Scratch_0 is registered with NeedUpdate.
			this.Parameters.AddParameter("PM_SystemInfo-OperationalMode", ParameterHandling.NeedUpdate);
			this.Parameters.AddParameter("Status-WriteProtectStatus", ParameterHandling.NeedUpdate);
			this.Parameters.AddParameter("CM_HostData-Scratch_0");
			this.Parameters.AddParameter("PM_SystemInfo-SISModeTimeStamp", ParameterHandling.NeedUpdate);
			this.Parameters.AddParameter("PM_SystemInfo-SISModeCounter", ParameterHandling.NeedUpdate);

			var imgSis48 = ResourceManager.FindString("IMG_IconSisShield48");
			var imgBlank = ResourceManager.FindString("IMG_IconBlank");
			// Each entry's integer ID is an EnableSafetyButtonAction value, which SelectButton
			// passes back to SelectButtonExecute.
			var buttonsList = new List<SelectableButtonEntry>
			                  {
			                  	new SelectableButtonEntry(
			                  		"STR_EnableSafetyNoPassword", (int)EnableSafetyButtonAction.EnableWithoutPassword, imgSis48),
			                  	new SelectableButtonEntry(
			                  		"STR_EnableSafetyWithPassword", (int)EnableSafetyButtonAction.EnableWithPassword, imgSis48),
			                  	new SelectableButtonEntry("STR_DontEnableSafety", (int)EnableSafetyButtonAction.DontChange, imgBlank)
			                  };
			this.Buttons = new SelectableButtonsGroup(buttonsList);

			this.SelectButton = new RelayCommand<int>(p => this.SelectButtonExecute(p));

			// The PIN field is checked by the PIN-code rule, and its ValidatedDisplayValue is cast
			// to uint when applying; the handlers attached next must be removed with the same
			// delegates in Dispose.
			this.Password = new GenericParameterViewModel("Password", 1111u, ValidationRules.ValidatePasswordPinCode);

			(this.Parameters["PM_SystemInfo-SISModeTimeStamp"] as INotifyPropertyChanged).PropertyChanged +=
				this.OnCounterAndTimestampChanged;
			(this.Parameters["PM_SystemInfo-SISModeCounter"] as INotifyPropertyChanged).PropertyChanged +=
				this.OnCounterAndTimestampChanged;
		}

		/// <summary>
		/// The values double as button IDs; 0 is the choice reselected after every refresh.
		/// </summary>
		private enum EnableSafetyButtonAction
		{
			EnableWithoutPassword = 0,
			EnableWithPassword = 1,
			DontChange = 2
		}

		public override string Name
		{
			get { return "EnableSafetyMode"; }
		}

		/// <summary>
		/// Set by ApplyChangesSync from the result of EnableSafetyMode, and left unchanged when
		/// "don't enable" is chosen.
		/// </summary>
		public override bool HasStatusErrorWrite
		{
			get { return this.hasStatusErrorWrite; }
		}

		public SelectableButtonsGroup Buttons { get; private set; }

		public ICommand SelectButton { get; private set; }

		public bool IsWithPassword
		{
			get { return this.isWithPassword; }
			set { this.Set("IsWithPassword", ref this.isWithPassword, value); }
		}

		public bool IsPasswordVisible
		{
			get { return this.isPasswordVisible; }
			set { this.Set("IsPasswordVisible", ref this.isPasswordVisible, value); }
		}

		public IParameterViewModel Password { get; private set; }

		public string CounterAndTimestamp
		{
			get { return this.counterAndTimestamp; }
			set { this.Set("CounterAndTimestamp", ref this.counterAndTimestamp, value); }
		}

		public override void Translate()
		{
			this.Buttons.Translate();
			// The counter text is rebuilt here because it is assembled from translated resource
			// strings.
			this.UpdateCounterAndTimestamp();
			this.Password.Translate();
			base.Translate();
		}

		protected override bool CheckValidity()
		{
			// The cast assumes the options are R5408DeviceOptions; the page is valid only when the
			// device is not write-protected, OperationalMode equals 1 and SIS is enabled.
			var options = (R5408DeviceOptions)this.UipTools.Device.Options;

			return !this.UipTools.Device.Options.IsWriteProtected
			       && (options.OperationalMode == 1) && options.IsSisEnabled;
		}

		protected override void Dispose(bool disposing)
		{
			if (this.disposed)
			{
				return;
			}

			// Handlers added in the constructor are detached only when managed state is being
			// disposed.
			if (disposing)
			{
				(this.Parameters["PM_SystemInfo-SISModeTimeStamp"] as INotifyPropertyChanged).PropertyChanged -=
					this.OnCounterAndTimestampChanged;
				(this.Parameters["PM_SystemInfo-SISModeCounter"] as INotifyPropertyChanged).PropertyChanged -=
					this.OnCounterAndTimestampChanged;
			}

			this.disposed = true;

			base.Dispose(disposing);
		}

		protected override void RefreshValuesSync(Action operationCallback)
		{
			// Both values are invalidated before the base refresh runs, so that refresh does not
			// keep their earlier values.
			this.Parameters["PM_SystemInfo-SISModeTimeStamp"].DeviceParameter.Value.Invalidate();
			this.Parameters["PM_SystemInfo-SISModeCounter"].DeviceParameter.Value.Invalidate();

			base.RefreshValuesSync(operationCallback);
		}

		protected override bool ApplyChangesCommandCanExecute(object param)
		{
			return !this.keepSafetyModeDisabled;
		}

		protected override void ApplyChangesSync(Action operationCallback)
		{
			var operationResult = false;
			// Without a password, 0 is sent as the PIN.
			var password = this.isWithPassword ? (uint)this.Password.ValidatedDisplayValue : 0;

			if (!this.keepSafetyModeDisabled)
			{
				operationResult = this.EnableSafetyMode(password);
				// Records a failed write so that HasStatusErrorWrite reports it.
				this.hasStatusErrorWrite = !operationResult;
			}

			// give the HART device time to save to NV memory
			if (operationResult)
			{
				// Both waits follow only a successful write; after a failure or "don't enable",
				// the method goes straight to unlocking.
				this.UipTools.Dialog.Progress.Hide(waitTime: 2000);
				Thread.Sleep(2000);
			}

			// Communication is unlocked and the callback runs on every path, failures included.
			this.UnlockCommunication();
			if (operationCallback != null)
			{
				operationCallback();
			}
		}

		protected override bool CheckValidationError()
		{
			// Because && binds tighter than ||, the PIN's validation error counts only when a
			// password is selected, while the base check always applies.
			return this.isWithPassword && this.Password.ErrorStatus.Validation.IsSet || base.CheckValidationError();
		}

		protected override bool CheckValuesUpdated()
		{
			// Any enable choice counts as a change even if no parameter was edited, so the page
			// has something to apply; with "don't enable", only edited parameters count.
			return !this.keepSafetyModeDisabled || base.CheckValuesUpdated();
		}

		protected override void RefreshValuesCallback()
		{
			// Every refresh resets the choice to enabling without a password.
			this.SelectButtonExecute(0);

			base.RefreshValuesCallback();
		}

		/// <summary>
		/// Writes safety mode data to the device and checks for success.
		/// </summary>
		/// <param name="password">Four digit PIN code</param>
		/// <returns>True if everything went ok</returns>
		private bool EnableSafetyMode(uint password)
		{
			var success = false;
			this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ChangingSafetyMode"));

			// Writes this page's changed parameters first. If Scratch_0 then has Missing status,
			// the progress is hidden, an error is shown and false is returned before any command
			// is sent.
			this.Parameters.ApplyChanges(false);

			if (this.Parameters["CM_HostData-Scratch_0"].CheckStatusError(ParameterErrorStatus.Missing))
			{
				var msgHeader = ResourceManager.FindString("STR_ChangeSafetyModeFailedMsg");
				var msgText = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
				var msgDetails = ResourceManager.FindString("STR_ErrorSavingCommentMsg");

				this.UipTools.Dialog.Progress.Hide();
				this.UipTools.Dialog.Message.ShowModal(msgHeader, msgText, msgDetails, MessageButtonPreset.OK, MessageIcon.Error);

				return success;
			}

			// Sends the PIN through Send65kCommand at critical priority, passing the other
			// arguments as they stand.
			var result = this.UipTools.Device.Send65kCommand(100, 2, password, QueuePriority.Critical);

			if (result.Status == Solmera65kCommandStatus.Success)
			{
				// After a one-second pause, re-reads mode, write-protect status, counter and
				// timestamp so the page reflects the change; the counter and timestamp handlers
				// then rebuild the text.
				Thread.Sleep(1000);

				var parameters = new List<string>
				                 {
				                 	"PM_SystemInfo-OperationalMode", 
									"Status-WriteProtectStatus", 
									"PM_SystemInfo-SISModeCounter", 
									"PM_SystemInfo-SISModeTimeStamp",
				                 };
				this.UipTools.Device.ReadParameters(parameters, QueuePriority.Critical);

				this.UipTools.Dialog.Progress.UpdateText(string.Empty);

				success = true;
			}
			else
			{
				var msgHeader = ResourceManager.FindString("STR_ChangeSafetyModeFailedMsg");
				string msgText;
				string msgDetails;

				// Data or device-specific errors tell the user to check the device, and any other
				// status points to the connection; both place status and detailed status in the
				// details.
				if (result.Status == Solmera65kCommandStatus.IncorrectData || result.Status == Solmera65kCommandStatus.DeviceSpecificCommandError)
				{
					msgText = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
					msgDetails = string.Format(ResourceManager.FindString("STR_ErrorSavingSafetyModeMsg"), result.Status, result.DetailedStatus);
				}
				else
				{
					msgText = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
					msgDetails = string.Format(ResourceManager.FindString("STR_ErrorSavingSafetyModeMsg"), result.Status, result.DetailedStatus);
				}

				this.UipTools.Dialog.Progress.Hide();
				this.UipTools.Dialog.Message.ShowModal(msgHeader, msgText, msgDetails, MessageButtonPreset.OK, MessageIcon.Error);

				return success;
			}

			return success;
		}

		private void SelectButtonExecute(int value)
		{
			this.Buttons.Select(value);

			// A value outside the enum only changes the button selection and leaves the flags as
			// they were.
			switch ((EnableSafetyButtonAction)value)
			{
				case EnableSafetyButtonAction.EnableWithoutPassword:
					this.IsWithPassword = false;
					this.keepSafetyModeDisabled = false;
					break;

				case EnableSafetyButtonAction.EnableWithPassword:
					this.IsWithPassword = true;
					this.keepSafetyModeDisabled = false;
					this.IsPasswordVisible = true;
					break;

				case EnableSafetyButtonAction.DontChange:
					this.IsWithPassword = false;
					this.keepSafetyModeDisabled = true;
					break;
				default:
					break;
			}
		}
		
		private void OnCounterAndTimestampChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only DisplayValue changes rebuild the text.
			if (!this.disposed && e.PropertyName == "DisplayValue")
			{
				this.UpdateCounterAndTimestamp();
			}
		}

		private void UpdateCounterAndTimestamp()
		{
			uint counter;
			uint timestamp;

			// If either display value does not parse as uint, the text falls back to "...".
			if (uint.TryParse(this.Parameters["PM_SystemInfo-SISModeCounter"].DisplayValue, out counter)
				&& uint.TryParse(this.Parameters["PM_SystemInfo-SISModeTimeStamp"].DisplayValue, out timestamp))
			{
				// Converts the raw timestamp to a DateTime with the McuTimestampConverter tool,
				// then measures its age against DateTime.Now.
				var time = ((McuTimestampConverterTool)this.UipTools.CustomTools["McuTimestampConverter"]).GetRealTime(timestamp);
				var span = DateTime.Now - time;
				string spanString;

				// A negative span (a time later than now) shows "unknown". Each branch ends with
				// ")" to close the parenthesis that the final text opens.
				if (span.TotalSeconds < 0)
				{
					spanString = ResourceManager.FindString("STR_Unknown") + ")";
				}
				else if (span.TotalSeconds < 60)
				{
					spanString = ResourceManager.FindString("STR_aFewSecondsAgo") + ")";
				}
				else if (span.TotalMinutes < 15)
				{
					// span.Minutes equals the whole minute count here because the span is under 15
					// minutes: 3 min 40 s gives 3 with STR_MinutesAgo, and 1 min 5 s gives 1 with
					// STR_MinuteAgo.
					if (span.Minutes == 1)
					{
						spanString = span.Minutes + " " + ResourceManager.FindString("STR_MinuteAgo") + ")";
					}
					else
					{
						spanString = span.Minutes + " " + ResourceManager.FindString("STR_MinutesAgo") + ")";
					}
				}
				else if (DateTime.Today == time.Date)
				{
					spanString = ResourceManager.FindString("STR_TodayAt") + " " + time.ToShortTimeString() + ")";
				}
				else
				{
					spanString = time.ToShortDateString() + ")";
				}

				// Example: counter 7 changed 20 s ago gives "7   (", then STR_LastChanged, a
				// space, STR_aFewSecondsAgo and ")".
				this.CounterAndTimestamp = counter + "   (" + ResourceManager.FindString("STR_LastChanged") + " " + spanString;
			}
			else
			{
				this.CounterAndTimestamp = "...";
			}
		}
	}
}
