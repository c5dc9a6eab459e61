using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Upgrade device: opens the page that enables the device's paid software options ("UpgradeDevice").
    /// </summary>
    public class UpgradeDeviceCommand : UiCommand
    {
        /// <summary>
        /// Initialize a new instance of the upgrade device command.
        /// </summary>
        public UpgradeDeviceCommand()
        {
            this.Command = new RelayCommand<string>(UpgradeDeviceCommandExecute, UpgradeDeviceCommandCanExecute);
        }

        /// <summary>
        /// Executes the UpgradeDeviceCommand: navigates to the upgrade device page.
        /// </summary>
        /// <param name="str">Parameter</param>
        private void UpgradeDeviceCommandExecute(string str)
        {
            UipTools.Navigation.ExecuteNavigate("UpgradeDevice", true);
        }

        /// <summary>
        /// Determines if the command can execute.
        /// </summary>
        /// <param name="param">Parameter</param>
        /// <returns>True if the command can execute</returns>
        private bool UpgradeDeviceCommandCanExecute(object param)
        {
            return !UipTools.Device.Options.IsWriteProtected;
        }
    }
}
