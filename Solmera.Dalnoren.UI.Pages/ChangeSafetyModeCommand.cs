/*
 * Decides what happens when the user asks to change safety mode, from the write protection state,
 * the operational mode option and the safety mode option. Without write protection, the command
 * either blocks with a message or opens the enable page. With write protection, it blocks on
 * hardware protection, opens the disable page if safety mode is on, and otherwise shows a
 * write-protected message. Each branch ends in one dialog or one navigation.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    public class ChangeSafetyModeCommand : UiCommand
    {
        private readonly string operationalModeOption;
        private readonly string isSafetyModeEnabledOption;

        /// <summary>
        /// Both arguments are option names, read through GetUintOption and GetBoolOption at the
        /// moment the command runs.
        /// </summary>
        public ChangeSafetyModeCommand(string operationalModeOption, string isSafetyModeEnabledOption)
        {
            this.operationalModeOption = operationalModeOption;
            this.isSafetyModeEnabledOption = isSafetyModeEnabledOption;
            Command = new RelayCommand<string>(ChangeSafetyModeCommandExecute);
        }

        private void ChangeSafetyModeCommandExecute(string str)
        {
            // If write protection is disabled
            if (!UipTools.Device.Options.IsWriteProtected)
            {
                // Can't enable safety mode while device is in BPCS
                if (UipTools.Device.Options.GetUintOption(operationalModeOption) == 0)
                {
                    UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_DeviceIsInBPCS"),
                        ResourceManager.FindString("STR_ChangeSafetyModeWhenInBPCS"),
                        string.Empty, MessageButtonPreset.Ok);
                }
                // Enable safety mode
                else
                {
                    UipTools.Navigation.ExecuteNavigate("SafetyModeEnable", true);
                }

                return;
            }

            // Can't disable write protection if hardware is write protected
            if (UipTools.Device.Options.IsWriteProtectedHardware)
            {
                UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantChangeWriteProtection"),
                    ResourceManager.FindString("STR_HardwareWriteProtectedMsg"),
                    string.Empty, MessageButtonPreset.Ok);

                return;
            }

            // Disable safety mode
            if (UipTools.Device.Options.GetBoolOption(isSafetyModeEnabledOption))
            {
                UipTools.Navigation.ExecuteNavigate("SafetyModeDisable", true);
            }
            // Can't change safety mode while write protected
            else
            {
                UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_DeviceIsWriteProtected"),
                    ResourceManager.FindString("STR_ChangeSafetyModeWhenWriteProtected"),
                    string.Empty, MessageButtonPreset.Ok);
            }
        }
    }
}
