using System.Windows.Input;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The device commands every UIP's command set offers (HART and Fieldbus alike).
    /// </summary>
    public interface IUiDeviceCommands
    {
        /// <summary>
        /// Gets the command that restores the device's default settings.
        /// </summary>
        ICommand RestoreDefaultSettingsCommand { get; }

        /// <summary>
        /// Gets the command that restarts the device.
        /// </summary>
        ICommand RestartDeviceCommand { get; }

        /// <summary>
        /// Gets the command that changes the device's write protection.
        /// </summary>
        ICommand ChangeWriteProtectionCommand { get; }

        /// <summary>
        /// Gets the command that disables the device's write protection.
        /// </summary>
        ICommand DisableWriteProtectionCommand { get; }
    }
}
