/*
 * Resets the device's Bluetooth security from a UI command. The command shows a progress dialog
 * and moves the work to a thread-pool thread. There ResetBluetoothSync reads the radio parameter,
 * switches the radio on if the user agrees, stops while a Bluetooth connection is active, and asks
 * for confirmation before sending the reset command. Each helper wraps one device read, write or
 * dialog and hides the progress dialog after its device call, so the modal dialogs in the flow
 * appear with progress hidden. Failed reads, writes and reset commands end in ShowError.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    public class ResetBluetoothCommand : UiCommand
    {
        /// <summary>
        /// The radio parameter is both read, where 0 means off, and written with 1 to switch it on;
        /// the other names are only read.
        /// </summary>
        private readonly string bluetoothEnabledParameter;
        private readonly uint resetBluetoothCommandNum;
        private readonly string bluetoothConnectionParameter;
        private readonly string resetBluetoothCounterParameter;

        public ResetBluetoothCommand(string bluetoothRadioParameter, string connectionStatusParameter, string resetBluetoothCounterParameter, uint resetBluetoothCommandNumber)
        {
            this.bluetoothEnabledParameter = bluetoothRadioParameter;
            this.resetBluetoothCommandNum = resetBluetoothCommandNumber;
            this.bluetoothConnectionParameter = connectionStatusParameter;
            this.resetBluetoothCounterParameter = resetBluetoothCounterParameter;
            // ResetBluetooth ignores the string argument of the relay command.
            this.Command = new RelayCommand<string>(ResetBluetooth);
        }

        private void ResetBluetooth(string parameter)
        {
            // Progress is shown on the calling thread, and the device work and modal dialogs run
            // on a pool thread; ResetBluetoothSync hides this progress right after its first read.
            UipTools.Dialog.Progress.Show();

            ThreadPool.QueueUserWorkItem(delegate (object obj)
            {
                ResetBluetoothSync();
            });
        }

        private void ResetBluetoothSync()
        {
            // Only one parameter is requested, so First() takes its result; progress is hidden
            // whatever the read status is.
            var readResult = UipTools.Device.ReadParameters(new List<string> { bluetoothEnabledParameter }).First();
            UipTools.Dialog.Progress.Hide();
            //Bluetooth reset
            if (readResult.Status == ReadStatus.Success)
            {
                // A value of 0 means the radio is off; any other value goes straight to the
                // connection check.
                uint bluetoothRadioStatus = (uint)readResult.Value;

                //Check if bluetooth is ON, else need to enable bluetooth before resetting bluetooth
                if (bluetoothRadioStatus == 0x0)
                {
                    //Check if bluetooth radio can be enabled
                    if (NeedEnableBluetoothRadio())
                    {
                        // This runs only after the user confirms; declining returns without any
                        // message.
                        WriteStatus enableStatus = EnableBluetoothRadio();
                        if (enableStatus != WriteStatus.Success)
                        {
                            // A write has no detailed status, so 0 goes into the details text.
                            ShowError(enableStatus, 0);
                            return;
                        }
                    }
                    else
                        return;
                }

                //Check if bluetooth is connected
                if (IsBluetoothConnected())
                {
                    // An active connection stops the reset with an informational message; a failed
                    // connection read counts as not connected and lets the flow continue.
                    UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_ResetBluetoothSecurity"), ResourceManager.FindString("STR_ActiveBluetoothConnectionMsg"), null, MessageButtonPreset.OK, MessageIcon.None);
                    return;
                }

                //Check if user wants to reset device's bluetooth
                if (NeedResetBluetoothSecurity())
                {
                    UipTools.Dialog.Progress.Show();

                    //Send reset bluetooth command
                    Solmera65kCommandResult commandResult = UipTools.Device.Send65kCommand(resetBluetoothCommandNum, 0x1, 0x0);
                    if (commandResult.Status == Solmera65kCommandStatus.Success)
                    {
                        // After a successful reset the counter parameter is requested again; no
                        // result of that call is used here.
                        UipTools.Device.BeginReadParameters(new List<string> { resetBluetoothCounterParameter });
                        UipTools.Dialog.Progress.Hide();
                        UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_ResetBluetoothInitiated"), ResourceManager.FindString("STR_ConnectToTheDeviceToConfirmBleReset"), string.Empty, MessageButtonPreset.OK, MessageIcon.Information);
                    }
                    else
                    {
                        UipTools.Dialog.Progress.Hide();
                        // Command failures pass the device's detailed status into the error
                        // details.
                        ShowError(commandResult.Status, commandResult.DetailedStatus);
                        return;
                    }
                }
            }
            else
            {
                // A failed first read ends the flow before any prompt, with detailed status 0.
                ShowError(readResult.Status, 0);
            }
        }

        private bool IsBluetoothConnected()
        {
            UipTools.Dialog.Progress.Show();
            var connectionStatus = UipTools.Device.ReadParameters(new List<string> { bluetoothConnectionParameter }).First();
            UipTools.Dialog.Progress.Hide();

            if (connectionStatus.Status == ReadStatus.Success)
            {
                uint bluetoothConnectionStatus = (uint)connectionStatus.Value;
                // Only the exact value 1 counts as connected.
                return bluetoothConnectionStatus == 0x1;
            }

            return false;
        }

        /// <summary>
        /// Example: a Solmera65kCommandStatus.Failure selects the
        /// STR_MakeSureDeviceNotDisconnectedOrWp text; any other command status, and every
        /// ReadStatus or WriteStatus, keeps the check-connection text. Both status values are
        /// formatted into the details line.
        /// </summary>
        private void ShowError(object status, object detailedStatus)
        {
            string str = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
            if (status is Solmera65kCommandStatus commandStatus)
            {
                //If command status was failure -> most likely the device was disconnected. Show message with info to check the device and connection via USB cable
                if (commandStatus == Solmera65kCommandStatus.Failure)
                {
                    str = ResourceManager.FindString("STR_MakeSureDeviceNotDisconnectedOrWp");
                }
            }

            UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_ResetBluetoothFailed"),
                str,
                string.Format(ResourceManager.FindString("STR_ErrorResetBluetoothDetails"), status, detailedStatus),
                MessageButtonPreset.OK, MessageIcon.Error);
        }

        private bool NeedEnableBluetoothRadio()
        {
            MessageResult result = UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_ResetBluetoothSecurity"), ResourceManager.FindString("STR_EnableBluetoothRadioMessage"));
            // Only Ok counts as consent; any other dialog result is treated as a refusal.
            return result == MessageResult.Ok;
        }

        private WriteStatus EnableBluetoothRadio()
        {
            UipTools.Dialog.Progress.Show();
            // Writes 1, which the read in ResetBluetoothSync treats as on because it is non-zero.
            var status = UipTools.Device.WriteParameters(new List<WriteSpecifier>() { new WriteSpecifier(bluetoothEnabledParameter, 0x1u) }).First();
            UipTools.Dialog.Progress.Hide();
            return status.Status;
        }

        private bool NeedResetBluetoothSecurity()
        {
            MessageResult result = UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_ResetBluetoothSecurity"), ResourceManager.FindString("STR_ResetBluetoothSecurityMessage"));
            return result == MessageResult.Ok;
        }
    }
}
