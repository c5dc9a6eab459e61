/*
 * Runs a smart meter verification on the connected device and shows its results. StartCommand
 * queues the work on a thread pool thread. That thread sends command 1205u to start the run, then
 * polls three device parameters once a second for up to two minutes until the progress counter
 * reaches 100. It then reads the record with the polled record id and shows it. A failed start
 * only shows an error dialog, while a failed wait or record read shows the error and navigates
 * back. cancelRequested is shared between the polling thread and the cancel callback, which sends
 * command 1208u from another pool thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Chart;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
	public class PerformSmartMeterVerificationViewModel : SmvViewModelBase
	{
		/// <summary>
		/// Reset at each start and set by CancelVerification; while true, polling stops overwriting
		/// the progress text, so the cancelling message stays visible.
		/// </summary>
		private bool cancelRequested;
		/// <summary>
		/// Captured when progress reaches 100 and passed to the record reader, so the record read
		/// is the one from this run.
		/// </summary>
		private uint lastRecordId;

		public override string Name
		{
			get { return "PerformSmartMeterVerification"; }
		}

		public ICommand StartCommand { get; }

		public PerformSmartMeterVerificationViewModel(UipUiTools uipTools, IPage parentPage, SmvDeviceInfo deviceInfo) : 
			base(uipTools, parentPage, deviceInfo)
		{
			Label.Reference = "STR_PerformSmartMeterVerification";

			StartCommand = new RelayCommand<string>(p => StartCommandExecute());
		}

		public override bool CheckNavigateBackConfirmation()
		{
			// In the ConfigurationChanges state, back navigation is refused and the results are
			// shown again instead.
			if (State == SmvState.ConfigurationChanges)
			{
				ShowVerificationResults();
				return false;
			}
			return base.CheckNavigateBackConfirmation();
		}

		protected override bool CollectVerificationResults()
		{
			// Polling scales the device counter to at most 90%, so this step continues the
			// percentage shown in the progress text.
			UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_SmartMeterVerificationInProgress") + " 90%");

			var reader = new SmartMeterVerificationReader(UipTools);
			Record = reader.ReadRecord(lastRecordId);
			if (Record == null)
			{
				string message = ResourceManager.FindString("STR_PerformSmartMeterVerificationFailedMsg");
				string recommendation = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
				// ReadingDataFailed with detail 0 is reported because the record reader gives no
				// device status of its own.
				string details = string.Format(ResourceManager.FindString("STR_ErrorPerformingSmartMeterVerificationMsg"),
					Solmera65kCommandStatus.ReadingDataFailed, 0);

				UipTools.Dialog.Progress.Hide();
				UipTools.Dialog.Message.ShowModal(message, recommendation, details, MessageButtonPreset.CancelOk, MessageIcon.Error);
			}

			return Record != null;
		}

		private void StartCommandExecute()
		{
			// Queued because polling blocks with device reads and one-second sleeps.
			ThreadPool.QueueUserWorkItem(obj => PerformSmartMeterVerification());
		}

		private void PerformSmartMeterVerification()
		{
			UipTools.Dialog.Progress.Show();

			// Each stage runs only if the previous one succeeded; a failed start has already shown
			// its error and stays on the page.
			if (RunVerification())
			{
				if (WaitForVerificationComplete())
				{
					if (CollectVerificationResults())
					{
						ShowVerificationResults();
						UipTools.Dialog.Progress.Hide();
					}
					else
					{
						UipTools.Dialog.Progress.Hide();
						UipTools.Navigation.ExecuteNavigateBack();						
					}
				}
				else
				{
					UipTools.Dialog.Progress.Hide();
					UipTools.Navigation.ExecuteNavigateBack();
				}
			}
		}

		private bool RunVerification()
		{
			cancelRequested = false;
		
			UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_SmartMeterVerificationInProgress"));

			Solmera65kCommandResult result = UipTools.Device.Send65kCommand(1205u, 0, 0, QueuePriority.Normal);
			if (result.Status == Solmera65kCommandStatus.Success)
			{
				return true;
			}
			else
			{
				string message = ResourceManager.FindString("STR_PerformSmartMeterVerificationFailedMsg");
				// DeviceBusy and DeviceIdle suggest checking the device; any other failure
				// suggests checking the connection.
				string recommendation = result.Status == Solmera65kCommandStatus.DeviceBusy || result.Status == Solmera65kCommandStatus.DeviceIdle ? 
					ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg") :
					ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
				string details = string.Format(ResourceManager.FindString("STR_ErrorPerformingSmartMeterVerificationMsg"),
					result.Status, result.DetailedStatus);

				UipTools.Dialog.Progress.Hide();
				UipTools.Dialog.Message.ShowModal(message, recommendation, details, MessageButtonPreset.CancelOk, MessageIcon.Error);
				return false;
			}
		}

		private bool WaitForVerificationComplete()
		{
			// CancelVerification is passed to the progress dialog with this text.
			UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_SmartMeterVerificationInProgress") + " 0%", CancelVerification);

			DateTime startTime = DateTime.Now;
			TimeSpan timeout = TimeSpan.FromMinutes(2);

			// A failed read or a counter below 100 is retried after the sleep until two minutes of
			// wall-clock time have passed.
			while (DateTime.Now - startTime < timeout)
			{
				if (ReadSmvStatus(out uint smvCounter, out uint smvRecordId, out uint smvResult))
				{
					if (smvCounter == 100u)
					{
						lastRecordId = smvRecordId;
						return CheckSmvResult(smvResult);
					}
				}
				Thread.Sleep(1000);
			}

			string message = ResourceManager.FindString("STR_PerformSmartMeterVerificationFailedMsg");
			string recommendation = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
			string details = string.Format(ResourceManager.FindString("STR_ErrorPerformingSmartMeterVerificationMsg"),
				Solmera65kCommandStatus.TimeExceeded, 0);

			UipTools.Dialog.Progress.Hide();
			UipTools.Dialog.Message.ShowModal(message, recommendation, details, MessageButtonPreset.CancelOk, MessageIcon.Error);

			return false;
		}

		private bool ReadSmvStatus(out uint smvCounter, out uint smvRecordId, out uint smvResult)
		{
			List<ReadResult> results = UipTools.Device.ReadParameters(new List<string>()
			{
				"CM_SMVLastRun-dwProgressCounter",
				"CM_SMVLastRun-dwRecordId",
				"CM_SMVLastRun-dwSMVResult"
			}, QueuePriority.Normal);
			// All three reads must succeed and all three values must be uint; otherwise the
			// outputs are zeroed and false is returned, and the caller simply polls again.
			if (results[0].Status == ReadStatus.Success && results[1].Status == ReadStatus.Success && results[2].Status == ReadStatus.Success)
			{
				if (   results[0].Value is uint counter 
					&& results[1].Value is uint recordId
					&& results[2].Value is uint result)
				{
					if (!cancelRequested)
					{
						string progressText = string.Format("{0} {1}%", ResourceManager.FindString("STR_SmartMeterVerificationInProgress"),
							counter * 90u / 100u);
						UipTools.Dialog.Progress.UpdateText(progressText);
					}

					smvCounter = counter;
					smvRecordId = recordId;
					smvResult = result;

					return true;
				}
			}

			smvCounter = 0;
			smvRecordId = 0;
			smvResult = 0;
			return false;
		}

		private bool CheckSmvResult(uint smvResult)
		{
			// For example, 0x13 has bit 4 set and yields false, while 0x03 yields true.
			return (smvResult & (1 << 4)) != (1 << 4); // Bit 4 = 0x10 = SMV result fault
		}

		private void CancelVerification()
		{
			if (cancelRequested)
			{
				// Repeated clicks return here, so only one terminate command is queued.
				return; // Don't send multiple cancellation requests down to the device. 
			}

			cancelRequested = true;

			UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_CancellingMsg"));
			// The terminate command is sent on a pool thread, so this callback returns without
			// waiting for the device.
			ThreadPool.QueueUserWorkItem(obj => TerminateVerification());
		}

		private void TerminateVerification()
		{
			UipTools.Device.Send65kCommand(1208u, 0, 0, QueuePriority.Normal);
		}		
	}
}
