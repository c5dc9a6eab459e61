/*
 * Resets the device's stored minimum and maximum signal quality by sending a device-specific
 * command, then reads back the min, max and time-since-reset values. The command is disabled while
 * the device is write protected. Execute shows the progress dialog on the calling thread and
 * queues the rest to the thread pool. On success the pool work closes the dialog after a delay; on
 * failure it hides the dialog and shows an error message.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX
{
    using UI;

    /// <summary>
    /// Provides ability to reset minimum and maximum signal quality level measurements.
    /// </summary>
    public class ResetSignalQualityMetricsCommand : UiCommand
    {
        /// <summary>
        /// Initializes the instance of the <see cref="ResetSignalQualityMetricsCommand"/> class.
        /// </summary>
        public ResetSignalQualityMetricsCommand()
        {
            Command = new RelayCommand<string>(this.ResetSignalQualityMetricsCommandExecute, this.ResetSignalQualityMetricsCommandCanExecute);
        }

        private void ResetSignalQualityMetricsCommandExecute(string str)
        {
            UipTools.Dialog.Progress.Show();

            ThreadPool.QueueUserWorkItem(obj =>
            {
                this.ResetSignalQualityMetricsSync();
            });
        }

        /// <summary>
        /// Reflects the write-protect option whenever the command system asks, so a write-protected
        /// device leaves the command disabled.
        /// </summary>
        private bool ResetSignalQualityMetricsCommandCanExecute(object param)
        {
            return !UipTools.Device.Options.IsWriteProtected;
        }

        private void ResetSignalQualityMetricsSync()
        {
            // Set only on success. It tells the closing step below that the progress dialog is
            // still open and needs the delayed hide.
            bool progressDialogVisible = false;
            UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ResettingMinMaxValues"));

            // The result status alone decides between the read-back path and the error path. The
            // cast requires the device object to implement ISolmeraDeviceAdditions.
            var result = ((ISolmeraDeviceAdditions) UipTools.Device).Send65kCommand(20030u, 0u, 0u, QueuePriority.Immediate);

            if (result.Status == Solmera65kCommandStatus.Success)
            {
                // delay for simulated ATD, not necessary for ATD
                Thread.Sleep(1000);

                // read those parameters
                var deviceParameterList = new List<string>() { "PM_LevelMeasInfo-MinSignalQuality", "PM_LevelMeasInfo-MaxSignalQuality", "PM_LevelMeasInfo-TimeSinceLastSigQReset" };
                UipTools.Device.ReadParameters(deviceParameterList, QueuePriority.Immediate);

                UipTools.Dialog.Progress.UpdateText(string.Empty);
                progressDialogVisible = true;
            }
            else
            {
                string resultText = ResourceManager.FindString("STR_ResetMinMaxValuesFailedMsg");
                string instructionText;
                // Device-side statuses point the user at the device; every other status points at
                // the connection.
                if ((result.Status == Solmera65kCommandStatus.InvalidDeviceState) || (result.Status == Solmera65kCommandStatus.CommandSpecificError))
                {
                    instructionText = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                }
                else
                {
                    instructionText = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                }

                // The format receives both the status and the detailed status, so the message
                // carries the device's reason.
                string errorMessage = string.Format(ResourceManager.FindString("STR_ErrorResettingMinMaxValuesMsg"), result.Status, result.DetailedStatus);
                // Progress is hidden before the modal error so that the two dialogs are not open
                // at the same time.
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(resultText, instructionText, errorMessage, MessageButtonPreset.Ok, MessageIcon.Error);
            }

            if (progressDialogVisible)
            {
                UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000);
            }
        }
    }
}
