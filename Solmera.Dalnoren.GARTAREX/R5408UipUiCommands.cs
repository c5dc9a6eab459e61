using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Provides access to device specific UI Commands.
    /// </summary>
    public class R5408UipUiCommands : UiCommands
    {
        /// <summary>
        /// The wrappers are kept here because Init must reach each one. The base class exposes only
        /// the ICommand taken from this one.
        /// </summary>
        private readonly IUiCommand updatePresentationUnitsCommand;
        /// <summary>
        /// A handle to a <see cref="UiCommand"/> object for the Upgrade Device command.
        /// </summary>
        private readonly IUiCommand upgradeDeviceCommand;
        private readonly IUiCommand resetSignalQualityMetricsCommand;
        private readonly IUiCommand stopSimulationCommand;
        private readonly IUiCommand restoreDefaultSettingsCommand;

        /// <summary>
        /// Initializes the instance of the <see cref="R5408UipUiCommands"/> class.
        /// </summary>
        public R5408UipUiCommands()
        {
            updatePresentationUnitsCommand = new UpdatePresentationUnitsCommand();
            // The base property holds the ICommand itself. It is assigned once here, before Init
            // has run.
            UpdatePresentationUnitsCommand = updatePresentationUnitsCommand.Command;

            // These wrappers are built here but need Init before they can run. For example, the
            // restore command's can-execute check reads UipTools.Device.
            this.upgradeDeviceCommand = new UpgradeDeviceCommand();
            this.resetSignalQualityMetricsCommand = new ResetSignalQualityMetricsCommand();
            this.stopSimulationCommand = new StopSimulationCommand();
            this.restoreDefaultSettingsCommand = new RestoreDefaultSettingsCommand();
        }

        /// <summary>
        /// Gets an <see cref="ICommand"/> object which will launch the "Upgrade Device Software" wizard when invoked.
        /// </summary>
        public ICommand UpgradeDeviceCommand
        {
            get { return this.upgradeDeviceCommand.Command; }
        }

        /// <summary>
        /// Gets an <see cref="ICommand"/> object which will reset the minimum and maximum signal quality level measurements when invoked.
        /// </summary>
        public ICommand ResetSignalQualityMetricsCommand
        {
            get { return this.resetSignalQualityMetricsCommand.Command; }
        }

        /// <summary>
        /// Gets an <see cref="ICommand"/> object which, when invoked, will stop any device simulation setup.
        /// </summary>
        public ICommand StopSimulationCommand
        {
            get { return this.stopSimulationCommand.Command; }
        }

        /// <summary>
        /// Gets an <see cref="ICommand"/> object which, when invoked, will restore the device settings back to the standard "as shipped" configuration.
        /// </summary>
        public ICommand RestoreDefaultSettingsCommand
        {
            get { return this.restoreDefaultSettingsCommand.Command; }
        }

        /// <summary>
        /// Configures the <see cref="UiCommands"/> object with UIP access fixtures.
        /// </summary>
        /// <param name="uipTools">An <see cref="UipUiTools"/> object that provides access to the UI attributes.</param>
        /// <remarks>The UIP interface will call this method after instantiating the <see cref="UiCommands"/> object, providing valid access to the UI attributes interface.</remarks>
        public override void Init(UipUiTools uipTools)
        {
            // The base is initialised first so its own state is in place before the
            // device-specific commands receive the tools.
            base.Init(uipTools);

            // Every wrapper receives the same uipTools instance. A wrapper added to the
            // constructor also has to be added here, or it never gets the tools.
            updatePresentationUnitsCommand.Init(uipTools);

            this.upgradeDeviceCommand.Init(uipTools);
            this.resetSignalQualityMetricsCommand.Init(uipTools);
            this.stopSimulationCommand.Init(uipTools);
            this.restoreDefaultSettingsCommand.Init(uipTools);
        }
    }
}
