/*
 * Stops a running simulation on the device with one command, sent from a thread-pool thread while
 * a progress dialog is shown. Execute shows the dialog and queues StopSimulationSync. On success,
 * the worker clears the dialog text and hides the dialog after 2000 ms. On failure, it hides the
 * dialog and shows a modal error whose hint depends on the failure status.
 */
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX
{
    public class StopSimulationCommand : UiCommand
    {
        /// <summary>
        /// Initializes a new instance of the StopSimulationCommand class.
        /// </summary>
        public StopSimulationCommand() : base()
        {
            Command = new RelayCommand<string>(StopSimulationCommandExecute, StopSimulationCommandCanExecute);
        }

        /// <summary>
        /// Executes when the command is invoked.
        /// </summary>
        private void StopSimulationCommandExecute(string str)
        {
            UipTools.Dialog.Progress.Show();
            // Moves the device command and the closing pause off the invoking thread.
            ThreadPool.QueueUserWorkItem(obj => { StopSimulationSync(); });
        }

        /// <summary>
        /// Determines if the command can execute.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        /// <returns>True to allow execution; otherwise false.</returns>
        private bool StopSimulationCommandCanExecute(object param)
        {
            // The command is unavailable while the device options report write protection.
            return !UipTools.Device.Options.IsWriteProtected;
        }

        private void StopSimulationSync()
        {
            bool operationSuccessful = false;

            // Show the progress dialog.
            UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_StoppingSimulation"));

            // Stop simulation.
            Solmera65kCommandResult result = ((ISolmeraDeviceAdditions)UipTools.Device).Send65kCommand(71, 9999);

            if (result.Status == Solmera65kCommandStatus.Success)
            {
                UipTools.Dialog.Progress.UpdateText(string.Empty);
                operationSuccessful = true;
            }
            else
            {
                string title = ResourceManager.FindString("STR_StopSimulationFailedMsg");
                string msg2;
                // InvalidData and UnrecognizedCommand suggest checking the device. Any other
                // failure status suggests checking the connection.
                if (result.Status == Solmera65kCommandStatus.InvalidData ||
                    result.Status == Solmera65kCommandStatus.UnrecognizedCommand)
                {
                    msg2 = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                }
                else
                {
                    msg2 = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                }

                // The status and the detailed status fill the first two placeholders of the
                // resource text.
                string msg3 = string.Format(ResourceManager.FindString("STR_ErrorStartingStoppingSimulationMsg"),
                    result.Status, result.DetailedStatus);

                // Hides the progress dialog first so that only the error dialog stays on screen.
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(title, msg2, msg3, MessageButtonPreset.Done, MessageIcon.Error);
            }

            if (operationSuccessful)
            {
                // Close the progress window when finished.
                UipTools.Dialog.Progress.Hide(true, 2000);
                // Waits the same 2000 ms that was passed to Hide before the worker returns.
                Thread.Sleep(2000);
            }
        }
    }
}
