/*
 * Drives a three-step wizard page on which the user checks the measured product level and, if
 * needed, corrects it on the device. Step 0 asks whether the shown level is right, step 1 asks
 * whether the tank holds product, and step 2 lets the user type the actual level. A periodic
 * subscription keeps the device level current, and a 60-second timer refreshes a five-slot echo
 * list that feeds the tank view. Picking an answer starts a one-second timer that makes the parent
 * page advance on its own. A correction is sent as command 20090 on a pool thread, with
 * subscriptions and echo polling paused until it ends.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.GARTAREX.Converters;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Dialog;
    using Solmera.Dalnoren.UI.Controls.Tank;

    /// <summary>
    /// Device settings and actual level verification view model.
    /// </summary>
    #region Class GsVerifyLevelViewModel

    public abstract class GsVerifyLevelViewModel : WizardPageBase
    {
        #region Private fields

        /// <summary>
        /// One-second auto-advance timer. ExecuteSelectButton starts it, and OnTimer stops it and
        /// asks the parent page to move on, so a chosen answer takes effect about a second after
        /// the last click.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Sixty-second echo polling timer. Besides starting UpdateEchoesListTask, its IsEnabled
        /// state is checked inside that method as a cancel signal and gates CheckUnsavedChanges, so
        /// stopping it also abandons a running echo read.
        /// </summary>
        private DispatcherTimer echoesTimer;

        /// <summary>
        /// Change this only through the Step setter, which rebuilds the buttons and raises the
        /// bound properties that depend on the step.
        /// </summary>
        private int step; // 0 - device information, 1 - verify actual product level, 2 - adjust actual level

        /// <summary>
        /// Answer to step 0 and the value of the chosen button: 0 for yes, 1 for no. Only 1 moves
        /// on to step 1; 0 lets MoveToNextPage return true.
        /// </summary>
        private int selectedOptionLevelCorrect;
        /// <summary>
        /// Answer to step 1: 0 means product is present and leads to step 2 with a fresh level
        /// read, 1 means empty and sends the adjustment command with arguments 2 and 0 after
        /// confirmation.
        /// </summary>
        private int selectedOptionProductInTank;

        /// <summary>
        /// Set once an adjustment command has been queued. While it is set, MoveToNextPage skips
        /// all step handling and returns true. Load, ExecuteSelectButton, MoveToPreviousPage from
        /// step 2 and the failure path of SendAdjustLevelCommand clear it.
        /// </summary>
        private bool command65kDone;

        // pv distance variables
        private bool isPvDistance;
        /// <summary>
        /// Range0 and Range100 are written only through their protected setters, which subclasses
        /// can use.
        /// </summary>
        private double range0;
        private double range100;

        // Surface
        private uint surfaceSignalStrength;
        /// <summary>
        /// Written only through the SurfaceValue setter, which also raises SurfaceValueString so
        /// the formatted text follows.
        /// </summary>
        private double surfaceValue;

        /// <summary>
        /// Cleared in Load and set again at the end of each refresh callback, so the tank control
        /// is told to render only after values have been refreshed.
        /// </summary>
        private bool tankControlRenderEnabled;

        /// <summary>
        /// Makes Dispose run once and stops DeviceLevelChanged from touching parameters after
        /// disposal.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Last echo task started by OnEchoesTimer. SendAdjustLevelCommand waits up to five seconds
        /// on it before sending its own command.
        /// </summary>
        private Task<OperationResult> updateEchoesListTask;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GsVerifyLevelViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">Tools available to UIP.</param>
        /// <param name="parentPage">Page along with this welcome page is used.</param>
        /// <param name="isOptional">Is this page optional.</param>
        public GsVerifyLevelViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional) :
            base(uipTools, parentPage, isOptional)
        {
            // Resource key for the page label, resolved through the translation system.
            this.Label.Reference = "STR_VerifyLevel";

            // Three inner steps, numbered 0 to 2 in step and StepIndex.
            this.StepCount = 3;

            // Registers every parameter the page and its tank view bind to. The extra argument 1
            // is passed only for the level value, level status and echo entries.
            this.Parameters.AddParameter("CM_DvValues-Level_Value", 1);
            this.Parameters.AddParameter("CM_DvValues-Level_Status", 1);
            this.Parameters.AddParameter("PM_Tank-ReferenceHeight");
            this.Parameters.AddParameter("PM_Tank-ReferenceOffset");
            this.Parameters.AddParameter("PM_Tank-BottomOffset");
            this.Parameters.AddParameter("PM_Tank-AntennaType");
            this.Parameters.AddParameter("PM_Tank-MountingType");
            this.Parameters.AddParameter("PM_Tank-ProductType");
            this.Parameters.AddParameter("PM_Tank-TankShape");
            this.Parameters.AddParameter("PM_Tank-TankTopShape");
            this.Parameters.AddParameter("PM_Tank-TankBottomShape");
            this.Parameters.AddParameter("PM_Tank-TankEndShape");
            this.Parameters.AddParameter("PM_Tank-TankShapeHeight");
            this.Parameters.AddParameter("PM_Tank-TankShapeWidth");
            this.Parameters.AddParameter("PM_Tank-TankShapeLength");
            this.Parameters.AddParameter("PM_Tank-TopShapeHeight");
            this.Parameters.AddParameter("PM_Tank-BottomShapeHeight");
            this.Parameters.AddParameter("PM_Tank-EndShapeLength");
            this.Parameters.AddParameter("PM_Tank-AntennaExtensionLength");
            this.Parameters.AddParameter("PM_Tank-UserLevelOffset");

            // Five echo slots, each with ID, level and amplitude. Only ID and level changes are
            // hooked to EchoesChanged, so an amplitude-only change does not re-raise the echo
            // lists by itself.
            for (int i = 0; i < 5; i++)
            {
                this.Parameters.AddParameter("PM_VerifyLevelInfo-vlEchoID_" + i, 1);
                this.Parameters.AddParameter("PM_VerifyLevelInfo-vlEchoLevel_" + i, 1);
                this.Parameters.AddParameter("PM_VerifyLevelInfo-vlEchoAmpl_" + i, 1);

                ((INotifyPropertyChanged)this.Parameters["PM_VerifyLevelInfo-vlEchoID_" + i]).PropertyChanged += this.EchoesChanged;
                ((INotifyPropertyChanged)this.Parameters["PM_VerifyLevelInfo-vlEchoLevel_" + i]).PropertyChanged += this.EchoesChanged;
            }

            // ActualLevel holds the device level copied in by UpdateActualLevel and the refresh
            // callbacks, and in step 2 the value the user types. Both are cached in fields because
            // most methods use them directly.
            this.Parameters.AddParameter("ActualLevel");
            this.Parameters.AddParameter("AdjustedLevel");
            this.actualLevelParameter = this.Parameters["ActualLevel"];
            this.adjustedLevelParameter = this.Parameters["AdjustedLevel"];
            ((INotifyPropertyChanged)this.Parameters["CM_DvValues-Level_Value"]).PropertyChanged += this.DeviceLevelChanged;

            // init buttons
            var entries = new List<SelectableButtonEntry>();
            // Step-0 yes/no buttons are built here as well as in RefreshButtons. The Step setter
            // below only calls RefreshButtons when the value changes, and step is already 0.
            string iconName = ResourceManager.FindString("IMG_IconGreenCheckmark");
            entries.Add(new SelectableButtonEntry("STR_VerifyLevelYes", 0, iconName));
            iconName = ResourceManager.FindString("IMG_IconRedCross");
            entries.Add(new SelectableButtonEntry("STR_VerifyLevelNo", 1, iconName));
            this.Buttons = new SelectableButtonsGroup(entries);
            // Button clicks pass the button's value (0 or 1) to ExecuteSelectButton.
            this.SelectButton = new RelayCommand<int>((int p) => this.ExecuteSelectButton(p));

            this.ButtonsVisibility = Visibility.Visible;

            // Both answers default to 0, the yes button.
            this.selectedOptionLevelCorrect = 0;
            this.selectedOptionProductInTank = 0;

            // Has no effect at construction because the field is already 0, which is why the
            // header and question are set explicitly next.
            this.Step = 0;

            this.command65kDone = false;

            // Fill the header and question text for step 0. The Step setter only raises their
            // notifications and never recomputes them.
            this.UpdatePageHeader();
            this.UpdatePageQuestion();

            // The timers are built through the user interface dispatcher. A DispatcherTimer ticks
            // on the dispatcher thread it was created on, so OnTimer and OnEchoesTimer run there.
            // Load and Unload use these fields and so rely on this action having run.
            UserInterfaceDispatcher.DispatchAction(() =>
            {
                // 60 sec retry interval
                this.echoesTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(60000) };
                this.echoesTimer.Tick += this.OnEchoesTimer;
                this.timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1000) };
                this.timer.Tick += this.OnTimer;
            });
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets name of the page.
        /// </summary>
        /// <value>Name of this page.</value>
        public override string Name
        {
            // Fixed page name reported to the wizard.
            get { return "VerifyLevel"; }
        }

        /// <summary>
        /// Gets a value indicating whether it is the page that display distance (i.e. Magnetostrictive).
        /// </summary>
        public bool IsPvDistance
        {
            get { return this.isPvDistance; }
            // The protected setter lets subclasses switch the page to distance display. Set raises
            // the notification.
            protected set { this.Set("IsPvDistance", ref this.isPvDistance, value); }
        }

        /// <summary>
        /// Gets the range 0 value.
        /// </summary>
        public double Range0
        {
            get { return this.range0; }
            protected set { this.Set("Range0", ref this.range0, value); }
        }

        /// <summary>
        /// Gets the range 100 value.
        /// </summary>
        public double Range100
        {
            get { return this.range100; }
            protected set { this.Set("Range100", ref this.range100, value); }
        }

        /// <summary>
        /// Gets a value indicating whether tank control rendering is enabled.
        /// </summary>
        public bool TankControlRenderEnabled
        {
            get
            {
                return this.tankControlRenderEnabled;
            }

            private set
            {
                this.Set("TankControlRenderEnabled", ref this.tankControlRenderEnabled, value);
            }
        }

        /// <summary>
        /// Gets the preset of image to be used in current step.
        /// </summary>
        public TankViewPresetsType TankViewMode
        {
            get
            {
                // Step 2 shows the preset for entering the actual level. Steps 0 and 1 share the
                // plain verify preset.
                if (this.step == 2)
                {
                    return TankViewPresetsType.VerifyLevelActualLevel;
                }

                return TankViewPresetsType.VerifyLevel;
            }
        }

        /// <summary>
        /// Gets the list of tank echoes.
        /// </summary>
        public List<double[]> TankEchoes
        {
            get
            {
                // Builds [level, amplitude] pairs from the echo display strings, parsed with the
                // current culture. A slot is skipped if its ID is not an integer, its ID is 100,
                // either number fails to parse, or the amplitude is 0.0001 or less. For example,
                // ID "3", level "2.5" and amplitude "0.0" gives no entry.
                List<double[]> echoes = new List<double[]>(5);

                for (int i = 0; i < 5; i++)
                {
                    double[] echo = new double[2];
                    int level;

                    // A fresh two-element array is made for each slot, so values that TryParse
                    // writes for a rejected slot never reach the list.
                    if (Int32.TryParse(this.Parameters["PM_VerifyLevelInfo-vlEchoID_" + i].DisplayValue, out level) && level != 100 &&
                        Double.TryParse(this.Parameters["PM_VerifyLevelInfo-vlEchoLevel_" + i].DisplayValue, out echo[0]) &&
                        Double.TryParse(this.Parameters["PM_VerifyLevelInfo-vlEchoAmpl_" + i].DisplayValue, out echo[1]) &&
                        echo[1] > 0.0001)
                    {
                        echoes.Add(echo);
                    }
                }

                return echoes;
            }
        }

        /// <summary>
        /// Gets the list of tank echoes .
        /// </summary>
        public List<double[]> TankEchoesInMeters
        {
            get
            {
                // Same filtering as TankEchoes, except that the level comes from the raw device
                // value instead of the display string. MoveToNextPage compares these levels with
                // the converted value the user typed.
                List<double[]> echoes = new List<double[]>(5);

                for (int i = 0; i < 5; i++)
                {
                    double[] echo = new double[2];
                    int level;

                    if (Int32.TryParse(this.Parameters["PM_VerifyLevelInfo-vlEchoID_" + i].DisplayValue, out level) && level != 100)
                    {
                        // Reading a device value that has not been set can throw. The slot is then
                        // dropped and the other slots are still processed.
                        try
                        {
                            // The device value is cast to float before widening to double, so the
                            // level carries float precision.
                            echo[0] = (float)this.Parameters["PM_VerifyLevelInfo-vlEchoLevel_" + i].DeviceParameter.Value.DeviceValue;
                            if (Double.TryParse(this.Parameters["PM_VerifyLevelInfo-vlEchoAmpl_" + i].DisplayValue, out echo[1]) &&
                                echo[1] > 0.0001)
                            {
                                echoes.Add(echo);
                            }
                        }
                        catch
                        {
                            // Expected some echo levels are not set
                        }
                    }
                }

                return echoes;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is level parameter enabled.
        /// </summary>
        public bool IsLevelEnabled
        {
            // The device level field is editable in steps 0 and 1 and locked in step 2, the exact
            // opposite of IsAdjustedLevelEnabled.
            get { return this.step != 2; }
        }

        /// <summary>
        /// Gets a value indicating whether is adjusted level parameter enabled.
        /// </summary>
        public bool IsAdjustedLevelEnabled
        {
            get { return this.step == 2; }
        }

        /// <summary>
        /// Gets ActualLevelParameter.
        /// </summary>
        public IParameterViewModel ActualLevelParameter
        {
            get { return this.actualLevelParameter; }
            // Public setters replace the cached parameter and raise the change.
            set { this.Set("ActualLevelParameter", ref this.actualLevelParameter, value); }
        }

        /// <summary>
        /// Gets AdjustedLevelParameter.
        /// </summary>
        public IParameterViewModel AdjustedLevelParameter
        {
            get { return this.adjustedLevelParameter; }
            set { this.Set("AdjustedLevelParameter", ref this.adjustedLevelParameter, value); }
        }

        /// <summary>
        /// Gets or sets AdjustedLevelValue.
        /// </summary>
        public double AdjustedLevelValue
        {
            get
            {
                // Reads through a float cast, so the double returned has float precision.
                return (float)this.adjustedLevelParameter.DeviceValue;
            }

            set
            {
                // The value is narrowed to float before being stored on the device parameter, and
                // then the notification is raised by hand.
                this.adjustedLevelParameter.DeviceParameter.Value.SetDeviceValue((float)value);
                this.RaisePropertyChanged("AdjustedLevelValue");
            }
        }

        /// <summary>
        /// Gets or sets the surface value.
        /// </summary>
        public double SurfaceValue
        {
            get
            {
                return this.surfaceValue;
            }

            set
            {
                this.surfaceValue = value;
                this.RaisePropertyChanged("SurfaceValue");
                this.RaisePropertyChanged("SurfaceValueString");
            }
        }

        /// <summary>
        /// Gets or sets the surface signal strength.
        /// </summary>
        public uint SurfaceSignalStrength
        {
            get
            {
                return this.surfaceSignalStrength;
            }

            set
            {
                this.surfaceSignalStrength = value;
                this.RaisePropertyChanged("SurfaceSignalStrength");
            }
        }

        /// <summary>
        /// Gets the surface value in string format.
        /// </summary>
        public string SurfaceValueString
        {
            get
            {
                // The actual level's DisplayMask is used as a numeric format string. With a mask
                // of "0.000", a surface value of 1.23456 shows as "1.235".
                return this.surfaceValue.ToString(actualLevelParameter.DisplayMask);
            }
        }

        /// <summary>
        /// Gets Buttons.
        /// </summary>
        public SelectableButtonsGroup Buttons { get; private set; }

        /// <summary>
        /// Gets SelectButton.
        /// </summary>
        public ICommand SelectButton { get; }

        /// <summary>
        /// Gets ButtonsVisibility.
        /// </summary>
        public Visibility ButtonsVisibility { get; private set; }

        /// <summary>
        /// Gets HelpTextVisibility.
        /// </summary>
        public Visibility HelpTextVisibility
        {
            get
            {
                // Help text takes the place of the buttons. Only RefreshButtons in step 2
                // collapses the buttons, so the help text shows only in that step.
                if (this.ButtonsVisibility == Visibility.Visible)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Gets PageHeader.
        /// </summary>
        public string PageHeader
        {
            get { return pageHeader; }
            private set { Set("PageHeader", ref this.pageHeader, value); }
        }

        /// <summary>
        /// Gets PageQuestion.
        /// </summary>
        public string PageQuestion
        {
            get { return pageQuestion; }
            private set { Set("PageQuestion", ref this.pageQuestion, value); }
        }
        #endregion

        #region Step property

        /// <summary>
        /// Gets or sets Step.
        /// </summary>
        public int Step
        {
            get
            {
                return this.step;
            }

            internal set
            {
                // Runs only on a real change. Buttons are rebuilt first so the raised
                // notifications see the new group, and StepIndex follows last. Header and question
                // text are recomputed later, by the Translate call at the end of MoveToNextPage
                // and MoveToPreviousPage.
                if (this.step != value)
                {
                    this.step = value;
                    this.RefreshButtons();
                    this.RaisePropertyChanged("PageHeader");
                    this.RaisePropertyChanged("PageQuestion");
                    this.RaisePropertyChanged("TankViewMode");
                    this.RaisePropertyChanged("IsLevelEnabled");
                    this.RaisePropertyChanged("IsAdjustedLevelEnabled");
                    this.StepIndex = value;
                }
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// This method is called after the text in the GUI has been translated
        /// and makes it possible to update properties dependent on translated text.
        /// </summary>
        public override void Translate()
        {
            // Recomputes the step-dependent strings from resources before the base translation,
            // and retranslates the current button group.
            this.UpdatePageQuestion();
            this.UpdatePageHeader();
            this.Buttons.Translate();

            base.Translate();
        }

        /// <summary>
        /// Called when the user interface item is about to be shown to the user.
        /// Collects something when the page is loaded.
        /// </summary>
        public override void Load()
        {
            // Rendering stays off until a refresh callback has copied fresh values.
            this.TankControlRenderEnabled = false;

            // The periodic level subscription (5000 ms) is created on the first load only and kept
            // for later loads. SendAdjustLevelCommand pauses and resumes it.
            if (this.Subscriptions.Count == 0)
            {
                var dvValuesParameters = new List<string>
                {
                    "CM_DvValues-Level_Value",
                    "CM_DvValues-Level_Status"
                };

                SubscriptionId subDV = this.UipTools.Device.CreateSubscription(dvValuesParameters, 5000, SubscriptionMode.Periodic);
                this.Subscriptions.Add(subDV);
            }

            // The subclass range update runs on a pool thread, so Load does not wait for it.
            ThreadPool.QueueUserWorkItem(x => UpdatePvRangeInfo());
            // Shows 0 until a refresh callback or DeviceLevelChanged copies the device level.
            this.ActualLevelParameter.DeviceParameter.Value.SetDeviceValue(0.0);
            // The first tick comes after 60 s. ForceRefreshValuesCallback requests echoes right
            // away.
            this.echoesTimer.Start();
            this.command65kDone = false;
            base.Load();
        }

        /// <summary>
        /// This method is called when the user interface item is deactivated.
        /// Used to store data from page.
        /// </summary>
        public override void Unload()
        {
            // Stopping the auto-advance timer here drops a pending answer-driven advance when the
            // page is left.
            this.timer.Stop();
            this.echoesTimer.Stop();
            base.Unload();
        }

        /// <summary>
        /// Is it possible to move from this page.
        /// </summary>
        public override bool CanMoveToNextPage()
        {
            // Blocks leaving while communication is busy, or in step 2 while the typed level has a
            // validation error.
            return !(this.IsCommunicationBusy || (this.actualLevelParameter.ErrorStatus.Validation.IsSet && this.step == 2));
        }

        /// <summary>
        /// Class specific operations to update later in wizard pages.
        /// </summary>
        /// <returns>Status whether process should be aborted.</returns>
        public override bool MoveToNextPage()
        {
            // Stopped first so that a manual Next is not followed a moment later by the
            // auto-advance tick.
            this.timer.Stop();
            bool ret = true;

            // Once a command is queued, every step is skipped and true is returned.
            if (!this.command65kDone)
            {
                switch (this.step)
                {
                    // Only a "no" answer (1) moves to step 1 and returns false. A "yes" keeps
                    // true.
                    case 0: // check if level display is correct
                        if (this.selectedOptionLevelCorrect == 1)
                        {
                            this.Step++;
                            ret = false;
                        }

                        break;

                    case 1: // verify product in tank for actual level calculation
                        switch (this.selectedOptionProductInTank)
                        {
                            case 0: // product is present, update actual level
                                // The step changes before the level read, so DeviceLevelChanged
                                // (blocked in step 2) cannot write into the field while the poll
                                // runs. The read waits for a stable status for up to 60 s, behind
                                // the progress dialog.
                                this.Step++;
                                this.UipTools.Dialog.Progress.Show(); // async read freezes ui, so should be used progress bar
                                ThreadPool.QueueUserWorkItem(obj =>
                                {
                                    this.UpdateActualLevel(true); // async read needed due to interrupted communication
                                    this.UipTools.Dialog.Progress.Hide();
                                });

                                ret = false;
                                break;

                            case 1: // adjust current level to zero
                                // The confirmation dialog offers Yes, No and Cancel. Only Yes
                                // sends the command, with arguments 2 and 0. Any answer keeps the
                                // page in place by returning false.
                                string infoMessage = ResourceManager.FindString("STR_VerifyLevelWillBeAdjusted");
                                string question = ResourceManager.FindString("STR_VerifyLevelWillBeAdjustedQuestion");
                                var result = this.UipTools.Dialog.Message.ShowModal(infoMessage, question, string.Empty, MessageButtonPreset.YesNoCancel, MessageIcon.Warning);

                                if (result == MessageResult.Yes)
                                {
                                    this.UipTools.Dialog.Progress.Show();
                                    ThreadPool.QueueUserWorkItem(obj =>
                                    {
                                        this.SendAdjustLevelCommand(2, 0);
                                    });

                                    this.command65kDone = true;
                                }

                                ret = false;
                                break;
                        }

                        break;

                    case 2: // check and adjust user level
                        // A command is sent only if the typed level is valid and was changed.
                        // Otherwise ret stays true and only echo polling stops.
                        if (!this.actualLevelParameter.ErrorStatus.Validation.IsSet && this.actualLevelParameter.DisplayValueUpdated)
                        {
                            uint mode = 1; // offset
                            double displayedValue = (float)this.actualLevelParameter.ValidatedDisplayValue;
                            // The converted form of the typed value is written back to the
                            // parameter and is the one compared with the echo levels and sent to
                            // the device.
                            double displayedValueConverted = (float)this.actualLevelParameter.ValidatedDisplayValueConverted;
                            this.actualLevelParameter.DeviceParameter.Value.SetDeviceValue(displayedValueConverted);

                            List<double[]> echoesInMeters = this.TankEchoesInMeters;
                            // The mode becomes 0 if the typed level lies within 0.001 of any echo
                            // level, and stays 1 otherwise. For echoes at 3.2 and 5.0, typing
                            // 5.0004 gives a difference of 0.0004, so mode 0; typing 4.0 matches
                            // neither, so mode 1.
                            for (int i = 0; i < echoesInMeters.Count; i++)
                            {
                                if (!double.IsNaN(echoesInMeters[i][0]) && Math.Abs(displayedValueConverted - echoesInMeters[i][0]) < 0.001)
                                {
                                    mode = 0; // absolute
                                }
                            }

                            // The level is packed as a float into a register buffer, and the
                            // buffer's first 32-bit word becomes the command's second argument.
                            RegistersData32 regData = new RegistersData32();
                            regData.PutFloat((float)displayedValueConverted);

                            this.UipTools.Dialog.Progress.Show();
                            ThreadPool.QueueUserWorkItem(obj =>
                            {
                                this.SendAdjustLevelCommand(mode, regData.GetUInt32(0));
                            });

                            ret = false;
                            this.command65kDone = true;
                        }

                        // Echo polling stops in step 2 whether or not a command was queued.
                        // SendAdjustLevelCommand starts it again when it finishes.
                        this.echoesTimer.Stop();
                        break;

                    default:
                        this.echoesTimer.Stop();
                        break;
                }
            }

            // Refreshes the header, question and button texts for whatever step is now current.
            this.Translate();
            return ret;
        }

        /// <summary>
        /// Class specific operations to update earlier on wizard pages.
        /// </summary>
        /// <returns>Status whether process should be aborted.</returns>
        public override bool MoveToPreviousPage()
        {
            this.timer.Stop();
            bool ret = true;

            switch (this.step)
            {
                // From step 0 the page itself is left, so echo polling stops and true is returned.
                case 0: // First step, is used as step back
                    this.echoesTimer.Stop();
                    ret = true;
                    break;
                case 1: // Second step, just go back
                    this.Step--;
                    ret = false;
                    break;
                case 2: // Third step, restore actual level in appropriate form
                    // The typed level is replaced by the current device level without polling,
                    // before returning to step 1. Clearing the command flag lets a later Next run
                    // the step logic again.
                    this.UpdateActualLevel(false);
                    this.Step--;
                    ret = false;
                    this.command65kDone = false;
                    break;
                default:
                    this.echoesTimer.Stop();
                    break;
            }

            this.Translate();
            return ret;
        }

        /// <summary>
        /// Check if status contains error set.
        /// </summary>
        /// <param name="errorStatus">Device or validation error status.</param>
        /// <returns>True if transmitter status contains error. False otherwise.</returns>
        public override bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            // The actual level's own check runs first, and the base check is asked only if that
            // reports no error.
            var ret = this.actualLevelParameter.CheckStatusError(errorStatus);
            if (!ret)
            {
                ret = base.CheckStatusError(errorStatus);
            }

            return ret;
        }

        #endregion

        #region Protected methods

        #region IDisposable members and destructor

        /// <summary>
        /// Release unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Repeat calls return at once, so the events are never unhooked twice.
            if (this.disposed)
            {
                return;
            }

            // Get rid of managed resources
            if (disposing)
            {
                ((INotifyPropertyChanged)this.Parameters["CM_DvValues-Level_Value"]).PropertyChanged -= this.DeviceLevelChanged;
                // Both timers are stopped and unhooked so no tick reaches a disposed page.
                this.timer.Stop();
                this.timer.Tick -= this.OnTimer;
                this.echoesTimer.Stop();
                this.echoesTimer.Tick -= this.OnEchoesTimer;

                // Unhooks exactly the ID and level handlers the constructor attached.
                for (int i = 0; i < 5; i++)
                {
                    ((INotifyPropertyChanged)this.Parameters["PM_VerifyLevelInfo-vlEchoID_" + i]).PropertyChanged -= this.EchoesChanged;
                    ((INotifyPropertyChanged)this.Parameters["PM_VerifyLevelInfo-vlEchoLevel_" + i]).PropertyChanged -= this.EchoesChanged;
                }

                if (this.updateEchoesListTask != null)
                {
                    this.updateEchoesListTask = null;
                }
            }

            // Get rid of unmanaged resources
            this.disposed = true;

            // Call base class implementation
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Check if visualized data has been changed and has not been saved.
        /// </summary>
        /// <returns>True if visualized data has been changed and page has not been updated, or vice versa.</returns>
        protected override bool CheckValidationError()
        {
            // A validation error on the typed level counts first. The base check runs only when
            // there is none.
            var ret = this.actualLevelParameter.ErrorStatus.Validation.IsSet;

            if (!ret)
            {
                ret = base.CheckValidationError();
            }

            return ret;
        }

        /// <summary>
        /// Check if there are unsaved changes.
        /// </summary>
        /// <returns>True if page is in edit mode.</returns>
        protected override bool CheckValuesUpdated()
        {
            // An edited actual level counts as updated. Otherwise the base decides.
            var ret = this.actualLevelParameter.DisplayValueUpdated;

            if (!ret)
            {
                ret = base.CheckValuesUpdated();
            }

            return ret;
        }

        /// <summary>
        /// Check if there are unsaved changes.
        /// </summary>
        /// <returns>True if page is in edit mode.</returns>
        protected override bool CheckUnsavedChanges()
        {
            // Unsaved changes are reported only while echo polling runs. After leaving from step
            // 0, entering step-2 handling, starting a command or Unload, the answer is always
            // false.
            if (this.echoesTimer.IsEnabled)
            {
                var ret = this.actualLevelParameter.DisplayValueUpdated;

                if (!ret)
                {
                    ret = base.CheckUnsavedChanges();
                }

                return ret;
            }

            return false;
        }

        /// <summary>
        /// Check if status contains error set.
        /// </summary>
        /// <returns>True if transmitter status contains error. False otherwise.</returns>
        protected override bool CheckStatusError()
        {
            // Any nonzero device error status on the actual level counts as an error before the
            // base check.
            var ret = this.actualLevelParameter.DeviceParameter.Value.ErrorStatus != 0;

            if (!ret)
            {
                ret = base.CheckStatusError();
            }

            return ret;
        }

        /// <summary>
        /// Check if visualized data is valid.
        /// </summary>
        /// <returns>True if data on page are valid.</returns>
        protected override bool CheckValidity()
        {
            // The page counts as valid only when the device is not write-protected.
            return !this.UipTools.Device.Options.IsWriteProtected;
        }

        /// <summary>
        /// Method for updating values on current page.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Restores the button for the stored answer, refreshes the range data on this thread,
            // copies the subscribed device level into ActualLevel, and only then turns rendering
            // back on.
            this.RefreshButtonSelection();
            this.UpdatePvRangeInfo();
            this.ActualLevelParameter.DeviceParameter.Value.SetDeviceValue(this.Parameters["CM_DvValues-Level_Value"].DeviceParameter.Value.DeviceValue);
            base.RefreshValuesCallback();
            this.TankControlRenderEnabled = true;
        }

        /// <summary>
        /// Method for forcefully updating values on current page.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            // Same as RefreshValuesCallback, plus an immediate echo request on this thread when
            // the device is writable. That request returns Cancelled at once if echo polling is
            // not running.
            this.RefreshButtonSelection();
            this.UpdatePvRangeInfo();

            if (!this.UipTools.Device.Options.IsWriteProtected)
            {
                this.UpdateEchoesListTask();
            }

            this.ActualLevelParameter.DeviceParameter.Value.SetDeviceValue(this.Parameters["CM_DvValues-Level_Value"].DeviceParameter.Value.DeviceValue);
            base.ForceRefreshValuesCallback();
            this.TankControlRenderEnabled = true;
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Update tank echoes task.
        /// </summary>
        /// <returns>Task operation status.</returns>
        protected OperationResult UpdateEchoesListTask()
        {
            // Sends command 20089, reads all fifteen echo parameters, then raises both echo lists.
            // The timer is checked before each blocking step, so stopping it abandons the rest of
            // the work.
            OperationResult status = OperationResult.Succeeded;

            if (!this.echoesTimer.IsEnabled)
            {
                return OperationResult.Cancelled;
            }

            // High priority puts the echo command ahead of routine traffic in the device queue.
            Solmera65kCommandResult result = this.UipTools.Device.Send65kCommand(20089, 0, 0, QueuePriority.High); // 0x4E59

            if (result.Status == Solmera65kCommandStatus.OK)
            {
                List<string> echoesParameters = new List<string>
                {
                    "PM_VerifyLevelInfo-vlEchoID_0",
                    "PM_VerifyLevelInfo-vlEchoLevel_0",
                    "PM_VerifyLevelInfo-vlEchoAmpl_0",
                    "PM_VerifyLevelInfo-vlEchoID_1",
                    "PM_VerifyLevelInfo-vlEchoLevel_1",
                    "PM_VerifyLevelInfo-vlEchoAmpl_1",
                    "PM_VerifyLevelInfo-vlEchoID_2",
                    "PM_VerifyLevelInfo-vlEchoLevel_2",
                    "PM_VerifyLevelInfo-vlEchoAmpl_2",
                    "PM_VerifyLevelInfo-vlEchoID_3",
                    "PM_VerifyLevelInfo-vlEchoLevel_3",
                    "PM_VerifyLevelInfo-vlEchoAmpl_3",
                    "PM_VerifyLevelInfo-vlEchoID_4",
                    "PM_VerifyLevelInfo-vlEchoLevel_4",
                    "PM_VerifyLevelInfo-vlEchoAmpl_4"
                };

                if (!this.echoesTimer.IsEnabled)
                {
                    return OperationResult.Cancelled;
                }

                this.UipTools.Device.ReadParameters(echoesParameters, QueuePriority.High);

                if (!this.echoesTimer.IsEnabled)
                {
                    return OperationResult.Cancelled;
                }

                this.RaisePropertyChanged("TankEchoes");
                this.RaisePropertyChanged("TankEchoesInMeters");
            }
            else
            {
                // Failures are logged as warnings. Busy maps to Failed and every other non-OK
                // status to Cancelled.
                Logger.Trace(TraceLevel.Warning, "Failed to send 65k command: Status = {0}, detailed status = {1}.", result.Status, result.DetailedStatus);

                if (result.Status == Solmera65kCommandStatus.Busy)
                {
                    status = OperationResult.Failed;
                }
                else
                {
                    status = OperationResult.Cancelled;
                }
            }

            return status;
        }

        /// <summary>
        /// Updates Actual Level parameter.
        /// </summary>
        /// <param name="syncRead">Whether read should be executed in same thread or not.</param>
        protected void UpdateActualLevel(bool syncRead = false)
        {
            // With syncRead, level value and status are read again and again until the status
            // converts to anything other than Unstable or 60 s have passed. Reads follow each
            // other with no pause. After a timeout, whatever value is held is copied anyway.
            if (syncRead)
            {
                var converter = new VariableStatusValueConverter();
                var timeout = DateTime.Now + TimeSpan.FromSeconds(60);

                // for some reason device need some time to refresh value after transmitter reboot, expected is steady state in 19 sec. worst case.
                while (DateTime.Now < timeout)
                {
                    List<ReadResult> value = this.UipTools.Device.ReadParameters(new List<string> { "CM_DvValues-Level_Value", "CM_DvValues-Level_Status" }, QueuePriority.High);
                    // The second read result, the status, is passed as text through
                    // VariableStatusValueConverter to get a ParameterStatusState.
                    if (ParameterStatusState.Unstable != (ParameterStatusState)converter.Convert(value[1].ToString(), typeof(ParameterStatusState), null, CultureInfo.CurrentCulture))
                    {
                        break;
                    }
                }
            }

            // Runs in both modes: the level parameter's current device value becomes the actual
            // level shown.
            this.ActualLevelParameter.DeviceParameter.Value.SetDeviceValue(this.Parameters["CM_DvValues-Level_Value"].DeviceParameter.Value.DeviceValue);
        }

        /// <summary>
        /// Preform deferred action on Select button click.
        /// </summary>
        /// <param name="value">Parameter that we panned to set.</param>
        private void ExecuteSelectButton(int value)
        {
            // The answer is stored for step 0 or 1 only. Step 2 has no buttons, so it has no case
            // here.
            this.Buttons.Select(value);

            switch (this.step)
            {
                case 0:
                    this.selectedOptionLevelCorrect = value;
                    break;
                case 1:
                    this.selectedOptionProductInTank = value;
                    break;
            }

            // A new answer clears the command flag so the next advance runs the step logic.
            this.command65kDone = false;

            // Restarting means the one second counts from the last click. Clicks at 0 s and 0.7 s
            // lead to an advance at about 1.7 s.
            if (this.timer.IsEnabled)
            {
                this.timer.Stop();
            }

            this.timer.Start();
        }
        #endregion

        #region Private methods

        private void RefreshButtonSelection()
        {
            // Steps without their own answer select button 0.
            switch (this.step)
            {
                case 0:
                    this.Buttons.Select(this.selectedOptionLevelCorrect);
                    break;
                case 1:
                    this.Buttons.Select(this.selectedOptionProductInTank);
                    break;
                default:
                    this.Buttons.Select(0);
                    break;
            }
        }

        private void UpdatePageQuestion()
        {
            // Step 2 has no case, so the step-1 question stays in place.
            switch (this.step)
            {
                case 0:
                    PageQuestion = ResourceManager.FindString("STR_VerifyLevelIsLevelCorrect");
                    break;
                case 1:
                    PageQuestion = ResourceManager.FindString("STR_VerifyLevelIsProductInTank");
                    break;
            }
        }

        private void UpdatePageHeader()
        {
            switch (this.step)
            {
                case 0:
                case 1:
                    PageHeader = ResourceManager.FindString("STR_VerifyLevelHeader");
                    break;
                case 2:
                    PageHeader = ResourceManager.FindString("STR_VerifyLevelAdjustHeader");
                    break;
            }
        }

        private void RefreshButtons()
        {
            // Each step with buttons gets a new group preselected with its stored answer. Step 2
            // only hides the buttons.
            switch (this.step)
            {
                case 0: // level is correct Y / N
                    this.ButtonsVisibility = Visibility.Visible;
                    var entries = new List<SelectableButtonEntry>();
                    string iconName = ResourceManager.FindString("IMG_IconGreenCheckmark");
                    entries.Add(new SelectableButtonEntry("STR_VerifyLevelYes", 0, iconName));
                    iconName = ResourceManager.FindString("IMG_IconRedCross");
                    entries.Add(new SelectableButtonEntry("STR_VerifyLevelNo", 1, iconName));
                    this.Buttons = new SelectableButtonsGroup(entries);
                    this.Buttons.Select(this.selectedOptionLevelCorrect);
                    break;

                case 1: // is product in tank Y / N
                    this.ButtonsVisibility = Visibility.Visible;
                    var entriesProduct = new List<SelectableButtonEntry>();
                    string iconNameProduct = ResourceManager.FindString("IMG_IconEnvironmentLiquid");
                    entriesProduct.Add(new SelectableButtonEntry("STR_VerifyLevelYesFilled", 0, iconNameProduct));
                    iconNameProduct = ResourceManager.FindString("IMG_IconEnvironmentEmpty");
                    entriesProduct.Add(new SelectableButtonEntry("STR_VerifyLevelNoEmpty", 1, iconNameProduct));
                    this.Buttons = new SelectableButtonsGroup(entriesProduct);
                    this.Buttons.Select(this.selectedOptionProductInTank);
                    break;

                case 2: // actual level OK NOK, Ok automatic, NOK - manual
                    this.ButtonsVisibility = Visibility.Collapsed;
                    break;
            }

            // All three are raised because the group object, its visibility and the help text all
            // depend on the step.
            this.RaisePropertyChanged("Buttons");
            this.RaisePropertyChanged("ButtonsVisibility");
            this.RaisePropertyChanged("HelpTextVisibility");
        }

        /// <summary>
        /// Runs on a pool thread. Echo polling stops (which also ends a running echo task at its
        /// next check), the task gets up to five seconds, and subscriptions are paused before
        /// command 20090 is sent.
        /// </summary>
        private bool SendAdjustLevelCommand(uint arg1, uint arg2)
        {
            bool ret = true;
            string message = string.Empty;
            string failureReason = string.Empty;
            string details = string.Empty;
            this.echoesTimer.Stop();

            // wait for possible running list request end
            if (this.updateEchoesListTask != null)
            {
                // Waits at most 5000 ms and then goes on even if the echo task is still running.
                this.updateEchoesListTask.Wait(5000);
            }

            // stop subscriptions
            if (this.Subscriptions != null)
            {
                foreach (var subscr in this.Subscriptions)
                {
                    this.UipTools.Device.SetSubscriptionState(subscr, false);
                }
            }

            // arg1 is the mode (0 or 1 from step 2, 2 for an empty tank) and arg2 is the level
            // word or 0.
            Solmera65kCommandResult result = this.UipTools.Device.Send65kCommand(20090, arg1, arg2, QueuePriority.High);

            // On success the progress dialog closes using the arguments true and 2000, the user
            // level offset is marked for re-reading, and the parent is asked to advance. The
            // method returns right away, so the restart steps below run only after a failure.
            if (result.Status == Solmera65kCommandStatus.OK)
            {
                this.UipTools.Dialog.Progress.Hide(true, 2000);
                this.Parameters["PM_Tank-UserLevelOffset"].DeviceParameter.Value.Invalidate();
                (this.ParentPage as WizardPageBase).MoveToNextPage();
                return ret;
            }
            else
            {
                // ExecutionFailed with detailed status 100 to 105 picks a matching header and body
                // from resources. Any other detailed status gets the generic "adjustment failed,
                // check device" pair.
                if (result.Status == Solmera65kCommandStatus.ExecutionFailed)
                {
                    switch (result.DetailedStatus)
                    {
                        case 100:
                            message = ResourceManager.FindString("STR_VerifyLevelError100Header");
                            failureReason = ResourceManager.FindString("STR_VerifyLevelError100Body");
                            break;
                        case 101:
                            message = ResourceManager.FindString("STR_VerifyLevelError101Header");
                            failureReason = ResourceManager.FindString("STR_VerifyLevelError101Body");
                            break;
                        case 102:
                            message = ResourceManager.FindString("STR_VerifyLevelError102Header");
                            failureReason = ResourceManager.FindString("STR_VerifyLevelError102Body");
                            break;
                        case 103:
                            message = ResourceManager.FindString("STR_VerifyLevelError103Header");
                            failureReason = ResourceManager.FindString("STR_VerifyLevelError103Body");
                            break;
                        case 104:
                            message = ResourceManager.FindString("STR_VerifyLevelError104Header");
                            failureReason = ResourceManager.FindString("STR_VerifyLevelError104Body");
                            break;
                        case 105:
                            message = ResourceManager.FindString("STR_VerifyLevelError105Header");
                            failureReason = ResourceManager.FindString("STR_VerifyLevelError105Body");
                            break;
                        default:
                            message = ResourceManager.FindString("STR_VerifyLevelAdjustmentFailed");
                            failureReason = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                            break;
                    }
                }
                else if (result.Status == Solmera65kCommandStatus.TimedOut)
                {
                    // A timeout points the user at the device, and every other status points at
                    // the connection.
                    message = ResourceManager.FindString("STR_VerifyLevelAdjustmentFailed");
                    failureReason = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                }
                else
                {
                    message = ResourceManager.FindString("STR_VerifyLevelAdjustmentFailed");
                    failureReason = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                }

                // The details line formats both the status and the detailed status into a resource
                // template.
                details = string.Format(ResourceManager.FindString("STR_VerifyLevelErrorAdjustingLevelMsg"), result.Status, result.DetailedStatus);

                ret = false;
                this.UipTools.Dialog.Message.ShowModal(message, failureReason, details, MessageButtonPreset.Ok, MessageIcon.Error);
            }

            // restart subscriptions
            if (this.Subscriptions != null)
            {
                // Resumes every subscription paused above.
                foreach (var subscr in this.Subscriptions)
                {
                    this.UipTools.Device.SetSubscriptionState(subscr, true);
                }
            }

            // Clearing the flag and restarting polling let the user try again from the same step.
            this.command65kDone = false;
            this.echoesTimer.Start();

            if (this.step == 2)
            {
                // In step 2 the level is polled again until stable, so the field shows the
                // device's value rather than the rejected entry.
                this.UpdateActualLevel(true);
            }

            this.UipTools.Dialog.Progress.Hide();
            // The offset is invalidated on this path as well, so it is read again however far the
            // device got.
            this.Parameters["PM_Tank-UserLevelOffset"].DeviceParameter.Value.Invalidate();

            return ret;
        }

        private void OnTimer(object obj, EventArgs e)
        {
            // A one-shot: the timer stops itself before asking the parent page to advance.
            this.timer.Stop();
            (this.ParentPage as WizardPageBase).MoveToNextPage();
        }

        private void OnEchoesTimer(object obj, EventArgs e)
        {
            // Write-protected devices get no echo requests. Each tick starts a new task on the
            // default scheduler and overwrites the stored reference.
            if (!this.UipTools.Device.Options.IsWriteProtected)
            {
                this.updateEchoesListTask = new Task<OperationResult>(() => this.UpdateEchoesListTask());
                this.updateEchoesListTask.Start();
            }
        }

        private void EchoesChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only display value changes re-raise the two echo lists, which the getters then
            // rebuild from the parameters.
            if (e.PropertyName == "DisplayValue")
            {
                this.RaisePropertyChanged("TankEchoes");
                this.RaisePropertyChanged("TankEchoesInMeters");
            }
        }

        private void DeviceLevelChanged(object sender, PropertyChangedEventArgs e)
        {
            // Skipped after disposal and in step 2, where the field holds the user's entry.
            // Otherwise the device level is copied without polling.
            if (!this.disposed && this.step != 2)
            {
                if (e.PropertyName == "DisplayValue")
                {
                    this.UpdateActualLevel();
                }
            }
        }

        #endregion

        #region Private data

        private string pageHeader = string.Empty;
        private string pageQuestion = string.Empty;

        #region Actual level - level values used to furter offset calculation
        /// <summary>
        /// Both fields are set in the constructor and used directly instead of looking the
        /// parameters up by name.
        /// </summary>
        private IParameterViewModel actualLevelParameter;
        private IParameterViewModel adjustedLevelParameter;
        #endregion

        #endregion

        #region Abstract methods
        /// <summary>
        /// Called on a pool thread from Load and directly from both refresh callbacks. The
        /// protected setters of IsPvDistance, Range0 and Range100 are available to it.
        /// </summary>
        protected abstract void UpdatePvRangeInfo();
        #endregion
    }
    #endregion
}
