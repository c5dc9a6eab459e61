/*
 * Drives the proof-test wizard. It moves through its step pages, binds the tank view's anchor and
 * bubbles to level, ullage or current-output parameters, derives smart-echo distance and percent
 * values, and turns an alert bit field into a status key and a count. Load creates a single cyclic
 * subscription for the measured values. Each refresh callback then reloads the parameters and
 * recomputes the PV range, then the smart-echo distance, then the percent, in that order because
 * the percent can read the distance. Changing CurrentPage rebinds the tank view for the new step.
 * The internal parameter properties must be assigned before Load, PV-range or step switching runs,
 * since those paths dereference them without null checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Chart;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Main view model for GARTAREX Proof Test. Handle all logic for PT: read and write values from/to device, handle his steps/pages
    /// </summary>
    public class PtStepsViewModel : WizardRootPageBase
    {
        /// <summary>
        /// Names of the two parameters that the constructor adds to this page's own Parameters
        /// collection. They are write parameters whose values this class computes and pushes in
        /// with SetDeviceValue, rather than values read from the device.
        /// </summary>
        private const string SmartLevelPercentParameterName = "SmartLevelPercent";
        private const string SmartEchoDistanceParameterName = "SmartEchoDistance";
        private IParameterViewModel antennaExtensionLengthParameter;

        private IParameterViewModel antennaTypeParameter;

        private DeviceControlAntennaType antennaType;

        private DeviceControlSealType sealType;

        /// <summary>
        /// Set once by Dispose. UpdatePvRangeInfo and UpdateAntennaType check it, so refresh
        /// callbacks or events that arrive after disposal do no work.
        /// </summary>
        private bool disposed;
        private IParameterViewModel alertSummaryParameter;
        private IParameterViewModel lowerRangeValueParameter;

        private IParameterViewModel upperRangeValueParameter;
        /// <summary>
        /// Bounds of the PV range in level or ullage units, depending on IsPvDistance.
        /// UpdatePvRangeInfo fills them, falling back to 0 for a bound that is not a float or is
        /// NaN, and UpdateSmartEchoPercent uses them as its 0 % and 100 % points.
        /// </summary>
        private double range0;
        private double range100;

        /// <summary>
        /// alertStatus holds the key of the first AlertStatusMask entry whose bits match the alert
        /// summary, or 0 if none matches. alertsCount holds the number of summary bits set under
        /// AlertsCountMask.
        /// </summary>
        private int alertStatus;
        private int alertsCount;

        /// <summary>
        /// anchorPointValue is the target the tank view anchors to: a range bound or a smart-echo
        /// value. anchorPointLevelValue is the measured level or ullage shown against it.
        /// </summary>
        private IParameterViewModel anchorPointValue;
        private IParameterViewModel anchorPointLevelValue;
        private TankViewPresetsType tankViewMode;

        private IParameterViewModel rightBubbleValueParameter;
        private IParameterViewModel rightBubbleStatusParameter;
        private IParameterViewModel rightBubbleSecondaryValueParameter;
        private IParameterViewModel rightBubbleTertiaryValueParameter;
        /// <summary>
        /// Stays false until the first refresh callback, so the tank control is only rendered once
        /// parameter values have been loaded.
        /// </summary>
        private bool tankControlRenderEnabled;

        private IParameterViewModel leftBubblePrimaryValueParameter;
        private IParameterViewModel leftBubbleSecondaryValueParameter;
        private bool isPvDistance;

        /// <summary>
        /// The label objects are created once and reused as bubble labels; Translate re-translates
        /// these same instances.
        /// </summary>
        private LocalizedString deviceOutputLabel = new LocalizedString("STR_DeviceOutput");
        private LocalizedString targetOutputLabel = new LocalizedString("STR_TargetOutput");
        private LocalizedString rightBubbleLabel;
        private IParameterViewModel smartEchoLevelPercentParameter;
        private IParameterViewModel smartEchoLevelParameter;
        private IParameterViewModel smartEchoLevelDeviceParameter;
        private IParameterViewModel smartEchoDistanceParameter;
        /// <summary>
        /// Gates UpdateSmartEchoDistance and UpdateSmartEchoPercent. While it is false, neither
        /// derived smart-echo value is written.
        /// </summary>
        private bool isSmartEchoTest = false;
        private LocalizedString leftBubbleLabel;

        public PtStepsViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // AddParameter has to run before the indexer lookup on the next line, because the
            // indexer finds the parameter by the name registered here.
            this.Parameters.AddParameter(SmartLevelPercentParameterName, ParameterHandling.Write);
            this.SmartEchoLevelPercentParameter = this.Parameters[SmartLevelPercentParameterName];
            // The percent value has no device unit of its own, so a constant localized percent
            // string is attached as its unit.
            this.SmartEchoLevelPercentParameter.DeviceParameter.Unit.ConstantUnit =
                ResourceManager.FindString("STR_%");

            // The distance parameter gets no unit override here; UpdateSmartEchoDistance fills its
            // value as reference height minus smart-echo level.
            this.Parameters.AddParameter(SmartEchoDistanceParameterName, ParameterHandling.Write);
            this.SmartEchoDistanceParameter = this.Parameters[SmartEchoDistanceParameterName];
        }

        /// <summary>
        /// Gets the control name
        /// </summary>
        public override string Name
        {
            get
            {
                return "PtStepsView";
            }
        }

        /// <summary>
        /// Gets the antenna type
        /// </summary>
        public DeviceControlAntennaType AntennaType
        {
            get
            {
                return this.antennaType;
            }

            set
            {
                this.Set(ref this.antennaType, value);
            }
        }

        /// <summary>
        /// Gets the seal type
        /// </summary>
        public DeviceControlSealType SealType
        {
            get
            {
                return this.sealType;
            }

            set
            {
                this.Set(ref this.sealType, value);
            }
        }

        /// <summary>
        /// Gets or sets the transmitter head type
        /// </summary>
        public DeviceControlTransmitterHeadType TransmitterHeadType { get; set; }

        /// <summary>
        /// Gets or sets antenna type Parameter
        /// </summary>
        public IParameterViewModel AntennaTypeParameter
        {
            get
            {
                return this.antennaTypeParameter;
            }

            internal set
            {
                // Stores the parameter and hooks AntennaTypeChanged to it, so that later property
                // changes recompute AntennaType and SealType. Dispose detaches the handler from
                // the parameter held at that time.
                this.antennaTypeParameter = value;
                if (this.antennaTypeParameter != null)
                {
                    this.antennaTypeParameter.PropertyChanged += this.AntennaTypeChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets length of antenna extension
        /// </summary>
        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get
            {
                return this.antennaExtensionLengthParameter;
            }

            internal set
            {
                // Same pattern as AntennaTypeParameter: the extension length feeds into
                // UpdateAntennaType, so its changes must also recompute the antenna and seal
                // types.
                this.antennaExtensionLengthParameter = value;
                if (this.antennaExtensionLengthParameter != null)
                {
                    this.antennaExtensionLengthParameter.PropertyChanged += this.AntennaExtensionChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets DeviceControl Information provider
        /// </summary>
        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; set; }

        /// <summary>
        /// Gets or sets TankShapeParameter
        /// </summary>
        public IParameterViewModel TankShapeParameter { get; internal set; }

        /// <summary>
        /// Gets or sets TankBottomShapeParameter
        /// </summary>
        public IParameterViewModel TankBottomShapeParameter { get; internal set; }

        /// <summary>
        /// Gets or sets TankTopShapeParameter
        /// </summary>
        public IParameterViewModel TankTopShapeParameter { get; internal set; }

        /// <summary>
        /// Gets or sets TankEndShapeParameter
        /// </summary>
        public IParameterViewModel TankEndShapeParameter { get; internal set; }

        /// <summary>
        /// Gets or sets Mounting Type parameter
        /// </summary>
        public IParameterViewModel MountingTypeParameter { get; internal set; }

        /// <summary>
        /// Gets or sets Reference height parameter
        /// </summary>
        public IParameterViewModel ReferenceHeightParameter { get; internal set; }

        /// <summary>
        /// Gets or sets Tank shape height
        /// </summary>
        public IParameterViewModel TankShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Gets or sets Bottom offset
        /// </summary>
        public IParameterViewModel BottomOffsetParameter { get; internal set; }

        /// <summary>
        /// Gets or sets Top height parameter
        /// </summary>
        public IParameterViewModel TopShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Gets or sets Bottom height parameter
        /// </summary>
        public IParameterViewModel BottomShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Gets or sets Tank shape width
        /// </summary>
        public IParameterViewModel TankShapeWidthParameter { get; internal set; }

        /// <summary>
        /// Gets or sets length of end shape
        /// </summary>
        public IParameterViewModel EndShapeLengthParameter { get; internal set; }

        /// <summary>
        /// Gets or sets ProductType parameter
        /// </summary>
        public IParameterViewModel ProductTypeParameter { get; internal set; }

        /// <summary>
        /// Gets or sets output mode (4-20/Digital)
        /// </summary>
        public IParameterViewModel AnalogOutputStatusParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the parameter list that needs to be refreshed
        /// </summary>
        public List<string> RefreshParametersList { get; internal set; }

        /// <summary>
        /// Gets AlertStatus
        /// </summary>
        public int AlertStatus
        {
            get
            {
                return this.alertStatus;
            }

            private set
            {
                this.Set(ref this.alertStatus, value);
            }
        }

        /// <summary>
        /// Gets AlertsCount
        /// </summary>
        public int AlertsCount
        {
            get
            {
                return this.alertsCount;
            }

            private set
            {
                this.Set(ref this.alertsCount, value);
            }
        }

        /// <summary>
        /// Gets LowerRangeValue
        /// </summary>
        public IParameterViewModel LowerRangeValueParameter
        {
            get
            {
                return this.lowerRangeValueParameter;
            }

            internal set
            {
                this.Set(ref this.lowerRangeValueParameter, value);
            }
        }

        /// <summary>
        /// Gets UpperRangeValue
        /// </summary>
        public IParameterViewModel UpperRangeValueParameter
        {
            get
            {
                return this.upperRangeValueParameter;
            }

            internal set
            {
                this.Set(ref this.upperRangeValueParameter, value);
            }
        }

        /// <summary>
        /// Gets LowerRangeValue
        /// </summary>
        public double Range0
        {
            get
            {
                return this.range0;
            }

            internal set
            {
                // The percent depends on both bounds, so each bound setter recomputes it.
                // UpdatePvRangeInfo sets Range0 first, so the first recompute still uses the old
                // Range100 and is then corrected by the Range100 setter.
                this.Set(ref this.range0, value);
                this.UpdateSmartEchoPercent();
            }
        }

        /// <summary>
        /// Gets UpperRangeValue
        /// </summary>
        public double Range100
        {
            get
            {
                return this.range100;
            }

            internal set
            {
                // Second recompute of the smart-echo percent, now with both new bounds in place.
                this.Set(ref this.range100, value);
                this.UpdateSmartEchoPercent();
            }
        }

        /// <summary>
        /// Gets or sets the level/distance value which has to be assigned to the anchor:<see cref="IPage.LevelValue"/>
        /// </summary>
        public IParameterViewModel AnchorPointValue
        {
            get
            {
                return this.anchorPointValue;
            }

            set
            {
                this.Set(ref this.anchorPointValue, value);
            }
        }

        /// <summary>
        /// Gets or sets the level/distance value which has to be assigned to the anchor:<see cref="IPage.LevelValue"/>
        /// </summary>
        public IParameterViewModel AnchorPointLevelValue
        {
            get
            {
                return this.anchorPointLevelValue;
            }

            set
            {
                this.Set(ref this.anchorPointLevelValue, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether indicates if tank control should be rendered
        /// </summary>
        public bool TankControlRenderEnabled
        {
            get
            {
                return this.tankControlRenderEnabled;
            }

            private set
            {
                this.Set(ref this.tankControlRenderEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets TankViewMode
        /// </summary>
        public TankViewPresetsType TankViewMode
        {
            get
            {
                return this.tankViewMode;
            }

            internal set
            {
                this.Set(ref this.tankViewMode, value);
            }
        }

        /// <summary>
        /// Gets or sets the Parameter for the measured level value
        /// </summary>
        public IParameterViewModel LevelValueParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the VariableMappingProvider
        /// </summary>
        public VariableMappingProvider MappingProvider { get; internal set; }

        /// <summary>
        /// Gets or sets the Parameter for the pvassignment option
        /// </summary>
        public IParameterViewModel PVAssignmentParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the Current/Device output value
        /// </summary>
        public IParameterViewModel CurrentValueParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the Current/Device output status
        /// </summary>
        public IParameterViewModel CurrentStatusParameter { get; internal set; }

        /// <summary>
        /// Gets or sets offset for level value
        /// </summary>
        public IParameterViewModel ReferenceOffsetParameter { get; internal set; }

        /// <summary>
        /// Gets or sets end height/length
        /// </summary>
        public IParameterViewModel EndLengthParameter { get; internal set; }

        /// <summary>
        /// Gets or sets PV% of range
        /// </summary>
        public IParameterViewModel PvPercentOfRangeParameter { get; internal set; }

        /// <summary>
        /// Gets or sets PV% of range status
        /// </summary>
        public IParameterViewModel PvPercentOfRangeStatus { get; internal set; }

        /// <summary>
        /// Gets or sets the right bubble Primary parameter value
        /// </summary>
        public IParameterViewModel RightBubbleValueParameter
        {
            get
            {
                return this.rightBubbleValueParameter;
            }

            set
            {
                this.Set(ref this.rightBubbleValueParameter, value);
            }
        }

        /// <summary>
        /// Gets or sets the right bubble Primary parameter status
        /// </summary>
        public IParameterViewModel RightBubbleStatusParameter
        {
            get
            {
                return this.rightBubbleStatusParameter;
            }

            set
            {
                this.Set(ref this.rightBubbleStatusParameter, value);
            }
        }

        /// <summary>
        /// Gets or sets the right bubble Secondary Parameter value
        /// </summary>
        public IParameterViewModel RightBubbleSecondaryParameter
        {
            get
            {
                return this.rightBubbleSecondaryValueParameter;
            }

            set
            {
                this.Set(ref this.rightBubbleSecondaryValueParameter, value);
            }
        }

        /// <summary>
        /// Gets or sets the right bubble Tertiary parameter value
        /// </summary>
        public IParameterViewModel RightBubbleTertiaryParameter
        {
            get
            {
                return this.rightBubbleTertiaryValueParameter;
            }

            set
            {
                this.Set(ref this.rightBubbleTertiaryValueParameter, value);
            }
        }

        /// <summary>
        /// Gets or sets the left bubble Primary parameter value
        /// </summary>
        public IParameterViewModel LeftBubblePrimaryParameter
        {
            get
            {
                return this.leftBubblePrimaryValueParameter;
            }

            set
            {
                this.Set(ref this.leftBubblePrimaryValueParameter, value);
            }
        }

        /// <summary>
        /// Gets or sets the left bubble Secondary Parameter value
        /// </summary>
        public IParameterViewModel LeftBubbleSecondaryParameter
        {
            get
            {
                return this.leftBubbleSecondaryValueParameter;
            }

            set
            {
                this.Set(ref this.leftBubbleSecondaryValueParameter, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether PV assignment is level or ullage
        /// </summary>
        public bool IsPvDistance
        {
            get
            {
                return this.isPvDistance;
            }

            set
            {
                this.Set(ref this.isPvDistance, value);
            }
        }

        public LocalizedString RightBubbleLabel
        {
            get
            {
                return this.rightBubbleLabel;
            }

            set
            {
                this.Set(ref this.rightBubbleLabel, value);
            }
        }

        /// <summary>
        /// Gets SmartEchoLevelPercentParameter
        /// </summary>
        public IParameterViewModel SmartEchoLevelPercentParameter
        {
            get
            {
                return this.smartEchoLevelPercentParameter;
            }

            private set
            {
                this.Set(ref this.smartEchoLevelPercentParameter, value);
            }
        }

        /// <summary>
        /// Gets SmartEchoDistanceParameter
        /// </summary>
        public IParameterViewModel SmartEchoDistanceParameter
        {
            get
            {
                return this.smartEchoDistanceParameter;
            }

            private set
            {
                this.Set(ref this.smartEchoDistanceParameter, value);
            }
        }

        /// <summary>
        /// Gets or sets the SmartEchoLevelDeviceParameter
        /// </summary>
        public IParameterViewModel SmartEchoLevelDeviceParameter
        {
            get
            {
                return this.smartEchoLevelDeviceParameter;
            }

            internal set
            {
                // The equality check keeps a second assignment of the same instance from adding a
                // duplicate handler. A new instance gets
                // SmartEchoLevelDeviceParameter_PropertyChanged, which copies its value into
                // SmartEchoLevelParameter.
                if (this.SmartEchoLevelDeviceParameter != value)
                {
                    this.Set(ref this.smartEchoLevelDeviceParameter, value);
                    this.SmartEchoLevelDeviceParameter.PropertyChanged +=
                        this.SmartEchoLevelDeviceParameter_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the SmartEchoLevelParameter
        /// </summary>
        public IParameterViewModel SmartEchoLevelParameter
        {
            get
            {
                return this.smartEchoLevelParameter;
            }

            internal set
            {
                // A new instance is hooked to SmartEchoLevelParameter_PropertyChanged, so each
                // display-value change recomputes the derived distance and percent. The equality
                // check avoids hooking the same instance twice.
                if (this.SmartEchoLevelParameter != value)
                {
                    this.Set(ref this.smartEchoLevelParameter, value);
                    this.SmartEchoLevelParameter.PropertyChanged += this.SmartEchoLevelParameter_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a smart echo test is running
        /// </summary>
        public bool IsSmartEchoTest
        {
            get
            {
                return this.isSmartEchoTest;
            }

            set
            {
                this.Set(ref this.isSmartEchoTest, value);
            }
        }

        public LocalizedString LeftBubbleLabel
        {
            get
            {
                return this.leftBubbleLabel;
            }

            set
            {
                this.Set(ref this.leftBubbleLabel, value);
            }
        }

        /// <summary>
        /// The map links an alert status key to a bit mask. UpdateAlerts walks the entries in the
        /// order set by the given comparer and takes the first key whose mask hits the summary, so
        /// the comparer decides which key wins when several masks match.
        /// </summary>
        internal IDictionary<int, uint> AlertStatusMask { get; } =
            new SortedDictionary<int, uint>(new ReverseComparer<int>());

        /// <summary>
        /// The owner assigns these parameters, and only this class reads them through the private
        /// getters. They supply level and ullage values, their statuses and their range bounds.
        /// </summary>
        internal IParameterViewModel LevelStatusParameter { private get; set; }

        internal IParameterViewModel UllageLowerRangeParameter { private get; set; }

        internal IParameterViewModel UllageUpperRangeParameter { private get; set; }

        internal IParameterViewModel UllageValueParameter { private get; set; }

        internal IParameterViewModel UllageStatusParameter { private get; set; }

        internal IParameterViewModel LevelLowerRangeParameter { private get; set; }

        internal IParameterViewModel LevelUpperRangeParameter { private get; set; }

        /// <summary>
        /// Selects which bits of the alert summary UpdateAlerts counts for AlertsCount. With a mask
        /// of 0, the count is always 0.
        /// </summary>
        internal uint AlertsCountMask { get; set; }

        internal IParameterViewModel AlertSummaryParameter
        {
            get
            {
                return this.alertSummaryParameter;
            }

            set
            {
                // Detaches from the old parameter before storing the new one, so at most one
                // OnAlertSummaryChanged handler stays attached. Reassigning the same instance
                // detaches and then reattaches it, which also leaves exactly one handler.
                if (this.alertSummaryParameter != null)
                {
                    this.alertSummaryParameter.PropertyChanged -= this.OnAlertSummaryChanged;
                }

                if (this.alertSummaryParameter != value)
                {
                    this.alertSummaryParameter = value;
                }

                if (this.alertSummaryParameter != null)
                {
                    this.alertSummaryParameter.PropertyChanged += this.OnAlertSummaryChanged;
                }
            }
        }

        /// <summary>
        /// Loading logic
        /// </summary>
        public override void Load()
        {
            // The PV range has to be refreshed first because it sets IsPvDistance, which the next
            // step reads to choose between the ullage and level value for the anchor's level.
            this.UpdatePvRangeInfo();

            this.AnchorPointLevelValue = this.IsPvDistance
                                             ? this.UllageValueParameter
                                             : this.LevelValueParameter;

            // The subscription is created only when none exists, so repeated Load calls reuse the
            // first subscription instead of stacking more.
            if (!this.Subscriptions.Any())
            {
                // Cyclic subscription list covering the current output value and status, the level
                // and ullage values with their statuses, and PV percent of range: seven names in
                // all.
                List<string> paramterNamesList = new List<string>
                                                     {
                                                         this.CurrentValueParameter.DeviceParameter.Info.Name,
                                                         this.CurrentStatusParameter.DeviceParameter.Info.Name,
                                                         this.LevelValueParameter.DeviceParameter.Info.Name,
                                                         this.LevelStatusParameter.DeviceParameter.Info.Name,
                                                         this.UllageValueParameter.DeviceParameter.Info.Name,
                                                         this.UllageStatusParameter.DeviceParameter.Info.Name,
                                                         this.PvPercentOfRangeParameter.DeviceParameter.Info.Name,
                                                     };

                SubscriptionId subscriptionId =
                    this.UipTools.Device.CreateSubscription(paramterNamesList, 5000, SubscriptionMode.Cyclic);
                this.Subscriptions.Add(subscriptionId);
            }

            base.Load();
        }

        /// <summary>
        /// Uses an exact float comparison: only a device output of exactly 4.0f anchors to the
        /// lower range value. Any other value, such as 20.0f or 4.01f, anchors to the upper range
        /// value.
        /// </summary>
        public void UpdateTankControl(float deviceOutput)
        {
            if (deviceOutput == 4.0f)
            {
                this.AnchorPointValue = this.LowerRangeValueParameter;
            }
            else
            {
                this.AnchorPointValue = this.UpperRangeValueParameter;
            }
        }

        /// <summary>
        /// Translate label and unit of parameter
        /// </summary>
        public override void Translate()
        {
            // The two locally owned labels are translated before the base translation runs.
            this.deviceOutputLabel.Translate();
            this.targetOutputLabel.Translate();
            base.Translate();
        }

        public void SimulationCompletionUpdate()
        {
            // Once a simulation finishes, the level marker is pointed at the same parameter as the
            // anchor, so both show the simulated target.
            this.AnchorPointLevelValue = this.AnchorPointValue;
        }

        public override bool MoveToNextPage()
        {
            // When the current step refuses to advance, nothing moves, but the method still
            // returns true. False comes back only when the current step agrees to advance and is
            // already the last page.
            if (((IWizardPage)this.CurrentPage).MoveToNextPage())
            {
                if (this.Pages.IndexOf(this.CurrentPage) < this.Pages.Count - 1)
                {
                    // If the step has pending changes that can be applied, applying them takes
                    // over the advance: ApplyChangesCallback switches pages after the write.
                    // Otherwise the wizard advances directly here.
                    if (this.ApplyChangesCommandCanExecute(null))
                    {
                        this.ApplyChangesCommandExecute(string.Empty);
                    }
                    else
                    {
                        // The parent's step counter is increased together with the page switch so
                        // the displayed step index stays in step. This cast requires the parent to
                        // be a ProofTestWizardRootPage.
                        this.SwitchToNextPage();
                        ((ProofTestWizardRootPage)this.ParentPage).IncreaseStepIndex();
                    }
                }
                else if (this.Pages.IndexOf(this.CurrentPage) == this.Pages.Count - 1)
                {
                    return false;
                }
                else
                {
                    // This branch only runs when IndexOf returns -1, that is, when CurrentPage is
                    // not in Pages. It just logs a warning.
                    Logger.Trace(TraceLevel.Warning, "Why current page is out of range?");
                }
            }

            return true;
        }

        /// <summary>
        /// Refreshes the parameter values from the device
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // The order matters: refreshed values come first, then the range bounds and
            // IsPvDistance, then the distance, and the percent last, because in distance mode the
            // percent is computed from the freshly derived distance.
            this.Parameters.Refresh();
            this.UpdatePvRangeInfo();
            this.UpdateSmartEchoDistance();
            this.UpdateSmartEchoPercent();
            // From the first refresh on, the tank control is allowed to render with loaded values.
            this.TankControlRenderEnabled = true;
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Refreshes the parameter values from the device forcefully
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            // Same sequence as RefreshValuesCallback, but it forces a reload of every parameter
            // before the derived values are recomputed.
            this.Parameters.ForceRefresh();
            this.UpdatePvRangeInfo();
            this.UpdateSmartEchoDistance();
            this.UpdateSmartEchoPercent();
            this.TankControlRenderEnabled = true;
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Disposing the Resources
        /// </summary>
        /// <param name="disposing">
        /// Dispoing True/false
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first. The disposed flag makes a second call skip the handler
            // removal, and it stops later range and antenna updates.
            base.Dispose(disposing);
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Removes the handlers this class attached in the property setters.
                    // AlertSummaryParameter's handler is not removed here.
                    if (this.SmartEchoLevelParameter != null)
                    {
                        this.SmartEchoLevelParameter.PropertyChanged -= this.SmartEchoLevelParameter_PropertyChanged;
                    }

                    if (this.SmartEchoLevelDeviceParameter != null)
                    {
                        this.SmartEchoLevelDeviceParameter.PropertyChanged -=
                            this.SmartEchoLevelDeviceParameter_PropertyChanged;
                    }

                    if (this.antennaTypeParameter != null)
                    {
                        this.antennaTypeParameter.PropertyChanged -= this.AntennaTypeChanged;
                    }

                    if (this.antennaExtensionLengthParameter != null)
                    {
                        this.antennaExtensionLengthParameter.PropertyChanged -= this.AntennaExtensionChanged;
                    }
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Apply values to the step
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            // The progress dialog shown during the apply is hidden first. The wizard only advances
            // when the current step reports no status error; otherwise the user stays on the step.
            this.UipTools.Dialog.Progress.Hide();
            if (!((DevicePageBase)this.CurrentPage).HasStatusError)
            {
                if (this.Pages.IndexOf(this.CurrentPage) < this.Pages.Count - 1)
                {
                    this.SwitchToNextPage();
                    ((ProofTestWizardRootPage)this.ParentPage).IncreaseStepIndex();
                }
                else
                {
                    // On the last page, the parent is told to move past this whole wizard instead
                    // of switching to another step.
                    if (this.Pages.IndexOf(this.CurrentPage) == this.Pages.Count - 1)
                    {
                        ((ProofTestWizardRootPage)this.ParentPage).SwitchToNext();
                    }
                }
            }
        }

        /// <summary>
        /// Raises a PropertyChanged event for the specified property.
        /// </summary>
        /// <param name="propertyName">
        /// Optional Property name
        /// </param>
        protected override void OnPropertyChanged(string propertyName)
        {
            // Reacts to step changes before the base notification goes out: the PV range is
            // re-read, a Current step gets its target output on the left bubble, and the tank
            // bindings are rebuilt only when the new step's view preset differs from the current
            // one.
            if (propertyName.Equals("CurrentPage"))
            {
                PtStepViewModelBase page = this.CurrentPage as PtStepViewModelBase;
                if (page != null)
                {
                    this.UpdatePvRangeInfo();
                    if (page.HandledValueType == PtStepHandledValueType.Current)
                    {
                        this.LeftBubblePrimaryParameter = page.TargetOutputParameter;
                    }

                    // If two consecutive steps share a preset, UpdateTankControlViewMode is
                    // skipped, so the bubble and anchor bindings from the earlier step are kept.
                    if (page.TankViewPreset != this.TankViewMode)
                    {
                        this.UpdateTankControlViewMode(page);
                        this.TankViewMode = page.TankViewPreset;
                    }
                }
            }

            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Initialization of the PT Page
        /// </summary>
        protected override void Initialize()
        {
            // Starts at the first page with a 1-based step index and a step count equal to the
            // number of pages, before the base initialization runs.
            this.CurrentPage = this.Pages[0];
            this.StepCount = this.Pages.Count;
            this.StepIndex = 1;
            base.Initialize();
        }

        /// <summary>
        /// Updates the Bottom and Top Limit for PV Range
        /// </summary>
        private void UpdatePvRangeInfo()
        {
            if (!this.disposed)
            {
                // The PV assignment is re-read from the device each time. A null display value
                // keeps -1; a value that fails to parse becomes 0 through TryParse. Only a parsed
                // value of 1 selects ullage; for example, "1" selects the ullage bounds, and "0"
                // or "abc" selects the level bounds.
                this.PVAssignmentParameter.RefreshValue();
                int assignement = -1;
                if (this.PVAssignmentParameter.DisplayValue != null)
                {
                    int.TryParse(this.PVAssignmentParameter.DisplayValue, out assignement);
                }

                this.IsPvDistance = assignement == 1;

                double tmpLowerRange = 0;
                double tmpUpperRange = 0;

                IParameterViewModel tmpRangeValueLowerParam = this.LevelLowerRangeParameter;
                IParameterViewModel tmpRangeValueUpperParam = this.LevelUpperRangeParameter;

                if (this.IsPvDistance)
                {
                    tmpRangeValueLowerParam = this.UllageLowerRangeParameter;
                    tmpRangeValueUpperParam = this.UllageUpperRangeParameter;
                }

                // Each bound is used only when its converted value is a float that is not NaN;
                // otherwise it stays 0. For example, a NaN lower bound and an upper bound of 10
                // give Range0 = 0 and Range100 = 10.
                object tmpObject = tmpRangeValueLowerParam.ValidatedDisplayValueConverted;

                float tmpValue;

                if (tmpObject is float)
                {
                    tmpValue = (float)tmpObject;
                    if (!float.IsNaN(tmpValue))
                    {
                        tmpLowerRange = tmpValue;
                    }
                }

                tmpObject = tmpRangeValueUpperParam.ValidatedDisplayValueConverted;

                if (tmpObject is float)
                {
                    tmpValue = (float)tmpObject;
                    if (!float.IsNaN(tmpValue))
                    {
                        tmpUpperRange = tmpValue;
                    }
                }

                this.Range0 = tmpLowerRange;
                this.Range100 = tmpUpperRange;
            }
        }

        /// <summary>
        /// SmartEchoLevelParameter PropertyChanged event handler
        /// </summary>
        /// <param name="sender">
        /// sender object
        /// </param>
        /// <param name="e">
        /// event arguments
        /// </param>
        private void SmartEchoLevelParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the shown value matter here. The distance is recomputed before the
            // percent because in ullage mode the percent reads that distance.
            if ((e.PropertyName == "DisplayValueText") || (e.PropertyName == "DisplayValue"))
            {
                if (sender is IParameterViewModel)
                {
                    this.UpdateSmartEchoDistance();
                    this.UpdateSmartEchoPercent();
                }
            }
        }

        /// <summary>
        /// SmartEchoLevelDeviceParameter PropertyChanged event handler
        /// </summary>
        /// <param name="sender">
        /// sender object
        /// </param>
        /// <param name="e">
        /// event arguments
        /// </param>
        private void SmartEchoLevelDeviceParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((e.PropertyName == "DisplayValueText") || (e.PropertyName == "DisplayValue"))
            {
                // Copies the value read from the device into the local smart-echo level parameter,
                // and only when a converted value is present, so a missing reading does not
                // overwrite the last value.
                if (sender is IParameterViewModel && this.SmartEchoLevelDeviceParameter.ValidatedDisplayValueConverted != null)
                {
                    this.SmartEchoLevelParameter.DeviceParameter.Value.SetDeviceValue(
                        this.SmartEchoLevelDeviceParameter.ValidatedDisplayValueConverted);
                }
            }
        }

        /// <summary>
        /// Update the value for percentage for the Smart echo
        /// </summary>
        private void UpdateSmartEchoPercent()
        {
            // Percent = 100 × (value − Range0) / (Range100 − Range0). In distance mode the value
            // is the derived distance, otherwise the smart-echo level. For example, Range0 = 0.5,
            // Range100 = 10.5 and value 5.5 give 50. Equal bounds give an infinite or NaN double
            // result, not an exception. A non-float value writes NaN.
            IParameterViewModel tmpParam = this.IsPvDistance ? this.SmartEchoDistanceParameter : this.SmartEchoLevelParameter;
            if (this.IsSmartEchoTest && tmpParam != null)
            {
                if (tmpParam.ValidatedDisplayValueConverted is float)
                {
                    float tmp = (float)tmpParam.ValidatedDisplayValueConverted;
                    this.SmartEchoLevelPercentParameter.DeviceParameter.Value.SetDeviceValue(
                        (float)(100 * (tmp - this.Range0) / (this.Range100 - this.Range0)));
                }
                else
                {
                    this.SmartEchoLevelPercentParameter.DeviceParameter.Value.SetDeviceValue(float.NaN);
                }
            }
        }

        /// <summary>
        /// Update the value for distance for the Smart echo
        /// </summary>
        private void UpdateSmartEchoDistance()
        {
            // Distance = reference height − smart-echo level. For example, a reference height of
            // 12 and a level of 5 give 7. A non-float or NaN level, or a missing reference height,
            // writes NaN so that no stale distance remains.
            if (this.IsSmartEchoTest && this.SmartEchoLevelParameter != null)
            {
                if (this.SmartEchoLevelParameter.ValidatedDisplayValueConverted is float)
                {
                    float tmpValue = (float)this.SmartEchoLevelParameter.ValidatedDisplayValueConverted;
                    if (!float.IsNaN(tmpValue) && this.ReferenceHeightParameter.ValidatedDisplayValueConverted != null)
                    {
                        this.SmartEchoDistanceParameter.DeviceParameter.Value.SetDeviceValue(
                            (float)this.ReferenceHeightParameter.ValidatedDisplayValueConverted - tmpValue);
                    }
                    else
                    {
                        this.SmartEchoDistanceParameter.DeviceParameter.Value.SetDeviceValue(float.NaN);
                    }
                }
                else
                {
                    this.SmartEchoDistanceParameter.DeviceParameter.Value.SetDeviceValue(float.NaN);
                }
            }
        }

        /// <summary>
        /// Based on the given type update the Properties of Tank Control
        /// </summary>
        /// <param name="page">
        /// Selected Page
        /// </param>
        private void UpdateTankControlViewMode(PtStepViewModelBase page)
        {
            // Rebinds the tank view for the step's handled value type. Each branch follows
            // IsPvDistance to choose the ullage or level parameters, and a handled type not listed
            // here leaves every binding unchanged.
            switch (page.HandledValueType)
            {
                // Current step: the right bubble shows the device output value and status under
                // the device-output label, with its extra lines cleared. The left bubble gets the
                // target-output label; OnPropertyChanged sets its primary value.
                case PtStepHandledValueType.Current:

                    if (this.IsPvDistance)
                    {
                        this.AnchorPointLevelValue = this.UllageValueParameter;
                    }
                    else
                    {
                        this.AnchorPointLevelValue = this.LevelValueParameter;
                    }

                    this.RightBubbleValueParameter = this.CurrentValueParameter;
                    this.RightBubbleStatusParameter = this.CurrentStatusParameter;
                    this.RightBubbleLabel = this.deviceOutputLabel;

                    this.RightBubbleSecondaryParameter = null;
                    this.RightBubbleTertiaryParameter = null;

                    this.LeftBubbleLabel = this.targetOutputLabel;
                    this.LeftBubbleSecondaryParameter = null;
                    break;
                // Level step: the right bubble shows the measured level or ullage, with PV percent
                // of range as its second line. The left bubble is not changed here.
                case PtStepHandledValueType.Level:

                    this.RightBubbleSecondaryParameter = this.PvPercentOfRangeParameter;
                    this.RightBubbleTertiaryParameter = null;
                    if (this.IsPvDistance)
                    {
                        this.AnchorPointLevelValue = this.UllageValueParameter;

                        this.RightBubbleValueParameter = this.UllageValueParameter;
                        this.RightBubbleStatusParameter = this.UllageStatusParameter;
                        this.RightBubbleLabel = this.UllageValueParameter.Label;
                    }
                    else
                    {
                        this.AnchorPointLevelValue = this.LevelValueParameter;

                        this.RightBubbleValueParameter = this.LevelValueParameter;
                        this.RightBubbleStatusParameter = this.LevelStatusParameter;
                        this.RightBubbleLabel = this.LevelValueParameter.Label;
                    }

                    break;

                // Smart-echo step: the anchor follows the smart-echo distance or level. The right
                // bubble adds the current output and PV percent. The left bubble shows the
                // smart-echo level, plus its percent, but only in level mode.
                case PtStepHandledValueType.SmartEchoLevel:
                    this.RightBubbleSecondaryParameter = this.CurrentValueParameter;
                    this.RightBubbleTertiaryParameter = this.PvPercentOfRangeParameter;

                    this.LeftBubbleLabel = this.SmartEchoLevelParameter.Label;
                    this.LeftBubblePrimaryParameter = this.SmartEchoLevelParameter;
                    if (this.IsPvDistance)
                    {
                        this.AnchorPointValue = this.SmartEchoDistanceParameter;
                        this.AnchorPointLevelValue = this.UllageValueParameter;

                        this.RightBubbleValueParameter = this.UllageValueParameter;
                        this.RightBubbleStatusParameter = this.UllageStatusParameter;
                        this.RightBubbleLabel = this.UllageValueParameter.Label;
                        this.LeftBubbleSecondaryParameter = null;
                    }
                    else
                    {
                        this.AnchorPointValue = this.SmartEchoLevelParameter;
                        this.AnchorPointLevelValue = this.LevelValueParameter;

                        this.RightBubbleValueParameter = this.LevelValueParameter;
                        this.RightBubbleStatusParameter = this.LevelStatusParameter;
                        this.RightBubbleLabel = this.LevelValueParameter.Label;
                        this.LeftBubbleSecondaryParameter = this.SmartEchoLevelPercentParameter;
                    }

                    break;
            }
        }

        /// <summary>
        /// Antenna Property Changed event handler
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change other than DisplayValueText triggers a recompute of the
            // antenna and seal types.
            if (e.PropertyName != nameof(IParameterViewModel.DisplayValueText))
            {
                this.UpdateAntennaType();
            }
        }

        /// <summary>
        /// Antenna Property Changed event handler
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        private void AntennaExtensionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change of the extension length other than
            // ValidatedDisplayValueConverted triggers a recompute of the antenna and seal types.
            if (e.PropertyName != nameof(IParameterViewModel.ValidatedDisplayValueConverted))
            {
                this.UpdateAntennaType();
            }
        }

        /// <summary>
        /// Update Antenna Type from extension and type information
        /// </summary>
        private void UpdateAntennaType()
        {
            if (!this.disposed)
            {
                // Both types are derived from the antenna type's display value together with the
                // extension length. When no extension parameter is set, null is passed for the
                // length.
                this.AntennaType =
                    this.DeviceControlInformationProvider.ProvideAntennaType(
                        this.AntennaTypeParameter.DisplayValue,
                        this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
                this.SealType =
                    this.DeviceControlInformationProvider.ProvideSealType(
                        this.AntennaTypeParameter.DisplayValue,
                        this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            }
        }

        private void OnAlertSummaryChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayValue changes are handled. A summary that does not parse as an unsigned
            // integer is ignored, so the previous alert status and count remain.
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                if (uint.TryParse(this.AlertSummaryParameter?.DisplayValue, out uint status))
                {
                    this.UpdateAlerts(status);
                }
            }
        }

        private void UpdateAlerts(uint status)
        {
            bool isStatusSet = false;
            // The first mask that shares any bit with the status sets AlertStatus; when no mask
            // matches, AlertStatus falls back to 0.
            foreach (KeyValuePair<int, uint> s in this.AlertStatusMask)
            {
                if ((status & s.Value) != 0)
                {
                    this.AlertStatus = s.Key;
                    isStatusSet = true;
                    break;
                }
            }

            if (!isStatusSet)
            {
                this.AlertStatus = 0;
            }

            status &= this.AlertsCountMask;

            int statusCount = 0;
            // Counts the set bits left after masking; each step clears the lowest set bit. For
            // example, status 0b1011 with mask 0b0011 leaves 0b0011, which takes two iterations,
            // so AlertsCount becomes 2.
            while (status != 0)
            {
                status &= status - 1;
                statusCount++;
            }

            this.AlertsCount = statusCount;
        }
    }
}
