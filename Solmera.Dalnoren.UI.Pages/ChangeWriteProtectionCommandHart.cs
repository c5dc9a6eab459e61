/*
 * Routes a write protection change to the enable or disable page after two blocking checks.
 * ChangeWriteProtectionSync is protected so derived commands can run the same checks from their
 * own execute handlers.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    public class ChangeWriteProtectionCommandHart : UiCommand
    {
        public ChangeWriteProtectionCommandHart(string isSafetyModeEnabledOption)
        {
            IsSafetyModeEnabledOption = isSafetyModeEnabledOption;
            Command = new RelayCommand<string>(ChangeWriteProtectionCommandHartExecute);
        }

        /// <summary>
        /// Option name read through GetBoolOption each time the checks run.
        /// </summary>
        protected string IsSafetyModeEnabledOption { get; }

        /// <summary>
        /// Order matters: hardware protection is reported first, then an enabled safety mode. Only
        /// when neither applies does the current software write protection pick the page: disable
        /// when set, enable when clear.
        /// </summary>
        protected void ChangeWriteProtectionSync()
        {
            if (UipTools.Device.Options.IsWriteProtectedHardware)
            {
                UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantChangeWriteProtection"),
                    ResourceManager.FindString("STR_HardwareWriteProtectedMsg"),
                    string.Empty, MessageButtonPreset.Ok);
            }
            else if (UipTools.Device.Options.GetBoolOption(IsSafetyModeEnabledOption))
            {
                UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_DeviceIsInSafetyMode"),
                    ResourceManager.FindString("STR_ChangeWriteProtectionWhenInSafety"),
                    string.Empty, MessageButtonPreset.Ok);
            }
            else
            {
                if (UipTools.Device.Options.IsWriteProtected)
                {
                    UipTools.Navigation.ExecuteNavigate("WriteProtectionDisable", true);
                }
                else
                {
                    UipTools.Navigation.ExecuteNavigate("WriteProtectionEnable", true);
                }
            }
        }

        /// <summary>
        /// The string argument is ignored.
        /// </summary>
        private void ChangeWriteProtectionCommandHartExecute(string str)
        {
            ChangeWriteProtectionSync();
        }
    }
}
