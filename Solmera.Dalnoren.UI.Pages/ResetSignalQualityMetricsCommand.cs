/*
 * Resets the device's min/max signal quality values. The command is disabled while the device is
 * write-protected. When it runs, it shows progress and, on a pool thread, sends a fixed device
 * command, waits one second, re-reads the three related parameters and hides the progress dialog.
 * If the command fails, progress is hidden and an error dialog is shown instead.
 */
using System.Collections.Generic;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    public class ResetSignalQualityMetricsCommand : UiCommand
    {
        private readonly string minSignalQuality;
        private readonly string maxSignalQuality;
        private readonly string timeSinceLastReset;

        public ResetSignalQualityMetricsCommand(string minSignalQuality, string maxSignalQuality, string timeSinceLastReset)
        {
            this.minSignalQuality = minSignalQuality;
            this.maxSignalQuality = maxSignalQuality;
            this.timeSinceLastReset = timeSinceLastReset;

            // The can-execute check disables the command while the device options report write
            // protection.
            this.Command = new RelayCommand<string>(ResetSignalQualityMetricsCommandExecute, ResetSignalQualityMetricsCommandCanExecute);
        }

        private void ResetSignalQualityMetricsCommandExecute(string str)
        {
            UipTools.Dialog.Progress.Show();

            ThreadPool.QueueUserWorkItem(delegate (object obj)
            {
                ResetSignalQualityMetricsSync();
            });
        }

        private bool ResetSignalQualityMetricsCommandCanExecute(object param)
        {
            return !UipTools.Device.Options.IsWriteProtected;
        }

        private void ResetSignalQualityMetricsSync()
        {
            bool success = false;

            UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ResettingMinMaxValues"));
            // The command number and both arguments are fixed; only the parameter names passed to
            // the constructor differ between instances.
            Solmera65kCommandResult commandResult = UipTools.Device.Send65kCommand(20030u, 0u, 0u);

            if (commandResult.Status == Solmera65kCommandStatus.Success)
            {
                Thread.Sleep(1000);//sleeping is necessary as the device needs some time

                //read new values
                List<string> parameters = new List<string>
                {
                    this.minSignalQuality,
                    this.maxSignalQuality,
                    this.timeSinceLastReset
                };

                // Reads the min, max and time-since-reset parameters after the reset; the read
                // results are not checked.
                UipTools.Device.ReadParameters(parameters);
                UipTools.Dialog.Progress.UpdateText(string.Empty);
                success = true;
            }
            else
            {
                string title = ResourceManager.FindString("STR_ResetMinMaxValuesFailedMsg");
                // UnspecifiedError or Failure selects the check-device text, and any other status
                // selects the check-connection text.
                string message = (commandResult.Status == Solmera65kCommandStatus.UnspecifiedError || commandResult.Status == Solmera65kCommandStatus.Failure) ? ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg") : ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                string error = string.Format(ResourceManager.FindString("STR_ErrorResettingMinMaxValuesMsg"), commandResult.Status, commandResult.DetailedStatus);
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(title, message, error, MessageButtonPreset.OK, MessageIcon.Error);
            }

            if (success)
            {
                // The worker thread then sleeps the same 2000 ms that is passed to Hide.
                UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000);
            }
        }
    }
}
