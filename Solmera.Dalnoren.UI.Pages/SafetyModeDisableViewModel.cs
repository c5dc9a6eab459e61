/*
 * Confirms and performs a switch of the device out of SIS safety mode, and shows the SIS change
 * counter with how long ago it last changed. Picking Yes starts the apply path directly, while No
 * navigates back. ApplyChangesSync sends the mode command with the PIN only when the device is
 * write-protected with a password, then reads four parameters back. The counter and timestamp
 * parameters, attached by the builder, push DisplayValue changes into CounterAndTimestamp, and
 * Dispose detaches those handlers. The builder's DeviceStatus and SisStatus parts must be applied
 * before refresh or apply, because those parameters are dereferenced without null checks.
 */
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.Framework;
using DialogIcon = Solmera.Dalnoren.UI.Controls.Dialog.MessageIcon;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.UI.Pages
{
	public class SafetyModeDisableViewModel : DevicePageBase
	{
		#region Fields

		/// <summary>
		/// These two flags are complementary and are taken from the device options in the
		/// constructor and again on each refresh, so exactly one of them is true.
		/// </summary>
		private bool isProtectedWithPassword;
		private bool isProtectedWithoutPassword;
		private string counterAndTimestamp;

		/// <summary>
		/// Holds the result of the last DisableSafetyMode call; ApplyChangesCallback navigates back
		/// only when it is true.
		/// </summary>
		private bool sisDisabled;

		/// <summary>
		/// Once this is set, Dispose does nothing and property-change notifications are ignored.
		/// </summary>
		private bool disposed;

		#endregion

		#region Construction

		internal SafetyModeDisableViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
		{
			Label.Reference = "STR_DisableSafetyMode";

			// Button value 0 is Yes and 1 is No; SelectButtonExecute branches on these values.
			var entries = new List<SelectableButtonEntry> {
				new SelectableButtonEntry("STR_DisableSafetyYes", 0),
				new SelectableButtonEntry("STR_DisableSafetyNo", 1)
			};

			entries[0].Size = new Size(32, 32);
			entries[1].Size = new Size(32, 32);

			Buttons = new SelectableButtonsGroup(entries);

			SelectButton = new RelayCommand<int>(p => SelectButtonExecute(p));

			isProtectedWithPassword = UipTools.Device.Options.IsWriteProtectedWithPassword;
			isProtectedWithoutPassword = !UipTools.Device.Options.IsWriteProtectedWithPassword;

			// The entered PIN starts at 1111 and is checked by ValidatePasswordPinCode; it is sent
			// only when the device is password protected.
			Password = new GenericParameterViewModel("Password", 1111u, ValidationRules.ValidatePasswordPinCode);
			// This placeholder stays until both the counter and the timestamp parse as numbers.
			counterAndTimestamp = "...";
		}

		#endregion

		#region IPage

		public override string Name
		{
			get { return "SafetyModeDisable"; }
		}

		#endregion

		#region Public properties

		public SelectableButtonsGroup Buttons { get; }

		public ICommand SelectButton { get; }

		public bool IsProtectedWithPassword
		{
			get { return isProtectedWithPassword; }
			private set { Set(nameof(IsProtectedWithPassword), ref isProtectedWithPassword, value); }
		}

		public bool IsProtectedWithoutPassword
		{
			get { return isProtectedWithoutPassword; }
			private set { Set(nameof(IsProtectedWithoutPassword), ref isProtectedWithoutPassword, value); }
		}

		public IParameterViewModel Password { get; }

		public IParameterViewModel OperationalModeParameter
		{
			get;
			internal set;
		}

		public IParameterViewModel WriteProtectStatusParameter
		{
			get;
			internal set;
		}

		public IParameterViewModel SisMessageParameter
		{
			get;
			internal set;
		}

		IParameterViewModel sisTimestampParameter;
		IParameterViewModel sisCounterParameter;

		public IParameterViewModel SisTimestampParameter
		{
			get { return sisTimestampParameter; }
			// Moves the PropertyChanged handler from the old parameter to the new one, so
			// assigning null detaches it; the SisCounterParameter setter does the same.
			internal set
			{
				if (sisTimestampParameter != null)
				{
					sisTimestampParameter.PropertyChanged -= OnCounterAndTimestampChanged;
				}
				sisTimestampParameter = value;
				if (sisTimestampParameter != null)
				{
					sisTimestampParameter.PropertyChanged += OnCounterAndTimestampChanged;
				}
			}
		}

		public IParameterViewModel SisCounterParameter
		{
			get { return sisCounterParameter; }
			internal set
			{
				if (sisCounterParameter != null)
				{
					sisCounterParameter.PropertyChanged -= OnCounterAndTimestampChanged;
				}
				sisCounterParameter = value;
				if (sisCounterParameter != null)
				{
					sisCounterParameter.PropertyChanged += OnCounterAndTimestampChanged;
				}
			}
		}

		public string CounterAndTimestamp
		{
			get { return counterAndTimestamp; }
			set { Set(nameof(CounterAndTimestamp), ref counterAndTimestamp, value); }
		}

		#endregion

		#region IUnitsObserver

		public override void Translate()
		{
			Buttons.Translate();
			UpdateCounterAndTimestamp();
			Password.Translate();

			base.Translate();
		}

		#endregion

		#region DeviceViewModelBase

		protected override void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}

			if (disposing)
			{
				// Detach our property changed handlers
				SisTimestampParameter = null;
				SisCounterParameter = null;
			}

			disposed = true;
			base.Dispose(disposing);
		}
		#endregion

		#region DevicePageBase


		protected override void RefreshValuesSync(Action operationCallback)
		{
			// Both SIS parameters must already be set by the builder; their values are invalidated
			// before the base refresh runs.
			SisTimestampParameter.DeviceParameter.Value.Invalidate();
			SisCounterParameter.DeviceParameter.Value.Invalidate();
			
			base.RefreshValuesSync(operationCallback);
		}

		protected override void ApplyChangesSync(Action operationCallback)
		{
			// Without password protection 0 is sent; ValidatedDisplayValue is unboxed to uint
			// here, so it has to hold a uint.
			var password = IsProtectedWithPassword ? (uint)Password.ValidatedDisplayValue : 0u;

			sisDisabled = DisableSafetyMode(password);

			// Only on success is the progress dialog hidden with a 2000 argument and the thread
			// held for 2000 ms; on failure DisableSafetyMode has already hidden it and shown the
			// warning.
			if (sisDisabled)
			{
				UipTools.Dialog.Progress.Hide(true, 2000);
				System.Threading.Thread.Sleep(2000);
			}

			base.ApplyChangesSync(operationCallback);
		}

		// Put our custom Dialog code here
		protected override void ApplyChangesCommandExecute(string str)
		{
			// Shows the progress dialog whose text DisableSafetyMode updates; SelectButtonExecute
			// calls this method directly when Yes is chosen.
			UipTools.Dialog.Progress.Show();
			base.ApplyChangesCommandExecute(str);
		}

		protected override void ApplyChangesCallback()
		{
			base.ApplyChangesCallback();

			if (sisDisabled)
			{
				UipTools.Navigation.ExecuteNavigateBack();
			}
		}

		/// <summary>
		/// A password validation error is checked only when the device is password protected; if
		/// one is set, true is returned without consulting the base check.
		/// </summary>
		protected override bool CheckValidationError()
		{
			var hasValidationError = false;

			if (IsProtectedWithPassword)
			{
				hasValidationError = Password.ErrorStatus.Validation.IsSet;
			}

			if (!hasValidationError)
			{
				return base.CheckValidationError();
			}
			return hasValidationError;
		}

		/// <summary>
		/// Returns true when the device is password protected or the Yes button (index 0) is
		/// selected; only otherwise does the base result decide.
		/// </summary>
		protected override bool CheckValuesUpdated()
		{
			var hasValuesUpdated = false;

			if (isProtectedWithPassword)
			{
				hasValuesUpdated = true;
			}
			else if (Buttons.Items[0].IsSelected)
			{
				hasValuesUpdated = true;
			}

			if (!hasValuesUpdated)
			{
				return base.CheckValuesUpdated();
			}
			return hasValuesUpdated;
		}

		protected override void RefreshValuesCallback()
		{
			// Re-reads both protection flags from the device options after each refresh, before
			// the base callback runs.
			IsProtectedWithPassword = UipTools.Device.Options.IsWriteProtectedWithPassword;
			IsProtectedWithoutPassword = !UipTools.Device.Options.IsWriteProtectedWithPassword;
			base.RefreshValuesCallback();
		}

		#endregion

		#region Private Methods

		private void SelectButtonExecute(int value)
		{
			Buttons.Select(value);

			// Yes starts the apply immediately, passing null as the command argument; No leaves
			// the page without writing anything.
			if (value == 0)
			{
				ApplyChangesCommandExecute(null);
			}
			else
			{
				UipTools.Navigation.ExecuteNavigateBack();
			}
		}

		private bool DisableSafetyMode(uint password)
		{
			var disabledSIS = false;

			UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ChangingSafetyMode"));
			
			// Sends value 1, the same value OperationalModeViewModel names ModeSisDisabled,
			// together with the supplied password; only an Ok status is treated as success.
			var result = UipTools.Device.Send65kCommand(100, 1, password, QueuePriority.Checksum);

			if (result.Status == Solmera65kCommandStatus.Ok)
			{
				System.Threading.Thread.Sleep(1000);
				// After a one-second pause, the mode, write-protect status, SIS counter and SIS
				// timestamp are read back by their device names, so all four builder-set
				// parameters must be non-null here.
				var parameterNames = new List<string>()
				{
					OperationalModeParameter.DeviceParameter.Info.Name,
					WriteProtectStatusParameter.DeviceParameter.Info.Name,
					SisCounterParameter.DeviceParameter.Info.Name,
					SisTimestampParameter.DeviceParameter.Info.Name
				};
				
				UipTools.Device.ReadParameters(parameterNames, QueuePriority.Checksum);
				UipTools.Dialog.Progress.UpdateText(string.Empty);

				disabledSIS = true;
			}
			else
			{
				var header = ResourceManager.FindString("STR_ChangeSafetyModeFailedMsg");
				string message, buttons;

				// An incorrect password gets its own message without status details, while write
				// protection and any other status show the status and the detailed status.
				if (result.Status == Solmera65kCommandStatus.IncorrectPassword)
				{
					message = ResourceManager.FindString("STR_CheckPasswordAndTryAgainMsg");
					buttons = ResourceManager.FindString("STR_EnteredPasswordIncorrectMsg");
				}
				else if (result.Status == Solmera65kCommandStatus.WriteProtected)
				{
					message = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
					buttons = string.Format(ResourceManager.FindString("STR_ErrorSavingSafetyModeMsg"), result.Status, result.DetailedStatus);
				}
				else
				{
					message = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
					buttons = string.Format(ResourceManager.FindString("STR_ErrorSavingSafetyModeMsg"), result.Status, result.DetailedStatus);
				}

				UipTools.Dialog.Progress.Hide();
				UipTools.Dialog.Message.ShowModal(header, message, buttons, MessageButtonPreset.Ok, DialogIcon.Warning);
			}

			return disabledSIS;
		}

		private void OnCounterAndTimestampChanged(object sender, PropertyChangedEventArgs e)
		{
			// Ignores notifications that arrive after disposal and notifications for any property
			// other than DisplayValue.
			if (!disposed && e.PropertyName == nameof(IParameterViewModel.DisplayValue))
			{
				UpdateCounterAndTimestamp();
			}
		}

		private void UpdateCounterAndTimestamp()
		{
			string text;
			// Both values must parse as uint, and a null parameter makes TryParse fail, so missing
			// parameters produce the placeholder.
			if (uint.TryParse(SisCounterParameter?.DisplayValue, out uint counter) &&
				uint.TryParse(SisTimestampParameter?.DisplayValue, out uint mcuTime))
			{
				// Converts the MCU time to a DateTime through the tool registered under
				// McuTimestampConverter; the cast throws if that entry holds another type.
				var timestamp = ((McuTimestampConverterTool)UipTools.CustomTools["McuTimestampConverter"]).GetRealTime(mcuTime);

				var diff = DateTime.Now - timestamp;
				string date;
				// A timestamp in the future gives Unknown, under a minute gives the few-seconds
				// text, and under 15 minutes gives a minute count that is singular only when
				// Minutes is 1. Earlier today gives the short time, and anything older gives the
				// short date. Each branch ends with ')' to close the parenthesis opened on the
				// final line.
				if (diff.TotalSeconds < 0)
				{
					date = $"{ResourceManager.FindString("STR_Unknown")})";
				}
				else if (diff.TotalSeconds < 60)
				{
					date = $"{ResourceManager.FindString("STR_aFewSecondsAgo")})";
				}
				else if (diff.TotalMinutes < 15)
				{
					if (diff.Minutes == 1)
					{
						date = $"{diff.Minutes} {ResourceManager.FindString("STR_MinuteAgo")})";
					}
					else
					{
						date = $"{diff.Minutes} {ResourceManager.FindString("STR_MinutesAgo")})";
					}
				}
				else if (DateTime.Today == timestamp.Date)
				{
					date = $"{ResourceManager.FindString("STR_TodayAt")} {timestamp.ToShortTimeString()})";
				}
				else
				{
					date = $"{timestamp.ToShortDateString()})";
				}

				// For example, counter 5 and a timestamp seven minutes ago give '5   (' followed
				// by the LastChanged text, ' 7 ', the MinutesAgo text and ')'.
				text = $"{counter}   ({ResourceManager.FindString("STR_LastChanged")} {date}";
			}
			else
			{
				text = "...";
			}

			CounterAndTimestamp = text;
		}

		#endregion
	}
}
