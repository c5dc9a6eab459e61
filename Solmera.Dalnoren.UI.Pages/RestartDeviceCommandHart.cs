/*
 * Restarts the device on a pool thread after the user confirms, then judges the outcome by polling
 * a ping register. After a successful restart command it waits a fixed 19 seconds and reads the
 * ping register once a second, up to 20 times. The restart counts as successful only if one of
 * those reads reports a non-success error status. A failed command, or 20 successful ping reads,
 * ends in an error dialog.
 */
using System.Collections.Generic;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Command that restarts the device.
    /// </summary>
    public class RestartDeviceCommandHart : UiCommand
    {
        private readonly uint commandNumber;
        private readonly string pingRegister;

        /// <summary>
        /// Initializes a new instance of the restart device command.
        /// </summary>
        /// <param name="commandNumber">Command number to restart device</param>
        /// <param name="pingRegister">Register that tells the state of the device after restart</param>
        public RestartDeviceCommandHart(uint commandNumber, string pingRegister)
        {
            this.commandNumber = commandNumber;
            this.pingRegister = pingRegister;
            this.Command = new RelayCommand<string>(RestartDeviceCommandExecute);
        }

        /// <summary>
        /// Executes the RestartDeviceCommandHart.
        /// </summary>
        /// <param name="str"></param>
        void RestartDeviceCommandExecute(string str)
        {
            // No progress dialog is shown before queuing, so the confirmation dialog comes first,
            // from the pool thread.
            ThreadPool.QueueUserWorkItem(delegate (object obj)
            {
                RestartDeviceSync();
            });
        }

        /// <summary>
        /// Command body.
        /// </summary>
        void RestartDeviceSync()
        {
            int restartWaitDuration = 19000;
            string title = ResourceManager.FindString("STR_RestartDevice");
            string message = ResourceManager.FindString("STR_RestartDeviceWarningMsg");

            // Any result other than Ok, including Cancel, abandons the restart before anything is
            // sent.
            MessageResult result = UipTools.Dialog.Message.ShowModal(title, message, string.Empty, MessageButtonPreset.OKCancel);

            if (result != MessageResult.Ok)
            {
                return;
            }

            bool success = false;

            UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_RestartingDeviceMsg"));

            // The command is sent with high priority; the remaining arguments are fixed values.
            Solmera65kCommandResult commandResult = UipTools.Device.Send65kCommand(commandNumber, 0, 0, QueuePriority.High, 30000, 0, 0, 0);

            if (commandResult.Status == Solmera65kCommandStatus.Success)
            {
                UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_RestartingDeviceMsg") + " " + ResourceManager.FindString("STR_PleaseWaitMsg"));
                //wait for the device to restart
                Thread.Sleep(restartWaitDuration);
                success = true;
            }
            else
            {
                title = ResourceManager.FindString("STR_RestartDeviceFailedMsg");
                message = (commandResult.Status == Solmera65kCommandStatus.UnspecifiedError || commandResult.Status == Solmera65kCommandStatus.Failure) ? ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg") : ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                string error = string.Format(ResourceManager.FindString("STR_ErrorRestartingDeviceMsg"), commandResult.Status, commandResult.DetailedStatus);
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(title, message, error, MessageButtonPreset.OK, Controls.Dialog.MessageIcon.Error);
                return;
            }

            // This is only reached when the command succeeded, because the failure branch returns.
            if (success)
            {
                //verify if restart was successful
                bool restartSuccessfull = true;
                int loopNum = 1;
                int maxAttempts = 20;
                // The parameter object is fetched once. Each loop pass reads the register, then
                // checks the error status held in that object rather than a value returned by
                // ReadParameters.
                IParameter pingParameter = UipTools.Device.GetParameter(pingRegister);
                List<string> ping = new List<string>() { pingRegister };

                // Example: if reads 1–5 succeed and read 6 fails, the loop stops after six passes
                // with restartSuccessfull false, so success becomes true. If all 20 reads succeed,
                // the loop ends after about 20 seconds and the stuck-in-restart error is shown.
                while (restartSuccessfull && loopNum <= maxAttempts)
                {
                    Thread.Sleep(1000);
                    UipTools.Device.ReadParameters(ping);
                    restartSuccessfull = pingParameter.Value.ErrorStatus == ParameterErrorStatus.Success;
                    loopNum++;
                }

                success = !restartSuccessfull;
            }

            if (success)
            {
                UipTools.Dialog.Progress.UpdateText(string.Empty);
                // Hides progress, and the worker thread waits the same 2000 ms before returning.
                UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000);
            }
            else
            {
                title = ResourceManager.FindString("STR_RestartDeviceFailedMsg");
                message = ResourceManager.FindString("STR_DeviceMayBeStuckInRestartDeviceMsg");
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(title, message, string.Empty, MessageButtonPreset.OK, Controls.Dialog.MessageIcon.Error);
                return;
            }
        }
    }
}
