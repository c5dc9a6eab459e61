/*
 * Lets the user pick the device's operational mode from two selectable buttons, Control Monitoring
 * (0) and Safety SIS (1), and writes the chosen value to the device. SelectButtonExecute is the
 * one place that updates both the highlighted button and newMode. RefreshValuesCallback feeds it
 * from the device option, ApplyChangesCommandCanExecute compares newMode with that option, and
 * ApplyChangesSync sends it. The builder must set OperationalModeParameter and
 * OperationalModeOption before refresh or apply runs, because both names are read here.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.Framework;
using DialogIcon = Solmera.Dalnoren.UI.Controls.Dialog.MessageIcon;
using Solmera.Dalnoren.UI.Controls.Dialog;
using System.Threading;

namespace Solmera.Dalnoren.UI.Pages
{
	public class OperationalModeViewModel : DevicePageBase
	{

		/// <summary>
		/// These are values of the option read through OperationalModeOption; only 0 and 1 are
		/// offered as buttons, while 2 is only ever compared against what the device reports.
		/// </summary>
		private const uint ModeControlMonitoring = 0;
		private const uint ModeSisDisabled = 1;
		private const uint ModeSisEnabled = 2;

		private bool success;
		/// <summary>
		/// Holds the mode the user selected; it is written only by SelectButtonExecute and sent by
		/// ApplyChangesSync.
		/// </summary>
		private uint newMode;

		#region Construction

		internal OperationalModeViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
		{
			Label.Reference = "STR_OperationalMode";

			var iconBlankImg = ResourceManager.FindString("IMG_IconBlank");
			var sisShieldImg = ResourceManager.FindString("IMG_IconSisShield48");

			var entries = new List<SelectableButtonEntry>
			{
				new SelectableButtonEntry("STR_ControlMonitoring", (int)ModeControlMonitoring, iconBlankImg),
				new SelectableButtonEntry("STR_SafetySIS", (int)ModeSisDisabled, sisShieldImg)
			};

			Buttons = new SelectableButtonsGroup(entries);

			SelectButton = new RelayCommand<int>(p => SelectButtonExecute(p));
		}

		#endregion

		#region IPage

		public override string Name
		{
			get { return "OperationalMode"; }
		}

		#endregion

		#region Public properties

		public string OperationalModeParameter
		{
			get; internal set;
		}

		public string OperationalModeOption
		{
			get;
			internal set;
		}

		public SelectableButtonsGroup Buttons { get; }

		#endregion

		#region ICommands

		public ICommand SelectButton { get; }

		#endregion

		#region IUnitsObserver

		public override void Translate()
		{
			Buttons.Translate();

			base.Translate();
		}

		#endregion



		#region DevicePageBase

		protected override void ApplyChangesSync(Action operationCallback)
		{
			// The password sent with the command is always zero on this page, unlike
			// SafetyModeDisableViewModel, which passes the entered PIN when the device is password
			// protected.
			var mode = newMode;
			var password = 0u;

			UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ChangingOperationalMode"));

			// Only an Ok status counts as success; every other status falls through to the warning
			// dialog.
			var result = UipTools.Device.Send65kCommand(100, mode, password, QueuePriority.Checksum);

			if (result.Status == Solmera65kCommandStatus.Ok)
			{
				// After a one-second pause, the operational mode parameter is read back by name on
				// the same queue priority as the command, and the progress text is cleared.
				Thread.Sleep(1000);
				UipTools.Device.ReadParameters(new List<string>() { OperationalModeParameter }, QueuePriority.Checksum);
				UipTools.Dialog.Progress.UpdateText(string.Empty);

				success = true;
			}
			else
			{
				var header = ResourceManager.FindString("STR_ChangeOperationalModeFailedMsg");
				string message, buttons;

				// Password and write-protect failures point the user at the device and any other
				// status at the connection; both cases show the status and detailed status in the
				// same formatted text.
				if (result.Status == Solmera65kCommandStatus.IncorrectPassword ||
					result.Status == Solmera65kCommandStatus.WriteProtected)
				{
					message = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
					buttons = string.Format(ResourceManager.FindString("STR_ErrorSavingOperationalModeMsg"),
						result.Status, result.DetailedStatus);
				}
				else
				{
					message = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
					buttons = string.Format(ResourceManager.FindString("STR_ErrorSavingOperationalModeMsg"),
						result.Status, result.DetailedStatus);
				}

				// On failure the progress dialog is hidden before the modal warning is shown.
				UipTools.Dialog.Progress.Hide();
				UipTools.Dialog.Message.ShowModal(header, message, buttons, MessageButtonPreset.Ok, DialogIcon.Warning);
			}

			// On success the progress dialog is hidden with a 2000 argument, and the thread then
			// blocks for the same 2000 ms before the base apply continues.
			if (success)
			{
				UipTools.Dialog.Progress.Hide(true, 2000);
				Thread.Sleep(2000);
			}

			base.ApplyChangesSync(operationCallback);
		}

		// Put our custom Dialog code here
		protected override void ApplyChangesCommandExecute(string str)
		{
			// Shows the progress dialog whose text ApplyChangesSync later updates and hides.
			UipTools.Dialog.Progress.Show();
			base.ApplyChangesCommandExecute(str);
		}

		/// <summary>
		/// Navigates back only after a successful write; after a failure the page stays open so the
		/// user can retry.
		/// </summary>
		protected override void ApplyChangesCallback()
		{
			base.ApplyChangesCallback();

			if (success)
			{
				UipTools.Navigation.ExecuteNavigateBack();
			}
		}

		/// <summary>
		/// Besides the equal-value case, apply is disabled when the device reports 2 (SIS enabled)
		/// and the Safety SIS button (1) is selected, because that button stands for both SIS
		/// states. Option 2 with newMode 1 gives false, and option 2 with newMode 0 gives true.
		/// </summary>
		protected override bool ApplyChangesCommandCanExecute(object param)
		{
			// Added cases:
			//
			// cf    nm
			// mon   mon   false
			// mon   sis   true    *
			// sisd  mon   true    *
			// sisd  sisd  false
			// sise  sise  false

			var retVal = true;

			if (UipTools.Device.Options.GetUintOption(OperationalModeOption) == newMode)
			{
				retVal = false;
			}
			else if (UipTools.Device.Options.GetUintOption(OperationalModeOption) == ModeSisEnabled &&
				newMode == ModeSisDisabled)
			{
				retVal = false;
			}

			return retVal;
		}

		protected override void RefreshValuesCallback()
		{
			// Any non-zero option, 1 or 2, selects the Safety SIS button. After a refresh on a
			// device at 2, newMode becomes 1 and ApplyChangesCommandCanExecute returns false until
			// Control Monitoring is picked.
			if (UipTools.Device.Options.GetUintOption(OperationalModeOption) == ModeControlMonitoring)
			{
				SelectButtonExecute((int)ModeControlMonitoring);
			}
			else
			{ // both enabled and disabled are grouped together under Safety SIS
				SelectButtonExecute((int)ModeSisDisabled);
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Button values are the mode numbers themselves, so the int maps straight onto newMode.
		/// </summary>
		private void SelectButtonExecute(int value)
		{
			Buttons.Select(value);
			newMode = (uint)value;
		}


		#endregion
	}
}
