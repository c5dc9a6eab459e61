/*
 * Restarts the device after the user confirms, by sending a device-specific command through
 * ISolmeraDeviceAdditions, then waits for the device to come back. The flow matches
 * RestartDeviceCommandFieldbus. It waits a fixed time, then reads the alert summary up to 20 times
 * at one-second intervals until its status is no longer Bad. It ends either with a delayed close
 * of the progress dialog or with an error message. Unlike the Fieldbus variant, a failed send
 * separates device-side statuses from the rest and reports the detailed status.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls.Dialog;
    using UI;

    /// <summary>
    /// Command for restarting device.
    /// </summary>
    public class RestartDeviceCommandHart : UiCommand
    {
        /// <summary>
        /// Initializes the instance of the <see cref="RestartDeviceCommandHart"/> class.
        /// </summary>
        public RestartDeviceCommandHart()
        {
            Command = new RelayCommand<string>(RestartDeviceCommandExecute);
        }

        /// <summary>
        /// Handler for the restart device 65k command with a 30 second timeout
        /// </summary>
        private void RestartDeviceCommandExecute(string str)
        {
            // we're using new thread here so we don't block UIP UI thread, which other threads depend on, resulting in blank pages display
            ThreadPool.QueueUserWorkItem(obj =>
            {
                RestartDeviceSync();
            });            
        }

        /// <summary>
        /// Synchronous handler for the restart device 65k command with a 30 second timeout
        /// </summary>
        private void RestartDeviceSync()
        {
            // A fixed 19-second wait after a successful send, before polling.
            int msDelay = 19000;
            string resultText = ResourceManager.FindString("STR_RestartDevice");
            string instructionText = ResourceManager.FindString("STR_RestartDeviceWarningMsg");
            // Only a Yes answer goes on; every other result returns without contacting the device.
            MessageResult response = UipTools.Dialog.Message.ShowModal(resultText, instructionText, string.Empty, MessageButtonPreset.YesNo, MessageIcon.Warning);

            if (response != MessageResult.Yes)
            {
                return;
            }

            // HART
            string errorMessage;
            bool deviceReady = false;

            UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_RestartingDeviceMsg"));
            // The 30000 argument matches the 30-second timeout described in the method summaries.
            Solmera65kCommandResult result = ((ISolmeraDeviceAdditions)UipTools.Device).Send65kCommand(11u, 0u, 0u, QueuePriority.Immediate, 30000, 0, 0, 0);
            if (result.Status == Solmera65kCommandStatus.Success)
            {
                UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_RestartingDeviceMsg") + " " + ResourceManager.FindString("STR_PleaseWaitMsg"));
                Thread.Sleep(msDelay);
                deviceReady = true;
            }
            else
            {
                resultText = ResourceManager.FindString("STR_RestartDeviceFailedMsg");
                // InvalidDeviceState and CommandSpecificError point the user at the device; any
                // other failure status points at the connection.
                if ((result.Status == Solmera65kCommandStatus.InvalidDeviceState) || (result.Status == Solmera65kCommandStatus.CommandSpecificError))
                {
                    instructionText = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                }
                else
                {
                    instructionText = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                }

                // The status and the detailed status both fill the error format.
                errorMessage = string.Format(ResourceManager.FindString("STR_ErrorRestartingDeviceMsg"), result.Status, result.DetailedStatus);
                // Progress is hidden before the modal error so that the two dialogs never overlap.
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(resultText, instructionText, errorMessage, MessageButtonPreset.Ok, MessageIcon.Error);
                return;
            }

            if (deviceReady)
            {
                // wait for alert summary to clear up to 20 seconds
                bool alertsFound = true;
                int attempts = 1;
                IParameter parameter = UipTools.Device.GetParameter("AlertBitTree-AlertSummary");
                List<string> deviceParameterList = new List<string>() { "AlertBitTree-AlertSummary" };
                // If the summary is still Bad every time, the loop reads it 20 times (attempts 1
                // to 20). It ends about 19 + 20 seconds after the send with alertsFound true.
                while (alertsFound && (attempts <= 20))
                {

                    Thread.Sleep(1000);
                    UipTools.Device.ReadParameters(deviceParameterList, QueuePriority.Immediate);

                    // alertsFound follows the handle fetched before the loop, so it relies on the
                    // read above refreshing that parameter.
                    alertsFound = parameter.Value.ErrorStatus == ParameterErrorStatus.Bad;
                    attempts++;
                }

                // deviceReady becomes true only if a read saw the summary leave Bad within the 20
                // attempts.
                deviceReady = !alertsFound;
            }

            if (deviceReady)
            {
                UipTools.Dialog.Progress.UpdateText(String.Empty);
                // Hide is given 2000 and the thread sleeps the same 2000 ms, so the work item
                // returns only after that interval.
                UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000);

            }
            else
            {
                // Reached only when polling ran out with the summary still Bad, because a failed
                // send has already returned.
                resultText = ResourceManager.FindString("STR_RestartDeviceFailedMsg");
                instructionText = ResourceManager.FindString("STR_DeviceMayBeStuckInRestartDeviceMsg");
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(resultText, instructionText, string.Empty, MessageButtonPreset.Ok, MessageIcon.Error);
            }
        }
    }
}
