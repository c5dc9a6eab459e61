using System;
using System.Collections.Generic;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Command to stop a testing simulation using Fixed Current as the simulation mode.
    /// To instantiate it use <see cref="StopSimulationFixedCurrentCommandBuilder"/>.
    /// </summary>
    public class StopSimulationFixedCurrentCommand : UiCommand
    {
        private readonly uint stopSimulationCommandNumber;
        private readonly uint stopSimulationCommandParameter;

        /// <summary>
        /// Only the builder can construct this, and it sets the properties below. Anything the
        /// builder does not set stays null or 0.
        /// </summary>
        protected internal StopSimulationFixedCurrentCommand(uint stopSimulationCommand, uint stopSimulationCommandParameterValue)
        {
            this.stopSimulationCommandNumber = stopSimulationCommand;
            this.stopSimulationCommandParameter = stopSimulationCommandParameterValue;
            this.Command = new RelayCommand<string>(this.StopSimulationFixedCurrentCommandExecute, this.StopSimulationFixedCurrentCommandCanExecute);
        }

        protected internal string ProofTestStateRegister { private get; set; }

        protected internal string ProofTestStatusRegister { private get; set; }

        protected internal string AnalogOutputStatusRegister { private get; set; }

        protected internal string CurrentValueRegister { private get; set; }

        protected internal string CurrentStatusRegister { private get; set; }

        /// <summary>
        /// This int is compared with uint values read from the device. C# widens both sides to
        /// long, so a negative value never matches.
        /// </summary>
        protected internal int StateHlaInactive { private get; set; }

        protected internal uint ExitFixedCurrentModeCommand { private get; set; }

        protected internal uint ExitFixedCurrentModeCommandParameter { private get; set; }

        protected internal uint ProofTestStopCommandNumber { private get; set; }

        /// <summary>
        /// This is a bit mask; any shared bit with the analog output status counts as set.
        /// </summary>
        protected internal uint FixedCurrentModeStatus { private get; set; }

        protected internal uint MultiDropStatus { private get; set; }

        /// <summary>
        /// Determines if the device is in Proof Test mode.
        /// </summary>
        /// <returns>True if the device is in Proof Test mode.</returns>
        protected virtual bool IsInProofTest()
        {
            var parameters = new List<string> { this.ProofTestStateRegister };
            ReadResult readResult = this.UipTools.Device.ReadParameters(parameters)[0];
            // The conversion runs before Status is checked, so a Value that Convert.ToUInt32
            // rejects throws even when the read failed. A null Value converts to 0.
            uint proofTestStateHlaValue = Convert.ToUInt32(readResult.Value);
            // A failed read returns false, so StopProofTest treats it as nothing to stop.
            return readResult.Status == ReadStatus.Success && proofTestStateHlaValue != this.StateHlaInactive;
        }

        /// <summary>
        /// Executes the StopSimulationFixedCurrentCommand.
        /// </summary>
        /// <param name="str">Parameter</param>
        private void StopSimulationFixedCurrentCommandExecute(string str)
        {
            // Every failure path hides this progress through ShowError, and the success path hides
            // it at the end.
            this.UipTools.Dialog.Progress.Show();

            ThreadPool.QueueUserWorkItem(
                delegate
                {
                    this.StopSimulationFixedCurrentSync();
                });
        }

        /// <summary>
        /// Determines if the command can execute.
        /// </summary>
        /// <param name="param">Parameter</param>
        /// <returns>True if the command can execute</returns>
        private bool StopSimulationFixedCurrentCommandCanExecute(object param)
        {
            return !this.UipTools.Device.Options.IsWriteProtected;
        }

        /// <summary>
        /// Stops the simulation synchronously.
        /// </summary>
        private void StopSimulationFixedCurrentSync()
        {
            // Put the device into the Stop Simulation Mode
            bool success = false;

            this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_StoppingSimulation"));
            Solmera65kCommandResult commandResult = this.UipTools.Device.Send65kCommand(this.stopSimulationCommandNumber, this.stopSimulationCommandParameter, 0);

            if (commandResult.Status == Solmera65kCommandStatus.Success)
            {
                success = true;
            }
            else
            {
                var errorResource = (commandResult.Status == Solmera65kCommandStatus.UnspecifiedError || commandResult.Status == Solmera65kCommandStatus.Failure) ? "STR_CheckDeviceAndTryAgainMsg" : "STR_CheckConnectionAndTryAgainMsg";
                var error = string.Format(ResourceManager.FindString("STR_ErrorStartingStoppingSimulationMsg"), commandResult.Status, commandResult.DetailedStatus);
                this.ShowError("STR_StopSimulationFailedMsg", errorResource, error);
            }

            // if stop simulation command failed, do not return to factory defaults
            if (!success)
            {
                // Neither the fixed current exit nor the proof test stop is attempted after this
                // failure.
                return;
            }

            // check if in Fixed Current mode and return to factory defaults if device is not in multidrop
            var parameters = new List<string> { this.AnalogOutputStatusRegister };
            var analogOutputReadResult = this.UipTools.Device.ReadParameters(parameters)[0];
            uint analogOutputStatus;

            // If the read fails or the value is not numeric, the exit step is skipped and success
            // stays true.
            if (analogOutputReadResult.Status == ReadStatus.Success && uint.TryParse(analogOutputReadResult.Value.ToString(), out analogOutputStatus))
            {
                var isMultiDrop = (analogOutputStatus & this.MultiDropStatus) != 0;
                var isInFixedCurrentMode = (analogOutputStatus & this.FixedCurrentModeStatus) != 0;

                // Fixed current mode is exited only when its bit is set and the multidrop bit is
                // clear.
                if (!isMultiDrop && isInFixedCurrentMode)
                {
                    this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ExitingFixedCurrentMode"));

                    commandResult = this.UipTools.Device.Send65kCommand(this.ExitFixedCurrentModeCommand, this.ExitFixedCurrentModeCommandParameter, 0);

                    if (commandResult.Status == Solmera65kCommandStatus.Success)
                    {
                        Thread.Sleep(1000); // sleeping is necessary as the device needs some time

                        // read new values
                        List<string> readParameters = new List<string>
                        {
                            this.CurrentValueRegister,
                            this.CurrentStatusRegister,
                            this.AnalogOutputStatusRegister
                        };

                        // The results are not checked; the step counts as successful once the
                        // command succeeds.
                        this.UipTools.Device.ReadParameters(readParameters);
                        this.UipTools.Dialog.Progress.UpdateText(string.Empty);
                    }
                    else
                    {
                        var failErrorResource = (commandResult.Status == Solmera65kCommandStatus.UnspecifiedError || commandResult.Status == Solmera65kCommandStatus.Failure) ? "STR_CheckDeviceAndTryAgainMsg" : "STR_CheckConnectionAndTryAgainMsg";
                        var failError = string.Format(ResourceManager.FindString("STR_ErrorExitingFixedCurrentModeMsg"), commandResult.Status, commandResult.DetailedStatus);
                        this.ShowError("STR_ExitFixedCurrentModeFailedMsg", failErrorResource, failError);
                        // A failed exit skips stopping the proof test.
                        success = false;
                    }
                }
            }

            // StopProofTest is reached only when success is true, because && short-circuits.
            if (success && this.StopProofTest())
            {
                this.UipTools.Dialog.Progress.UpdateText(string.Empty);
                this.UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Stops the Proof Test.
        /// </summary>
        /// <returns>True if the Proof Test was stopped.</returns>
        private bool StopProofTest()
        {
            // Stays true when the device is not in proof test, so there is nothing to stop.
            var success = true;

            // check if the device is in Proof Test mode, and continue only if the device is in Proof Test mode
            if (this.IsInProofTest())
            {
                success = false;
                this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_StoppingSmartEchoLevelTest"));

                if (this.SendStopProofTestCmd())
                {
                    // wait for Smart Echo Level Test to stop
                    Thread.Sleep(4000);

                    // Worst case is 4000 ms plus 7 × 1000 ms = 11 s of sleep, plus the time the
                    // reads take.
                    success = this.WaitForStopProofTest(1000, 7);
                }
            }

            return success;
        }

        /// <summary>
        /// Sends the Stop Proof Test command and parses command result.
        /// </summary>
        /// <returns>True if the Proof Test command was successful.</returns>
        private bool SendStopProofTestCmd()
        {
            var commandResult = this.UipTools.Device.Send65kCommand(this.ProofTestStopCommandNumber, 0, 0);
            if (commandResult.Status == Solmera65kCommandStatus.Success)
            {
                return true;
            }

            var errorResource = (commandResult.Status == Solmera65kCommandStatus.UnspecifiedError || commandResult.Status == Solmera65kCommandStatus.Failure) ? "STR_CheckDeviceAndTryAgainMsg" : "STR_CheckConnectionAndTryAgainMsg";
            var error = string.Format(ResourceManager.FindString("STR_ErrorTestingSmartEchoLevelDetailedMsg"), commandResult.Status, commandResult.DetailedStatus);
            this.ShowError("STR_StopSmartEchoLevelTestFailedMsg", errorResource, error);
            return false;
        }

        /// <summary>
        /// Monitors the Proof Test State within a specified time.
        /// </summary>
        /// <param name="interval">The interval in milliseconds.</param>
        /// <param name="attempts">The number of attempts to tracks the register state.</param>
        /// <returns>True if the register was set to the desired state.</returns>
        private bool WaitForStopProofTest(int interval, int attempts)
        {
            var parameters = new List<string> { this.ProofTestStateRegister };

            // read Proof Test State
            ReadResult state = this.UipTools.Device.ReadParameters(parameters)[0];

            // The state read after the last sleep is not checked, but it is the state shown in the
            // error text.
            for (int attempt = 0; attempt < attempts; attempt++)
            {
                // check if Proof Test was stopped
                if (this.IsProofTestStopped(state))
                {
                    return true;
                }

                Thread.Sleep(interval);

                // re-read Proof Test State
                state = this.UipTools.Device.ReadParameters(parameters)[0];
            }

            // read Proof Test Status details for further information on the
            // failure to stop the Proof Test
            parameters = new List<string> { this.ProofTestStatusRegister };
            ReadResult status = this.UipTools.Device.ReadParameters(parameters)[0];

            var errorResource = ResourceManager.FindString("STR_ErrorTestingSmartEchoLevelMsg");
            // state is the whole ReadResult, so its ToString text goes inside the parentheses.
            var error = string.Format(errorResource, status.Value + " (" + state + ")");
            this.ShowError("STR_StopSmartEchoLevelTestFailedMsg", "STR_CheckDeviceAndTryAgainMsg", error);
            return false;
        }

        /// <summary>
        /// Determines if the Proof Test is currently stopped.
        /// </summary>
        /// <param name="state">Proof Test state value</param>
        /// <returns>True if the Proof Test is stopped.</returns>
        private bool IsProofTestStopped(ReadResult state)
        {
            // Value is converted before Status is checked, and a null Value converts to 0.
            uint proofTestState = Convert.ToUInt32(state.Value);
            return proofTestState == this.StateHlaInactive && state.Status == ReadStatus.Success;
        }

        /// <summary>
        /// Displays an error dialog.
        /// </summary>
        /// <param name="titleResource">Title string id</param>
        /// <param name="errorResource">Main message string id.</param>
        /// <param name="details">Details message.</param>
        private void ShowError(string titleResource, string errorResource, string details)
        {
            string title = ResourceManager.FindString(titleResource);
            string message = ResourceManager.FindString(errorResource);
            // Progress is hidden before the modal dialog so the dialog is not covered by it.
            this.UipTools.Dialog.Progress.Hide();
            this.UipTools.Dialog.Message.ShowModal(title, message, details, MessageButtonPreset.OK, MessageIcon.Error);
        }
    }
}
