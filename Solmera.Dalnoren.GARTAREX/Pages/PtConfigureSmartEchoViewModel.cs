/*
 * Backs the page where the smart echo level is configured during a proof test. A builder hands it
 * parameter view models, and it listens to their change notifications to keep derived state
 * current. Antenna parameter changes recompute antenna and seal types through the device control
 * information provider. Alert summary changes recompute the matching alert status and the alert
 * count, and smart echo level changes mirror the validated value into SmartEchoLevel. Each refresh
 * recomputes whether the primary variable is distance and which range limits apply. Applying
 * changes writes the configured level, reads it back from the device and navigates back.
 */
namespace Solmera.Dalnoren.GARTAREX.Pages
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Dialog;
    using Solmera.Dalnoren.UI.Pages;

    public class PtConfigureSmartEchoViewModel : DevicePageBase
    {
        private int alertStatus;
        private IParameterViewModel alertSummaryParameter;
        private int alertsCount;
        private double smartLevel;
        private bool isPvDistance;
        private double range0;
        private double range100;
        private bool tankControlRenderEnabled;
        /// <summary>
        /// Set once by Dispose; after that, UpdatePvDistanceAndRanges and UpdateAntennaType do
        /// nothing, so late notifications are ignored.
        /// </summary>
        private bool disposed;
        private IParameterViewModel smartEchoLevelParameter;
        private IParameterViewModel antennaTypeParameter;
        private IParameterViewModel antennaExtensionLengthParameter;
        private DeviceControlAntennaType antennaType;
        private DeviceControlSealType sealType;

        /// <summary>
        /// Maps an alert status to the alert summary bits that raise it. UpdateAlerts walks it in
        /// the order its ReverseComparer gives and takes the first key whose mask matches, so that
        /// order decides which status wins when several match.
        /// </summary>
        internal IDictionary<int, uint> AlertStatusMask { get; } =
            new SortedDictionary<int, uint>(new ReverseComparer<int>());

        public PtConfigureSmartEchoViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
        }

        public override string Name
        {
            get { return "PtConfigureSmartEcho"; }
        }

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

        public DeviceControlTransmitterHeadType TransmitterHeadType { get; set; }

        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; set; }

        public IParameterViewModel ReferenceHeightParameter { get; internal set; }

        public IParameterViewModel ReferenceOffsetParameter { get; internal set; }

        public IParameterViewModel BottomOffsetParameter { get; internal set; }

        public IParameterViewModel AntennaTypeParameter
        {
            get
            {
                return this.antennaTypeParameter;
            }

            // A non-null value gets AntennaTypeChanged attached, and Dispose detaches it.
            internal set
            {
                this.antennaTypeParameter = value;

                if (this.antennaTypeParameter != null)
                {
                    this.antennaTypeParameter.PropertyChanged += this.AntennaTypeChanged;
                }
            }
        }

        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get
            {
                return this.antennaExtensionLengthParameter;
            }

            // A non-null value gets AntennaExtensionChanged attached, and Dispose detaches it.
            internal set
            {
                this.antennaExtensionLengthParameter = value;

                if (this.antennaExtensionLengthParameter != null)
                {
                    this.antennaExtensionLengthParameter.PropertyChanged += this.AntennaExtensionChanged;
                }
            }
        }

        public IParameterViewModel MountingTypeParameter { get; internal set; }

        public IParameterViewModel ProductTypeParameter { get; internal set; }

        public IParameterViewModel TankShapeParameter { get; internal set; }

        public IParameterViewModel TankTopShapeParameter { get; internal set; }

        public IParameterViewModel TankBottomShapeParameter { get; internal set; }

        public IParameterViewModel TankEndShapeParameter { get; internal set; }

        public IParameterViewModel TankHeightParameter { get; internal set; }

        public IParameterViewModel TankWidthParameter { get; internal set; }

        public IParameterViewModel TankLengthParameter { get; internal set; }

        public IParameterViewModel TopHeightParameter { get; internal set; }

        public IParameterViewModel BottomHeightParameter { get; internal set; }

        public IParameterViewModel EndLengthParameter { get; internal set; }

        public IParameterViewModel LevelLrvParameter { get; internal set; }

        public IParameterViewModel LevelUrvParameter { get; internal set; }

        public IParameterViewModel DistanceLrvParameter { get; internal set; }

        public IParameterViewModel DistanceUrvParameter { get; internal set; }

        public IParameterViewModel PrimaryVariableParameter { get; internal set; }

        public IParameterViewModel SmartEchoLevelParameter
        {
            get
            {
                return this.smartEchoLevelParameter;
            }

            // Subscribes only when the value differs from the current one, so reassigning the same
            // view model adds no second handler.
            internal set
            {
                if (value != this.smartEchoLevelParameter)
                {
                    this.smartEchoLevelParameter = value;
                    ((INotifyPropertyChanged)this.SmartEchoLevelParameter).PropertyChanged += this.SmartEchoLevelChanged;
                }
            }
        }

        /// <summary>
        /// Holds the validated smart echo level as a double, and SmartEchoLevelChanged keeps it in
        /// step with the parameter.
        /// </summary>
        public double SmartEchoLevel
        {
            get { return this.smartLevel; }
            set { this.Set(ref this.smartLevel, value); }
        }

        /// <summary>
        /// True when the primary variable display value parses to 1. It is set by
        /// UpdatePvDistanceAndRanges, which also uses it to pick the distance or level limits.
        /// </summary>
        public bool IsPvDistance
        {
            get { return this.isPvDistance; }
            private set { this.Set(ref this.isPvDistance, value); }
        }

        /// <summary>
        /// Lower range limit, taken from the distance or level LRV parameter, or 0.0 when that
        /// value is not a float.
        /// </summary>
        public double Range0
        {
            get { return this.range0; }
            private set { this.Set(ref this.range0, value); }
        }

        public double Range100
        {
            get { return this.range100; }
            private set { this.Set(ref this.range100, value); }
        }

        public int AlertStatus
        {
            get { return this.alertStatus; }
            private set { this.Set(ref this.alertStatus, value); }
        }

        public int AlertsCount
        {
            get { return this.alertsCount; }
            private set { this.Set(ref this.alertsCount, value); }
        }

        public bool TankControlRenderEnabled
        {
            get { return this.tankControlRenderEnabled; }
            private set { this.Set(ref this.tankControlRenderEnabled, value); }
        }

        public override List<PathElement> BreadcrumbsLabels
        {
            // Returns a new empty list on every read, so this page adds no breadcrumb entries.
            get { return new List<PathElement>(); }
        }

        public string ConfigureSmartEchoLevelParameterName { get; set; }

        public string SmartEchoLevelDeviceParameterName { get; set; }

        /// <summary>
        /// Alert summary bits that count as alerts; UpdateAlerts counts the set bits after masking
        /// with it.
        /// </summary>
        internal uint AlertsCountMask { get; set; }

        internal IParameterViewModel AlertSummaryParameter
        {
            get
            {
                return this.alertSummaryParameter;
            }

            // Detaches the handler from the old parameter before assigning, then attaches it to
            // the new one. Reassigning the same view model therefore ends with exactly one
            // subscription, and assigning null, as Dispose does, leaves none.
            set
            {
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
        /// Asks the user with a yes/no dialog only when SkipNavigateOutConfirmationCheck is set,
        /// and any answer other than Yes blocks navigation by returning false. With the flag clear
        /// it always allows leaving.
        /// </summary>
        public override bool CheckNavigateOutConfirmation()
        {
            if (SmartEchoTestHelper.SkipNavigateOutConfirmationCheck)
            {
                var header = ResourceManager.FindString("STR_ProofTestIsInProgress");
                var message = ResourceManager.FindString("STR_AreYouSureToExitProofTest");
                var notUsedMessage = string.Empty;

                var result = this.UipTools.Dialog.Message.ShowModal(header, message, notUsedMessage,
                    MessageButtonPreset.YesNo, MessageIcon.Question);
                if (result != MessageResult.Yes)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Recomputes range data, clears write protection on the smart echo level device parameter
        /// and turns on tank rendering, all before the base refresh. Tank rendering stays off until
        /// the first refresh.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.UpdatePvDistanceAndRanges();
            this.SmartEchoLevelParameter.DeviceParameter.Access.IsWriteProtected = false;
            this.TankControlRenderEnabled = true;

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Repeats the three steps of RefreshValuesCallback for a forced refresh.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.UpdatePvDistanceAndRanges();
            this.SmartEchoLevelParameter.DeviceParameter.Access.IsWriteProtected = false;
            this.TankControlRenderEnabled = true;

            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Calls the base first, and the disposed flag makes sure handlers are detached only once.
        /// The smart echo and alert summary handlers are removed only when disposing is true, while
        /// the antenna handlers are removed in either case. Setting AlertSummaryParameter to null
        /// goes through its setter, which unsubscribes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!this.disposed)
            {
                if (disposing)
                {
                    this.SmartEchoLevelParameter.PropertyChanged -= this.SmartEchoLevelChanged;
                    this.AlertSummaryParameter = null;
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

            // Runs on every call, repeated ones included, so the navigate-out confirmation flag is
            // always cleared when this page is disposed.
            SmartEchoTestHelper.SkipNavigateOutConfirmationCheck = false;
        }

        /// <summary>
        /// Shows the progress dialog before the base command runs; ApplyChangesCallback hides it
        /// afterwards.
        /// </summary>
        protected override void ApplyChangesCommandExecute(string str)
        {
            this.UipTools.Dialog.Progress.Show();

            base.ApplyChangesCommandExecute(str);
        }

        /// <summary>
        /// Writes only when the primary variable parameter is not write-protected and the smart
        /// echo level has a validated value. Otherwise nothing is sent, but the progress dialog is
        /// still hidden and the page still navigates back.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            if (!this.PrimaryVariableParameter.DeviceParameter.Access.IsWriteProtected)
            {
                if (this.SmartEchoLevelParameter.ValidatedDisplayValueConverted != null)
                {                    
                    // The value goes to the parameter named ConfigureSmartEchoLevelParameterName,
                    // and SmartEchoLevelDeviceParameterName is then read, so the stored level is
                    // requested again after the write.
                    var toBeWritten = new List<WriteSpecifier>
                    {
                        new WriteSpecifier(
                            this.ConfigureSmartEchoLevelParameterName,
                            this.SmartEchoLevelParameter.ValidatedDisplayValueConverted)
                    };

                    ((UipTools)this.UipTools).Device.WriteParameters(toBeWritten, QueuePriority.View);

                    List<string> toBeRead = new List<string> { this.SmartEchoLevelDeviceParameterName };

                    ((UipTools)this.UipTools).Device.ReadParameters(toBeRead, QueuePriority.View);
                }
            }

            this.UipTools.Dialog.Progress.Hide();

            base.ApplyChangesCallback();
            // Navigating back comes after the base callback, so the base handling of applied
            // changes runs first.
            this.UipTools.Navigation.ExecuteNavigateBack();
        }

        /// <summary>
        /// Reacts only to DisplayValueText or DisplayValue changes, and only when a validated value
        /// exists. That value is unboxed as float and widened to double.
        /// </summary>
        private void SmartEchoLevelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayValueText" || e.PropertyName == "DisplayValue")
            {
                if (sender is IParameterViewModel)
                {
                    if (this.SmartEchoLevelParameter.ValidatedDisplayValueConverted != null)
                    {
                        this.SmartEchoLevel =
                            Convert.ToDouble((float)this.SmartEchoLevelParameter.ValidatedDisplayValueConverted);
                    }
                }
            }
        }

        /// <summary>
        /// Example: a PrimaryVariable display value of "1" makes IsPvDistance true and selects the
        /// distance LRV/URV, say 0.5f and 12f, giving Range0 0.5 and Range100 12. A value of "0",
        /// "abc" or null selects the level limits instead. Any limit whose validated value is not a
        /// float leaves its range at 0.0.
        /// </summary>
        private void UpdatePvDistanceAndRanges()
        {
            if (!this.disposed)
            {
                var isPvDistance = false;
                if (this.PrimaryVariableParameter.DisplayValue != null)
                {
                    if (int.TryParse(this.PrimaryVariableParameter.DisplayValue, out int pv) && pv == 1)
                    {
                        isPvDistance = true;
                    }
                }

                this.IsPvDistance = isPvDistance;

                var range0 = 0.0;
                var range100 = 0.0;

                IParameterViewModel lrvParam = this.LevelLrvParameter;
                IParameterViewModel urvParam = this.LevelUrvParameter;

                if (this.IsPvDistance)
                {
                    lrvParam = this.DistanceLrvParameter;
                    urvParam = this.DistanceUrvParameter;
                }

                if (lrvParam.ValidatedDisplayValueConverted is float)
                {
                    range0 = (float)lrvParam.ValidatedDisplayValueConverted;
                }

                if (urvParam.ValidatedDisplayValueConverted is float)
                {
                    range100 = (float)urvParam.ValidatedDisplayValueConverted;
                }

                this.Range0 = range0;
                this.Range100 = range100;
            }
        }

        /// <summary>
        /// Skips DisplayValueText notifications and recomputes on any other property change.
        /// </summary>
        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "DisplayValueText")
            {
                this.UpdateAntennaType();
            }
        }

        /// <summary>
        /// Uses the opposite filter: every notification except ValidatedDisplayValueConverted
        /// triggers a recompute.
        /// </summary>
        private void AntennaExtensionChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ValidatedDisplayValueConverted")
            {
                this.UpdateAntennaType();
            }
        }

        /// <summary>
        /// Both types come from the provider set by SetDeviceControlInformation. It is given the
        /// antenna type display value and the extension length's validated value, or null when no
        /// extension parameter was built.
        /// </summary>
        private void UpdateAntennaType()
        {
            if (!this.disposed)
            {
                this.AntennaType = this.DeviceControlInformationProvider.ProvideAntennaType(
                    this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
                this.SealType = this.DeviceControlInformationProvider.ProvideSealType(
                    this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            }
        }

        /// <summary>
        /// Reacts only to DisplayValue. A null or non-numeric display value fails the uint parse
        /// and leaves alert status and count unchanged.
        /// </summary>
        private void OnAlertSummaryChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayValue")
            {
                if (uint.TryParse(this.AlertSummaryParameter?.DisplayValue, out uint alertsInt))
                {
                    this.UpdateAlerts(alertsInt);
                }
            }
        }

        /// <summary>
        /// Example: status 0b1011 with AlertsCountMask 0b0011 keeps 0b0011. Each pass of the loop
        /// clears the lowest set bit (0b0011, then 0b0010, then 0), so AlertsCount is 2.
        /// AlertStatus is the first key in AlertStatusMask order whose mask shares a bit with
        /// status, or 0 when none does.
        /// </summary>
        private void UpdateAlerts(uint status)
        {
            var isStatusSet = false;

            foreach (var item in this.AlertStatusMask)
            {
                if ((status & item.Value) != 0)
                {
                    this.AlertStatus = item.Key;
                    isStatusSet = true;
                    break;
                }
            }

            if (!isStatusSet)
            {
                this.AlertStatus = 0;
            }

            status &= this.AlertsCountMask;
            var count = 0;
            while (status > 0)
            {
                status &= status - 1;
                count++;
            }

            this.AlertsCount = count;
        }
    }
}
