/*
 * Builds the device-specific UI commands on top of the base command set: restart, write
 * protection, fixed-current simulation, loop test, analog output calibration, operational mode and
 * safety mode. The constructor creates eight IUiCommand wrappers, each configured with the
 * parameter names it works with. Init then hands the shared UipUiTools to the base and to every
 * wrapper. The ICommand properties expose each wrapper's Command for binding.
 */
using System.Windows.Input;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    public class R5408HartUipUiCommands : R5408UipUiCommands, IUiDeviceCommands
    {
        /// <summary>
        /// Each wrapper is created once in the constructor and kept for the object's lifetime; the
        /// properties below return the wrapper's Command, not the wrapper itself.
        /// </summary>
        private readonly IUiCommand restartDeviceCommand;
        private readonly IUiCommand changeWriteProtectionCommand;
        private readonly IUiCommand disableWriteProtectionCommand;
        private readonly IUiCommand stopSimulationFixedCurrentCommand;
        private readonly IUiCommand loopTestCommand;
        private readonly IUiCommand calibrateAnalogOutputCommand;
        private readonly IUiCommand changeOperationalModeCommand;
        private readonly IUiCommand changeSafetyModeCommand;

        public R5408HartUipUiCommands()
            : base()
        {
            this.restartDeviceCommand = new Solmera.Dalnoren.UI.Pages.RestartDeviceCommandHart(11, "AlertBitTree-AlertSummary");
            // Change write protection, disable write protection and operational mode all take
            // IsSafetyModeEnabled, and safety mode takes OperationalMode as well, so these
            // commands are keyed to the same device parameters.
            this.changeWriteProtectionCommand = new Solmera.Dalnoren.UI.Pages.ChangeWriteProtectionCommandHart("IsSafetyModeEnabled");
            this.disableWriteProtectionCommand = new Solmera.Dalnoren.UI.Pages.DisableWriteProtectionCommandHart("IsSafetyModeEnabled");
            this.stopSimulationFixedCurrentCommand = new R5408StopSimulationFixedCurrentCommand();

            // Loop test and calibration are built with identical fixed-current-mode arguments and
            // loop-current registers. They differ only in AnalogOutputStatus, which gets a second
            // argument (4) for the loop test alone.
            this.loopTestCommand = new LoopTestCommandBuilder()
                                        .FixedCurrentModeCommand(1, 12245933, 0)
                                        .AnalogOutputStatus(8, 4)
                                        .LoopCurrentRegisters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status", "AoutInfo-AoutStatus")
                                        .Build();

            this.calibrateAnalogOutputCommand = new CalibrateAnalogOutputCommandBuilder()
                                                   .FixedCurrentModeCommand(1, 12245933, 0)
                                                   .AnalogOutputStatus(8)
                                                   .LoopCurrentRegisters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status", "AoutInfo-AoutStatus")
                                                   .Build();
            this.changeOperationalModeCommand = new Solmera.Dalnoren.UI.Pages.ChangeOperationalModeCommand("IsSafetyModeEnabled");
            this.changeSafetyModeCommand = new Solmera.Dalnoren.UI.Pages.ChangeSafetyModeCommand("OperationalMode", "IsSafetyModeEnabled");
        }

        public ICommand RestartDeviceCommand
        {
            get
            {
                return restartDeviceCommand.Command;
            }
        }

        public ICommand ChangeWriteProtectionCommand
        {
            get
            {
                return changeWriteProtectionCommand.Command;
            }
        }

        public ICommand DisableWriteProtectionCommand
        {
            get
            {
                return disableWriteProtectionCommand.Command;
            }
        }

        public ICommand StopSimulationFixedCurrentCommand
        {
            get
            {
                return stopSimulationFixedCurrentCommand.Command;
            }
        }

        public ICommand LoopTestCommand
        {
            get
            {
                return loopTestCommand.Command;
            }
        }

        public ICommand CalibrateAnalogOutputCommand
        {
            get
            {
                return calibrateAnalogOutputCommand.Command;
            }
        }

        public ICommand ChangeOperationalModeCommand
        {
            get
            {
                return changeOperationalModeCommand.Command;
            }
        }

        public ICommand ChangeSafetyModeCommand
        {
            get
            {
                return changeSafetyModeCommand.Command;
            }
        }

        /// <summary>
        /// Base setup runs first, then each of the eight wrappers in turn; the wrappers built in
        /// the constructor receive the tools only here.
        /// </summary>
        public override void Init(UipUiTools uipTools)
        {
            base.Init(uipTools);

            this.restartDeviceCommand.Init(uipTools);
            this.changeWriteProtectionCommand.Init(uipTools);
            this.disableWriteProtectionCommand.Init(uipTools);
            this.stopSimulationFixedCurrentCommand.Init(uipTools);
            this.loopTestCommand.Init(uipTools);
            this.calibrateAnalogOutputCommand.Init(uipTools);
            this.changeOperationalModeCommand.Init(uipTools);
            this.changeSafetyModeCommand.Init(uipTools);
        }

        /// <summary>
        /// Explicit interface member that forwards the RestoreDefaultSettingsCommand inherited from
        /// the base class, since this class does not declare one itself.
        /// </summary>
        ICommand IUiDeviceCommands.RestoreDefaultSettingsCommand
        {
            get { return this.RestoreDefaultSettingsCommand; }
        }
    }
}
