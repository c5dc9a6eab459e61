/*
 * Guards navigation to the operational mode page. When the device is write-protected, a modal
 * message explains why the change is blocked, with the wording chosen by whether the safety mode
 * option reads true. Otherwise the command navigates to the OperationalMode page.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    public class ChangeOperationalModeCommand : UiCommand
    {
        private readonly string isSafetyModeEnabledOption;

        /// <summary>
        /// The option name is looked up through the device options each time the command runs, so
        /// its current value decides the message.
        /// </summary>
        public ChangeOperationalModeCommand(string isSafetyModeEnabledOption)
        {
            this.isSafetyModeEnabledOption = isSafetyModeEnabledOption;
            Command = new RelayCommand<string>(ChangeOperationalModeCommandExecute);
        }

        /// <summary>
        /// The string argument is ignored.
        /// </summary>
        private void ChangeOperationalModeCommandExecute(string str)
        {
            if (UipTools.Device.Options.IsWriteProtected)
            {
                if (UipTools.Device.Options.GetBoolOption(isSafetyModeEnabledOption))
                {
                    UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_DeviceIsInSafetyMode"),
                        ResourceManager.FindString("STR_ChangeWriteProtectionWhenInSafety"),
                        string.Empty, MessageButtonPreset.Ok);
                }
                else
                {
                    UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_DeviceIsWriteProtected"),
                        ResourceManager.FindString("STR_ChangeOperationalModeWhenWriteProtected"),
                        string.Empty, MessageButtonPreset.Ok);
                }
            }
            else
            {
                UipTools.Navigation.ExecuteNavigate("OperationalMode", true);
            }
        }
    }
}
