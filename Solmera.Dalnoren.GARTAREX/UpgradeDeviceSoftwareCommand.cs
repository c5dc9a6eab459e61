/*
 * Runs a device software upgrade from a user-chosen file of hex text lines. Execute runs on the UI
 * thread: it asks for the file and a Yes/No confirmation, then hands the work to a thread-pool
 * thread running UpgradeDeviceSoftwareSync. That method stops the device, pauses the data manager,
 * sends each line as a data-transfer packet, starts the device again, waits for it through
 * RestartDeviceSync and unpauses. The progress dialog's cancel button calls
 * CancelDevicSoftwareUpgrade, which shares the two flags with the worker under stateLock and runs
 * its own restart and unpause on another pool thread. Once the worker sees the cancel flag, it
 * simply returns. Fixed 5-second sleeps come after the stop and start requests and after the
 * restart command.
 */
using System;
using System.Threading;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.Database.GARTAREX;
using Solmera.Dalnoren.Fieldbus;

namespace Solmera.Dalnoren.GARTAREX
{
    public class UpgradeDeviceSoftwareCommand : UiCommand
    {
        /// <summary>
        /// Set once the device has accepted the stop request. It tells both the worker and the
        /// cancel handler that a start request is still owed.
        /// </summary>
        private bool isDeviceStopped = false;
        /// <summary>
        /// Set only by the cancel handler. The worker checks it between packets and returns as soon
        /// as it sees it.
        /// </summary>
        private bool isCanceledByUser = false;
        /// <summary>
        /// Guards the check and set of the flags around the stop request. A cancel arriving then
        /// either makes the worker restart the device itself, or finds isDeviceStopped already set.
        /// </summary>
        private readonly object stateLock = new object();

        public UpgradeDeviceSoftwareCommand()
        {
            Command = new RelayCommand<string>(UpgradeDeviceSoftwareExecute, UpgradeDeviceSoftwareCanExecute);
        }

        /// <summary>
        /// The command is disabled while the device options report write protection.
        /// </summary>
        private bool UpgradeDeviceSoftwareCanExecute(object obj)
        {
            return !UipTools.Device.Options.IsWriteProtected;
        }

        private void UpgradeDeviceSoftwareExecute(string str)
        {
            IUiFileAccessService uiFileAccess = (IUiFileAccessService)UipTools.FileAccess;

            string fileExtension = ResourceManager.FindString("STR_UpgradeDeviceSoftwareFileExtensionsDescription");
            string fileMask = ResourceManager.FindString("STR_UpgradeDeviceSoftwareFileMask");

            // The dialog opens in the user's profile folder. The filter is built as
            // description|mask, the pattern format used by file dialogs.
            FileDialogResult res = uiFileAccess.OpenFileOpenDialog(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), fileExtension + "|" + fileMask, fileMask);

            if (res.DialogState == FileDialogState.Ok)
            {
                MessageResult messageResult = UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_UpgradeDeviceSoftware"),
                                                    ResourceManager.FindString("STR_UpgradeDeviceSoftwareWarningText"),
													null,
                                                    MessageButtonPreset.YesNo,
                                                    MessageIcon.Warning);

