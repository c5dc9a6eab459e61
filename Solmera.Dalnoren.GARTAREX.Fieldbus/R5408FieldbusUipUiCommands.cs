/*
 * Gathers the fieldbus device commands on top of the inherited R5408UipUiCommands. The constructor
 * creates each command object once, and the properties hand out each one's ICommand for binding.
 * Init passes the same UipUiTools to the base and to each of the nine commands.
 */
using System.Windows.Input;

using Solmera.Dalnoren.Fdi;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    public class R5408FieldbusUipUiCommands : R5408UipUiCommands, IUiDeviceCommands, IUiCommands
    {
        /// <summary>
        /// Each field holds one command object for the lifetime of this instance and is set only in
        /// the constructor.
        /// </summary>
        private readonly IUiCommand restartDeviceCommand;
        private readonly IUiCommand restoreFieldbusDefaultSettingsCommand;		
        private readonly IUiCommand changeWriteProtectionCommand;
        private readonly IUiCommand disableWriteProtectionCommand;
        private readonly IUiCommand changeDeviceModeCommand;
        private readonly IUiCommand changeRbModeCommand;
        private readonly IUiCommand changeMtbModeCommand;
        private readonly IUiCommand changeRtbModeCommand;
        private readonly IUiCommand upgradeDeviceSoftwareCommand;

        public R5408FieldbusUipUiCommands()
            : base()
        {
            this.restartDeviceCommand = new RestartDeviceCommandFieldbus();
            this.restoreFieldbusDefaultSettingsCommand = new RestoreFieldbusDefaultSettingsCommand();		
            this.changeWriteProtectionCommand = new ChangeWriteProtectionCommandFieldbus();
            this.disableWriteProtectionCommand = new DisableWriteProtectionCommandFieldbus();
            this.changeDeviceModeCommand = new ChangeDeviceModeCommand();
            // Indexes 0, 1 and 2 select RB, MTB and RTB inside ChangeBlockModeCommand, matching
            // the order of its read lists.
            this.changeRbModeCommand = new ChangeBlockModeCommand(0);
            this.changeMtbModeCommand = new ChangeBlockModeCommand(1);
            this.changeRtbModeCommand = new ChangeBlockModeCommand(2);
            this.upgradeDeviceSoftwareCommand = new UpgradeDeviceSoftwareCommand();
        }

        /// <summary>
        /// Each property returns the wrapped object's Command. The two mode commands create theirs
        /// as a RelayCommand in their own constructors.
        /// </summary>
        public ICommand UpgradeDeviceSoftwareCommand
        {
            get { return this.upgradeDeviceSoftwareCommand.Command; }
        }

        public ICommand RestartDeviceCommand
        {
            get { return this.restartDeviceCommand.Command; }
        }

        public ICommand RestoreFieldbusDefaultSettingsCommand
        {
            get { return this.restoreFieldbusDefaultSettingsCommand.Command; }
        }

        public ICommand ChangeWriteProtectionCommand
        {
            get { return this.changeWriteProtectionCommand.Command; }
        }

        public ICommand DisableWriteProtectionCommand
        {
            get { return this.disableWriteProtectionCommand.Command; }
        }

        public ICommand ChangeDeviceModeCommand
        {
            get { return this.changeDeviceModeCommand.Command; }
        }

        public ICommand ChangeRbModeCommand
        {
            get { return this.changeRbModeCommand.Command; }
        }

        public ICommand ChangeMtbModeCommand
        {
            get { return this.changeMtbModeCommand.Command; }
        }

        public ICommand ChangeRtbModeCommand
        {
            get { return this.changeRtbModeCommand.Command; }
        }

        /// <summary>
        /// Base initialisation runs first; each owned command then receives the same tools object.
        /// </summary>
        public override void Init(UipUiTools uipTools)
        {
            base.Init(uipTools);

            this.restartDeviceCommand.Init(uipTools);
            this.restoreFieldbusDefaultSettingsCommand.Init(uipTools);
            this.changeWriteProtectionCommand.Init(uipTools);
            this.disableWriteProtectionCommand.Init(uipTools);
            this.changeDeviceModeCommand.Init(uipTools);
            this.changeRbModeCommand.Init(uipTools);
            this.changeMtbModeCommand.Init(uipTools);
            this.changeRtbModeCommand.Init(uipTools);
            this.upgradeDeviceSoftwareCommand.Init(uipTools);
        }

        /// <summary>
        /// This is an explicit interface member, so IUiDeviceCommands callers get the inherited
        /// RestoreDefaultSettingsCommand rather than RestoreFieldbusDefaultSettingsCommand above.
        /// </summary>
        ICommand IUiDeviceCommands.RestoreDefaultSettingsCommand
        {
            get { return base.RestoreDefaultSettingsCommand; }
        }
    }
}
