/*
 * Stops a running simulation on the device and then clears a fault in the analog output and any
 * active proof test, on a thread-pool thread while a progress dialog is shown. Execute shows the
 * dialog and queues StopSimulationFixedCurrentSync. That method sends the stop command, reads the
 * analog output status bits, may send a second command, and then calls StopProofTest. Each stage
 * runs only if the stage before it succeeded. Each failing command or timed-out wait goes through
 * ShowError, which hides the progress dialog before showing a modal error.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX
{
    public class StopSimulationFixedCurrentCommand : UiCommand
    {
        /// <summary>
        /// State register read by IsInProofTest and polled by WaitForStopProofTest.
        /// </summary>
        const string ProofTestStateRegister = "PM_HLA_Info-State";
        /// <summary>
        /// Read only after WaitForStopProofTest runs out of attempts, so the device's status value
        /// can go into the error details.
        /// </summary>
        const string ProofTestStatusRegister = "PM_HLA_Info-Status";
        /// <summary>
        /// Value meaning no proof test is active. Any other successfully read value is treated as a
        /// running test.
        /// </summary>
        const int StateHlaInactive = 0;
        
        /// <summary>
        /// Initializes a new instance of the StopSimulationFixedCurrentCommand class.
        /// </summary>
        public StopSimulationFixedCurrentCommand()
            : base()
        {
            Command = new RelayCommand<string>(StopSimulationFixedCurrentCommandExecute, StopSimulationFixedCurrentCommandCanExecute);
        }

        /// <summary>
        /// Executes when the command is invoked.
        /// </summary>
        private void StopSimulationFixedCurrentCommandExecute(string str)
        {
            // The dialog is shown on the invoking thread before the work is queued. The worker
            // only changes its text and hides it.
            UipTools.Dialog.Progress.Show();
            // Runs the device commands and the Thread.Sleep pauses off the invoking thread. The
            // callback state is ignored.
            ThreadPool.QueueUserWorkItem(obj => { StopSimulationFixedCurrentSync(); });
        }

        /// <summary>
        /// Determines if the command can execute.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        /// <returns>True to allow execution; otherwise false.</returns>
        private bool StopSimulationFixedCurrentCommandCanExecute(object param)
        {
            // Disabled while the device options report write protection, because the sequence
            // sends commands to the device.
            return !UipTools.Device.Options.IsWriteProtected;
        }

        private void StopSimulationFixedCurrentSync()
        {
            // Carries the outcome from one stage to the next. Each later stage checks it before
            // running.
            bool operationSuccessful = false;

            // Show the progress dialog.
            UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_StoppingSimulation"));

            // Stop simulation.
            Solmera65kCommandResult stopSimResult = ((ISolmeraDeviceAdditions)UipTools.Device).Send65kCommand(71, 9999);

            if (stopSimResult.Status == Solmera65kCommandStatus.Success)
            {
                operationSuccessful = true;
            }
            else
            {
                // InvalidData and UnrecognizedCommand point the user at the device. Any other
                // failure status points at the connection. The same split is used for the second
                // command and the proof-test stop command.
                string errorResource =
                    (stopSimResult.Status == Solmera65kCommandStatus.InvalidData ||
                     stopSimResult.Status == Solmera65kCommandStatus.UnrecognizedCommand)
                        ? "STR_CheckDeviceAndTryAgainMsg"
                        : "STR_CheckConnectionAndTryAgainMsg";

                // The status and the detailed status fill the first two placeholders of the
                // resource text.
                string details = string.Format(ResourceManager.FindString("STR_ErrorStartingStoppingSimulationMsg"),
                    stopSimResult.Status, stopSimResult.DetailedStatus);

                ShowError("STR_StopSimulationFailedMsg", errorResource, details);
            }

            // A failed stop ends the sequence here, after ShowError has already hidden the
            // progress dialog.
            if (!operationSuccessful)
                return;

            // Check if we are in fixed current mode.
            uint aoutStatusValue = 0;

            // The list holds one name, so its result is taken from index 0.
            List<ReadResult> aoutStatusResult = UipTools.Device.ReadParameters(new List<string>()
            {
                "AoutInfo-AoutStatus"
            });

            // Verify that we are in fixed current mode.
            if (aoutStatusResult[0].Status == ReadStatus.Success &&
                uint.TryParse(aoutStatusResult[0].Value.ToString(), out aoutStatusValue) &&
                (aoutStatusValue & 4) != 0) // Check if we are in fixed current mode (check value of Aout Status parameter).
            {
                // Bit 4 is set, so no fault needs clearing before the proof-test check. Example: a
                // status of 12 has bits 4 and 8 set and takes this branch, so the fault branch
                // below is not reached.
                operationSuccessful = true;
            }
            // Else, if we are in fault state, put the device into fixed current mode to clear the fault.
            else if (aoutStatusResult[0].Status == ReadStatus.Success &&
                     uint.TryParse(aoutStatusResult[0].Value.ToString(), out aoutStatusValue) &&
                     (aoutStatusValue & 8) != 0) // Check if we are in fault state (check value of Aout Status parameter).
            {
                // This branch is reached only when bit 4 is clear and bit 8 is set, for example a
                // status of 8. A failed read, an unparsable value, or a status of 0 skips both
                // branches and leaves operationSuccessful true from the stop step.
                UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ExitingFixedCurrentMode"));

                // Exit fixed current mode.
                Solmera65kCommandResult exitFixedCurrentModeResult = ((ISolmeraDeviceAdditions)UipTools.Device).Send65kCommand(1, 12245933); // Address = 0xBAA66D.

                if (exitFixedCurrentModeResult.Status == Solmera65kCommandStatus.Success)
                {
                    // Gives the device one second after the command before its parameters are read
                    // again.
                    Thread.Sleep(1000);

                    // Read parameters after succesfully writing the exit fixed current mode 65k command.
                    List<string> parameterNameList = new List<string>()
                                                         {
                                                             "CM_DvValues-Current_Value",
                                                             "CM_DvValues-Current_Status",
                                                             "AoutInfo-AoutStatus"
                                                         };

                    List<ReadResult> readResultList = UipTools.Device.ReadParameters(parameterNameList);

                    // Close the progress dialog when finished.
                    UipTools.Dialog.Progress.UpdateText(string.Empty);
                    // Lets the proof-test stage run after the command is accepted.
                    operationSuccessful = true;
                }
                else
                {
                    string errorResource =
                        (exitFixedCurrentModeResult.Status == Solmera65kCommandStatus.InvalidData ||
                         exitFixedCurrentModeResult.Status == Solmera65kCommandStatus.UnrecognizedCommand)
                            ? "STR_CheckDeviceAndTryAgainMsg"
                            : "STR_CheckConnectionAndTryAgainMsg";

                    string details = string.Format(ResourceManager.FindString("STR_ErrorExitingFixedCurrentModeMsg"),
                                                   exitFixedCurrentModeResult.Status,
                                                   exitFixedCurrentModeResult.DetailedStatus);

                    ShowError("STR_ExitFixedCurrentModeFailedMsg", errorResource, details);
                    // Skips the proof-test stage. The error dialog has already replaced the
                    // progress dialog.
                    operationSuccessful = false;
                }
            }

            // Stop the proof test if it is active.
            if (operationSuccessful && StopProofTest())
            {
                // Clear the progress status text.
                UipTools.Dialog.Progress.UpdateText(string.Empty);

                // Close the progress window when finished.
                UipTools.Dialog.Progress.Hide(true, 2000);
                // Waits the same 2000 ms that was passed to Hide before the worker returns.
                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Returns true when no proof test is running, or when one was stopped and the stop was
        /// confirmed. Returns false after a failed stop command or a timed-out wait, and both of
        /// those have already shown an error.
        /// </summary>
        private bool StopProofTest()
        {
            bool retVal = true;

            // If a proof test is currently running, stop it.
            if (IsInProofTest())
            {
                // Assumes failure once a running test is found. Only a confirmed stop sets it back
                // to true.
                retVal = false;
                UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_StoppingSmartEchoLevelTest"));

                if (SendStopProofTestCmd())
                {
                    // The stop proof test command has a minimum 4 second delay.
                    Thread.Sleep(4000);
                    // Polls the state up to 7 times, 1000 ms apart, after the fixed 4 s wait. A
                    // stop can therefore take about 11 s before the method gives up.
                    retVal = WaitForStopProofTest(1000, 7);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Only devices whose revision file compares at or above the fixed reference file have the
        /// state register read. Any other device returns false without a read, so StopProofTest
        /// treats it as having no test to stop.
        /// </summary>
        private bool IsInProofTest()
        {
            var glInfo = (SolmeraFieldDeviceInfo)UipTools.Device.DeviceInformation;
            var glRev = glInfo.GswRevision;
            var glFileInfo = new IniFileInfo($"File_{glRev}.ini");
            var pt3ModeFileInfo = new IniFileInfo("File_1C0.ini");
            if (glFileInfo.CompareTo(pt3ModeFileInfo) >= 0)
            {
                List<string> parameterNameList = new List<string>()
                                                     {
                                                         ProofTestStateRegister
                                                     };

                ReadResult state = UipTools.Device.ReadParameters(parameterNameList)[0];
                uint stateValue = Convert.ToUInt32(state.Value);
                // A read whose status is not Success counts as no proof test running.
                return (state.Status == ReadStatus.Success && stateValue != (uint)StateHlaInactive);
            }
            return false;
        }

        private bool SendStopProofTestCmd()
        {
            // Success here only means the device accepted the command. WaitForStopProofTest
            // confirms the actual stop afterwards.
            Solmera65kCommandResult stopSimLevelTestResult = ((ISolmeraDeviceAdditions)UipTools.Device).Send65kCommand(20201, 0);

            if (stopSimLevelTestResult.Status == Solmera65kCommandStatus.Success)
                return true;

            string errorResource =
                (stopSimLevelTestResult.Status == Solmera65kCommandStatus.InvalidData ||
                 stopSimLevelTestResult.Status == Solmera65kCommandStatus.UnrecognizedCommand)
                    ? "STR_CheckDeviceAndTryAgainMsg"
                    : "STR_CheckConnectionAndTryAgainMsg";

            string details = string.Format(ResourceManager.FindString("STR_ErrorTestingSmartEchoLevelDetailedMsg"),
                stopSimLevelTestResult.Status,
                stopSimLevelTestResult.DetailedStatus);

            ShowError("STR_StopSmartEchoLevelTestFailedMsg", errorResource, details);
            return false;
        }

        /// <summary>
        /// Polls the state register until it shows inactive or the attempts run out. With interval
        /// 1000 and attempts 7, the loop checks the first read and six re-reads, sleeping 1000 ms
        /// after each failed check. The read taken after the seventh pause appears only in the
        /// error details.
        /// </summary>
        private bool WaitForStopProofTest(int interval, int attempts)
        {
            List<string> parameterNameList = new List<string>()
                                                 {
                                                     ProofTestStateRegister
                                                 };

            // The first read happens before any pause, so a test that has already stopped returns
            // true at once.
            ReadResult state = UipTools.Device.ReadParameters(parameterNameList)[0];

            for (int i = 0; i < attempts; i++)
            {
                if (IsProofTestStopped(state))
                {
                    return true;
                }
                // add a delay, then re-read
                Thread.Sleep(interval);
                // Re-read after each pause. The next pass of the loop checks this value.
                state = UipTools.Device.ReadParameters(parameterNameList)[0];
            }
            //Proof test state is not 0, then grab status message
            parameterNameList = new List<string>()
                                    {
                                        ProofTestStatusRegister
                                    };
            ReadResult status = UipTools.Device.ReadParameters(parameterNameList)[0];
            // The details hold the status value followed by the last state result in parentheses.
            string details = string.Format(ResourceManager.FindString("STR_ErrorTestingSmartEchoLevelMsg"),
                                            status.Value?.ToString() + " (" + state?.ToString() + ")");
            ShowError("STR_StopSmartEchoLevelTestFailedMsg", "STR_CheckDeviceAndTryAgainMsg", details);

            return false;
        }

        private bool IsProofTestStopped(ReadResult state)
        {
            // Both conditions must hold. A successful read of any non-zero value, or any read that
            // did not succeed, means the test is still treated as running.
            return (Convert.ToUInt32(state.Value) == (uint)StateHlaInactive && state.Status == ReadStatus.Success);
        }


        /// <summary>
        /// Shared failure path for every stage. It looks up the title and message resources, hides
        /// the progress dialog, and then shows an error with a Done button and the details under
        /// the message.
        /// </summary>
        private void ShowError(string titleResource, string errorResource, string details)
        {
            string title = ResourceManager.FindString(titleResource);
            string msg1 = ResourceManager.FindString(errorResource);

            // Hides the progress dialog first so that only the error dialog stays on screen.
            UipTools.Dialog.Progress.Hide();
            UipTools.Dialog.Message.ShowModal(title, msg1, details, MessageButtonPreset.Done, MessageIcon.Error);
        }
    }
}
