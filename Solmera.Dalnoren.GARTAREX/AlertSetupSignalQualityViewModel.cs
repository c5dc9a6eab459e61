namespace Solmera.Dalnoren.GARTAREX
{
    using System.ComponentModel;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// The Alert Setup Signal Quality device page view model.
    /// </summary>
    public class AlertSetupSignalQualityViewModel : DevicePageBase
    {
        private bool isSignalQualityDisabled;
        private bool disposed;
        /// <summary>
        /// "..." is shown until the first successful parse of the reset time.
        /// </summary>
        private string timeSinceLastReset = "...";

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSetupSignalQualityViewModel"/> class.
        /// </summary>
        public AlertSetupSignalQualityViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_SignalQualityAlert";

            this.Parameters.AddParameter("PM_MeasVars-SQM_AlertCtrl");
            this.Parameters.AddParameter("PM_MeasVars-SQM_AlertLimit");
            this.Parameters.AddParameter("PM_MeasVars-SQM_AlertDeadband");
            this.Parameters.AddParameter("CM_DvValues-SignalQuality_Value");
            this.Parameters.AddParameter("PM_LevelMeasInfo-MinSignalQuality");
            this.Parameters.AddParameter("PM_LevelMeasInfo-MaxSignalQuality");
            this.Parameters.AddParameter("PM_LevelMeasInfo-TimeSinceLastSigQReset");

            ((INotifyPropertyChanged)this.UipTools.Device.Options).PropertyChanged += this.OnDeviceOptionsChanged;
            ((INotifyPropertyChanged)this.Parameters["PM_LevelMeasInfo-TimeSinceLastSigQReset"]).PropertyChanged += this.TimeChanged;
        }

        /// <summary>
        /// gets name of device page.
        /// </summary>
        public override string Name
        {
            get
            {
                return "SignalQualityAlert";
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Signal Quality Alert control is disabled.
        /// </summary>
        public bool IsSignalQualityDisabled
        {
            get
            {
                return this.isSignalQualityDisabled;
            }

            private set
            {
                this.Set<bool>("IsSignalQualityDisabled", ref this.isSignalQualityDisabled, value);
            }
        }

        /// <summary>
        /// gets the time since the last signal quality reset.
        /// </summary>
        public string TimeSinceLastReset
        {
            get
            {
                return this.timeSinceLastReset;
            }

            private set
            {
                this.Set<string>("TimeSinceLastReset", ref this.timeSinceLastReset, value);
            }
        }

        /// <summary>
        /// refresh device values and waits for finish operation.
        /// </summary>
        /// <param name="operationCallback">invoked after operation completed.</param>
        protected override void RefreshValuesSync(System.Action operationCallback)
        {
            // These four are read-only device values; invalidating them makes each refresh read
            // them from the device again.
            this.Parameters["CM_DvValues-SignalQuality_Value"].DeviceParameter.Value.Invalidate();
            this.Parameters["PM_LevelMeasInfo-MinSignalQuality"].DeviceParameter.Value.Invalidate();
            this.Parameters["PM_LevelMeasInfo-MaxSignalQuality"].DeviceParameter.Value.Invalidate();
            this.Parameters["PM_LevelMeasInfo-TimeSinceLastSigQReset"].DeviceParameter.Value.Invalidate();
            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// re-read device values.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Both values are recomputed on every refresh, because the option flag and the reset
            // time are not bound directly.
            this.UpdateSoftwareOptions();
            this.UpdateTimeSinceLastReset();
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// re-read device values.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.UpdateSoftwareOptions();
            this.UpdateTimeSinceLastReset();
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Release unmanaged resources held by this instance.
        /// </summary>
        /// <param name="disposing">
        /// True if called via Dispose (deterministic), false if called via the finalizer (indeterministic).
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                ((INotifyPropertyChanged)this.UipTools.Device.Options).PropertyChanged -= this.OnDeviceOptionsChanged;
                ((INotifyPropertyChanged)this.Parameters["PM_LevelMeasInfo-TimeSinceLastSigQReset"]).PropertyChanged -= this.TimeChanged;
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// build-in event handler for property changed events of device options.
        /// </summary>
        /// <param name="sender">event sender.</param>
        /// <param name="e">event data.</param>
        private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only this option affects the page; other option changes are ignored.
            if (e.PropertyName == "IsOptionSignalQualityEnabled")
            {
                this.UpdateSoftwareOptions();
            }
        }

        /// <summary>
        /// build-in event handler for property changed events of time since last reset.
        /// </summary>
        /// <param name="sender">event sender.</param>
        /// <param name="e">event data.</param>
        private void TimeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayValue")
            {
                this.UpdateTimeSinceLastReset();
            }
        }

        /// <summary>
        /// Update values of software options.
        /// </summary>
        private void UpdateSoftwareOptions()
        {
            // Options must be an R5408DeviceOptions; the cast throws otherwise.
            this.IsSignalQualityDisabled = !((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionSignalQualityEnabled;
        }

        /// <summary>
        /// update time since last signal quality reset;.
        /// </summary>
        private void UpdateTimeSinceLastReset()
        {
            uint parseValue;
            // Text that does not parse as uint keeps the previous value, which is "..." before any
            // read.
            if (uint.TryParse(this.Parameters["PM_LevelMeasInfo-TimeSinceLastSigQReset"].DisplayValue, out parseValue))
            {
                // Integer division truncates. Example: 36000 gives "2", and 17999 gives "0".
                this.TimeSinceLastReset = (parseValue / 18000).ToString();
            }
        }
    }
}
