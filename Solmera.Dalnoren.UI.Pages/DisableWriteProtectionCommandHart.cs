/*
 * Write protection command that acts only while the device is write-protected, reusing the base
 * class checks.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class DisableWriteProtectionCommandHart : ChangeWriteProtectionCommandHart
    {
        public DisableWriteProtectionCommandHart(string isSafetyModeEnabledOption) 
            : base(isSafetyModeEnabledOption)
        {
            // Replaces the command assigned by the base constructor and adds a can-execute rule
            // tied to write protection.
            Command = new RelayCommand<string>(DisableWriteProtectionCommandHartExecute, DisableWriteProtectionCommandHartCanExecute);
        }

        private void DisableWriteProtectionCommandHartExecute(string str)
        {
            if (UipTools.Device.Options.IsWriteProtected)
            {
                ChangeWriteProtectionSync();
            }
        }

        private bool DisableWriteProtectionCommandHartCanExecute(object param)
        {
            return UipTools.Device.Options.IsWriteProtected;
        }
    }
}
