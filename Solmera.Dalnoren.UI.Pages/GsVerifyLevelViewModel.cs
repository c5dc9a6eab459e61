namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Dialog;
    using Solmera.Dalnoren.UI.Controls.Tank;

    /// <summary>
    /// Three-step wizard page. Step 0 asks whether the shown level is correct. Step 1 asks whether
    /// product is in the stillpipe. Step 2 takes the real level and sends the adjust command.
    /// Derived pages provide the PV range.
    /// </summary>
    public abstract class GsVerifyLevelViewModel : WizardPageBase
    {
        /// <summary>
        /// Backing property. Do not use outside of properties.
        /// </summary>
        string pageHeader = string.Empty;

        /// <summary>
        /// Backing property. Do not use outside of properties.
        /// </summary>
        string pageQuestion = string.Empty;

        DispatcherTimer timer;// used to move to next page
        DispatcherTimer echoesTimer;
        int step;
        int selectedOptionLevelCorrect;
        int selectedOptionProductInTank;
        bool command65KDone;
        bool isPvDistance;
        double range0;
        double range100;
        uint surfaceSignalStrength;
        double surfaceValue;
        bool tankControlRenderEnabled;
        bool disposed;
        Task<OperationResult> updateEchoesListTask;
        IParameterViewModel actualLevelParameter;
        IParameterViewModel adjustedLevelParameter;
        string levelStatusParameterName;
        ParameterStatusState levelStatus;
        IParameterViewModel levelValueParameter;
        string levelParameterName;
        IEnumerable<EchoParameters> echoParameterNames;
        IParameterViewModel antennaTypeParameter;
        IParameterViewModel antennaExtensionLengthParameter;
        DeviceControlAntennaType antennaType;
        DeviceControlSealType sealType;

        /// <summary>
        /// Initializes a new instance of the <see cref="GsVerifyLevelViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">UIP tools.</param>
        /// <param name="parentPage">Parent page.</param>
        /// <param name="isOptional">If true, adds a skip button.</param>
        protected GsVerifyLevelViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional) : base(uipTools, parentPage, isOptional)
        {
            this.Label.Reference = "STR_VerifyLevel";
            // Matches steps 0, 1 and 2 handled throughout the page.
            this.StepCount = 3;

            this.Parameters.AddParameter("ActualLevel");
            this.Parameters.AddParameter("AdjustedLevel");

            this.actualLevelParameter = this.Parameters["ActualLevel"];
            this.adjustedLevelParameter = this.Parameters["AdjustedLevel"];

            List<SelectableButtonEntry> buttonEntries = new List<SelectableButtonEntry>();

            string icon = ResourceManager.FindString("IMG_IconGreenCheckmark");

            // Value 0 means Yes and 1 means No. The selected-option fields and the step-1 buttons
            // use the same values.
            buttonEntries.Add(new SelectableButtonEntry("STR_VerifyLevelYes", 0, icon));

            icon = ResourceManager.FindString("IMG_IconRedCross");
            buttonEntries.Add(new SelectableButtonEntry("STR_VerifyLevelNo", 1, icon));

            this.Buttons = new SelectableButtonsGroup(buttonEntries);
            this.SelectButton = new RelayCommand<int>(this.ExecuteSelectButton);

            this.ButtonsVisibility = Visibility.Visible;
            this.selectedOptionLevelCorrect = 0;
            this.selectedOptionProductInTank = 0;
            this.Step = 0;
            this.command65KDone = false;
            this.UpdatePageHeader();
            this.UpdatePageQuestion();

            UserInterfaceDispatcher.DispatchAction(() =>
            {
                // The timers need to be created and used from the UI Dispatcher. Otherwise they
                // throw an "The calling thread cannot access this object because a different
                // thread owns it." exception when the timer is provided to this voewmodel on a
                // background thread in the unit tests.
                this.echoesTimer = new DispatcherTimer();
                // Echoes are re-read once a minute. Between Load and the first tick, the only echo
                // read is the synchronous one in ForceRefreshValuesCallback.
                this.echoesTimer.Interval = TimeSpan.FromMilliseconds(60000);
                this.echoesTimer.Tick += this.OnEchoesTimer;

                this.timer = new DispatcherTimer();
                // One second after a button is picked, OnTimer advances the wizard, so a selection
                // acts as Yes/No plus Next.
                this.timer.Interval = TimeSpan.FromMilliseconds(1000);
                this.timer.Tick += this.OnTimer;
            });
        }

        /// <summary>
        /// Gets the name of the type (calibration or adjustment) of the page.
        /// </summary>
        public override string Name => "VerifyLevel";

        public DeviceControlAntennaType AntennaType
        {
            get => this.antennaType;
            set => this.Set(nameof(this.AntennaType), ref this.antennaType, value);
        }

        public DeviceControlSealType SealType
        {
            get => this.sealType;

            set => this.Set(nameof(this.SealType), ref this.sealType, value);
        }

        public DeviceControlTransmitterHeadType TransmitterHeadType { get; set; }

        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; set; }        

        /// <summary>
        /// Gets a tag indicating if this page should display PV distance or Level
        /// </summary>
        public bool IsPvDistance
        {
            get => this.isPvDistance;
            protected set => this.Set(nameof(this.IsPvDistance), ref this.isPvDistance, value);
        }

        /// <summary>
        /// Gets the upper scale value for level/distance display
        /// </summary>
        public double Range0
        {
            get => this.range0;
            protected set => this.Set(nameof(this.Range0), ref this.range0, value);
        }

        /// <summary>
        /// Gets the lower scale value for level/distance display
        /// </summary>
        public double Range100
        {
            get => this.range100;
            protected set => this.Set(nameof(this.Range100), ref this.range100, value);
        }

        /// <summary>
        /// Gets or sets a valkue indicating if the tank control should render.
        /// </summary>
        public bool TankControlRenderEnabled
        {
            get => this.tankControlRenderEnabled;

            private set => this.Set(nameof(this.TankControlRenderEnabled), ref this.tankControlRenderEnabled, value);
        }

        /// <summary>
        /// Gets the TankViewMode. This is used to determine which image will be displayed on
        /// the Tank control.
        /// </summary>
        public TankViewPresetsType TankViewMode
        {
            get
            {
                if (this.step == 2)
                {
                    return TankViewPresetsType.ValidateLevelOffsetInStillpipe;
                }
                else
                {
                    return TankViewPresetsType.ValidateLevelInStillpipe;
                }
            }
        }

        /// <summary>
        /// Gets the list of echoes to display on the tank.
        /// Each entry is a double array with 2 values:
        /// - level
        /// - amplitude
        /// </summary>
        public List<double[]> TankEchoes
        {
            get
            {
                // Five is only the initial capacity; the list grows if more echo parameters are
                // configured.
                const int MaxEchoCount = 5;

                List<double[]> echoes = new List<double[]>(MaxEchoCount);

                foreach (EchoParameters echoParameter in this.EchoParameterNames)
                {
                    double[] echo = new double[2];

                    // We don't want to show which echo is being used, so we don't add echoes with
                    // a value of 100
                    if (int.TryParse(this.Parameters[echoParameter.EchoId].DisplayValue, out int echoId) && echoId != 100 && double.TryParse(this.Parameters[echoParameter.EchoLevel].DisplayValue, out echo[0]) && double.TryParse(this.Parameters[echoParameter.EchoAmplitude].DisplayValue, out echo[1]) && echo[1] > 0.0001)
                    {
                        echoes.Add(echo);
                    }
                }

                return echoes;
            }
        }

        /// <summary>
        /// Gets the list of echoes to display on the tank converted into meters.
        /// Each entry is a double array with 2 values:
        /// - level
        /// - amplitude
        /// </summary>
        public List<double[]> TankEchoesInMeters
        {
            get
            {
                const int MaxEchoCount = 5;

                List<double[]> echoes = new List<double[]>(MaxEchoCount);

                foreach (EchoParameters echoParameter in this.EchoParameterNames)
                {
                    double[] echo = new double[2];

                    // We don't want to show which echo is being used, so we don't add echoes with
                    // a value of 100
                    if (int.TryParse(this.Parameters[echoParameter.EchoId].DisplayValue, out int echoId) && echoId != 100)
                    {
                        try
                        {
                            // The level comes from the raw device value rather than the display
                            // text, so it does not depend on the display unit. It passes through
                            // float to match the precision used when the adjust value is compared.
                            // An exception while reading it drops only that echo.
                            echo[0] = (float)this.Parameters[echoParameter.EchoLevel].DeviceParameter.Value.DeviceValue;
                            if (double.TryParse(this.Parameters[echoParameter.EchoAmplitude].DisplayValue, out echo[1]) && echo[1] > 0.0001)
                            {
                                echoes.Add(echo);
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                return echoes;
            }
        }

        /// <summary>
        /// Gets a value indicating if the level control should be enabled.
        /// </summary>
        public bool IsLevelEnabled => this.step != 2;

        /// <summary>
        /// Gets a value indicating if the adjusted level value control should be enabled.
        /// </summary>
        public bool IsAdjustedLevelEnabled => this.step == 2;

        /// <summary>
        /// Gets or sets the actual level value parameter
        /// </summary>
        public IParameterViewModel ActualLevelParameter
        {
            get => this.actualLevelParameter;

            set => this.Set(nameof(this.ActualLevelParameter), ref this.actualLevelParameter, value);
        }

        /// <summary>
        /// Gets or sets the adjusted level value parameter
        /// </summary>
        public IParameterViewModel AdjustedLevelParameter
        {
            get => this.adjustedLevelParameter;

            set => this.Set(nameof(this.AdjustedLevelParameter), ref this.adjustedLevelParameter, value);
        }

        /// <summary>
        /// Gets the reference height parameter
        /// </summary>
        public IParameterViewModel ReferenceHeightParameter { get; internal set; }

        /// <summary>
        /// Gets the tank shape parameter
        /// </summary>
        public IParameterViewModel TankShapeParameter { get; internal set; }

        /// <summary>
        /// Gets the tank bottom shape parameter
        /// </summary>
        public IParameterViewModel TankBottomShapeParameter { get; internal set; }

        /// <summary>
        /// Gets the tank top shape parameter
        /// </summary>
        public IParameterViewModel TankTopShapeParameter { get; internal set; }

        /// <summary>
        /// Gets the tank end shape parameter
        /// </summary>
        public IParameterViewModel TankEndShapeParameter { get; internal set; }

        /// <summary>
        /// Gets the mounting type parameter
        /// </summary>
        public IParameterViewModel MountingTypeParameter { get; internal set; }

        /// <summary>
        /// Gets the tank shape height parameter
        /// </summary>
        public IParameterViewModel TankShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Gets the bottom offset parameter
        /// </summary>
        public IParameterViewModel BottomOffsetParameter { get; internal set; }

        /// <summary>
        /// Gets the top shape height parameter
        /// </summary>
        public IParameterViewModel TopShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Gets the bottom shape height parameter
        /// </summary>
        public IParameterViewModel BottomShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Gets the tank shape width parameter
        /// </summary>
        public IParameterViewModel TankShapeWidthParameter { get; internal set; }

        /// <summary>
        /// Gets the end shape length parameter
        /// </summary>
        public IParameterViewModel EndShapeLengthParameter { get; internal set; }

        /// <summary>
        /// Gets the product type parameter
        /// </summary>
        public IParameterViewModel ProductTypeParameter { get; internal set; }

        /// <summary>
        /// Gets the antenna type parameter
        /// </summary>
        public IParameterViewModel AntennaTypeParameter
        {
            get => this.antennaTypeParameter;

            internal set
            {
                this.antennaTypeParameter = value;

                if (this.antennaTypeParameter != null)
                {
                    this.antennaTypeParameter.PropertyChanged += this.AntennaTypeChanged;
                }
            }
        }

        /// <summary>
        /// Gets the antenna extension parameter
        /// </summary>
        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get => this.antennaExtensionLengthParameter;

            internal set
            {
                this.antennaExtensionLengthParameter = value;

                if (this.antennaExtensionLengthParameter != null)
                {
                    this.antennaExtensionLengthParameter.PropertyChanged += this.AntennaExtensionChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the level value parameter
        /// </summary>
        public IParameterViewModel LevelValueParameter
        {
            get => this.levelValueParameter;

            private set
            {
                if (value != this.LevelValueParameter)
                {
                    this.levelValueParameter = value;
                    this.LevelValueParameter.PropertyChanged += this.DeviceLevelChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets AdjustedLevelValue
        /// </summary>
        public double AdjustedLevelValue
        {
            // Values round-trip through float, so reading back may differ slightly from what was
            // set. Example: 0.1 reads back as 0.100000001490116.
            get => (float)this.adjustedLevelParameter.DeviceValue;

            set
            {
                this.adjustedLevelParameter.DeviceParameter.Value.SetDeviceValue((float)value);
                this.RaisePropertyChanged(nameof(this.AdjustedLevelValue));
            }
        }

        /// <summary>
        /// Gets or sets the surface value
        /// </summary>
        public double SurfaceValue
        {
            get => this.surfaceValue;

            set
            {
                this.surfaceValue = value;
                this.RaisePropertyChanged(nameof(this.SurfaceValue));
                this.RaisePropertyChanged(nameof(this.SurfaceValueString));
            }
        }

        /// <summary>
        /// Gets or sets the surface signal strength
        /// </summary>
        public uint SurfaceSignalStrength
        {
            get => this.surfaceSignalStrength;

            set
            {
                this.surfaceSignalStrength = value;
                this.RaisePropertyChanged(nameof(this.SurfaceSignalStrength));
            }
        }

        /// <summary>
        /// Gets the formatted surface value sting
        /// </summary>
        public string SurfaceValueString => this.surfaceValue.ToString(this.actualLevelParameter.DisplayMask);

        /// <summary>
        /// Gets the selectable buttons
        /// </summary>
        public SelectableButtonsGroup Buttons { get; private set; }

        /// <summary>
        /// Gets the SelectButton command
        /// </summary>
        public System.Windows.Input.ICommand SelectButton { get; }

        /// <summary>
        /// Gets the visibility of the buttons
        /// </summary>
        public Visibility ButtonsVisibility { get; private set; }

        /// <summary>
        /// Gets the visibility of the help text
        /// </summary>
        public Visibility HelpTextVisibility => this.ButtonsVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Gets the page header
        /// </summary>
        public string PageHeader
        {
            get => this.pageHeader;

            private set => this.Set(nameof(this.PageHeader), ref this.pageHeader, value);
        }

        /// <summary>
        /// Gets the page question
        /// </summary>
        public string PageQuestion
        {
            get => this.pageQuestion;

            private set => this.Set(nameof(this.PageQuestion), ref this.pageQuestion, value);
        }

        /// <summary>
        /// Gets or sets the current step
        /// </summary>
        public int Step
        {
            get => this.step;

            // Header and question text are not recomputed here. MoveToNextPage and
            // MoveToPreviousPage call Translate after changing Step, which updates them, and their
            // setters raise the change again. StepIndex follows Step, which ranges from 0 to 2.
            internal set
            {
                if (this.step != value)
                {
                    this.step = value;
                    this.RefreshButtons();
                    this.RaisePropertyChanged(nameof(this.PageHeader));
                    this.RaisePropertyChanged(nameof(this.PageQuestion));
                    this.RaisePropertyChanged(nameof(this.TankViewMode));
                    this.RaisePropertyChanged(nameof(this.IsLevelEnabled));
                    this.RaisePropertyChanged(nameof(this.IsAdjustedLevelEnabled));
                    this.StepIndex = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the level status
        /// </summary>
        public ParameterStatusState LevelStatus
        {
            get => this.levelStatus;

            set => this.Set(nameof(this.LevelStatus), ref this.levelStatus, value);
        }

        /// <summary>
        /// Gets or sets the simulated status mask
        /// </summary>
        internal uint SimulatedStatusMask { get; set; }

        /// <summary>
        /// Gets or sets the good status mask
        /// </summary>
        internal uint GoodStatusMask { get; set; }

        /// <summary>
        /// Gets or sets the level parameter name
        /// </summary>
        internal string LevelParameterName
        {
            get => this.levelParameterName;

            set
            {
                if (value != this.LevelParameterName)
                {
                    this.levelParameterName = value;
                    this.Parameters.AddParameter(value, Framework.ParameterHandling.DisplayValue);
                    this.LevelValueParameter = this.Parameters[value];
                }
            }
        }

        /// <summary>
        /// Gets or sets the level status parameter name
        /// </summary>
        internal string LevelStatusParameterName
        {
            get => this.levelStatusParameterName;

            set
            {
                if (value != this.LevelStatusParameterName)
                {
                    this.levelStatusParameterName = value;
                    this.Parameters.AddParameter(this.LevelStatusParameterName, Framework.ParameterHandling.DisplayValue);
                    this.Parameters[this.LevelStatusParameterName].PropertyChanged += this.LevelStatusChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the user-defined level value parameter
        /// </summary>
        internal IParameterViewModel UserLevelOffsetParameter { get; set; }

        /// <summary>
        /// Gets or sets the list of echo parameter names (4.3 and 5.0)
        /// </summary>
        internal IEnumerable<EchoParameters> EchoParameterNames
        {
            get => this.echoParameterNames;

            set
            {
                if (value != this.EchoParameterNames)
                {
                    this.echoParameterNames = value;
                    // Each echo's id, level and amplitude are registered. Only id and level
                    // changes trigger a tank redraw; amplitude arrives in the same batch read. The
                    // value must not be null.
                    foreach (EchoParameters echoParameter in value)
                    {
                        this.Parameters.AddParameter(echoParameter.EchoId, Framework.ParameterHandling.DisplayValue);
                        this.Parameters.AddParameter(echoParameter.EchoLevel, Framework.ParameterHandling.DisplayValue);
                        this.Parameters.AddParameter(echoParameter.EchoAmplitude, Framework.ParameterHandling.DisplayValue);
                        this.Parameters[echoParameter.EchoId].PropertyChanged += this.EchoesChanged;
                        this.Parameters[echoParameter.EchoLevel].PropertyChanged += this.EchoesChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Translates the page.
        /// </summary>
        public override void Translate()
        {
            this.UpdatePageQuestion();
            this.UpdatePageHeader();
            this.Buttons.Translate();
            base.Translate();
        }

        /// <summary>
        /// Called when the device is connected. Initializes the page.
        /// </summary>
        public override void Load()
        {
            // By default the tank control will not be rendered until after it is finished being
            // assigned new parameter values. This prevents the tank control from possibly
            // crashing when it tries to render against old extreme parameters. Once we refresh
            // values here the parameters will all be current, so the tank control can now safely
            // render.
            this.TankControlRenderEnabled = false;
            // The subscription is created on the first Load only and reused afterwards.
            // LevelParameterName and LevelStatusParameterName must already be set.
            if (this.Subscriptions.Count == 0)
            {
                List<string> parametersToSubscribe = new List<string>
                {
                    this.LevelParameterName,
                    this.LevelStatusParameterName
                };

                SubscriptionId subscription = this.UipTools.Device.CreateSubscription(parametersToSubscribe);
                this.Subscriptions.Add(subscription);
            }

            // The refresh runs on a pool thread. RefreshValuesCallback re-enables tank rendering
            // only after the base refresh completes.
            ThreadPool.QueueUserWorkItem(state => this.RefreshValuesCallback());
            // Zero is a placeholder until the refresh copies the device level in.
            this.ActualLevelParameter.DeviceParameter.Value.SetDeviceValue(0.0);
            this.echoesTimer.Start();
            this.command65KDone = false;
            base.Load();
        }

        /// <summary>
        /// Called when the device is disconnected. Unloads the page.
        /// </summary>
        public override void Unload()
        {
            // Stopping the one-second timer keeps a pending auto-advance from firing after the
            // page is left.
            this.timer.Stop();
            this.echoesTimer.Stop();
            base.Unload();
        }

        /// <summary>
        /// Determines if the page is ready to move to the next step.
        /// </summary>
        /// <returns>Returns true if the page is ready to move to the next step.</returns>
        public override bool CanMoveToNextPage() => !(this.IsCommunicationBusy || (this.actualLevelParameter.ErrorStatus.Validation.IsSet && this.step == 2));

        /// <summary>
        /// Moves the page to the next step
        /// </summary>
        /// <returns>True if the main routine should complete, false if not.</returns>
        public override bool MoveToNextPage()
        {
            this.timer.Stop();
            bool completed = true;

            // Once an adjust command has been queued, the next MoveToNextPage call skips the step
            // switch and returns true. SendAdjustLevelCommand relies on this when it calls the
            // parent's MoveToNextPage on success. Selecting a button, stepping back from step 2,
            // or a failed command clears the flag again.
            if (!this.command65KDone)
            {
                switch (this.step)
                {
                    case 0:
                        // Button value 1 means No. Yes (0) leaves completed true, and the routine
                        // ends at step 0 with no adjustment.
                        if (this.selectedOptionLevelCorrect == 1)
                        {
                            // User selected no: move to the next step
                            this.Step++;
                            completed = false;
                        }

                        break;

                    case 1:
                        // 0 is "filled": go to step 2 and wait for a non-Bad level before the user
                        // edits it. 1 is "empty": after confirmation, command (2, 0) is sent.
                        // Answering No in the dialog keeps the page on step 1.
                        if (this.selectedOptionProductInTank == 0)
                        {
                            // User selected yes: move to the next step and read active echoes. Used
                            // latest for actual level and as a prefill for adjusted level when
                            // needed.
                            this.Step++;
                            this.UipTools.Dialog.Progress.Show();

                            // Progress is shown on the UI thread and hidden from the pool thread
                            // once the blocking read returns, which can take up to 60 s.
                            ThreadPool.QueueUserWorkItem(obj =>
                            {
                                this.UpdateActualLevel(syncRead: true);
                                this.UipTools.Dialog.Progress.Hide();
                            });

                            completed = false;
                        }
                        else if (this.selectedOptionProductInTank == 1)
                        {
                            // User selected no: this means we need to empty the "stillpipe" before adjust, which is command 65k 0,2
                            string msg1 = ResourceManager.FindString("STR_VerifyLevelWillBeAdjusted");
                            string msg2 = ResourceManager.FindString("STR_VerifyLevelWillBeAdjustedQuestion");

                            MessageResult result = this.UipTools.Dialog.Message.ShowModal(msg1, msg2, string.Empty, MessageButtonPreset.YesNo, MessageIcon.Question);

                            if (result == MessageResult.Yes)
                            {
                                this.UipTools.Dialog.Progress.Show();

                                ThreadPool.QueueUserWorkItem(obj =>
                                {
                                    this.SendAdjustLevelCommand(2, 0);
                                });

                                this.command65KDone = true;
                            }

                            completed = false;
                        }

                        break;

                    case 2:
                        if (!this.actualLevelParameter.ErrorStatus.Validation.IsSet && this.actualLevelParameter.DisplayValueUpdated)
                        {
                            uint command = 1;
                            // The entered value is narrowed to float before any comparison. This
                            // makes it the same single-precision number that is written to the
                            // device and packed into the command argument.
                            double newValueInF = (float)this.actualLevelParameter.ValidatedDisplayValueConverted;

                            this.actualLevelParameter.DeviceParameter.Value.SetDeviceValue(newValueInF);

                            List<double[]> echoesInMeters = this.TankEchoesInMeters;
                            for (int i = 0; i < echoesInMeters.Count; i++)
                            {
                                // This is done to prevent float => double conversions from
                                // making us createing a different float in F from the echo we
                                // are adjusting.
                                if (!double.IsNaN(echoesInMeters[i][0]))
                                {
                                    // Echo levels in TankEchoesInMeters also pass through float,
                                    // so both sides carry the same precision. If any echo lies
                                    // within 0.001 of the entered value, command 0 is sent instead
                                    // of 1. Example: entered 2.5004, echo at 2.5, difference
                                    // 0.0004 gives command 0; an echo at 2.502 leaves command 1.
                                    if (Math.Abs(newValueInF - echoesInMeters[i][0]) < 0.001)
                                    {
                                        command = 0;
                                    }
                                }
                            }

                            // act on this value.
                            RegistersData32 regData = new RegistersData32();
                            // The float is written into the register buffer and read back as a
                            // uint. The command can only take uint arguments, so the level travels
                            // as its raw 32 bits.
                            regData.PutFloat((float)newValueInF);

                            this.UipTools.Dialog.Progress.Show();

                            ThreadPool.QueueUserWorkItem(
                                obj =>
                                {
                                    this.SendAdjustLevelCommand(command, regData.GetUInt32(0));
                                });

                            completed = false;
                            this.command65KDone = true;
                        }

                        // In step 2, echo polling stops on every Next press. It restarts only when
                        // SendAdjustLevelCommand fails.
                        this.echoesTimer.Stop();
                        break;

                    default:
                        this.echoesTimer.Stop();
                        break;
                }
            }

            this.Translate();

            return completed;
        }

        /// <summary>
        /// Moves the page to the previous step
        /// </summary>
        /// <returns>True if the main routine should complete, false if not.</returns>
        public override bool MoveToPreviousPage()
        {
            this.timer.Stop();
            bool completed = true;

            switch (this.step)
            {
                // Back from step 0 leaves the page, so echo polling stops and the routine
                // completes.
                case 0:
                    this.echoesTimer.Stop();
                    break;

                case 1:
                    this.Step--;
                    completed = false;
                    break;

                // Going back from step 2 replaces whatever the user typed with the current device
                // level and re-arms the step-2 logic.
                case 2:
                    this.UpdateActualLevel();
                    this.Step--;
                    completed = false;
                    this.command65KDone = false;
                    break;

                default:
                    this.echoesTimer.Stop();
                    break;
            }

            this.Translate();

            return completed;
        }

        /// <summary>
        /// Checks for parameter status errors.
        /// </summary>
        /// <param name="errorStatus">Error status to check for.</param>
        /// <returns>True if the parameter status error is set. Otherwise, false.</returns>
        public override bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            if (!this.actualLevelParameter.CheckStatusError(errorStatus))
            {
                return base.CheckStatusError(errorStatus);
            }

            return true;
        }

        /// <summary>
        /// Called by the Dispose method.
        /// </summary>
        /// <param name="disposing">Indicates if dispose should perform cleanup of that resources that the garbage collector cannot clean</param>
        protected override void Dispose(bool disposing)
        {
            // Safe to call more than once. It expects the level name, the status name and
            // EchoParameterNames to be set, because it detaches handlers from each of them.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.antennaTypeParameter != null)
                {
                    this.antennaTypeParameter.PropertyChanged -= this.AntennaTypeChanged;
                }

                if (this.antennaExtensionLengthParameter != null)
                {
                    this.antennaExtensionLengthParameter.PropertyChanged -= this.AntennaExtensionChanged;
                }

                this.LevelValueParameter.PropertyChanged -= this.DeviceLevelChanged;
                this.Parameters[this.LevelStatusParameterName].PropertyChanged -= this.LevelStatusChanged;

                this.timer.Stop();
                this.timer.Tick -= this.OnTimer;

                this.echoesTimer.Stop();
                this.echoesTimer.Tick -= this.OnEchoesTimer;

                foreach (var echoParameter in this.EchoParameterNames)
                {
                    this.Parameters[echoParameter.EchoId].PropertyChanged -= this.EchoesChanged;
                    this.Parameters[echoParameter.EchoLevel].PropertyChanged -= this.EchoesChanged;
                }

                // The reference is dropped without waiting; a running read ends at its next
                // IsEnabled check.
                this.updateEchoesListTask = null;
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Checks for validation errors
        /// </summary>
        /// <returns>True if a validation error has occured, otherwise false</returns>
        protected override bool CheckValidationError()
        {
            if (!this.actualLevelParameter.ErrorStatus.Validation.IsSet)
            {
                return base.CheckValidationError();
            }

            return true;
        }

        /// <summary>
        /// Called when the HMI wants to determine whether it can exit without having the user
        /// click cancel. If everything on the page is valid, it checks if parameters have been
        /// updated that will cause unwanted modifications on the device if they are lost when
        /// exiting the page.
        /// </summary>
        /// <returns>True if parameter values have been updated. Otherwise, false.</returns>
        protected override bool CheckValuesUpdated()
        {
            if (!this.actualLevelParameter.DisplayValueUpdated)
            {
                return base.CheckValuesUpdated();
            }

            return true;
        }

        /// <summary>
        /// Unsaved changes are only reported while echo polling runs. After an adjust command or
        /// after leaving the page, this returns false.
        /// </summary>
        protected override bool CheckUnsavedChanges()
        {
            if (this.echoesTimer.IsEnabled)
            {
                if (!this.actualLevelParameter.DisplayValueUpdated)
                {
                    return base.CheckUnsavedChanges();
                }

                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Checks for status errors
        /// </summary>
        /// <returns>True if a status error has occured, otherwise false</returns>
        protected override bool CheckStatusError()
        {
            // A nonzero device error status counts as an error even if the base check finds none.
            if (this.actualLevelParameter.DeviceParameter.Value.ErrorStatus == 0)
            {
                return base.CheckStatusError();
            }

            return true;
        }

        /// <summary>
        /// Checks if the page is valid to display
        /// </summary>
        /// <returns>Returns true if the page is valid and visible</returns>
        protected override bool CheckValidity() => !this.UipTools.Device.Options.IsWriteProtected;

        /// <summary>
        /// Refreshes the device values
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.RefreshButtonSelection();
            this.UpdatePvRangeInfo();

            // Update the level parameter with our new value. The ReadParameters call 
            // accomplishes this.
            this.ActualLevelParameter.DeviceParameter.Value.SetDeviceValue(this.LevelValueParameter.DeviceParameter.Value.DeviceValue);

            base.RefreshValuesCallback();
            this.TankControlRenderEnabled = true;
        }

        /// <summary>
        /// Refreshes the values from the device
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.RefreshButtonSelection();
            this.UpdatePvRangeInfo();

            // Read-only sessions never send the echo-list command. For others the call is
            // synchronous, and it returns at once if polling is not running.
            if (!this.UipTools.Device.Options.IsWriteProtected)
            {
                this.UpdateEchoesListTask();
            }

            // Update the level parameter with our new value. The ReadParameters call 
            // accomplishes this.
            this.ActualLevelParameter.DeviceParameter.Value.SetDeviceValue(this.LevelValueParameter.DeviceParameter.Value.DeviceValue);

            base.ForceRefreshValuesCallback();
            this.TankControlRenderEnabled = true;
        }

        /// <summary>
        /// Reads the echoes list from the device.
        /// </summary>
        protected OperationResult UpdateEchoesListTask()
        {
            OperationResult result = OperationResult.Successful;

            // An enabled echoes timer doubles as the "page is active and no adjust is running"
            // flag. Any path that stops it makes this method return Error without touching the
            // device.
            if (!this.echoesTimer.IsEnabled)
            {
                return OperationResult.Error;
            }

            // Read the full list of echoes from the device.
            Solmera65kCommandResult verifyPvCmdResult = this.UipTools.Device.Send65kCommand(20089);

            if (verifyPvCmdResult.Status == Solmera65kCommandStatus.Complete)
            {
                // Read the parameters of all the echoes
                var echoes = new List<string>();

                foreach (EchoParameters echoNames in this.EchoParameterNames)
                {
                    echoes.Add(echoNames.EchoId);
                    echoes.Add(echoNames.EchoLevel);
                    echoes.Add(echoNames.EchoAmplitude);
                }

                // In the time between fist checking if the echoesTimer is enabled and the 65k
                // command completing, we may have attempted to read the actual level. The 65k
                // meanwhile would put the device back into an adjustement mode that can supress
                // the normal measurement echo. To prevent that, we re check the timer and return
                // an error if the actual level was attempted to be read as it indicates moving off
                // of this page which would push the device back into Normal Run.
                if (!this.echoesTimer.IsEnabled)
                {
                    return OperationResult.Error;
                }

                // Reads id, level and amplitude for every echo in one batch, in the same order
                // they were collected above.
                this.UipTools.Device.ReadParameters(echoes, QueuePriority.Medium);

                // Re check and return an error if needed. This time without reading the list of
                // echoes, as we do not want to display bad/stale information to the user.
                if (!this.echoesTimer.IsEnabled)
                {
                    return OperationResult.Error;
                }

                // Notify the tanker control that the echo list has changed.
                this.RaisePropertyChanged(nameof(this.TankEchoes));
                this.RaisePropertyChanged(nameof(this.TankEchoesInMeters));
            }
            else
            {
                Logger.Trace(
                    TraceLevel.Warning,
                    "Failed to send 65k command: Status = {0}, detailed status = {1}.",
                    verifyPvCmdResult.Status,
                    verifyPvCmdResult.DetailedStatus);

                // Busy is kept apart from Error so the caller can treat it as retryable; the
                // echoes timer retries a minute later in any case.
                if (verifyPvCmdResult.Status == Solmera65kCommandStatus.Busy)
                {
                    // Device is busy. Try again at a later time.
                    result = OperationResult.Busy;
                }
                else
                {
                    result = OperationResult.Error;
                }
            }

            return result;
        }

        /// <summary>
        /// Updates the actual level to the level given by the device.
        /// </summary>
        /// <param name="syncRead">If true, will attempt to synchronously read the actual level parameter until either the device level quality is no longer bad, or 60 seconds have passed.</param>
        protected void UpdateActualLevel(bool syncRead = false)
        {
            if (syncRead)
            {
                // Polls level and status back to back until the status is no longer Bad or 60 s
                // pass. There is no delay other than the read round-trip. The level is copied
                // afterwards even on timeout, so a Bad reading can still end up in
                // ActualLevelParameter. This blocks its thread for up to a minute, so callers run
                // it off the UI thread.
                DateTime timeout = DateTime.Now + TimeSpan.FromSeconds(60);
                while (DateTime.Now < timeout)
                {
                    var results = this.UipTools.Device.ReadParameters(new List<string> { this.LevelParameterName, this.LevelStatusParameterName }, priority: QueuePriority.Medium);
                    // Index 1 is the status because the list above names the level first and the
                    // status second.
                    ParameterStatusState status = this.ConvertStatus(results[1].ToString());
                    if (status != ParameterStatusState.Bad)
                    {
                        break;
                    }
                }
            }

            this.ActualLevelParameter.DeviceParameter.Value.SetDeviceValue(this.LevelValueParameter.DeviceParameter.Value.DeviceValue);
        }

        /// <summary>
        /// Event handler for the status change event
        /// </summary>
        /// <param name="sender">The event sender which must be of type <see cref="IParameterViewModel"/>.</param>
        /// <param name="e">The event args containing the sent event.</param>
        private void LevelStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                // Recomputed from the display text each time, so the masks must be set before
                // status updates arrive.
                this.LevelStatus = this.ConvertStatus(this.Parameters[this.LevelStatusParameterName].DisplayValue);
            }
        }

        /// <summary>
        /// Converts the string version of status to enumeration value.
        /// </summary>
        /// <param name="value">Status as a string that will be converted.</param>
        /// <returns>Enumeration version of the status.</returns>
        private ParameterStatusState ConvertStatus(string value)
        {
            ParameterStatusState state = ParameterStatusState.Good;
            if (value != null && uint.TryParse(value, out uint status))
            {
                // Simulated is tested before Good, so a status that matches both masks is reported
                // as Simulated. A mask of 0 matches every status: with SimulatedStatusMask = 0
                // every parseable value reads as Simulated. Example: mask 0x0C and status 0x0D
                // gives 0x0D & 0x0C = 0x0C, so Simulated.
                if ((status & this.SimulatedStatusMask) == this.SimulatedStatusMask)
                {
                    state = ParameterStatusState.Simulated;
                }
                else if ((status & this.GoodStatusMask) != this.GoodStatusMask)
                {
                    state = ParameterStatusState.Bad;
                }
            }

            return state;
        }

        /// <summary>
        /// Refresh the buttons when values are refreshed
        /// </summary>
        private void RefreshButtonSelection()
        {
            switch (this.step)
            {
                case 0:
                    this.Buttons.Select(this.selectedOptionLevelCorrect);
                    break;

                case 1:
                    this.Buttons.Select(this.selectedOptionProductInTank);
                    break;

                // Step 2 has no visible buttons; 0 only keeps the group in a defined state.
                default:
                    this.Buttons.Select(0);
                    break;
            }
        }

        /// <summary>
        /// Executes the select button command
        /// </summary>
        /// <param name="value">The value of the selected button</param>
        private void ExecuteSelectButton(int value)
        {
            this.Buttons.Select(value);

            if (this.step == 0)
            {
                this.selectedOptionLevelCorrect = value;
            }
            else if (this.step == 1)
            {
                this.selectedOptionProductInTank = value;
            }

            // A new answer invalidates any earlier "command already sent" state, so Next evaluates
            // the current step afresh.
            this.command65KDone = false;

            // Stopping before starting makes each click restart the full one-second delay. Rapid
            // re-selection therefore advances only once.
            if (this.timer.IsEnabled)
            {
                this.timer.Stop();
            }

            this.timer.Start();
        }

        /// <summary>
        /// Updates the page question
        /// </summary>
        private void UpdatePageQuestion()
        {
            if (this.step == 0)
            {
                this.PageQuestion = ResourceManager.FindString("STR_VerifyLevelIsLevelCorrect");
            }
            else if (this.step == 1)
            {
                this.PageQuestion = ResourceManager.FindString("STR_VerifyLevelIsProductInTank");
            }
        }

        /// <summary>
        /// Updates the page header
        /// </summary>
        private void UpdatePageHeader()
        {
            // Steps 0 and 1 share a header; step 2 switches to the adjust header.
            if (this.step == 0 || this.step == 1)
            {
                this.PageHeader = ResourceManager.FindString("STR_VerifyLevelHeader");
            }
            else if (this.step == 2)
            {
                this.PageHeader = ResourceManager.FindString("STR_VerifyLevelAdjustHeader");
            }
        }

        /// <summary>
        /// Refreshes the buttons
        /// </summary>
        private void RefreshButtons()
        {
            // Buttons are rebuilt per step because step 0 and step 1 show different labels and
            // icons for the same 0/1 values. Step 2 hides them and shows help text instead.
            switch (this.step)
            {
                case 0:
                    this.ButtonsVisibility = Visibility.Visible;
                    List<SelectableButtonEntry> buttonEntries = new List<SelectableButtonEntry>();

                    string icon = ResourceManager.FindString("IMG_IconGreenCheckmark");

                    buttonEntries.Add(new SelectableButtonEntry("STR_VerifyLevelYes", 0, icon));

                    icon = ResourceManager.FindString("IMG_IconRedCross");
                    buttonEntries.Add(new SelectableButtonEntry("STR_VerifyLevelNo", 1, icon));

                    this.Buttons = new SelectableButtonsGroup(buttonEntries);
                    this.Buttons.Select(this.selectedOptionLevelCorrect);
                    break;

                case 1:
                    this.ButtonsVisibility = Visibility.Visible;
                    List<SelectableButtonEntry> buttonEntries1 = new List<SelectableButtonEntry>();

                    string icon1 = ResourceManager.FindString("IMG_IconEnvironmentLiquid");

                    buttonEntries1.Add(new SelectableButtonEntry("STR_VerifyLevelYesFilled", 0, icon1));

                    icon1 = ResourceManager.FindString("IMG_IconEnvironmentEmpty");
                    buttonEntries1.Add(new SelectableButtonEntry("STR_VerifyLevelNoEmpty", 1, icon1));

                    this.Buttons = new SelectableButtonsGroup(buttonEntries1);
                    this.Buttons.Select(this.selectedOptionProductInTank);
                    break;

                case 2:
                    this.ButtonsVisibility = Visibility.Collapsed;
                    break;
            }

            this.RaisePropertyChanged(nameof(this.Buttons));
            this.RaisePropertyChanged(nameof(this.ButtonsVisibility));
            this.RaisePropertyChanged(nameof(this.HelpTextVisibility));
        }

        /// <summary>
        /// Sends the adjust command from a pool thread. The order matters. Echo polling is stopped
        /// first, so the IsEnabled re-checks in UpdateEchoesListTask abort any read still in
        /// flight. Then the last echo task gets up to 5 s to finish, and subscriptions are paused
        /// so they don't compete with the command. Returns true only when the device reports
        /// Complete.
        /// </summary>
        private bool SendAdjustLevelCommand(uint arg1, uint arg2)
        {
            this.echoesTimer.Stop();

            // If the update echoes list task is still running wait for it to finish.
            this.updateEchoesListTask?.Wait(5000);

            if (this.Subscriptions != null)
            {
                foreach (var subscription in this.Subscriptions)
                {
                    // Paused so periodic reads don't run while the device executes the adjust
                    // command.
                    this.UipTools.Device.SetSubscriptionState(subscription, false);
                }
            }

            // arg1 is 2 from the empty-stillpipe path (with arg2 = 0), or 0/1 from the step-2
            // path, where arg2 carries the 32-bit pattern of the entered level.
            Solmera65kCommandResult result = this.UipTools.Device.Send65kCommand(20090, arg1, arg2);

            if (result.Status == Solmera65kCommandStatus.Complete)
            {
                // Looks like the 65k complete without error. Keep progress dialog up for a couple more seconds.
                this.UipTools.Dialog.Progress.Hide(closeOnlyIfCancelPressed: true, hideTimerMSec: 2000);

                // If the command completed, invalidate the value of the PV Offset parameter.
                // That will cause a 'needs execute' dialog to appear when the next page is
                // displayed.
                this.UserLevelOffsetParameter.DeviceParameter.Value.Invalidate();

                // Trigger transition to next page.
                (this.ParentPage as WizardPageBase).MoveToNextPage();

                return true;
            }
            else
            {
                // Every branch below assigns both strings before they are shown.
                string command65kStatusMsg = null, errMsgBody = null;

                // Display a modal error message telling the user that the command did not complete.
                if (result.Status == Solmera65kCommandStatus.Rejected)
                {
                    // Detailed statuses 100–105 have their own texts; any other rejection code
                    // gets the generic one.
                    switch (result.DetailedStatus)
                    {
                        case 100:
                            command65kStatusMsg = ResourceManager.FindString("STR_VerifyLevelError100Header");
                            errMsgBody = ResourceManager.FindString("STR_VerifyLevelError100Body");
                            break;

                        case 101:
                            command65kStatusMsg = ResourceManager.FindString("STR_VerifyLevelError101Header");
                            errMsgBody = ResourceManager.FindString("STR_VerifyLevelError101Body");
                            break;

                        case 102:
                            command65kStatusMsg = ResourceManager.FindString("STR_VerifyLevelError102Header");
                            errMsgBody = ResourceManager.FindString("STR_VerifyLevelError102Body");
                            break;

                        case 103:
                            command65kStatusMsg = ResourceManager.FindString("STR_VerifyLevelError103Header");
                            errMsgBody = ResourceManager.FindString("STR_VerifyLevelError103Body");
                            break;

                        case 104:
                            command65kStatusMsg = ResourceManager.FindString("STR_VerifyLevelError104Header");
                            errMsgBody = ResourceManager.FindString("STR_VerifyLevelError104Body");
                            break;

                        case 105:
                            command65kStatusMsg = ResourceManager.FindString("STR_VerifyLevelError105Header");
                            errMsgBody = ResourceManager.FindString("STR_VerifyLevelError105Body");
                            break;

                        default:
                            command65kStatusMsg = ResourceManager.FindString("STR_VerifyLevelAdjustmentFailed");
                            errMsgBody = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                            break;
                    }
                }
                else if (result.Status == Solmera65kCommandStatus.Error)
                {
                    command65kStatusMsg = ResourceManager.FindString("STR_VerifyLevelAdjustmentFailed");
                    errMsgBody = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                }
                else
                {
                    // Statuses other than Rejected and Error point the user at the connection
                    // instead of the device.
                    command65kStatusMsg = ResourceManager.FindString("STR_VerifyLevelAdjustmentFailed");
                    errMsgBody = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                }

                // The raw status and detailed status are passed to the dialog as extended text.
                string extendedErrMsg =
                    string.Format(ResourceManager.FindString("STR_VerifyLevelErrorAdjustingLevelMsg"), result.Status, result.DetailedStatus);

                this.UipTools.Dialog.Message.ShowModal(command65kStatusMsg, errMsgBody, extendedErrMsg, MessageButtonPreset.Retry, MessageIcon.Error);

                if (this.Subscriptions != null)
                {
                    foreach (var subscription in this.Subscriptions)
                    {
                        this.UipTools.Device.SetSubscriptionState(subscription, true);
                    }
                }

                // Clearing the flag and restarting echo polling returns the page to its
                // pre-command state. Pressing Next again then re-runs the step logic instead of
                // completing.
                this.command65KDone = false;
                this.echoesTimer.Start();

                // Only step 2 re-reads the measured level. The empty-stillpipe path stays on step
                // 1 and shows no level entry.
                if (this.step == 2)
                {
                    this.UpdateActualLevel(syncRead: true);
                }

                this.UipTools.Dialog.Progress.Hide();

                // Work around FDM-707. The adjust command changes values that cannot be written,
                // even to the extent that the device cannot send comm for several seconds after
                // the adjust command. But after that time the parameters are still not right. So
                // that saving would fail (silently - no error or anything). This code set's the
                // device control parameter managing those values to invalid. The next time the
                // page is displayed a 'Preparing Device' type dialog will appear. Once that
                // completes, it is safe to save.
                this.UserLevelOffsetParameter.DeviceParameter.Value.Invalidate();

                return false;
            }
        }

        private void OnTimer(object obj, EventArgs e)
        {
            // One-shot: stopped first so the advance happens once per selection.
            this.timer.Stop();
            (this.ParentPage as WizardPageBase).MoveToNextPage();
        }

        private void OnEchoesTimer(object obj, EventArgs e)
        {
            // For read-only users, don't start a task that will try to send a command to the device.
            if (!this.UipTools.Device.Options.IsWriteProtected)
            {
                // A new task is started every minute. Only the latest is kept so
                // SendAdjustLevelCommand can wait on it; earlier tasks are not tracked.
                this.updateEchoesListTask = new Task<OperationResult>(this.UpdateEchoesListTask);
                this.updateEchoesListTask.Start();
            }
        }

        private void EchoesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                this.RaisePropertyChanged(nameof(this.TankEchoes));
                this.RaisePropertyChanged(nameof(this.TankEchoesInMeters));
            }
        }

        private void DeviceLevelChanged(object sender, PropertyChangedEventArgs e)
        {
            // In step 2 the user is typing the real level into ActualLevelParameter. Live device
            // updates must not overwrite that entry, so they are ignored there.
            if (!this.disposed && this.step != 2)
            {
                if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
                {
                    this.UpdateActualLevel();
                }
            }
        }

        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IParameterViewModel.DisplayValueText))
            {
                this.UpdateAntennaType();
            }
        }

        private void AntennaExtensionChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IParameterViewModel.ValidatedDisplayValueConverted))
            {
                this.UpdateAntennaType();
            }
        }

        private void UpdateAntennaType()
        {
            if (!this.disposed)
            {
                // AntennaTypeParameter must be set before either antenna handler fires. The
                // extension length is optional and passes null when absent.
                this.AntennaType = this.DeviceControlInformationProvider.ProvideAntennaType(this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);

                this.SealType = this.DeviceControlInformationProvider.ProvideSealType(this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            }
        }

        /// <summary>
        /// Derived pages set IsPvDistance, Range0 and Range100 here. It is called on every refresh,
        /// before the actual level is copied from the device value.
        /// </summary>
        protected abstract void UpdatePvRangeInfo();
    }
}
