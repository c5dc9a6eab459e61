/*
 * Page for upgrading the device with a start code. The user first sees a choice, and the two
 * commands hide it and show either the get-code or the enter-code pane. Applying splits the 64-bit
 * code into two 32-bit halves, sends them with command number 30, refreshes the active software
 * function on success, then continues with the base apply. After the callback, the page navigates
 * back only if the upgrade succeeded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX
{
	public class UpgradeDeviceViewModel : DevicePageBase
	{
		private bool isGetStartCodeVisible;
		private bool isEnterStartCodeVisible;
		/// <summary>
		/// Set after a completed command and never cleared, so every later apply on this page also
		/// waits and navigates back.
		/// </summary>
		private bool upgraded;
		/// <summary>
		/// Guards Dispose so NewStartCode and base cleanup are disposed at most once.
		/// </summary>
		private bool disposed;
		private bool isSelectOptionVisible = true;

		public UpgradeDeviceViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
		{
			Label.Reference = "STR_UpgradeDevice";

			Parameters.AddParameter("CM_Factory-FinalAssemblySerialNo_0", ParameterHandling.Write);

			GetNewStartCodeCommand = new RelayCommand<String>(GetNewStartCodeCommandExecute);
			EnterNewStartCodeCommand = new RelayCommand<String>(EnterNewStartCodeCommandExecute);

			// The start code starts at 0 as a UInt64 and is held in its own property rather than
			// in Parameters, so this class checks, translates and disposes it explicitly.
			NewStartCode = new GenericParameterViewModel("StartCode", (UInt64) 0, ValidationRules.ValidateStartCodeHex16);

		}

		public override string Name
		{
			get { return "Upgrade"; }
		}

		/// <summary>
		/// Gets the new start code. Nav to screen to get new start code.
		/// </summary>
		public ICommand GetNewStartCodeCommand { get; }

		/// <summary>
		/// Gets the new start code. Nav to screen to enter start code.
		/// </summary>
		public ICommand EnterNewStartCodeCommand { get; }

		public bool IsSelectOptionVisible
		{
			get { return isSelectOptionVisible; }
			internal set { Set("IsSelectOptionVisible", ref isSelectOptionVisible, value); }
		}

		public bool IsGetStartCodeVisible
		{
			get { return isGetStartCodeVisible; }
			internal set { Set("IsGetStartCodeVisible", ref isGetStartCodeVisible, value); }
		}

		public bool IsEnterStartCodeVisible
		{
			get { return isEnterStartCodeVisible; }
			internal set { Set("IsEnterStartCodeVisible", ref isEnterStartCodeVisible, value); }
		}

		public IParameterViewModel NewStartCode { get; }

		public override void Translate()
		{
			NewStartCode.Translate();
			base.Translate();
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposed)
			{
				return;
			}

			if (disposing)
			{
				NewStartCode.Dispose();
			}

			disposed = true;

			base.Dispose(disposing);
		}

		protected override void ApplyChangesSync(Action operationCallback)
		{
			// Splits the 64-bit code: for 0x0000000100000002, upper is 1 and lower is 2.
			UInt32 upper = (UInt32)((UInt64)NewStartCode.ValidatedDisplayValue >> 32);
			UInt32 lower = (UInt32)((UInt64)NewStartCode.ValidatedDisplayValue);

			UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_UpgradingDevice"));

			Solmera65kCommandResult writeResult = ((ISolmeraFieldDevice)((UipTools) this.UipTools).Device).Send65kCommand(30, upper, lower);

			// Only Completed counts as success. The method then waits a second, refreshes
			// DeviceInfo-SwFuncActive and sets upgraded.
			if (writeResult.Status == Solmera65kCommandStatus.Completed)
			{
				System.Threading.Thread.Sleep(1000);
				((UipTools) this.UipTools).Device.ReadParameters(new List<string>()
				{
					"DeviceInfo-SwFuncActive"
				});

				UipTools.Dialog.Progress.UpdateText(String.Empty);
				upgraded = true;
			}
			else
			{
				String dialogTitle = ResourceManager.FindString("STR_UpgradeDeviceFailedMsg");
				String dialogError;
				String dialogMsg;

				// CorruptData is reported as an incorrect start code. CannotComplete points at the
				// device and any other status at the connection, both with status and detailed
				// status in the message.
				if (writeResult.Status == Solmera65kCommandStatus.CorruptData)
				{
					dialogError = ResourceManager.FindString("STR_ErrorSavingStartCodeInfo");
					dialogMsg = ResourceManager.FindString("STR_EnteredStartCodeIncorrectMsg");
				}
				else if (writeResult.Status == Solmera65kCommandStatus.CannotComplete)
				{
					dialogError = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
					dialogMsg = string.Format(ResourceManager.FindString("STR_ErrorSavingStartCodeMsg"),
						writeResult.Status, writeResult.DetailedStatus);
				}
				else
				{
					dialogError = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
					dialogMsg = string.Format(ResourceManager.FindString("STR_ErrorSavingStartCodeMsg"),
						writeResult.Status, writeResult.DetailedStatus);
				}

				UipTools.Dialog.Progress.Hide();
				UipTools.Dialog.Message.ShowModal(dialogTitle, dialogError,
					dialogMsg, MessageButtonPreset.Ok, MessageIcon.Error);
			}

			// On success, progress is hidden with a delay and the worker sleeps 2000 ms before
			// continuing.
			if (upgraded)
			{
				UipTools.Dialog.Progress.Hide(true, 2000);
				System.Threading.Thread.Sleep(2000);
			}

			// The base apply runs whether or not the command succeeded.
			base.ApplyChangesSync(operationCallback);
		}

		protected override void ApplyChangesCommandExecute(String str)
		{
			UipTools.Dialog.Progress.Show();

			ApplyChanges(this.ApplyChangesCallback);
		}

		protected override Boolean ApplyChangesCommandCanExecute(Object param)
		{
			// Apply is blocked while communication is busy, or when either the page parameters or
			// the start code fail validation.
			return 
				((!this.IsCommunicationBusy) &&
				(!this.Parameters.HasValidationError && !NewStartCode.ErrorStatus.Validation.IsSet));
		}

		protected override void ApplyChangesCallback()
		{
			base.ApplyChangesCallback();

			// Navigates back only after a successful upgrade, once the base callback has run.
			if (upgraded)
			{
				UipTools.Navigation.ExecuteNavigateBack();
			}
		}

		private void GetNewStartCodeCommandExecute(String str)
		{
			IsSelectOptionVisible = false;
			IsGetStartCodeVisible = true;
		}

		private void EnterNewStartCodeCommandExecute(String str)
		{
			IsSelectOptionVisible = false;
			IsEnterStartCodeVisible = true;
		}

	}
}
