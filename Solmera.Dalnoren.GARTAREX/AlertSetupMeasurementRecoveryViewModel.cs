namespace Solmera.Dalnoren.GARTAREX
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// The Alert Setup Measurement Recovery device page view model.
    /// </summary>
    public class AlertSetupMeasurementRecoveryViewModel : DevicePageBase
    {
        /// <summary>
        /// Mirrors bit 1024 of PM_Sip-AutoConfMeasFunc: true when the bit is clear.
        /// </summary>
        private bool isMeasUserDefined;
        private bool disposed;
        private ParameterCache localParameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSetupMeasurementRecoveryViewModel"/> class.
        /// </summary>
        public AlertSetupMeasurementRecoveryViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_MeasurementRecovery";

            this.Parameters.AddParameter("PM_Echo-MeasRecoveryTime");
            this.Parameters.AddParameter("PM_EchoConfAutoInfo-MeasRecoveryTime");
            this.Parameters.AddParameter("PM_Sip-AutoConfMeasFunc");

            // Kept apart from Parameters, so it needs its own Translate and Dispose calls below.
            this.localParameters = new ParameterCache(this.UipTools.Device);
            this.localParameters.AddParameter("MeasRecoveryHandlingLocal");
            ((INotifyPropertyChanged)this.localParameters["MeasRecoveryHandlingLocal"]).PropertyChanged += this.OnParameterChanged;

            // Stays false until the first DisplayValue change of the local handling parameter sets
            // it from the user's choice.
            this.isMeasUserDefined = false;
        }

        /// <summary>
        /// gets name of device page.
        /// </summary>
        public override string Name
        {
            get
            {
                return "MeasurementRecovery";
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the measurement recovery is user defined.
        /// </summary>
        public bool IsMeasUserDefined
        {
            get
            {
                return this.isMeasUserDefined;
            }

            set
            {
                this.Set<bool>("IsMeasUserDefined", ref this.isMeasUserDefined, value);
            }
        }

        /// <summary>
        /// Gets localParameters values.
        /// </summary>
        public ParameterCache LocalParameters
        {
            get
            {
                return this.localParameters;
            }
        }

        /// <summary>
        /// re translate all parameters and localParameters.
        /// </summary>
        public override void Translate()
        {
            // The local cache is not part of Parameters, so base.Translate would not reach it.
            this.LocalParameters.Translate();
            base.Translate();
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
                ((INotifyPropertyChanged)this.localParameters["MeasRecoveryHandlingLocal"]).PropertyChanged -= this.OnParameterChanged;
                this.localParameters.Dispose();
            }

            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is invoked by RefreshValues after the values are read. Overriding is optional.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.RefreshPage();
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// This method is invoked by ForceRefreshValues after the values are read. Overriding is optional.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.RefreshPage();
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Refreshes the device values and waits for the operation to finish.
        /// Includes code to update values before Refresh is called.
        /// </summary>
        /// <param name="operationCallback">An action that is invoked when the operation has finished.</param>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Invalidated so the automatic recovery time is read from the device again rather than
            // reused.
            this.Parameters["PM_EchoConfAutoInfo-MeasRecoveryTime"].DeviceParameter.Value.Invalidate();
            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// The method that is invoked when the apply button <see cref="DevicePageBase.Apply"/> is clicked,
        /// after the values are written to the device. Overriding is optional.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            // Re-read after the write, since the automatic recovery time can follow from what was
            // just written.
            this.UipTools.Device.ReadParameters(new List<string> { "PM_EchoConfAutoInfo-MeasRecoveryTime" }, QueuePriority.Normal);
            // The local selection is only resynced when the write succeeded; on a write error it
            // stays as the user left it.
            if (!this.HasStatusErrorWrite)
            {
                this.RefreshPage();
            }

            base.ApplyChangesCallback();
        }

        /// <summary>
        /// Derives the local handling choice from bit 1024 (bit 10) of the function word. Set bit
        /// gives 0, clear bit gives 1. This is the inverse of OnParameterChanged, so a round trip
        /// leaves the bit unchanged. Text that does not parse as uint leaves the choice untouched.
        /// </summary>
        private void RefreshPage()
        {
            uint parseValue;
            if (uint.TryParse(this.Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue, out parseValue))
            {
                if ((parseValue & 1024) == 1024)
                {
                    this.localParameters["MeasRecoveryHandlingLocal"].DeviceParameter.Value.SetDeviceValue(0);
                }
                else
                {
                    this.localParameters["MeasRecoveryHandlingLocal"].DeviceParameter.Value.SetDeviceValue(1);
                }
            }
        }

        private void OnParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            uint parseValue;
            switch (e.PropertyName)
            {
                case "DisplayValue":
                    // Only bit 10 is changed; all other bits are written back as read. Example:
                    // 1536 with choice "1" becomes 1536 & 0xFFFFFBFF = 512, and 512 with choice
                    // "0" becomes 1536.
                    if (uint.TryParse(this.Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue, out parseValue))
                    {
                        if (this.localParameters["MeasRecoveryHandlingLocal"].DisplayValue == "0")
                        {
                            parseValue = parseValue | 1024;
                            this.IsMeasUserDefined = false;
                        }
                        else
                        {
                            parseValue = parseValue & 0xFFFFFBFF;
                            this.IsMeasUserDefined = true;
                        }

                        this.Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue = parseValue.ToString();
                    }

                    break;
            }
        }
    }
}