                if (messageResult == MessageResult.Yes)
                {
                    // The upgrade blocks on device calls and sleeps, so it runs on a pool thread.
                    // The captured dialog result supplies the chosen path.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
                    {
                        this.UpgradeDeviceSoftwareSync(res.FileFullPath);
                    }));
                }
            }
        }

        private void UpgradeDeviceSoftwareSync(string fileFullPath)
        {
            // Both flags are reset at the start of every run, since the same command instance
            // serves each upgrade.
            isCanceledByUser = false;
            isDeviceStopped = false;

            ISolmeraFieldDevice fieldDevice = (ISolmeraFieldDevice)UipTools.Device;
            DatabaseManager dataManager = (DatabaseManager)UipTools.CustomTools["DataManager"];

			// The callback passed here is the only code that sets isCanceledByUser.
			UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_UpgradeDeviceSoftwareStarting"), CancelDevicSoftwareUpgrade);

            bool result = true;
            // If the stop request fails, nothing is transferred and isDeviceStopped stays false,
            // so the restart block below is skipped.
            if (fieldDevice.SendReprogramData(ReprogramSubfunctionCode.RequestDeviceStop))
            {
                lock (stateLock)
                {
                    if (isCanceledByUser)
                    {
                        // The cancel came before the stop was recorded. The cancel handler will
                        // find isDeviceStopped false and skip its start request, so the worker
                        // restarts the device here.
                        fieldDevice.SendReprogramData(ReprogramSubfunctionCode.RequestDeviceStart);
                        return;
                    }
                    isDeviceStopped = true;

                    // Data reading stays paused while the device is stopped. It is unpaused after
                    // the restart below, or by the cancel handler.
                    dataManager.Pause();
                }

                System.Threading.Thread.Sleep(5000);

                List<string> fileData = new List<string>();
                try
                {
                    using (StreamReader sr = new StreamReader(File.OpenRead(fileFullPath)))
                    {
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();
                            fileData.Add(line);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any read failure sets result to false. That skips the transfer loop, and the
                    // connection error is shown once the device has been restarted.
                    result = false;
                }

                IEnumerator<string> enumerator = fileData.GetEnumerator();

                int i = 0;
                while (!isCanceledByUser && result && enumerator.MoveNext())
                {
                    // The percentage is computed before the packet is sent, so with 4 lines it
                    // shows 0, 25, 50 and 75 and never reaches 100.
                    int percentComplete = (int)((float)i / (float)fileData.Count * 100.0f);
                    UipTools.Dialog.Progress.UpdateText(string.Format(ResourceManager.FindString("STR_UpgradeDeviceSoftwareProgress"), percentComplete));
                    try
                    {
                        // Each line becomes one data-transfer packet; a false return from the
                        // device ends the loop.
                        result = fieldDevice.SendReprogramData(ReprogramSubfunctionCode.RequestDataTransfer, ConvertHexStringToBytes(enumerator.Current));
                    }
                    catch (FormatException)
                    {
                        // A line with non-hex characters fails in byte.Parse and is treated like a
                        // failed send.
                        result = false;
                    }
                    i++;
                    if (isCanceledByUser)
                    {
                        // After a cancel, the worker leaves without hiding the dialog or
                        // unpausing, because the cancel handler does both.
                        return;
                    }
                }
            }
            if (isCanceledByUser)
            {
                return;
            }
            if (isDeviceStopped)
            {
                // isDeviceStopped is cleared only when the start request succeeds.
                if (fieldDevice.SendReprogramData(ReprogramSubfunctionCode.RequestDeviceStart))
                {
                    isDeviceStopped = false;
                }

                System.Threading.Thread.Sleep(5000);

                // The restart and unpause run whether or not the transfer succeeded, so a failed
                // upgrade still brings the device back.
                RestartDeviceSync();

                dataManager.Unpause();

            }
            UipTools.Dialog.Progress.Hide();
            // The connection error is shown only after the device has been restarted and the
            // progress dialog hidden.
            if (!result)
            {
                UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_UpgradeDeviceSoftware"), ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg"), null, MessageButtonPreset.Ok, MessageIcon.Error);
            }
        }

        /// <summary>
        /// Invoked from the progress dialog's cancel button. It marks the run as cancelled and owns
        /// the cleanup from then on.
        /// </summary>
        private void CancelDevicSoftwareUpgrade()
        {
            lock (stateLock)
            {
                isCanceledByUser = true;
            }

            // The restart work runs on a pool thread, so this callback returns immediately.
            ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
            {
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_CancellingMsg"));
                
                ISolmeraFieldDevice fieldDevice = (ISolmeraFieldDevice)UipTools.Device;
                // A start request is sent only if the worker had recorded the stop; otherwise the
                // worker itself has restarted the device or never stopped it.
                if (isDeviceStopped)
                {
                    if (fieldDevice.SendReprogramData(ReprogramSubfunctionCode.RequestDeviceStart))
                    {
                        isDeviceStopped = false;
                    }
                }

                DatabaseManager dataManager = (DatabaseManager)UipTools.CustomTools["DataManager"];

                System.Threading.Thread.Sleep(5000);

                UipTools.Dialog.Progress.Hide();

                // The information message appears only after a successful restart;
                // RestartDeviceSync shows its own error on failure.
                if (RestartDeviceSync())
                {
                    UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_UpgradeDeviceSoftware"), ResourceManager.FindString("STR_UpgradeDeviceSoftwareCanceledByUser"), null, MessageButtonPreset.Ok, MessageIcon.Information);
                }

                // Unpause runs whether or not the restart succeeded, and also when the cancel came
                // before any pause.
                dataManager.Unpause();
            }));
        }

        /// <summary>
        /// Converts two hex characters per byte. "0A1B" gives {0x0A, 0x1B}; an odd trailing
        /// character is dropped, so "ABC" gives {0xAB}, and an empty line gives an empty array.
        /// </summary>
        private byte[] ConvertHexStringToBytes(string line)
        {
            byte[] bytes = new byte[line.Length / 2];

            for (int i = 0; i < bytes.Length; i++)
            {
                string hexLine = line.Substring(i * 2, 2);
                bytes[i] = byte.Parse(hexLine, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return bytes;
        }

        /// <summary>
        /// Returns true only when the restart command succeeds and a fresh alert summary is read
        /// back. On either failure it hides the progress dialog and shows its own error, so callers
        /// only need the bool.
        /// </summary>
        private bool RestartDeviceSync()
        {
			string title = string.Empty;
			string msg1 = string.Empty;
			string msg2 = string.Empty;
            bool result = false;

            UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_RestartingDeviceMsg"));

            // Send command to restart device
            Solmera65kCommandResult restartDeviceResult = ((ISolmeraFieldDevice)UipTools.Device).Send65kCommand(11u);
            if (restartDeviceResult.Status == Solmera65kCommandStatus.Success)
            {
                UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_RestartingDeviceMsg") + " " + ResourceManager.FindString("STR_PleaseWaitMsg"));
                Thread.Sleep(5000);
                result = true;
            }
            else
            {
                title = ResourceManager.FindString("STR_RestartDeviceFailedMsg");
                msg1 = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                msg2 = string.Format(ResourceManager.FindString("STR_ErrorRestartingDeviceMsg"), restartDeviceResult.Status, 0u);

                // Progress is hidden before the modal error so the two dialogs do not overlap.
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(title, msg1, msg2, MessageButtonPreset.Ok, MessageIcon.Error); ;
                return false;
            }

            // Poll until the alert summary is read back from the device
            if (result == true)
            {
                bool devBusy = true;

                int cnt = 1;
                IParameter parameter = UipTools.Device.GetParameter("AlertBitTree-AlertSummary");
                List<string> paramNames = new List<string>() { "AlertBitTree-AlertSummary" };

                // Reads the alert summary once a second, at most 20 times (cnt runs from 1 to 20,
                // about 20 seconds). It stops early once the value's status is no longer Old.
                while (devBusy && cnt <= 20)
                {
                    Thread.Sleep(1000);
                    UipTools.Device.ReadParameters(paramNames, QueuePriority.UiHigh);
                    devBusy = parameter.Value.ErrorStatus == ParameterErrorStatus.Old;
                    cnt++;
                }
                // The value was still Old after the last read, so the restart counts as failed.
                if (devBusy)
                {
                    result = false;
                }
            }

            // Free-up progress dialog
            if (result)
            {
                UipTools.Dialog.Progress.UpdateText(string.Empty);
                // The 2000 ms sleep below matches the 2000 passed to Hide before the method
                // returns.
                UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000);
                return true;
            }
            else
            {
                title = ResourceManager.FindString("STR_RestartDeviceFailedMsg");
                // This message is used when the summary never refreshed after a successful restart
                // command.
                msg1 = ResourceManager.FindString("STR_DeviceMayBeStuckInRestartDeviceMsg");

                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(title, msg1, string.Empty, MessageButtonPreset.Ok, MessageIcon.Error); ;
            }
            return false;
        }
    }
}
