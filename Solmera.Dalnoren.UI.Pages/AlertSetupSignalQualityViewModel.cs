using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <inheritdoc />
    /// <summary>
    /// View Model (VM) for the optional/configurable Signal Quality Alert Settings page
    /// </summary>
    public class AlertSetupSignalQualityViewModel : DevicePageBase
    {
        private bool isSignalQualityDisabled;
        private bool disposed;
        private IParameterViewModel timeSinceLastResetParameter;
        /// <summary>
        /// "..." is shown until the reset parameter yields a display value that parses as an
        /// unsigned integer.
        /// </summary>
        private string timeSinceLastReset = "...";
        private string signalQualityPropertyName;

        /// <inheritdoc cref="DevicePageBase.DevicePageBase" />  
        [SuppressMessage("ReSharper", "SA1401", Justification = "IMeasVarOutOfRangePolicyParameter causes notification for IsOutOfRangePolicyConfigurable")]
        internal AlertSetupSignalQualityViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = DalnorenStrings.STR_SignalQualityAlert;
            // The subscription lives for the whole page lifetime and is removed only in Dispose.
            UipTools.Device.Options.PropertyChanged += OnDeviceOptionsChanged;
        }

        /// <summary>
        /// Gets the parameter enabling the signal quality alert
        /// </summary>
        public IParameterViewModel EnableSignalQualityParameter { get; internal set; }

        /// <summary>
        /// Gets the parameter setting the signal quality alert limit
        /// </summary>
        public IParameterViewModel SignalQualityLimitParameter { get; internal set; }

        /// <summary>
        /// Gets the parameter setting the signal quality alert deadband
        /// </summary>
        public IParameterViewModel SignalQualityDeadbandParameter { get; internal set; }

        /// <summary>
        /// Gets the parameter showing the current SQI value
        /// </summary>
        public IParameterViewModel SignalQualityValueParameter { get; internal set; }

        /// <summary>
        /// Gets the parameter showing the min SQI value since start
        /// </summary>
        public IParameterViewModel MinSignalQualityParameter { get; internal set; }

        /// <summary>
        /// Gets the parameter showing the max SQI value since start
        /// </summary>
        public IParameterViewModel MaxSignalQualityParameter { get; internal set; }

        /// <summary>
        /// Gets the parameter showing and resetting the max and min SQI value since start
        /// </summary>
        public IParameterViewModel TimeSinceLastResetParameter
        {
            get
            {
                return this.timeSinceLastResetParameter;
            }

            internal set
            {
                // The handler is attached only when a different reference is stored.
                if (Set(ref this.timeSinceLastResetParameter, value))
                {
                    this.timeSinceLastResetParameter.PropertyChanged += TimeChanged;
                }
            }
        }

        /// <inheritdoc />
        public override string Name => "SignalQualityAlert";

        /// <summary>
        ///  Gets a value indicating whether the signal quality software option is disabled
        /// </summary>
        public bool IsSignalQualityDisabled
        {
            get
            {
                return this.isSignalQualityDisabled;
            }

            private set
            {
                Set(ref this.isSignalQualityDisabled, value);
            }
        }

        /// <summary>
        /// Gets the time since last reset as string
        /// </summary>
        public string TimeSinceLastReset
        {
            get
            {
                return this.timeSinceLastReset;
            }

            private set
            {
                Set(ref this.timeSinceLastReset, value);
            }
        }

        /// <summary>
        /// Gets the property name for the signal quality software option
        /// </summary>
        public string SignalQualityPropertyName
        {
            get
            {
                return this.signalQualityPropertyName;
            }

            internal set
            {
                // The option is re-evaluated on every assignment, even when Set reports no change,
                // so the disabled flag follows the new name.
                Set(ref this.signalQualityPropertyName, value);
                UpdateSoftwareOptions();
            }
        }

        /// <inheritdoc />
        protected override void RefreshValuesSync(System.Action operationCallback)
        {
            // Only the four live readings are marked stale; the enable, limit and deadband
            // parameters keep their cached values.
            SignalQualityValueParameter.DeviceParameter.Value.Invalidate();
            MinSignalQualityParameter.DeviceParameter.Value.Invalidate();
            MaxSignalQualityParameter.DeviceParameter.Value.Invalidate();
            TimeSinceLastResetParameter.DeviceParameter.Value.Invalidate();
            base.RefreshValuesSync(operationCallback);
        }

        /// <inheritdoc />
        protected override void RefreshValuesCallback()
        {
            // The option state and reset time are recomputed after every refresh, not only on
            // change events.
            UpdateSoftwareOptions();
            UpdateTimeSinceLastReset();
            base.RefreshValuesCallback();
        }

        /// <inheritdoc />
        protected override void ForceRefreshValuesCallback()
        {
            UpdateSoftwareOptions();
            UpdateTimeSinceLastReset();
            base.ForceRefreshValuesCallback();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                UipTools.Device.Options.PropertyChanged -= OnDeviceOptionsChanged;
                // This relies on the TimeSinceLastReset part having been supplied.
                this.timeSinceLastResetParameter.PropertyChanged -= TimeChanged;
            }

            disposed = true;
            base.Dispose(disposing);
        }

        private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other option changes are ignored.
            if (e.PropertyName == SignalQualityPropertyName)
            {
                UpdateSoftwareOptions();
            }
        }

        private void TimeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                this.UpdateTimeSinceLastReset();
            }
        }

        private void UpdateSoftwareOptions()
        {
            // The page counts as disabled whenever the option reads false.
            this.IsSignalQualityDisabled = !UipTools.Device.Options.GetBoolOption(SignalQualityPropertyName);
        }

        private void UpdateTimeSinceLastReset()
        {
            // An unparsable display value keeps the previous text.
            if (uint.TryParse(this.TimeSinceLastResetParameter.DisplayValue, out uint parsedTime))
            {
                // Integer division by 18000 truncates: 36000 gives "2" and 17999 gives "0".
                this.TimeSinceLastReset = (parsedTime / (60 * 60 * 5)).ToString();
            }
        }
    }
}
