using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Command that navigates to the "UpgradeDevice" page. It is disabled while the device options
    /// report write protection.
    /// </summary>
    public class UpgradeDeviceCommand : UiCommand
    {
        /// <summary>
        /// Initializes a new instance of the UpgradeDeviceCommand class.
        /// </summary>
        public UpgradeDeviceCommand() : base()
        {
            Command = new RelayCommand<string>(UpgradeDeviceCommandExecute, UpgradeDeviceCommandCanExecute);
        }

        /// <summary>
        /// Executes when the command is invoked.
        /// </summary>
        private void UpgradeDeviceCommandExecute(string str)
        {
            // The command parameter is not used.
            UipTools.Navigation.ExecuteNavigate("UpgradeDevice", true);
        }

        /// <summary>
        /// Determines if the command can execute.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        /// <returns>True to allow execution; otherwise false.</returns>
        private bool UpgradeDeviceCommandCanExecute(object param)
        {
            // The device and its options must be set whenever the command state is queried; a null
            // reference here throws.
            return !UipTools.Device.Options.IsWriteProtected;
        }
    }
}
