/*
 * Restarts the device after the user confirms, by writing the RB.RESTART parameter, then waits for
 * the device to come back. After a fixed 19-second wait it reads the alert summary once a second,
 * up to 20 times, until its status is no longer Bad. Success closes the progress dialog. A failed
 * write, or alerts still Bad after the polling, shows an error message instead. All of this runs
 * on a thread-pool thread queued by Execute.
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
    public class RestartDeviceCommandFieldbus : UiCommand
    {
        /// <summary>
        /// Initializes the instance of the <see cref="RestartDeviceCommandFieldbus"/> class.
        /// </summary>
        public RestartDeviceCommandFieldbus()
        {
            Command = new RelayCommand<string>(RestartDeviceCommandExecute);
        }

        private void RestartDeviceCommandExecute(string str)
        {
            // we're using new thread here so we don't block UIP UI thread, which other threads depend on, resulting in blank pages display
            ThreadPool.QueueUserWorkItem(obj =>
            {
                RestartDeviceSync();
            });            

        }

        private void RestartDeviceSync()
        {
            string resultText = ResourceManager.FindString("STR_RestartDevice");
            string instructionText = ResourceManager.FindString("STR_RestartDeviceLongWarningMsg");
            MessageResult response = UipTools.Dialog.Message.ShowModal(resultText, instructionText, string.Empty, MessageButtonPreset.YesNo, MessageIcon.Warning);

            // Any answer other than Yes returns before anything is written to the device.
            if (response != MessageResult.Yes)
            {
                return;
            }
            
            // Fieldbus
            string errorMessage;
            bool deviceReady = false;

            UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_RestartingDeviceMsg"));

            // Only one WriteSpecifier is sent, so writeResult[0] is the only result to check.
            List<WriteResult> writeResult = UipTools.Device.WriteParameters(new List<WriteSpecifier> { new WriteSpecifier("RB.RESTART", 5u) }, QueuePriority.Immediate);
            if (writeResult[0].Status == WriteStatus.Success)
            {
                UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_RestartingDeviceMsg") + " " + ResourceManager.FindString("STR_PleaseWaitMsg"));
                // A fixed wait while the device restarts, before polling begins.
                Thread.Sleep(19000);
                deviceReady = true;
            }  
            else
            {
                resultText = ResourceManager.FindString("STR_RestartDeviceFailedMsg");
                instructionText = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                // 0u fills the second placeholder of the error format.
                errorMessage = string.Format(ResourceManager.FindString("STR_ErrorRestartingDeviceMsg"), writeResult[0].Status, 0u);
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(resultText, instructionText, errorMessage, MessageButtonPreset.Ok, MessageIcon.Error);
                return;
            }

            if (deviceReady)
            {
                // wait for alert summary to clear up to 20 seconds
                bool alertsFound = true;
                int attempts = 1;
                // The handle is fetched once. Each pass re-checks its Value after ReadParameters,
                // so the loop relies on that read updating this same parameter object.
                IParameter parameter = UipTools.Device.GetParameter("AlertBitTree-AlertSummary");
                List<string> deviceParameterList = new List<string>() { "AlertBitTree-AlertSummary" };
                // attempts starts at 1 and stops after the 20th read. With the summary still Bad
                // every time, the loop adds about 20 seconds to the 19-second wait and ends with
                // alertsFound true.
                while (alertsFound && (attempts <= 20))
                {

                    Thread.Sleep(1000);
                    UipTools.Device.ReadParameters(deviceParameterList, QueuePriority.Immediate);

                    alertsFound = parameter.Value.ErrorStatus == ParameterErrorStatus.Bad;
                    attempts++;
                }

                // True only if some read found the summary no longer Bad before the attempts ran
                // out.
                deviceReady = !alertsFound;
            }

            if (deviceReady)
            {
                UipTools.Dialog.Progress.UpdateText(String.Empty);
                // Hide is given 2000 and the thread then sleeps the same 2000 ms, so the work item
                // ends only after that interval.
                UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000);

            }
            else
            {
                resultText = ResourceManager.FindString("STR_RestartDeviceFailedMsg");
                instructionText = ResourceManager.FindString("STR_DeviceMayBeStuckInRestartDeviceMsg");
                // Reached only when the alert summary stayed Bad for all 20 reads; a failed write
                // has already returned.
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(resultText, instructionText, string.Empty, MessageButtonPreset.Ok, MessageIcon.Error);
            }
        }
    }
}
