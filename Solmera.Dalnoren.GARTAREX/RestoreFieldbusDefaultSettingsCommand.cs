using System.Collections.Generic;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Restores fieldbus defaults by writing the restart parameter, waits for the device, then
    /// refreshes critical parameters through the base class.
    /// </summary>
    public class RestoreFieldbusDefaultSettingsCommand : RefreshCriticalParametersCommand
    {
        /// <summary>
        /// Initializes a new instance of the RestoreFieldbusDefaultSettingsCommand class.
        /// </summary>
        public RestoreFieldbusDefaultSettingsCommand() : base()
        {
            this.Command = new RelayCommand<string>(RestoreFieldbusDefaultSettingsCommandExecute,
                RestoreFieldbusDefaultSettingsCommandCanExecute);
        }

        /// <summary>
        /// Executes when the command is invoked.
        /// </summary>
        private void RestoreFieldbusDefaultSettingsCommandExecute(string str)
        {
            // No progress dialog is shown here because the worker first asks for confirmation.
            ThreadPool.QueueUserWorkItem(obj => { RestoreFieldbusDefaultSettingsSync(); });
        }

        /// <summary>
        /// Determines if the command can execute.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        /// <returns>True to allow execution; otherwise false.</returns>
        private bool RestoreFieldbusDefaultSettingsCommandCanExecute(object param)
        {
            return !UipTools.Device.Options.IsWriteProtected;
        }

        private void RestoreFieldbusDefaultSettingsSync()
        {
            bool resetSuccessful = false;

            // Show warning to user about resetting device.
            string title = ResourceManager.FindString("STR_RestoreFieldbusDefaultSettings");
            string msg1 = ResourceManager.FindString("STR_ThisWillResetFoundationFieldbusSettingsMsg");
            // The layout is msg1, a blank line, the warning, a blank line, then the question ({1}
            // is the newline, used twice each time).
            string str1 = string.Format("{0}{1}{1}{2}{1}{1}{3}", msg1, System.Environment.NewLine,
                ResourceManager.FindString("STR_RestoreToDefaultsWarning"),
                ResourceManager.FindString("STR_DoYouWantToRestoreDefaultSettingsMsg"));
            // On Cancel nothing is written and resetSuccessful stays false, so the method ends
            // without the restart wait.
            if (UipTools.Dialog.Message.ShowModal(title, str1, string.Empty, MessageButtonPreset.OkCancel,
                MessageIcon.Question) == MessageResult.Ok)
            {
                // Show the progress dialog.
                string str2 = ResourceManager.FindString("STR_RestoringFieldbusDefaultSettings");
                UipTools.Dialog.Progress.Show(str2);

                // Write to the Restart Processor parameter.
                List<WriteSpecifier> writeSpecifierList = new List<WriteSpecifier>()
                {
                    new WriteSpecifier("RB.RESTART", 3u)
                };

                List<WriteResult> writeResultList = UipTools.Device.WriteParameters(writeSpecifierList);

                // Verify that the write succeeded.
                if (writeResultList[0].Status == WriteStatus.Success)
                {
                    resetSuccessful = true;
                }
                else
                {
                    title = ResourceManager.FindString("STR_RestoreFieldbusDefaultSettingsFailedMsg");

                    // Show retry dialog.
                    if (writeResultList[0].Status == WriteStatus.InvalidData)
                    {
                        msg1 = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    }
                    else
                    {
                        msg1 = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    }

                    string msg2 =
                        string.Format(ResourceManager.FindString("STR_ErrorRestoringFieldbusDefaultSettingsMsg"),
                            writeResultList[0].Status);

                    UipTools.Dialog.Progress.Hide();
                    UipTools.Dialog.Message.ShowModal(title, msg1, msg2, MessageButtonPreset.Done, MessageIcon.Error);
                }
            }

            // If success, wait for device to restart before returning to the View.
            if (resetSuccessful)
            {
                // This blocks the worker for 30 s so the device can restart before any parameters
                // are read back.
                Thread.Sleep(30000);

                // Update the progress dialog to let the user know we are refreshing settings.
                UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_RestoringFieldbusDefaultSettings") +
                    " " + ResourceManager.FindString("STR_PleaseWaitMsg"));

                // The refresh runs before the FD_MAINT_MAP write, so that write goes to the
                // restarted device.
                RefreshCriticalParametersSync();

                // Set FD_MAINT_MAP to False.
                List<WriteSpecifier> writeSpecifierList = new List<WriteSpecifier>()
                {
                    new WriteSpecifier("RB.FD_MAINT_MAP", 122978u)
                };

                UipTools.Device.WriteParameters(writeSpecifierList);

                // Hide the progress dialog.
                UipTools.Dialog.Progress.UpdateText(string.Empty);
                UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000);
            }
        }
    }
}
