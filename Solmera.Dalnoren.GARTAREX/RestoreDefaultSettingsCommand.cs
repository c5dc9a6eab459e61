/*
 * Restores the device to its as-shipped or standard configuration after the user confirms, then
 * re-reads the parameters the restore may have changed. It first reads Status-AsShippedStatus to
 * choose between two device commands and their confirmation texts, with separate wording for
 * Foundation devices. On success it reuses the inherited RefreshCriticalParametersSync. It then
 * reads the amplitude threshold table, the suppressed echo entries and the threshold settings. The
 * command is disabled while the device is write protected, and its work runs on a thread-pool
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls.Dialog;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Command for restoring the device configuration to its "as shipped" condition.
    /// </summary>
    public class RestoreDefaultSettingsCommand : RefreshCriticalParametersCommand
    {
        /// <summary>
        /// Initializes the instance of the <see cref="RestoreDefaultSettingsCommand"/> class.
        /// </summary>
        public RestoreDefaultSettingsCommand()
        {
            // Replaces the refresh relay that the base constructor assigned, so invoking this
            // command restores settings rather than only refreshing.
            Command = new RelayCommand<string>(RestoreDefaultSettingsCommandExecute, RestoreDefaultSettingsCommandCanExecute);
        }        

        private void RestoreDefaultSettingsCommandExecute(string str)
        {
            ThreadPool.QueueUserWorkItem(obj =>
            {
                RestoreDefaultSettingsSync();
            });
        }

        private bool RestoreDefaultSettingsCommandCanExecute(object param)
        {
            // Disables the command while the device's write-protect option is set.
            return !UipTools.Device.Options.IsWriteProtected;
        }

        private void RestoreDefaultSettingsSync()
        {
            bool deviceReady = false;

            UipTools.Dialog.Progress.Show();

            string instructionText;
            string errorMessage;
            // A local cache holding one immediate parameter. ForceRefresh reads it from the device
            // before the value is checked.
            ParameterCache deviceParametersCache = new ParameterCache(UipTools.Device);
            deviceParametersCache.AddParameter("Status-AsShippedStatus", ParameterHandling.Immediate);
            deviceParametersCache.ForceRefresh();

            // The read counts as failed if the status is Bad or the display text is not an
            // unsigned integer. Either way the user is told to check the connection, and nothing
            // is sent to the device.
            if (deviceParametersCache["Status-AsShippedStatus"].DeviceParameter.Value.ErrorStatus == ParameterErrorStatus.Bad || !uint.TryParse(deviceParametersCache["Status-AsShippedStatus"].DisplayValue, out uint statusAsShipped))
            {
                string functionResultText = ResourceManager.FindString("STR_RestoreDefaultSettingsFailedMsg");
                instructionText = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                errorMessage = ResourceManager.FindString("STR_ErrorReadingDeviceConfigurationStatusMsg");
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(functionResultText, instructionText, errorMessage, MessageButtonPreset.Ok, MessageIcon.Error);
                return;
            }
            
            // Set up confirmation message
            uint command = 10u; // used to be M65_ID_RESTORE_STD_CFG, dev id: 10
            string functionResultTextKey = string.Empty;
            // Only bit 0 of the status matters. A value of 1 or 3 selects command 16 and the
            // as-shipped text; a value of 0 or 2 keeps command 10 and the standard text.
            if ((statusAsShipped & 1u) == 1u)
            {
                command = 16u; // used to be M65_ID_RESTORE_AS_SHIPPED_CFG, dev id: 16
                // Foundation devices get their own wording; every other protocol shares the
                // general text.
                if (UipTools.Device.DeviceInformation.Protocol == ProtocolType.Foundation)
                {
                    functionResultTextKey = "STR_ThisWillResetDeviceToAsShippedFieldbusMsg";
                }
                else
                {
                    functionResultTextKey = "STR_ThisWillResetDeviceToAsShippedMsg";
                }
            }
            else
            {
                if (UipTools.Device.DeviceInformation.Protocol == ProtocolType.Foundation)
                {
                    functionResultTextKey = "STR_ThisWillResetDeviceToStandardFieldbusMsg";
                }
                else
                {
                    functionResultTextKey = "STR_ThisWillResetDeviceToStandardMsg";
                }
            }

            string resultText = ResourceManager.FindString("STR_RestoreDefaultSettings");
            // The confirmation text is built from the chosen message, a general warning and the
            // question, separated by blank lines.
            instructionText = ResourceManager.FindString(functionResultTextKey) + Environment.NewLine + Environment.NewLine +
                ResourceManager.FindString("STR_RestoreToDefaultsWarning") + Environment.NewLine + Environment.NewLine +
                ResourceManager.FindString("STR_DoYouWantToRestoreDefaultSettingsMsg");
            // Progress is hidden before asking. A No answer therefore leaves no dialog open, and
            // the method ends because deviceReady stays false.
            UipTools.Dialog.Progress.Hide();
            MessageResult response = UipTools.Dialog.Message.ShowModal(resultText, instructionText, string.Empty, MessageButtonPreset.YesNo, MessageIcon.Warning);

            if (response == MessageResult.Yes)
            {
                UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_RestoringDefaultSettings"));
                
                // Sends whichever command was chosen from the as-shipped bit.
                var functionResult = ((ISolmeraDeviceAdditions)UipTools.Device).Send65kCommand(command, 0u, 0u, QueuePriority.Immediate);
                if (functionResult.Status == Solmera65kCommandStatus.Success)
                {
                    deviceReady = true;
                }
                else
                {
                    // functionResultTextKey is reused here to hold the failure title shown below,
                    // not a resource key.
                    functionResultTextKey = ResourceManager.FindString("STR_RestoreDefaultSettingsFailedMsg");
                    if ((functionResult.Status == Solmera65kCommandStatus.InvalidDeviceState) || (functionResult.Status == Solmera65kCommandStatus.CommandSpecificError))
                    {
                        instructionText = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    }
                    else
                    {
                        instructionText = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    }

                    errorMessage = string.Format(ResourceManager.FindString("STR_ErrorRestoringDefaultSettingsMsg"), functionResult.Status, functionResult.DetailedStatus);
                    UipTools.Dialog.Progress.Hide();
                    UipTools.Dialog.Message.ShowModal(functionResultTextKey, instructionText, errorMessage, MessageButtonPreset.Ok, MessageIcon.Error);                    
                }
            }
                                    
            if (deviceReady)
            {
                UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_RestoringDefaultSettings") + " " + ResourceManager.FindString("STR_PleaseWaitMsg"));

                // Runs inline on this pool thread, so the cache is cleared and the critical lists
                // and units are read before the threshold reads below.
                RefreshCriticalParametersSync();

                //refresh to latest value
                ParameterCache deviceParameterCache = new ParameterCache(UipTools.Device);
                // Registered in the local cache and then read, so the cache entry below gives the
                // current table length.
                deviceParameterCache.AddParameter("PM_AmplThresh-ATP_Len", ParameterHandling.Immediate);
                UipTools.Device.ReadParameters(new List<string> { "PM_AmplThresh-ATP_Len" }, QueuePriority.Immediate);

                List<string> deviceParameterList = new List<string>();

                uint ATPlength = (uint)deviceParameterCache["PM_AmplThresh-ATP_Len"].DeviceParameter.Value.DeviceValue;
                // The loop counts from 1 but names use i - 1. A length of 3 adds Dist_0/Ampl_0
                // through Dist_2/Ampl_2, six names in all; a length of 0 adds none.
                for (uint i = 1; i <= ATPlength; i++)
                {
                    deviceParameterList.Add("PM_AmplThresh-ATP_Dist_" + (i - 1));
                    deviceParameterList.Add("PM_AmplThresh-ATP_Ampl_" + (i - 1));
                }
                
                // Suppressed echo names are numbered 1 to 10, unlike the zero-based table names
                // above.
                for (uint i = 1; i <= 10; i++)
                {
                    deviceParameterList.Add("PM_RegEchoInfo-SuppressedEcho_" + i);
                }

                UipTools.Device.ReadParameters(deviceParameterList, QueuePriority.Immediate);

                // The threshold settings are read as a separate request after the table and echo
                // entries.
                deviceParameterList = new List<string>() { "PM_AmplThresh-MinAmplThreshold", "PM_LevelMeasInfo-AntennaThreshAtFlange", "PM_LevelMeasInfo-AntennaThreshRange" };
                UipTools.Device.ReadParameters(deviceParameterList, QueuePriority.Immediate);

                UipTools.Dialog.Progress.UpdateText(String.Empty);
                // Hide is given 2000 and the thread sleeps the same 2000 ms before the work item
                // ends.
                UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000);
            }
        }
    }
}
