using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// The Smart Echo level test page: puts the device into the Smart Echo (HLA) mode, in which it measures
    /// the level of the Smart Echo reflector at the given level instead of the product surface, shows the
    /// tank, the variables and the test state while the test runs, and takes the device out of that mode again.
    /// To instantiate it use <see cref="SmartEchoLevelTestViewModelBuilder"/>.
    /// </summary>
    public class SmartEchoLevelTestViewModel : DevicePageBase
    {
        #region Constants

        /// <summary>
        /// Solmera 65k command that starts the Smart Echo level test at the level given as its first argument (a float).
        /// </summary>
        private const uint StartTestCommandNumber = 20202;

        /// <summary>
        /// Solmera 65k command that stops the Smart Echo level test (EXIT_LOOP_TEST).
        /// </summary>
        private const uint StopTestCommandNumber = 20201;

        /// <summary>
        /// The value of the PV Assignment that assigns the distance (ullage) to the PV.
        /// </summary>
        private const int DistanceAssignmentValue = 1;

        /// <summary>
        /// How long the device may take to lock on the Smart Echo or to leave the Smart Echo mode.
        /// </summary>
        private static readonly TimeSpan StateChangeTimeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// The interval between two reads of the HLA state while waiting for it to change.
        /// </summary>
        private const int StatePollInterval = 1000;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Set once by Dispose. UpdatePageState and UpdateAntennaType do nothing after it.
        /// </summary>
        private bool disposed;
        private double smartEchoLevel;
        private bool isPvDistance;
        private double range0;
        private double range100;
        private bool tankControlRenderEnabled;
        private bool isSmartEchoModeActive;
        private bool isSimulationComplete;
        private uint hlaState;
        private IParameterViewModel smartEchoLevelParameter;
        private IParameterViewModel antennaTypeParameter;
        private IParameterViewModel antennaExtensionLengthParameter;
        private DeviceControlAntennaType antennaType;
        private DeviceControlSealType sealType;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartEchoLevelTestViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">UI Tools</param>
        /// <param name="parentPage">Parent Page</param>
        internal SmartEchoLevelTestViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_SmartEchoLevelTest";
            this.StartSmartEchoLevelTestCommand = new RelayCommand<string>(this.StartSmartEchoLevelTestExecute, this.StartSmartEchoLevelTestCanExecute);
            this.StopSmartEchoLevelTestCommand = new RelayCommand<string>(this.StopSmartEchoLevelTestExecute, this.StopSmartEchoLevelTestCanExecute);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the name of the page.
        /// </summary>
        public override string Name
        {
            get { return "SmartEchoLevelTest"; }
        }

        /// <summary>
        /// Gets the command that starts the Smart Echo level test.
        /// </summary>
        public ICommand StartSmartEchoLevelTestCommand { get; }

        /// <summary>
        /// Gets the command that stops the Smart Echo level test.
        /// </summary>
        public ICommand StopSmartEchoLevelTestCommand { get; }

        /// <summary>
        /// Gets or sets the level (in display units) at which the Smart Echo is looked for. It follows the
        /// <see cref="SmartEchoLevelParameter"/> while no test runs and may be changed by the user before the start.
        /// </summary>
        public double SmartEchoLevel
        {
            get { return this.smartEchoLevel; }
            set { this.Set(nameof(this.SmartEchoLevel), ref this.smartEchoLevel, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the device is in the Smart Echo mode (the HLA has locked on the Smart Echo).
        /// </summary>
        public bool IsSmartEchoModeActive
        {
            get { return this.isSmartEchoModeActive; }
            private set { this.Set(nameof(this.IsSmartEchoModeActive), ref this.isSmartEchoModeActive, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the PV status shows the <see cref="SimulationSuccessValue"/>, that is
        /// whether the output of the device follows the Smart Echo level.
        /// </summary>
        public bool IsSimulationComplete
        {
            get { return this.isSimulationComplete; }
            private set { this.Set(nameof(this.IsSimulationComplete), ref this.isSimulationComplete, value); }
        }

        /// <summary>
        /// Gets the last HLA state read from the device.
        /// </summary>
        public uint HlaState
        {
            get { return this.hlaState; }
            private set { this.Set(nameof(this.HlaState), ref this.hlaState, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the PV is the distance.
        /// </summary>
        public bool IsPvDistance
        {
            get { return this.isPvDistance; }
            private set { this.Set(nameof(this.IsPvDistance), ref this.isPvDistance, value); }
        }

        /// <summary>
        /// Gets the PV value at 0 % of the range.
        /// </summary>
        public double Range0
        {
            get { return this.range0; }
            private set { this.Set(nameof(this.Range0), ref this.range0, value); }
        }

        /// <summary>
        /// Gets the PV value at 100 % of the range.
        /// </summary>
        public double Range100
        {
            get { return this.range100; }
            private set { this.Set(nameof(this.Range100), ref this.range100, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the tank picture may be drawn (its values have been read).
        /// </summary>
        public bool TankControlRenderEnabled
        {
            get { return this.tankControlRenderEnabled; }
            private set { this.Set(nameof(this.TankControlRenderEnabled), ref this.tankControlRenderEnabled, value); }
        }

        /// <summary>
        /// Gets or sets the antenna type shown in the tank picture.
        /// </summary>
        public DeviceControlAntennaType AntennaType
        {
            get { return this.antennaType; }
            set { this.Set(nameof(this.AntennaType), ref this.antennaType, value); }
        }

        /// <summary>
        /// Gets or sets the seal type shown in the tank picture.
        /// </summary>
        public DeviceControlSealType SealType
        {
            get { return this.sealType; }
            set { this.Set(nameof(this.SealType), ref this.sealType, value); }
        }

        /// <summary>
        /// Gets or sets the transmitter head type shown in the tank picture.
        /// </summary>
        public DeviceControlTransmitterHeadType TransmitterHeadType { get; set; }

        /// <summary>
        /// Gets or sets the provider of the antenna and seal type of the device.
        /// </summary>
        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; set; }

        /// <summary>
        /// Gets the provider of the variables (PV, SV, TV, QV) shown in the tank picture.
        /// </summary>
        public VariableMappingProvider MappingProvider { get; internal set; }

        /// <summary>
        /// Gets the map from a PV Assignment value to the name of the status parameter of that variable.
        /// </summary>
        public IDictionary<uint, string> VariableMappingStatusMap { get; internal set; }

        /// <summary>
        /// Gets the value of the PV status that shows the output follows the Smart Echo level.
        /// </summary>
        public uint SimulationSuccessValue { get; internal set; }

        /// <summary>
        /// Gets the bit of the PV status that shows the device is in the simulation mode.
        /// </summary>
        public uint SimulationStatusBit { get; internal set; }

        /// <summary>Gets the HLA status bit: echo outside the tank geometry.</summary>
        public uint EchoOutsideTankGeometryStatus { get; internal set; }

        /// <summary>Gets the HLA status bit: echo amplitude below the threshold.</summary>
        public uint EchoAmplitudeBelowThresholdStatus { get; internal set; }

        /// <summary>Gets the HLA status bit: Smart Echo not found.</summary>
        public uint SmartEchoNotFoundStatus { get; internal set; }

        /// <summary>Gets the HLA status bit: surface too close to the Smart Echo.</summary>
        public uint SurfaceTooCloseToSmartEchoStatus { get; internal set; }

        /// <summary>Gets the HLA status bit: level rate too high.</summary>
        public uint LevelRateTooHighStatus { get; internal set; }

        /// <summary>Gets the HLA status bit: strong interference present.</summary>
        public uint StrongInterferencePresentStatus { get; internal set; }

        /// <summary>Gets the HLA state value: starting.</summary>
        public uint StateHlaStarting { get; internal set; }

        /// <summary>Gets the HLA state value: stopping.</summary>
        public uint StateHlaStopping { get; internal set; }

        /// <summary>Gets the HLA state value: inactive.</summary>
        public uint StateHlaInactive { get; internal set; }

        /// <summary>Gets the HLA state value: locked on the Smart Echo.</summary>
        public uint StateHlaLockedOn { get; internal set; }

        /// <summary>Gets the HLA state value: expecting the Smart Echo.</summary>
        public uint StateHlaExpecting { get; internal set; }

        /// <summary>
        /// Gets the Smart Echo level <see cref="IParameterViewModel"/> (the level the device measures the Smart Echo at).
        /// </summary>
        public IParameterViewModel SmartEchoLevelParameter
        {
            get
            {
                return this.smartEchoLevelParameter;
            }

            internal set
            {
                // The handler moves from the old parameter to the new one, so only one parameter
                // drives SmartEchoLevel.
                if (this.smartEchoLevelParameter != null)
                {
                    this.smartEchoLevelParameter.PropertyChanged -= this.SmartEchoLevelChanged;
                }

                this.smartEchoLevelParameter = value;

                if (this.smartEchoLevelParameter != null)
                {
                    this.smartEchoLevelParameter.PropertyChanged += this.SmartEchoLevelChanged;
                }
            }
        }

        /// <summary>Gets the Level Value <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel LevelValueParameter { get; internal set; }

        /// <summary>Gets the Level Status <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel LevelStatusParameter { get; internal set; }

        /// <summary>Gets the PV Assignment <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel PVAssignmentParameter { get; internal set; }

        /// <summary>Gets the Scaled Variable Name <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel ScaledVarNameParameter { get; internal set; }

        /// <summary>Gets the Scaled Variable Value <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel ScaledVariableValueParameter { get; internal set; }

        /// <summary>Gets the Scaled Variable Status <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel ScaledVariableStatusParameter { get; internal set; }

        /// <summary>Gets the User Defined Variable Name <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel UserVarNameParameter { get; internal set; }

        /// <summary>Gets the User Defined Variable Value <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel UserDefVariableValueParameter { get; internal set; }

        /// <summary>Gets the User Defined Variable Status <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel UserDefVariableStatusParameter { get; internal set; }

        /// <summary>Gets the Current Value <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel CurrentValueParameter { get; internal set; }

        /// <summary>Gets the Current Status <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel CurrentStatusParameter { get; internal set; }

        /// <summary>Gets the PV Percent of Range Value <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel PvPercOfRangeValueParameter { get; internal set; }

        /// <summary>Gets the PV Percent of Range Status <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel PvPercOfRangeStatusParameter { get; internal set; }

        /// <summary>Gets the Ullage (distance) Value <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel UllageValueParameter { get; internal set; }

        /// <summary>Gets the Ullage (distance) Status <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel UllageStatusParameter { get; internal set; }

        /// <summary>Gets the Volume Value <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel VolumeValueParameter { get; internal set; }

        /// <summary>Gets the Volume Status <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel VolumeStatusParameter { get; internal set; }

        /// <summary>Gets the Level LRV <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel LevelLrvParameter { get; internal set; }

        /// <summary>Gets the Level URV <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel LevelUrvParameter { get; internal set; }

        /// <summary>Gets the Ullage LRV <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel UllageLrvParameter { get; internal set; }

        /// <summary>Gets the Ullage URV <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel UllageUrvParameter { get; internal set; }

        /// <summary>Gets the HLA State <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel HlaInfoStateParameter { get; internal set; }

        /// <summary>Gets the HLA Status <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel HlaInfoStatusParameter { get; internal set; }

        /// <summary>Gets the Antenna Type <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel AntennaTypeParameter
        {
            get
            {
                return this.antennaTypeParameter;
            }

            internal set
            {
                this.antennaTypeParameter = value;
                // Null is allowed. No antenna updates then come from this parameter.
                if (this.antennaTypeParameter != null)
                {
                    this.antennaTypeParameter.PropertyChanged += this.AntennaTypeChanged;
                }
            }
        }

        /// <summary>Gets the Antenna Extension Length <see cref="IParameterViewModel"/> (null if the device has none).</summary>
        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get
            {
                return this.antennaExtensionLengthParameter;
            }

            internal set
            {
                this.antennaExtensionLengthParameter = value;
                // Null when the device has no extension length. The antenna type is then worked
                // out without it.
                if (this.antennaExtensionLengthParameter != null)
                {
                    this.antennaExtensionLengthParameter.PropertyChanged += this.AntennaExtensionChanged;
                }
            }
        }

        /// <summary>Gets the Bottom Offset <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel BottomOffsetParameter { get; internal set; }

        /// <summary>Gets the Tank Bottom Shape <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TankBottomShapeParameter { get; internal set; }

        /// <summary>Gets the Bottom Shape Height <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel BottomShapeHeightParameter { get; internal set; }

        /// <summary>Gets the Mounting Type <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel MountingTypeParameter { get; internal set; }

        /// <summary>Gets the Product Type <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel ProductTypeParameter { get; internal set; }

        /// <summary>Gets the Reference Height <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel ReferenceHeightParameter { get; internal set; }

        /// <summary>Gets the Tank Shape Height <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TankShapeHeightParameter { get; internal set; }

        /// <summary>Gets the Top Shape Height <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TopShapeHeightParameter { get; internal set; }

        /// <summary>Gets the Tank Top Shape <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TankTopShapeParameter { get; internal set; }

        /// <summary>Gets the Tank End Shape <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TankEndShapeParameter { get; internal set; }

        /// <summary>Gets the End Shape Length <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel EndShapeLengthParameter { get; internal set; }

        /// <summary>Gets the Tank Shape <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TankShapeParameter { get; internal set; }

        /// <summary>Gets the Tank Shape Width <see cref="IParameterViewModel"/>.</summary>
        public IParameterViewModel TankShapeWidthParameter { get; internal set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Subscribes the monitored values (variables, current, HLA state and status) and loads the page.
        /// </summary>
        public override void Load()
        {
            // Subscribes only once. A page loaded again keeps its first subscription.
            if (!this.Subscriptions.Any())
            {
                // Parameters the builder left null, or with no device parameter, are left out of
                // the subscription.
                List<string> subscribedParameters = new List<IParameterViewModel>
                {
                    this.LevelValueParameter,
                    this.LevelStatusParameter,
                    this.UllageValueParameter,
                    this.UllageStatusParameter,
                    this.VolumeValueParameter,
                    this.VolumeStatusParameter,
                    this.ScaledVariableValueParameter,
                    this.ScaledVariableStatusParameter,
                    this.UserDefVariableValueParameter,
                    this.UserDefVariableStatusParameter,
                    this.PvPercOfRangeValueParameter,
                    this.PvPercOfRangeStatusParameter,
                    this.CurrentValueParameter,
                    this.CurrentStatusParameter,
                    this.SmartEchoLevelParameter,
                    this.HlaInfoStateParameter,
                    this.HlaInfoStatusParameter
                }
                .Where(parameter => parameter != null && parameter.DeviceParameter != null)
                .Select(parameter => parameter.DeviceParameter.Info.Name)
                .ToList();

                SubscriptionId subscriptionId = this.UipTools.Device.CreateSubscription(
                    subscribedParameters,
                    5000,
                    SubscriptionMode.AllImmediate,
                    null);

                // Kept in Subscriptions, which also keeps later loads from subscribing again.
                this.Subscriptions.Add(subscriptionId);
            }

            base.Load();
        }

        /// <summary>
        /// Takes the device out of the Smart Echo mode before the page is left.
        /// </summary>
        /// <returns>'True' if the page may be left.</returns>
        public override bool CheckNavigateOutConfirmation()
        {
            // While the test runs, leaving waits for the stop on the calling thread. The wait can
            // run up to the 60 s state timeout plus one poll.
            if (this.IsSmartEchoModeActive)
            {
                // If another operation holds the communication, leaving is refused rather than
                // waited for.
                if (!this.LockCommunication())
                {
                    return false;
                }

                try
                {
                    // Shown here because StopSmartEchoLevelTest only changes the progress text.
                    this.UipTools.Dialog.Progress.Show();
                    this.StopSmartEchoLevelTest();
                }
                finally
                {
                    this.UnlockCommunication();
                }

                // Leaving is allowed only if the stop took the device out of the mode. A failed
                // stop keeps the user on the page.
                return !this.IsSmartEchoModeActive;
            }

            return base.CheckNavigateOutConfirmation();
        }

        /// <summary>
        /// Refreshes the values callback.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Page state is updated before the base callback.
            this.UpdatePageState();
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Forces the refresh values callback.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.UpdatePageState();
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Releases the handlers of the parameters.
        /// </summary>
        /// <param name="disposing">'True' when called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            // The base is disposed first. The disposed flag makes the handlers below be released
            // only once.
            base.Dispose(disposing);

            if (!this.disposed)
            {
                if (this.smartEchoLevelParameter != null)
                {
                    this.smartEchoLevelParameter.PropertyChanged -= this.SmartEchoLevelChanged;
                }

                if (this.antennaTypeParameter != null)
                {
                    this.antennaTypeParameter.PropertyChanged -= this.AntennaTypeChanged;
                }

                if (this.antennaExtensionLengthParameter != null)
                {
                    this.antennaExtensionLengthParameter.PropertyChanged -= this.AntennaExtensionChanged;
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Starts the Smart Echo level test after the user has accepted that the output of the device changes.
        /// </summary>
        /// <param name="str">Parameter</param>
        private void StartSmartEchoLevelTestExecute(string str)
        {
            // Refused while the PV status shows the simulation bit. This is checked before any
            // confirmation is asked.
            if (this.IsSimulationModeActive())
            {
                this.UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_DeviceIsInSimulationMode"),
                    ResourceManager.FindString("STR_SmartEchoLevelTestNotAvailableInSimulationMode"),
                    string.Empty,
                    MessageButtonPreset.Ok,
                    MessageIcon.Error);
                return;
            }

            MessageResult result = this.UipTools.Dialog.Message.ShowModal(
                ResourceManager.FindString("STR_StartingSmartEchoTestChangeDeviceOutput"),
                ResourceManager.FindString("STR_SmartEchoTestWarningMessage"),
                string.Empty,
                MessageButtonPreset.OkCancel,
                MessageIcon.Warning);

            // Cancel, or a lock already held by another operation, ends here with nothing sent.
            if (result != MessageResult.Ok || !this.LockCommunication())
            {
                return;
            }

            // The level is taken on the UI thread before the work item runs, so later edits do not
            // change the test. The cast to float may round it.
            float level = (float)this.SmartEchoLevel;
            this.UipTools.Dialog.Progress.Show();

            // Runs on a pool thread because the start polls the device for up to 60 s. The lock is
            // released in finally, even on an exception.
            ThreadPool.QueueUserWorkItem(
                delegate
                {
                    try
                    {
                        this.StartSmartEchoLevelTest(level);
                    }
                    finally
                    {
                        this.UnlockCommunication();
                    }
                });
        }

        /// <summary>
        /// Determines whether the test can start.
        /// </summary>
        /// <param name="param">Parameter</param>
        /// <returns>True if no test runs and the device is not write protected.</returns>
        private bool StartSmartEchoLevelTestCanExecute(object param)
        {
            // Also false while the communication is busy, so a second start cannot be issued
            // during a running one.
            return !this.IsSmartEchoModeActive && !this.IsCommunicationBusy && !this.UipTools.Device.Options.IsWriteProtected;
        }

        /// <summary>
        /// Stops the Smart Echo level test.
        /// </summary>
        /// <param name="str">Parameter</param>
        private void StopSmartEchoLevelTestExecute(string str)
        {
            if (!this.LockCommunication())
            {
                return;
            }

            this.UipTools.Dialog.Progress.Show();

            ThreadPool.QueueUserWorkItem(
                delegate
                {
                    try
                    {
                        this.StopSmartEchoLevelTest();
                    }
                    finally
                    {
                        this.UnlockCommunication();
                    }
                });
        }

        /// <summary>
        /// Determines whether the test can be stopped.
        /// </summary>
        /// <param name="param">Parameter</param>
        /// <returns>True if a test runs.</returns>
        private bool StopSmartEchoLevelTestCanExecute(object param)
        {
            // Stopping is allowed only while the mode is active and no other operation holds the
            // communication.
            return this.IsSmartEchoModeActive && !this.IsCommunicationBusy;
        }

        /// <summary>
        /// Sends the start command and waits until the device has locked on the Smart Echo (runs off the UI thread).
        /// </summary>
        /// <param name="level">The level at which the Smart Echo is looked for.</param>
        private void StartSmartEchoLevelTest(float level)
        {
            // The level is sent as the raw bits of a 32-bit float in the first argument. The
            // second argument is 0.
            RegistersData32 registersData = new RegistersData32();
            registersData.PutFloat(level);

            Solmera65kCommandResult commandResult = this.UipTools.Device.Send65kCommand(
                StartTestCommandNumber,
                registersData.GetUInt32(0),
                0U,
                QueuePriority.High);

            // On a failed command the HLA status is read. A known reason there is shown instead of
            // the command status.
            if (commandResult.Status != Solmera65kCommandStatus.Success)
            {
                uint hlaStatus;
                if (this.TryReadHlaStatus(out hlaStatus) && this.FindHlaStatusResource(hlaStatus) != null)
                {
                    // Returns without polling, because the device did not take the command.
                    this.ShowHlaStatusError("STR_SmartEchoLevelTestFailedMsg", hlaStatus);
                    return;
                }

                string details = string.Format(
                    ResourceManager.FindString("STR_ErrorTestingSmartEchoLevelDetailedMsg"),
                    commandResult.Status,
                    commandResult.DetailedStatus);
                this.ShowError("STR_SmartEchoLevelTestFailedMsg", GetCommandErrorResource(commandResult.Status), details);
                return;
            }

            // Inactive and stopping also end the wait, as failures, so a rejected start does not
            // wait the full 60 s.
            ReadResult stateResult = this.WaitForHlaState(
                state => state == this.StateHlaLockedOn || state == this.StateHlaInactive || state == this.StateHlaStopping);

            // Only a successful read of the locked-on state counts. A timed-out or failed last
            // read is shown as an error.
            if (stateResult != null && stateResult.Status == ReadStatus.Success && Convert.ToUInt32(stateResult.Value) == this.StateHlaLockedOn)
            {
                this.IsSmartEchoModeActive = true;
                // Read at once, so the page shows the values of the Smart Echo mode without
                // waiting for the next subscription update.
                this.UipTools.Device.ReadParameters(this.GetVariableParameterNames(), QueuePriority.High);
                this.UipTools.Dialog.Progress.Hide();
                // This runs on a pool thread, so the page state is updated on the UI thread.
                this.DispatchToUi(this.UpdatePageState);
            }
            else
            {
                this.ShowStateError("STR_SmartEchoLevelTestFailedMsg", stateResult);
            }
        }

        /// <summary>
        /// Sends the stop command and waits until the device has left the Smart Echo mode.
        /// </summary>
        private void StopSmartEchoLevelTest()
        {
            // Called from a pool thread, and also from the calling thread when the page is left.
            this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_StoppingSmartEchoLevelTest"));

            Solmera65kCommandResult commandResult = this.UipTools.Device.Send65kCommand(StopTestCommandNumber, 0U, 0U, QueuePriority.High);

            if (commandResult.Status != Solmera65kCommandStatus.Success)
            {
                string details = string.Format(
                    ResourceManager.FindString("STR_ErrorTestingSmartEchoLevelDetailedMsg"),
                    commandResult.Status,
                    commandResult.DetailedStatus);
                this.ShowError("STR_StopSmartEchoLevelTestFailedMsg", GetCommandErrorResource(commandResult.Status), details);
                return;
            }

            // Only the inactive state ends the wait early.
            ReadResult stateResult = this.WaitForHlaState(state => state == this.StateHlaInactive);

            if (stateResult != null && stateResult.Status == ReadStatus.Success && Convert.ToUInt32(stateResult.Value) == this.StateHlaInactive)
            {
                // Cleared only on success. After a failed stop the mode stays active, so the page
                // cannot be left.
                this.IsSmartEchoModeActive = false;
                this.UipTools.Device.ReadParameters(this.GetVariableParameterNames(), QueuePriority.High);
                this.UipTools.Dialog.Progress.UpdateText(string.Empty);
                this.UipTools.Dialog.Progress.Hide();
                this.DispatchToUi(this.UpdatePageState);
            }
            else
            {
                this.ShowStateError("STR_StopSmartEchoLevelTestFailedMsg", stateResult);
            }
        }

        /// <summary>
        /// Reads the HLA state until it is one the caller waits for, or until the time is up.
        /// The states <see cref="StateHlaStarting"/>, <see cref="StateHlaExpecting"/> and <see cref="StateHlaStopping"/>
        /// are the passing ones of a starting or stopping test.
        /// </summary>
        /// <param name="isFinalState">Whether a state is one the caller waits for.</param>
        /// <returns>The last read of the HLA state.</returns>
        private ReadResult WaitForHlaState(Func<uint, bool> isFinalState)
        {
            // Throws if the HLA state parameter or its device parameter is null. Unlike the status
            // read, this has no null check.
            List<string> stateParameter = new List<string> { this.HlaInfoStateParameter.DeviceParameter.Info.Name };
            DateTime start = DateTime.Now;
            ReadResult readResult;

            do
            {
                // Waits before each read, so even a state that is already final costs one second.
                Thread.Sleep(StatePollInterval);
                // One name is asked for, so the single result is at index 0. A failed read does
                // not end the wait, and the next poll tries again.
                readResult = this.UipTools.Device.ReadParameters(stateParameter, QueuePriority.High)[0];

                if (readResult.Status == ReadStatus.Success)
                {
                    uint state = Convert.ToUInt32(readResult.Value);
                    // Each successful read is published, so the page shows the passing states
                    // while waiting.
                    this.HlaState = state;

                    if (isFinalState(state))
                    {
                        return readResult;
                    }
                }
            }
            while (DateTime.Now - start < StateChangeTimeout);

            // Time is up. The last read is returned whatever its state or status, and the callers
            // check it again. With a 1 s poll and 60 s timeout this is about 60 reads.
            return readResult;
        }

        /// <summary>
        /// Shows why the HLA state did not become the expected one: the HLA status if it names a reason,
        /// otherwise the state read.
        /// </summary>
        /// <param name="titleResource">Title string id.</param>
        /// <param name="stateResult">The last read of the HLA state.</param>
        private void ShowStateError(string titleResource, ReadResult stateResult)
        {
            uint hlaStatus;
            // A known reason in the HLA status is shown in place of the bare state.
            if (this.TryReadHlaStatus(out hlaStatus) && this.FindHlaStatusResource(hlaStatus) != null)
            {
                this.ShowHlaStatusError(titleResource, hlaStatus);
                return;
            }

            // The details show the state value when it was read, else the read status, or nothing
            // when there is no result at all.
            object state = stateResult != null && stateResult.Status == ReadStatus.Success ? stateResult.Value : (object)stateResult?.Status;
            string details = string.Format(ResourceManager.FindString("STR_ErrorTestingSmartEchoLevelMsg"), state);
            this.ShowError(titleResource, "STR_CheckDeviceAndTryAgainMsg", details);
        }

        /// <summary>
        /// Shows the reason named by the HLA status.
        /// </summary>
        /// <param name="titleResource">Title string id.</param>
        /// <param name="hlaStatus">The HLA status read.</param>
        private void ShowHlaStatusError(string titleResource, uint hlaStatus)
        {
            string details = string.Format(ResourceManager.FindString("STR_ErrorTestingSmartEchoLevelMsg"), hlaStatus);
            // Falls back to the device hint only if the status names no known reason.
            this.ShowError(titleResource, this.FindHlaStatusResource(hlaStatus) ?? "STR_CheckDeviceAndTryAgainMsg", details);
        }

        /// <summary>
        /// Finds the string id of the first reason the HLA status names.
        /// </summary>
        /// <param name="hlaStatus">The HLA status read.</param>
        /// <returns>The string id, or null if the status names no known reason.</returns>
        private string FindHlaStatusResource(uint hlaStatus)
        {
            // The order is the priority: the first matching reason is shown. Smart Echo not found
            // yields to any other reason set with it.
            var reasons = new List<KeyValuePair<uint, string>>
            {
                new KeyValuePair<uint, string>(this.EchoOutsideTankGeometryStatus, "STR_EchoOutsideTankGeometry"),
                new KeyValuePair<uint, string>(this.EchoAmplitudeBelowThresholdStatus, "STR_EchoAmplitudeBelowThreshold"),
                new KeyValuePair<uint, string>(this.SurfaceTooCloseToSmartEchoStatus, "STR_SurfaceTooCloseToSmartEcho"),
                new KeyValuePair<uint, string>(this.LevelRateTooHighStatus, "STR_LevelRateTooHigh"),
                new KeyValuePair<uint, string>(this.StrongInterferencePresentStatus, "STR_StrongInterferencePresent"),
                new KeyValuePair<uint, string>(this.SmartEchoNotFoundStatus, "STR_SmartEchoNotFound")
            };

            foreach (KeyValuePair<uint, string> reason in reasons)
            {
                // A key of 0, one not set by the builder, is skipped, as it would match every
                // status. All bits of a key must be set.
                if (reason.Key != 0 && (hlaStatus & reason.Key) == reason.Key)
                {
                    return reason.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the HLA status from the device.
        /// </summary>
        /// <param name="hlaStatus">The status read.</param>
        /// <returns>True if it could be read.</returns>
        private bool TryReadHlaStatus(out uint hlaStatus)
        {
            hlaStatus = 0;
            // Returns false without a read if the status parameter is missing.
            if (this.HlaInfoStatusParameter == null || this.HlaInfoStatusParameter.DeviceParameter == null)
            {
                return false;
            }

            var parameters = new List<string> { this.HlaInfoStatusParameter.DeviceParameter.Info.Name };
            // One name is asked for, so the single result is at index 0.
            ReadResult readResult = this.UipTools.Device.ReadParameters(parameters, QueuePriority.High)[0];

            if (readResult.Status == ReadStatus.Success)
            {
                hlaStatus = Convert.ToUInt32(readResult.Value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether the status of the variable assigned to the PV shows the simulation mode.
        /// </summary>
        /// <returns>True if the device is in the simulation mode.</returns>
        private bool IsSimulationModeActive()
        {
            uint pvStatus;
            // A zero SimulationStatusBit turns the check off. Otherwise any status would pass,
            // since x & 0 == 0.
            return this.TryGetPvStatus(out pvStatus) && (pvStatus & this.SimulationStatusBit) == this.SimulationStatusBit && this.SimulationStatusBit != 0;
        }

        /// <summary>
        /// Gets the status of the variable assigned to the PV.
        /// </summary>
        /// <param name="pvStatus">The status.</param>
        /// <returns>True if the PV has a status of the status map and it could be parsed.</returns>
        private bool TryGetPvStatus(out uint pvStatus)
        {
            pvStatus = 0;
            uint pvAssignment;
            string statusParameterName;

            // Any missing piece gives false with status 0: the parameter, the map, a numeric
            // assignment or a map entry for it.
            if (this.PVAssignmentParameter == null || this.VariableMappingStatusMap == null ||
                !uint.TryParse(this.PVAssignmentParameter.DisplayValue, out pvAssignment) ||
                !this.VariableMappingStatusMap.TryGetValue(pvAssignment, out statusParameterName))
            {
                return false;
            }

            // The status comes from the page's parameter values, not from a fresh device read.
            IParameterViewModel statusParameter = this.Parameters[statusParameterName];
            return statusParameter != null && uint.TryParse(statusParameter.DisplayValue, out pvStatus);
        }

        /// <summary>
        /// Gets the names of the variables, current and HLA values that the test changes.
        /// </summary>
        /// <returns>The parameter names.</returns>
        private List<string> GetVariableParameterNames()
        {
            // Volume, scaled and user variables are not re-read after a start or stop.
            return new List<IParameterViewModel>
            {
                this.LevelValueParameter,
                this.LevelStatusParameter,
                this.UllageValueParameter,
                this.UllageStatusParameter,
                this.PvPercOfRangeValueParameter,
                this.PvPercOfRangeStatusParameter,
                this.CurrentValueParameter,
                this.CurrentStatusParameter,
                this.HlaInfoStateParameter,
                this.HlaInfoStatusParameter
            }
            .Where(parameter => parameter != null && parameter.DeviceParameter != null)
            .Select(parameter => parameter.DeviceParameter.Info.Name)
            .ToList();
        }

        /// <summary>
        /// Updates the variables, the range, the HLA state and the simulation state from the parameters.
        /// </summary>
        private void UpdatePageState()
        {
            // Dispatched updates can arrive after Dispose. The flag stops them here.
            if (this.disposed)
            {
                return;
            }

            if (this.MappingProvider != null)
            {
                this.MappingProvider.UpdateVariableData(this.Parameters);
            }

            this.UpdatePvRangeInfo();

            uint state;
            if (this.HlaInfoStateParameter != null && uint.TryParse(this.HlaInfoStateParameter.DisplayValue, out state))
            {
                this.HlaState = state;
                // While a start or stop holds the communication, the mode flag is left to that
                // operation, so a subscription value read mid-change cannot flip it.
                if (!this.IsCommunicationBusy)
                {
                    this.IsSmartEchoModeActive = state == this.StateHlaLockedOn;
                }
            }

            uint pvStatus;
            // A zero success value never reports completion. Otherwise all its bits must be set in
            // the PV status.
            this.IsSimulationComplete = this.SimulationSuccessValue != 0 &&
                this.TryGetPvStatus(out pvStatus) &&
                (pvStatus & this.SimulationSuccessValue) == this.SimulationSuccessValue;

            // Set on the first update, so the tank is not drawn before any values are read.
            this.TankControlRenderEnabled = true;
        }

        /// <summary>
        /// Updates <see cref="IsPvDistance"/>, <see cref="Range0"/> and <see cref="Range100"/>.
        /// </summary>
        private void UpdatePvRangeInfo()
        {
            int pvAssignmentValue;
            // A distance PV (assignment 1) takes the ullage range. Any other or unreadable
            // assignment takes the level range.
            this.IsPvDistance = this.PVAssignmentParameter != null &&
                int.TryParse(this.PVAssignmentParameter.DisplayValue, out pvAssignmentValue) &&
                pvAssignmentValue == DistanceAssignmentValue;

            IParameterViewModel lrvSource = this.IsPvDistance ? this.UllageLrvParameter : this.LevelLrvParameter;
            IParameterViewModel urvSource = this.IsPvDistance ? this.UllageUrvParameter : this.LevelUrvParameter;

            object lrv = lrvSource?.ValidatedDisplayValueConverted;
            object urv = urvSource?.ValidatedDisplayValueConverted;

            // Only float values are used. Anything else, e.g. an unread or invalid value, gives 0,
            // so LRV 0.5 with an unread URV gives a range of 0.5 to 0.
            this.Range0 = lrv is float ? (float)lrv : 0;
            this.Range100 = urv is float ? (float)urv : 0;
        }

        /// <summary>
        /// Follows the Smart Echo level of the device while no test runs.
        /// </summary>
        private void SmartEchoLevelChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the display value or its text is followed.
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValueText) ||
                e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                object level = this.SmartEchoLevelParameter.ValidatedDisplayValueConverted;
                // While the test runs, the level the test started with stays shown and is not
                // overwritten by the device value.
                if (!this.IsSmartEchoModeActive && level is float)
                {
                    this.SmartEchoLevel = (float)level;
                }
            }
        }

        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change except DisplayValueText works out the antenna and seal type
            // again.
            if (e.PropertyName != nameof(IParameterViewModel.DisplayValueText))
            {
                this.UpdateAntennaType();
            }
        }

        private void AntennaExtensionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change except ValidatedDisplayValueConverted works out the antenna
            // and seal type again.
            if (e.PropertyName != nameof(IParameterViewModel.ValidatedDisplayValueConverted))
            {
                this.UpdateAntennaType();
            }
        }

        private void UpdateAntennaType()
        {
            // Skipped after Dispose and while no provider is set. AntennaTypeParameter must be set
            // whenever the provider is, as it is not checked for null.
            if (!this.disposed && this.DeviceControlInformationProvider != null)
            {
                this.AntennaType = this.DeviceControlInformationProvider.ProvideAntennaType(
                    this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
                this.SealType = this.DeviceControlInformationProvider.ProvideSealType(
                    this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            }
        }

        /// <summary>
        /// Gets the hint for a failed Solmera 65k command.
        /// </summary>
        /// <param name="status">The status of the command.</param>
        /// <returns>The string id of the hint.</returns>
        private static string GetCommandErrorResource(Solmera65kCommandStatus status)
        {
            // Unspecified error and failure ask the user to check the device. Every other status
            // asks to check the connection.
            return status == Solmera65kCommandStatus.UnspecifiedError || status == Solmera65kCommandStatus.Failure
                ? "STR_CheckDeviceAndTryAgainMsg"
                : "STR_CheckConnectionAndTryAgainMsg";
        }

        /// <summary>
        /// Displays an error dialog.
        /// </summary>
        /// <param name="titleResource">Title string id</param>
        /// <param name="errorResource">Main message string id.</param>
        /// <param name="details">Details message.</param>
        private void ShowError(string titleResource, string errorResource, string details)
        {
            // Every error path closes the progress here before showing the modal message.
            this.UipTools.Dialog.Progress.Hide();
            this.UipTools.Dialog.Message.ShowModal(
                ResourceManager.FindString(titleResource),
                ResourceManager.FindString(errorResource),
                details,
                MessageButtonPreset.Ok,
                MessageIcon.Error);
        }

        #endregion Methods
    }
}
