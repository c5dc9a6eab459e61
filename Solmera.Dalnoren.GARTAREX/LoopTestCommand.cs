/*
 * Starts the loop test in the same way as analog output calibration. A thread-pool worker reads
 * the output status and, when bit value 8 is set, tries to leave the mode named in the progress
 * text before opening the loop test page. Unlike calibration, status bit value 4 stops the flow
 * with an information message and sends no device command. A failed exit command shows an error
 * and blocks navigation.
 */
using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Command to initiate the loop test.
	/// </summary>
	public class LoopTestCommand : UiCommand
	{
		public LoopTestCommand()
		{
			Command = new RelayCommand<String>(LoopTestCommandExecute);
		}

		private void LoopTestCommandExecute(String str)
		{
			UipTools.Dialog.Progress.Show();
			// Progress is shown before queueing so it is visible while the worker blocks; the
			// worker hides it on every path.
			System.Threading.ThreadPool.QueueUserWorkItem(delegate { this.LoopTestSync(); });
		}

		private void LoopTestSync()
		{
			Boolean shouldNavigate = true;
			UInt32 status = 0;

			List<String> parameters = new List<string>()
			{
				"AoutInfo-AoutStatus"
			};

			List<ReadResult> results = ((UipTools) this.UipTools).Device.ReadParameters(parameters);

			// The value is parsed only after a successful read. Example: status 12 (8 + 4) ends at
			// the multidrop message, status 8 sends the exit command, and status 4 navigates
			// directly.
			if (results[0].Status == ReadStatus.Ok &&
			    UInt32.TryParse(results[0].Value.ToString(), out status) && ((status & 8u) != 0))
			{
				if ((status & 4u) == 4)
				{
					// Multidrop mode!!
					String dialogTitle = 
						ResourceManager.FindString("STR_ExitFixedCurrentModeFailedMsg");
					String dialogError = 
						ResourceManager.FindString("STR_NotPossibleExitWhenMultidrop");

					UipTools.Dialog.Progress.Hide();
					UipTools.Dialog.Message.ShowModal(dialogTitle, dialogError,
						string.Empty, MessageButtonPreset.Ok, MessageIcon.Information);
					shouldNavigate = false;
				}
				else
				{
					UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ExitingFixedCurrentMode"));
					string dialogMessage;

					Solmera65kCommandResult writeResult = ((ISolmeraFieldDevice)((UipTools) this.UipTools).Device).Send65kCommand(
						1,
						12245933,
						0);

					if (writeResult.Status == Solmera65kCommandStatus.Completed)
					{
						// Pauses one second before refreshing current value, current status and
						// output status.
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

						// CorruptData and CannotComplete point at the device; other failures point
						// at the connection.
						if (writeResult.Status == Solmera65kCommandStatus.CorruptData ||
						    writeResult.Status == Solmera65kCommandStatus.CannotComplete)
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
			}
			// Reached on every path, including a failed read, which navigates without any exit
			// step.
			UipTools.Dialog.Progress.Hide();
			if (shouldNavigate)
			{
				UipTools.Navigation.ExecuteNavigate("LoopTest", true);
			}
		}
	}
}
