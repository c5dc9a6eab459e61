/*
 * Collects the HART device commands for this device family on top of the inherited
 * R3408UipUiCommands set. The constructor builds each command wrapper once, with fixed parameter
 * references and numeric arguments, several of them through builders. The public properties expose
 * only the ICommand held by each wrapper. Init initializes the base class first and then each of
 * the nine commands with the same UipUiTools, so a command added to the constructor also needs a
 * matching Init line. The restore-defaults command is not built here; its interface member
 * forwards to the inherited one.
 */
using System.Windows.Input;

using Solmera.Dalnoren.Fdi;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    public class R3408HartUipUiCommands : R3408UipUiCommands, IUiDeviceCommands
    {
        /// <summary>
        /// Each field holds a command wrapper, and the UI binds to the ICommand read from that
        /// wrapper's Command property.
        /// </summary>
        private readonly IUiCommand restartDeviceCommand;
        private readonly IUiCommand changeWriteProtectionCommand;
        private readonly IUiCommand disableWriteProtectionCommand;
        private readonly IUiCommand stopSimulationFixedCurrentCommand;
        private readonly IUiCommand loopTestCommand;
        private readonly IUiCommand calibrateAnalogOutputCommand;
        private readonly IUiCommand changeOperationalModeCommand;
        private readonly IUiCommand changeSafetyModeCommand;
        private readonly IUiCommand resetBluetoothCommand;

        public R3408HartUipUiCommands()
        {
            this.restartDeviceCommand = new RestartDeviceCommandHart(
                11u,
                "AlertBitTree-AlertSummary");

            // Both write-protection commands are given the same IsSafetyModeEnabled reference.
            this.changeWriteProtectionCommand = new ChangeWriteProtectionCommandHart(
                "IsSafetyModeEnabled");

            this.disableWriteProtectionCommand = new DisableWriteProtectionCommandHart(
                "IsSafetyModeEnabled");

            // The exit fixed-current values and the three loop current references are written out
            // literally here and again in the loop test and calibration builders below, so an edit
            // to one builder does not reach the others.
            this.stopSimulationFixedCurrentCommand = new StopSimulationFixedCurrentCommandBuilder(
                71u, 9999u)
                .SetAnalogOutputStatuses(
                    4u,//Fixed
                    8u)//Normal
                .SetExitFixedCurrentModeCommand(
                    1u,
                    12245933u)
                .SetLoopCurrentRegisters(
                    "CM_DvValues-Current_Value",
                    "CM_DvValues-Current_Status",
                    "AoutInfo-AoutStatus")
                .SetProofTestInactiveState(0)
                .SetProofTestRegisters(
                    "PM_HLA_Info-State",
                    "PM_HLA_Info-Status")
                .SetProofTestStopCommand(
                    20201u)
                .Build();

            // Loop test and calibration both pass a trailing 0 to the fixed current mode command.
            // The loop test gives two analog output status values, where calibration gives one.
            this.loopTestCommand = new LoopTestCommandBuilder()
                .FixedCurrentModeCommand(
                    1u,
                    12245933u,
                    0u)
                .AnalogOutputStatus(8u, 4u)
                .LoopCurrentRegisters(
                    "CM_DvValues-Current_Value",
                    "CM_DvValues-Current_Status",
                    "AoutInfo-AoutStatus")
                .Build();

            this.calibrateAnalogOutputCommand = new CalibrateAnalogOutputCommandBuilder()
                .FixedCurrentModeCommand(
                    1u,
                    12245933u,
                    0u)
                .AnalogOutputStatus(8u)
                .LoopCurrentRegisters(
                    "CM_DvValues-Current_Value",
                    "CM_DvValues-Current_Status",
                    "AoutInfo-AoutStatus")
                .Build();
            this.changeOperationalModeCommand = new ChangeOperationalModeCommand(
                "IsSafetyModeEnabled");

            // The safety mode command reads both OperationalMode and IsSafetyModeEnabled, while
            // the operational mode command above reads only IsSafetyModeEnabled.
            this.changeSafetyModeCommand = new ChangeSafetyModeCommand(
                "OperationalMode",
                "IsSafetyModeEnabled");

            // Three Bluetooth status references are passed together with the numeric argument
            // 1800.
            this.resetBluetoothCommand = new ResetBluetoothCommand(
                "CM_BLE-ble_radio_status", 
                "CM_BLEComInfo-ble_connection_status", 
                "CM_BLEComInfo-ble_num_security_resets", 
                1800u);
        }

        /// <summary>
        /// Each property reads the wrapper's Command on every access rather than caching it.
        /// </summary>
        public ICommand RestartDeviceCommand => this.restartDeviceCommand.Command;

        public ICommand ChangeWriteProtectionCommand => this.changeWriteProtectionCommand.Command;

        public ICommand DisableWriteProtectionCommand => this.disableWriteProtectionCommand.Command;

        public ICommand StopSimulationFixedCurrentCommand => this.stopSimulationFixedCurrentCommand.Command;

        public ICommand LoopTestCommand => this.loopTestCommand.Command;

        public ICommand CalibrateAnalogOutputCommand => this.calibrateAnalogOutputCommand.Command;

        public ICommand ChangeOperationalModeCommand => this.changeOperationalModeCommand.Command;

        public ICommand ChangeSafetyModeCommand => this.changeSafetyModeCommand.Command;

        /// <summary>
        /// This explicit interface member forwards to the inherited RestoreDefaultSettingsCommand
        /// instead of to a field of this class.
        /// </summary>
        ICommand IUiDeviceCommands.RestoreDefaultSettingsCommand => base.RestoreDefaultSettingsCommand;

        public ICommand ResetBluetoothCommand => this.resetBluetoothCommand.Command;

        public override void Init(UipUiTools uipTools)
        {
            // The base set is initialized first, then every command in the same order as the
            // fields; any command missing from this list gets no UipUiTools from this call.
            base.Init(uipTools);
            this.restartDeviceCommand.Init(uipTools);
            this.changeWriteProtectionCommand.Init(uipTools);
            this.disableWriteProtectionCommand.Init(uipTools);
            this.stopSimulationFixedCurrentCommand.Init(uipTools);
            this.loopTestCommand.Init(uipTools);
            this.calibrateAnalogOutputCommand.Init(uipTools);
            this.changeOperationalModeCommand.Init(uipTools);
            this.changeSafetyModeCommand.Init(uipTools);
            this.resetBluetoothCommand.Init(uipTools);
        }
    }
}
