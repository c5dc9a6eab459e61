/*
 * Toggles Fieldbus software write protection on a thread-pool thread. The worker refuses when
 * hardware protection is on and picks lock or unlock from the software flag. It then reads
 * RB.FEATURE_SEL and asks the user to confirm. When enabling, it sets bit value 8 in that
 * parameter before writing RB.WRITE_LOCK. Each failure shows an error and returns without further
 * writes.
 */
using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Change write protection command for Fieldbus and enable write protection check setting disabled
	/// </summary>
	public class ChangeWriteProtectionCommandFieldbus : UiCommand
	{
		public ChangeWriteProtectionCommandFieldbus()
		{
			Command = new RelayCommand<String>(ChangeWriteProtectionCommandFieldbusExecute);
		}

		/// <summary>
		/// Protected so the Fieldbus disable subclass can reuse this flow after its own checks.
		/// </summary>
		protected void ChangeWriteProtectionSync()
		{
			String dialogTitle;
			String dialogMessage;
			String dialogError;
			Boolean enabling = false;
			// Hardware protection cannot be changed here, so the method stops before any device
			// access.
			if (((R5408DeviceOptions) ((UipTools) this.UipTools).Device.Options).IsWriteProtectedFieldbusHardware)
			{
				dialogTitle = ResourceManager.FindString("STR_CantChangeWriteProtection");
				dialogMessage = ResourceManager.FindString("STR_HardwareWriteProtectedMsg");
				UipTools.Dialog.Message.ShowModal(dialogTitle, dialogMessage, String.Empty,
					MessageButtonPreset.Ok, MessageIcon.Warning);
				return;
			}
			UInt32 newLockValue = 0;
			// The software flag decides direction: protected means unlock, unprotected means lock
			// and sets enabling.
			if (((R5408DeviceOptions)((UipTools) this.UipTools).Device.Options).IsWriteProtectedFieldbusSoftware)
			{
				dialogTitle = ResourceManager.FindString("STR_DisableWriteProtect");
				dialogMessage = ResourceManager.FindString("STR_DisableWriteProtectInfoQuestion");
				newLockValue = (UInt32) R5408WriteLockValue.Unlocked;
			}
			else
			{
				dialogTitle = ResourceManager.FindString("STR_EnableWriteProtect");
				dialogMessage = ResourceManager.FindString("STR_EnableWriteProtectQuestion");
				newLockValue = (UInt32) R5408WriteLockValue.Locked;
				enabling = true;
			}

			UipTools.Dialog.Progress.Show();

			// FEATURE_SEL is read before the confirmation, so a read failure is reported before
			// the user is asked anything.
			List<ReadResult> results = ((UipTools) this.UipTools).Device.ReadParameters(
				new List<string>()
				{
					"RB.FEATURE_SEL"
				});

			if (results[0].Status != ReadStatus.Ok)
			{
				dialogTitle = ResourceManager.FindString("STR_ChangeWriteProtectionFailedMsg");
				dialogMessage = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
				dialogError = ResourceManager.FindString("STR_ErrorReadingWriteProtectDetailsMsg");
				UipTools.Dialog.Progress.Hide();
				UipTools.Dialog.Message.ShowModal(dialogTitle, dialogMessage, dialogError,
					MessageButtonPreset.Ok, MessageIcon.Error);
				return;
			}

			// The value is unboxed directly, so the read must return a boxed UInt32.
			UInt32 currentFeatureSelectValue = (UInt32)results[0].Value;
			UInt32 newFeatureSelectValue = currentFeatureSelectValue;


			// Progress is hidden while the question is open and shown again only after OK; Cancel
			// returns with nothing written.
			UipTools.Dialog.Progress.Hide();
			if (UipTools.Dialog.Message.ShowModal(dialogTitle, dialogMessage, String.Empty,
				    MessageButtonPreset.OkCancel, MessageIcon.Question) != MessageResult.Ok)
			{
				return;
			}

			UipTools.Dialog.Progress.Show();

			// FEATURE_SEL is written only when enabling and bit value 8 is clear. The mask 65511
			// clears bit values 8 and 16 and every bit above 15, then 8 is added. Example: 18 &
			// 65511 = 2, plus 8 gives 10.
			if (enabling && (currentFeatureSelectValue & 8) != 8)
			{
				newFeatureSelectValue = (currentFeatureSelectValue & 65511) + 8;

				Boolean changedFeatureSelect = ((UipTools) this.UipTools).Device.WriteParameters(
					new List<WriteSpecifier>()
					{
						new WriteSpecifier("RB.FEATURE_SEL", newFeatureSelectValue)
					})[0].Status == WriteStatus.Ok;

				if (!changedFeatureSelect)
				{
					dialogTitle = ResourceManager.FindString("STR_ChangeWriteProtectionFailedMsg");
					dialogMessage = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
					dialogError = ResourceManager.FindString("STR_ErrorWritingWriteProtectDetailsMsg");
					UipTools.Dialog.Progress.Hide();
					UipTools.Dialog.Message.ShowModal(dialogTitle, dialogMessage, dialogError,
						MessageButtonPreset.Ok, MessageIcon.Error);
					return;
				}
				
			}
			Boolean changedLock = ((UipTools) this.UipTools).Device.WriteParameters(
				new List<WriteSpecifier>()
				{
					new WriteSpecifier("RB.WRITE_LOCK", newLockValue)
				})[0].Status == WriteStatus.Ok;



			if (!changedLock)
			{
				dialogTitle = ResourceManager.FindString("STR_ChangeWriteProtectionFailedMsg");
				dialogMessage = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
				dialogError = ResourceManager.FindString("STR_ErrorWritingWriteProtectDetailsMsg");
				UipTools.Dialog.Progress.Hide();
				UipTools.Dialog.Message.ShowModal(dialogTitle, dialogMessage, dialogError,
					MessageButtonPreset.Ok, MessageIcon.Error);
				return;
			}

			// After a one-second wait, InsertFirst queues the status re-read ahead of other
			// pending reads, and the call does not wait for the result.
			System.Threading.Thread.Sleep(1000);
			((UipTools) this.UipTools).Device.BeginReadParameters(new List<string>()
			{
				"Status-WriteProtectStatus"
			}, QueuePriority.InsertFirst, null,null);
			UipTools.Dialog.Progress.Hide(true, 2000);
		}
		private void ChangeWriteProtectionCommandFieldbusExecute(String str)
		{
			System.Threading.ThreadPool.QueueUserWorkItem(delegate { this.ChangeWriteProtectionSync(); });
		}
	}
}
