using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.FENVANOR
{
    /// <summary>
    /// Restores the device configuration to its standard (or, when the device reports one, its "as shipped")
    /// condition with a Solmera 65k command, then reads the critical parameters and the amplitude threshold
    /// and suppressed echo tables again.
    /// </summary>
    public partial class RestoreDefaultSettingsCommand
    {
        /// <summary>
        /// 65k command that restores the standard configuration (M65_ID_RESTORE_STD_CFG).
        /// </summary>
        private const uint RestoreStandardConfiguration = 10u;

        /// <summary>
        /// 65k command that restores the "as shipped" configuration (M65_ID_RESTORE_AS_SHIPPED_CFG).
        /// </summary>
        private const uint RestoreAsShippedConfiguration = 16u;

        /// <summary>
        /// Status register that tells whether the device holds an "as shipped" configuration (bit 0).
        /// </summary>
        private const string AsShippedStatusParameter = "Status-AsShippedStatus";

        /// <summary>
        /// Asks for confirmation, restores the default settings and reads the changed parameters again.
        /// Runs on a worker thread.
        /// </summary>
        private void RestoreDefaultSettingsSync()
        {
            // Progress shows while the as-shipped status is read from the device.
            UipTools.Dialog.Progress.Show();

            // The protocol only changes the wording of the confirmation. The command is the same
            // for both.
            bool isFieldbus = UipTools.Device.DeviceInformation.Protocol == ProtocolType.FOUNDATION_FIELDBUS;
            uint command = RestoreStandardConfiguration;
            string confirmationKey = isFieldbus ? "STR_ThisWillResetDeviceToStandardFieldbusMsg" : "STR_ThisWillResetDeviceToStandardMsg";

            // Only devices whose description holds the as shipped status can restore the as shipped configuration.
            if (UipTools.Device.GetAllParameters().ContainsKey(AsShippedStatusParameter))
            {
                // A fresh cache with immediate handling and a forced refresh reads the status from
                // the device now, not a held value.
                var statusCache = new ParameterCache(UipTools.Device);
                statusCache.AddParameter(AsShippedStatusParameter, ParameterHandling.Immediate);
                statusCache.ForceRefresh();

                uint statusAsShipped;
                // On a read error or a value that is not an integer, the method stops before
                // asking. The device is left unchanged.
                if (statusCache[AsShippedStatusParameter].DeviceParameter.Value.ErrorStatus != ParameterErrorStatus.NoError
                    || !uint.TryParse(statusCache[AsShippedStatusParameter].DisplayValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out statusAsShipped))
                {
                    UipTools.Dialog.Progress.Hide();
                    UipTools.Dialog.Message.ShowModal(
                        ResourceManager.FindString("STR_RestoreDefaultSettingsFailedMsg"),
                        ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg"),
                        ResourceManager.FindString("STR_ErrorReadingDeviceConfigurationStatusMsg"),
                        MessageButtonPreset.Ok,
                        MessageIcon.Error);
                    return;
                }

                // Only bit 0 counts. For example, status 3 selects as shipped and status 2 selects
                // standard.
                if ((statusAsShipped & 1u) == 1u)
                {
                    command = RestoreAsShippedConfiguration;
                    confirmationKey = isFieldbus ? "STR_ThisWillResetDeviceToAsShippedFieldbusMsg" : "STR_ThisWillResetDeviceToAsShippedMsg";
                }
            }

            // Progress is hidden before the modal question.
            UipTools.Dialog.Progress.Hide();

            string instructionText = ResourceManager.FindString(confirmationKey) + Environment.NewLine + Environment.NewLine +
                ResourceManager.FindString("STR_RestoreToDefaultsWarning") + Environment.NewLine + Environment.NewLine +
                ResourceManager.FindString("STR_DoYouWantToRestoreDefaultSettingsMsg");
            MessageResult response = UipTools.Dialog.Message.ShowModal(
                ResourceManager.FindString("STR_RestoreDefaultSettings"), instructionText, string.Empty, MessageButtonPreset.YesNo, MessageIcon.Warning);

            // Any answer but Yes, including a closed dialog, leaves the device untouched.
            if (response != MessageResult.Yes)
            {
                return;
            }

            UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_RestoringDefaultSettings"));

            // The device must implement ISolmeraDeviceAdditions, or this cast throws
            // InvalidCastException.
            Solmera65kCommandResult result = ((ISolmeraDeviceAdditions)UipTools.Device).Send65kCommand(command, 0u, 0u, QueuePriority.Immediate);
            if (result.Status != Solmera65kCommandStatus.Success)
            {
                // The device refused the command: its state is the cause; otherwise the communication is.
                string checkKey = (result.Status == Solmera65kCommandStatus.DeviceError || result.Status == Solmera65kCommandStatus.Failed)
                    ? "STR_CheckDeviceAndTryAgainMsg"
                    : "STR_CheckConnectionAndTryAgainMsg";

                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_RestoreDefaultSettingsFailedMsg"),
                    ResourceManager.FindString(checkKey),
                    string.Format(ResourceManager.FindString("STR_ErrorRestoringDefaultSettingsMsg"), result.Status, result.DetailedStatus),
                    MessageButtonPreset.Ok,
                    MessageIcon.Error);
                return;
            }

            UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_RestoringDefaultSettings") + " " + ResourceManager.FindString("STR_PleaseWaitMsg"));

            // Critical parameters are read first, then the tables that depend on the new defaults.
            RefreshCriticalParametersSync();

            // The amplitude threshold table and the suppressed echoes are defaults again: read them anew.
            var thresholdCache = new ParameterCache(UipTools.Device);
            // The table length is read on its own first, because it sets how many point pairs
            // follow.
            thresholdCache.AddParameter("PM_AmplThresh-ATP_Len", ParameterHandling.Immediate);
            UipTools.Device.ReadParameters(new List<string> { "PM_AmplThresh-ATP_Len" }, QueuePriority.Immediate);

            var parameterList = new List<string>();
            object lengthValue = thresholdCache["PM_AmplThresh-ATP_Len"].DeviceParameter.Value.DeviceValue;
            // A null length counts as 0. Then no point pairs are read, but the echoes and
            // thresholds still are.
            uint thresholdLength = lengthValue == null ? 0u : Convert.ToUInt32(lengthValue, CultureInfo.InvariantCulture);
            // Points are zero-based. For example, length 3 gives ATP_Dist_0..2 and ATP_Ampl_0..2,
            // six names.
            for (uint i = 0; i < thresholdLength; i++)
            {
                parameterList.Add("PM_AmplThresh-ATP_Dist_" + i);
                parameterList.Add("PM_AmplThresh-ATP_Ampl_" + i);
            }

            // Suppressed echoes are one-based, 1 to 10.
            for (uint i = 1; i <= 10; i++)
            {
                parameterList.Add("PM_RegEchoInfo-SuppressedEcho_" + i);
            }

            parameterList.Add("PM_AmplThresh-MinAmplThreshold");
            parameterList.Add("PM_LevelMeasInfo-AntennaThreshAtFlange");
            parameterList.Add("PM_LevelMeasInfo-AntennaThreshRange");
            UipTools.Device.ReadParameters(parameterList, QueuePriority.Immediate);

            UipTools.Dialog.Progress.UpdateText(string.Empty);
            UipTools.Dialog.Progress.Hide(true, 2000);
            // The worker waits the same 2000 ms given to Hide before it returns.
            Thread.Sleep(2000);
        }
    }
}
