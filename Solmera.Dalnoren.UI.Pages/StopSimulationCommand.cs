using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Stop simulation.
    /// </summary>
    public class StopSimulationCommand : UiCommand
    {
        /// <summary>
        /// Initialize a new instance of the stop simulation command.
        /// </summary>
        public StopSimulationCommand()
        {
            // The command can execute only while the device is not write protected.
            this.Command = new RelayCommand<string>(StopSimulationCommandExecute, StopSimulationCommandCanExecute);
        }

        /// <summary>
        /// Executes the StopSimulationCommand.
        /// </summary>
        /// <param name="str">Parameter</param>
        private void StopSimulationCommandExecute(string str)
        {
            // StopSimulationSync hides this progress on both the success path and the failure
            // path.
            UipTools.Dialog.Progress.Show();

            ThreadPool.QueueUserWorkItem(delegate (object obj)
            {
                StopSimulationSync();
            });
        }

        /// <summary>
        /// Determines if the command can execute.
        /// </summary>
        /// <param name="param">Parameter</param>
        /// <returns>True if the command can execute</returns>
        private bool StopSimulationCommandCanExecute(object param)
        {
            return !UipTools.Device.Options.IsWriteProtected;
        }

        /// <summary>
        /// Stops the simulation synchronously.
        /// </summary>
        private void StopSimulationSync()
        {
            // Put the device into the Stop Simulation Mode
            bool success = false;

            UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_StoppingSimulation"));
            Solmera65kCommandResult commandResult = UipTools.Device.Send65kCommand(71u, 0x270F, 0);

            if (commandResult.Status == Solmera65kCommandStatus.Success)
            {
                UipTools.Dialog.Progress.UpdateText(string.Empty);
                success = true;
            }
            else
            {
                string title = ResourceManager.FindString("STR_StopSimulationFailedMsg");
                // UnspecifiedError and Failure point the user at the device; any other failure
                // status points at the connection.
                string message = (commandResult.Status == Solmera65kCommandStatus.UnspecifiedError || commandResult.Status == Solmera65kCommandStatus.Failure) ? ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg") : ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                string error = string.Format(ResourceManager.FindString("STR_ErrorStartingStoppingSimulationMsg"), commandResult.Status, commandResult.DetailedStatus);
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(title, message, error, MessageButtonPreset.OK, MessageIcon.Error);
            }

            if (success)
            {
                // The worker sleeps for the same 2000 ms that is passed to Hide before it returns.
                UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000);
            }
        }
    }
}
