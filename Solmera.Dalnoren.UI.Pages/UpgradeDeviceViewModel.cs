/*
 * Runs a device upgrade page: the user picks whether to get or enter a 64-bit start code, and
 * applying sends it to the device as 65k command 30. Success rereads the options parameter and
 * marks the page upgraded, so the callback navigates back; failure shows a modal error picked by
 * the returned status.
 */
using Solmera.Dalnoren.Framework;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;

using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
	public class UpgradeDeviceViewModel : DevicePageBase
	{
		public string DeviceOptionsParameter { get; set; } = string.Empty;

		/// <summary>
		/// The serial number goes into the page parameters with Keep handling, but only the options
		/// parameter name is stored, for the read after an upgrade; the start code field starts at
		/// zero.
		/// </summary>
		public UpgradeDeviceViewModel(UipUiTools uipTools, IPage parentPage, UpgradeDeviceInitInfo initInfo) :
			base(uipTools, parentPage)
		{
			this.Label.Reference = "STR_UpgradeDevice";

			base.Parameters.AddParameter(initInfo.SerialNumberParameter, ParameterHandling.Keep);
			this.DeviceOptionsParameter = initInfo.DeviceOptionsParameter;

			this.Model = new LocalizedString(initInfo.Model);
			this.GetNewStartCodeCommand = new RelayCommand<string>(this.GetNewStartCodeCommandExecute);
			this.EnterNewStartCodeCommand = new RelayCommand<string>(this.EnterNewStartCodeCommandExecute);

			this.NewStartCode = new GenericParameterViewModel("StartCode", (ulong)0, ValidationRules.ValidateStartCodeHex16);
		}

		public override string Name
		{
			get
			{
				return "Upgrade";
			}
		}

		public ICommand GetNewStartCodeCommand { get; }
		public ICommand EnterNewStartCodeCommand { get; }

		public LocalizedString Model { get; set; }

		/// <summary>
		/// Starts true so the choice is shown first; each command hides it and reveals one of the
		/// two panels.
		/// </summary>
		private bool isSelectOptionVisible = true;
		public bool IsSelectOptionVisible
		{
			get
			{
				return this.isSelectOptionVisible;
			}
			internal set
			{
				base.Set(nameof(IsSelectOptionVisible), ref this.isSelectOptionVisible, value);
			}
		}

		private bool isGetStartCodeVisible;
		public bool IsGetStartCodeVisible
		{
			get
			{
				return this.isGetStartCodeVisible;
			}
			internal set
			{
				base.Set(nameof(IsGetStartCodeVisible), ref this.isGetStartCodeVisible, value);
			}
		}

		private bool isEnterStartCodeVisible;
		public bool IsEnterStartCodeVisible
		{
			get
			{
				return this.isEnterStartCodeVisible;
			}
			internal set
			{
				base.Set(nameof(IsEnterStartCodeVisible), ref this.isEnterStartCodeVisible, value);
			}
		}

		public IParameterViewModel NewStartCode { get; }
		/// <summary>
		/// Set only when command 30 returns NoError; it selects the closing delay and the
		/// navigation back.
		/// </summary>
		private bool upgraded;

		public override void Translate()
		{
			this.NewStartCode.Translate();
			this.Model.Translate();
			base.Translate();
		}

		private bool disposed;
		/// <summary>
		/// The flag makes repeat calls return at once, so disposal happens only once.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (this.disposed)
			{
				return;
			}

			if (disposing)
			{
				this.NewStartCode.Dispose();
			}

			this.disposed = true;

			base.Dispose(disposing);
		}

		protected override void ApplyChangesSync(Action operationCallback)
		{
			// Shifting right 32 takes the high word and the next cast keeps the low one, e.g.
			// 0x0123456789ABCDEF gives 0x01234567 and 0x89ABCDEF.
			uint start0 = (uint)((ulong)(this.NewStartCode.ValidatedDisplayValue) >> 32);
			uint start1 = (uint)(ulong)(this.NewStartCode.ValidatedDisplayValue);

			base.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_UpgradingDevice"));
			Solmera65kCommandResult result = base.UipTools.Device.Send65kCommand(
				30u, start0, start1);

			if (result.Status == Solmera65kCommandStatus.NoError)
			{
				//need to read options to verify
				System.Threading.Thread.Sleep(1000);
				// Uses the name stored by the constructor, after a one-second pause.
				base.UipTools.Device.ReadParameters(new List<string> { this.DeviceOptionsParameter });
				base.UipTools.Dialog.Progress.UpdateText(string.Empty);
				this.upgraded = true;
			}
			else
			{
				string subtitle1 = ResourceManager.FindString("STR_UpgradeDeviceFailedMsg");
				string footer1;
				string content1;
				// OperationFailed means a wrong code; other statuses fill the format with status
				// and detailed status, differing only in the footer.
				if (result.Status == Solmera65kCommandStatus.OperationFailed)
				{
					footer1 = ResourceManager.FindString("STR_ErrorSavingStartCodeInfo");
					content1 = ResourceManager.FindString("STR_EnteredStartCodeIncorrectMsg");
				}
				else if (result.Status == Solmera65kCommandStatus.ConfigurationPasswordLimit)
				{
					footer1 = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
					content1 = string.Format(ResourceManager.FindString("STR_ErrorSavingStartCodeMsg"), 
						result.Status, result.DetailedStatus);
				}
				else
				{
					footer1 = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
					content1 = string.Format(ResourceManager.FindString("STR_ErrorSavingStartCodeMsg"),
						result.Status, result.DetailedStatus);
				}

				// Hides the progress dialog opened by ApplyChangesCommandExecute before the modal
				// message.
				base.UipTools.Dialog.Progress.Hide();
				base.UipTools.Dialog.Message.ShowModal(
					subtitle1,
					footer1,
					content1,
					MessageButtonPreset.Ok,
					MessageIcon.Bad);
			}

			// After success the thread blocks two more seconds before the base step runs.
			if (this.upgraded)
			{
				base.UipTools.Dialog.Progress.Hide(true, 2000);
				System.Threading.Thread.Sleep(2000);
			}

			base.ApplyChangesSync(operationCallback);
		}

		protected override void ApplyChangesCommandExecute(string str)
		{
			base.UipTools.Dialog.Progress.Show();
			this.ApplyChanges(ApplyChangesCallback);
		}

		protected override bool ApplyChangesCommandCanExecute(object param)
		{
			// Allowed only while communication is idle and neither the page parameters nor the
			// start code fail validation.
			return !base.IsCommunicationBusy && !base.Parameters.HasValidationError && !this.NewStartCode.ErrorStatus.Validation.IsSet;
		}

		protected override void ApplyChangesCallback()
		{
			// After a failure the page stays open for another attempt.
			base.ApplyChangesCallback();
			if (this.upgraded)
			{
				base.UipTools.Navigation.ExecuteNavigateBack();
			}
		}

		private void GetNewStartCodeCommandExecute(string str)
		{
			this.IsSelectOptionVisible = false;
			this.IsGetStartCodeVisible = true;
		}

		private void EnterNewStartCodeCommandExecute(string str)
		{
			this.IsSelectOptionVisible = false;
			this.IsEnterStartCodeVisible = true;
		}
	}
}
