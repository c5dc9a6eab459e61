/*
 * Holds the device-specific commands (device upgrade, signal quality reset, simulation stop and
 * default restore) and exposes each one's ICommand for binding. The command objects are created in
 * the constructor but stay unusable until Init passes them the UI tools. So Init must run before
 * any of the exposed commands is executed.
 */
using System.Windows.Input;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.FENVANOR
{
    public class R3408UipUiCommands : UiCommands
    {
        readonly IUiCommand upgradeDeviceCommand;
        readonly IUiCommand resetSignalQualityMetricsCommand;
        readonly IUiCommand stopSimulationCommand;
        readonly IUiCommand restoreDefaultSettingsCommand;

        public R3408UipUiCommands()
        {
            upgradeDeviceCommand = new UpgradeDeviceCommand();
            // The three strings are the parameter names the reset command works on: minimum
            // quality, maximum quality and the time since the last reset.
            resetSignalQualityMetricsCommand = new ResetSignalQualityMetricsCommand(
                "PM_LevelMeasInfo-MinSignalQuality",
                "PM_LevelMeasInfo-MaxSignalQuality",
                "PM_LevelMeasInfo-TimeSinceLastSigQReset");
            stopSimulationCommand = new StopSimulationCommand();
            restoreDefaultSettingsCommand = new RestoreDefaultSettingsCommand();
        }

        public ICommand UpgradeDeviceCommand
        {
            get
            {
                return upgradeDeviceCommand.Command;
            }
        }

        public ICommand ResetSignalQualityMetricsCommand
        {
            get
            {
                return resetSignalQualityMetricsCommand.Command;
            }
        }

        public ICommand StopSimulationCommand
        {
            get
            {
                return stopSimulationCommand.Command;
            }
        }

        public ICommand RestoreDefaultSettingsCommand
        {
            get
            {
                return restoreDefaultSettingsCommand.Command;
            }
        }

        /// <summary>
        /// The base class is initialised first and then each owned command is given the same tools.
        /// A command added as a field also needs an Init call here, or it will have no tools when
        /// it runs.
        /// </summary>
        public override void Init(UipUiTools uipTools)
        {
            base.Init(uipTools);

            upgradeDeviceCommand.Init(uipTools);
            resetSignalQualityMetricsCommand.Init(uipTools);
            stopSimulationCommand.Init(uipTools);
            restoreDefaultSettingsCommand.Init(uipTools);
        }
    }
}
