/*
 * Starts analog output calibration. The command queues a thread-pool worker that reads the output
 * status. If status bit value 8 is set, the worker first sends a device command to leave the mode
 * named in the progress text, and only then opens the calibration page. The worker blocks on
 * device reads and sleeps, which is why it runs off the calling thread while the progress dialog
 * stays visible. A failed exit command shows an error and skips navigation.
 */
using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Command to calibrate the analog output channel.
	/// </summary>
	public class CalibrateAnalogOutputCommand : UiCommand
	{
		public CalibrateAnalogOutputCommand()
		{
			// CanExecute disables the command whenever the device options report write protection.
			Command = new RelayCommand<String>(CalibrateAnalogOutputCommandExecute, CalibrateAnalogOutputCommandCanExecute);
		}

		private void CalibrateAnalogOutputCommandExecute(String str)
		{
			// Progress is shown before queueing so it is visible while the worker waits; the
			// worker hides it on every path.
			UipTools.Dialog.Progress.Show();
			System.Threading.ThreadPool.QueueUserWorkItem(delegate { this.CalibrateAnalogOutputSync(); });
		}

		private Boolean CalibrateAnalogOutputCommandCanExecute(Object param)
		{
			return !((UipTools)this.UipTools).Device.Options.IsWriteProtected;
		}

		private void CalibrateAnalogOutputSync()
		{
			Boolean shouldNavigate = true;
			UInt32 status = 0;

			List<ReadResult> results = ((UipTools) this.UipTools).Device.ReadParameters(new List<string>()
			{
				"AoutInfo-AoutStatus"
			});

			// The && chain short-circuits, so the value is parsed only after a successful read. A
			// failed read or a non-numeric value skips straight to navigation. Example: status 12
			// has bit value 8 set, status 4 does not.
			if (results[0].Status == ReadStatus.Ok &&
			    UInt32.TryParse(results[0].Value.ToString(), out status) && ((status & 8u) != 0))
			{
				UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ExitingFixedCurrentMode"));
				string dialogMessage;

				Solmera65kCommandResult writeResult = ((ISolmeraFieldDevice)((UipTools) this.UipTools).Device).Send65kCommand(
					1, 
					12245933, 
					0);

				if (writeResult.Status == Solmera65kCommandStatus.Completed)
				{
					// Waits one second, then refreshes current value, current status and output
					// status so the page opens with updated values.
					System.Threading.Thread.Sleep(1000);
					List<String> refreshValues = new List<String>()
					{
						"CM_DvValues-Current_Value",
						"CM_DvValues-Current_Status",
						"AoutInfo-AoutStatus"
					};
					((UipTools) this.UipTools).Device.ReadParameters(refreshValues);
					UipTools.Dialog.Progress.UpdateText(String.Empty);
					shouldNavigate = true;
					UipTools.Dialog.Progress.Hide(true, 2000);
					System.Threading.Thread.Sleep(1000);
				}
				else
				{
					String dialogTitle = ResourceManager.FindString("STR_ExitFixedCurrentModeFailedMsg");
					String dialogError;

					// CorruptData and CannotComplete point the user at the device; any other
					// non-completed status points at the connection.
					if (writeResult.Status == Solmera65kCommandStatus.CorruptData || writeResult.Status == Solmera65kCommandStatus.CannotComplete)
					{
						dialogError = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
					}
					else
					{
						dialogError = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
					}

					dialogMessage = String.Format(ResourceManager.FindString("STR_ErrorExitingFixedCurrentModeMsg"),
						writeResult.Status, writeResult.DetailedStatus);

					UipTools.Dialog.Progress.Hide();
					UipTools.Dialog.Message.ShowModal(dialogTitle, dialogError,
						dialogMessage, MessageButtonPreset.Ok, MessageIcon.Error);
					shouldNavigate = false;
				}
			}

			// Runs on every path, including when no exit step was needed.
			UipTools.Dialog.Progress.Hide();
			if (shouldNavigate)
			{
				UipTools.Navigation.ExecuteNavigate("CalibrateAnalogOut", true);
			}
		}
	}
}
