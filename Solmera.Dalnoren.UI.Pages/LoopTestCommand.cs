/*
 * Moves the device out of fixed-current mode if needed, then opens the loop test page. The work
 * runs on a thread pool thread after the progress dialog is shown. The analog output status
 * register is read and tested against the fixed-current mask. If that bit is set, a multidrop
 * check can block the test; otherwise the configured exit command is sent and the loop registers
 * are re-read. Navigation follows unless the multidrop block or a failed exit occurred.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    public class LoopTestCommand : UiCommand
    {
        internal LoopTestCommand()
        {
            // No can-execute rule is given, so the command stays available regardless of write
            // protection.
            Command = new RelayCommand<string>(LoopTestCommandExecute);
        }

        protected internal string CurrentValueRegister { get; set; }

        protected internal string CurrentStatusRegister { get; set; }

        protected internal string AnalogOutputStatusRegister { get; set; }

        protected internal uint FixedCurrentModeCommandNumber { get; set; }

        protected internal uint FixedCurrentModeCommandArg1 { get; set; }

        protected internal uint FixedCurrentModeCommandArg2 { get; set; }

        protected internal uint FixedCurrentModeStatus { get; set; }

        /// <summary>
        /// Unlike the fixed-current mask, this one must match in full: every bit in it has to be
        /// set in the status.
        /// </summary>
        protected internal uint MultiDropModeStatus { get; set; }

        private void LoopTestCommandExecute(string str)
        {
            UipTools.Dialog.Progress.Show();

            ThreadPool.QueueUserWorkItem(obj => LoopTestSync());
        }

        private void LoopTestSync()
        {
            var canContinue = true;

            var parametersToRead = new List<string> { AnalogOutputStatusRegister };
            var readResult = UipTools.Device.ReadParameters(parametersToRead);
            // A failed read or an unparseable value skips the checks and still navigates.
            if (readResult[0].Status == ReadStatus.Ok)
            {
                uint analogOutputStatus;
                if (uint.TryParse(readResult[0].Value.ToString(), out analogOutputStatus) && (analogOutputStatus & FixedCurrentModeStatus) != 0)
                {
                    // Example: mask 0x30 with status 0x38 gives 0x30, a match, so exiting is
                    // refused with a critical dialog. Status 0x18 gives 0x10, so the exit
                    // proceeds. A mask of 0 matches every status.
                    if ((analogOutputStatus & MultiDropModeStatus) == MultiDropModeStatus)
                    {
                        var title = ResourceManager.FindString("STR_ExitFixedCurrentModeFailedMsg");
                        var body = ResourceManager.FindString("STR_NotPossibleExitWhenMultidrop");

                        UipTools.Dialog.Progress.Hide();
                        UipTools.Dialog.Message.ShowModal(title, body, string.Empty, MessageButtonPreset.Ok, MessageIcon.Critical);
                        canContinue = false;
                    }
                    else
                    {
                        UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ExitingFixedCurrentMode"));

                        var exitStatus = UipTools.Device.Send65kCommand(FixedCurrentModeCommandNumber, FixedCurrentModeCommandArg1,
                            FixedCurrentModeCommandArg2);
                        if (exitStatus.Status == Solmera65kCommandStatus.Success)
                        {
                            // Waits one second, then re-reads the loop current value, its status
                            // and the analog output status; the results are not examined here.
                            Thread.Sleep(1000);

                            var registers = new List<string> { CurrentValueRegister, CurrentStatusRegister, AnalogOutputStatusRegister };
                            UipTools.Device.ReadParameters(registers);

                            UipTools.Dialog.Progress.UpdateText(string.Empty);

                            UipTools.Dialog.Progress.Hide(true, 2000);
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            var title = ResourceManager.FindString("STR_ExitFixedCurrentModeFailedMsg");
                            string message;
                            // Transmitter errors and unimplemented-command replies point the user
                            // at the device; other failures point at the connection.
                            if (exitStatus.Status == Solmera65kCommandStatus.TransmitterError ||
                                exitStatus.Status == Solmera65kCommandStatus.CommandNotImplemented)
                            {
                                message = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                            }
                            else
                            {
                                message = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                            }
                            var body = string.Format(ResourceManager.FindString("STR_ErrorExitingFixedCurrentModeMsg"), exitStatus.Status, exitStatus.DetailedStatus);

                            UipTools.Dialog.Progress.Hide();
                            UipTools.Dialog.Message.ShowModal(title, message, body,
                                MessageButtonPreset.Ok, MessageIcon.Warning);
                            canContinue = false;
                        }
                    }
                }
            }

            UipTools.Dialog.Progress.Hide();

            // canContinue turns false only on the multidrop block or a failed exit.
            if (canContinue)
            {
                UipTools.Navigation.ExecuteNavigate("LoopTest", true);
            }
        }
    }
}
