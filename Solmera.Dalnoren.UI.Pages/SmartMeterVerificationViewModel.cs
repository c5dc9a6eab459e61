using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// This SmartMeterVerificationViewModel defines the ViewModel for a generic tab providing the
    /// Smart Meter Verification (SMV) functionality. While the raw functionality relies strictly
    /// on device parameter support, it is highly expected that this exact functionality be presented
    /// differently depending on the device or product.
    /// </summary>
    public class SmartMeterVerificationViewModel : DevicePageBase
    {
        #region --Attributes--
        /// <summary>
        /// Value defining whether the Time Inverval should be visible.
        /// </summary>
        private bool isTimeIntervalVisible;

        /// <summary>
        /// Value defining whether the Time until Next Run should be visible.
        /// </summary>
        private bool isTimeUntilNextRunVisible;

        /// <summary>
        /// The text describing the time until the next scheduled verification runs.
        /// </summary>
        private string timeUntilNextRunParameterTimestamp = "...";

        /// <summary>
        /// The text describing the recurrence time of the scheduled verification.
        /// </summary>
        private string recurrenceTimeParameterTimestamp = "...";

        /// <summary>
        ///  The enabled/disabled state of the section which holds the SmartMeterVerification parameters.
        /// </summary>
        private bool isSmartMeterVerificationProfessionalDisabled = true;

        /// <summary>
        /// The SchedulerStatus parameter for reading out the status of the verification.
        /// </summary>
        private IParameterViewModel schedulerStatusParameter;

        /// <summary>
        /// The TimeUntilNextRun parameter for reading out the time until the next SMV test.
        /// </summary>
        private IParameterViewModel timeUntilNextRunParameter;

        /// <summary>
        /// The ReccurenceTime parameter for reading out the reccurence time of the
        /// SMV test.
        /// </summary>
        private IParameterViewModel recurrenceTimeParameter = null;

        /// <summary>
        /// Disposed flag.
        /// </summary>
        private bool disposed = false;
        #endregion

        #region --Constructor--
        /// <summary>
        /// Initializes a new instance of the <see cref="SmartMeterVerificationViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The PAP TOols to use.</param>
        /// <param name="parentPage">The parent page for this page.</param>
        public SmartMeterVerificationViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Setting static values.
            this.Label.Reference = "STR_SmartMeterVerification";

            // Register Options to get informed about device options change.
            this.UipTools.Device.Options.PropertyChanged += this.OnDeviceOptionsChanged;
        }
        #endregion

        #region --Properties--

        /// <summary>
        /// Gets or sets a value defining whether the TimeInterval should be visible or not.
        /// </summary>
        public bool IsTimeIntervalVisible
        {
            get
            {
                return this.isTimeIntervalVisible;
            }

            set
            {
                Set(nameof(this.IsTimeIntervalVisible), ref this.isTimeIntervalVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets a value defining whether the TimeUntilNextRun should be visible or not.
        /// </summary>
        public bool IsTimeUntilNextRunVisible
        {
            get
            {
                return this.isTimeUntilNextRunVisible;
            }

            set
            {
                Set(nameof(this.IsTimeUntilNextRunVisible), ref this.isTimeUntilNextRunVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets the TimeUntilNextRun parameter.
        /// </summary>
        public IParameterViewModel TimeUntilNextRunParameter
        {
            get
            {
                return this.timeUntilNextRunParameter;
            }

            // Internal setter to prevent other classes from setting this after building.
            internal set
            {
                this.timeUntilNextRunParameter = value;
                if (this.timeUntilNextRunParameter != null)
                {
                    this.timeUntilNextRunParameter.PropertyChanged += this.OnTimeUntilNextRunParameterChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the recurrence time parameter.
        /// </summary>
        public IParameterViewModel RecurrenceTimeParameter
        {
            get
            {
                return this.recurrenceTimeParameter;
            }

            internal set
            {
                this.recurrenceTimeParameter = value;
                if (this.recurrenceTimeParameter != null)
                {
                    this.RecurrenceTimeParameter.PropertyChanged += this.OnRecurrenceTimeParameterChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value defining the <see cref="TimeUntilNextRunParameter"/> timestamp value.
        /// </summary>
        public string TimeUntilNextRunParameterTimestamp
        {
            get
            {
                return this.timeUntilNextRunParameterTimestamp;
            }

            set
            {
                Set(nameof(this.TimeUntilNextRunParameterTimestamp), ref this.timeUntilNextRunParameterTimestamp, value);
            }
        }

        /// <summary>
        /// Gets or sets a value defining the <see cref="RecurrenceTimeParameter"/> timestamp value.
        /// </summary>
        public string RecurrenceTimeParameterTimestamp
        {
            get
            {
                return this.recurrenceTimeParameterTimestamp;
            }

            set
            {
                Set(nameof(this.RecurrenceTimeParameterTimestamp), ref this.recurrenceTimeParameterTimestamp, value);
            }
        }

        /// <summary>
        /// Gets or sets the SchedulerStatus parameter.
        /// </summary>
        public IParameterViewModel SchedulerStatusParameter
        {
            get
            {
                return this.schedulerStatusParameter;
            }

            // Internal setter to prevent other classes from setting this after building.
            internal set
            {
                this.schedulerStatusParameter = value;
                if (this.schedulerStatusParameter != null)
                {
                    this.SchedulerStatusParameter.PropertyChanged += this.OnScheduledVerificationChanged;
                }
            }
        }

        /// <summary>
        /// Gets the name of this view model.
        /// </summary>
        public override string Name
        {
            get
            {
                return "SmartMeterVerification";
            }
        }

        /// <summary>
        /// Gets or sets the name of the option defining if Smart Meter Verification is allowed.
        /// </summary>
        public string ProfessionalOptionName { get; set; }

        /// <summary>
        /// Gets or sets a value defining if the SmartMeterVerification parameters are enabled/disabled.
        /// </summary>
        public bool IsSmartMeterVerificationProfessionalDisabled
        {
            get
            {
                return this.isSmartMeterVerificationProfessionalDisabled;
            }

            set
            {
                Set(nameof(this.IsSmartMeterVerificationProfessionalDisabled), ref this.isSmartMeterVerificationProfessionalDisabled, value);
            }
        }
        #endregion

        #region --Methods--

        /// <summary>
        /// Asynchronously loads the page.
        /// </summary>
        public override void Load()
        {
            // If device doesn't API subscribe on refresh rate only.
            if (this.Subscriptions.Any() == false)
            {
                // All three parameters are dereferenced here, so the builder must have set
                // SchedulerStatus, TimeUntilNextRun and RecurrenceTime before Load. A missing one
                // throws NullReferenceException. This block runs only while no subscription
                // exists, so repeated Load calls do not add duplicates.
                var parameterNames = new List<string>() { this.SchedulerStatusParameter.DeviceParameter.Info.Name, this.TimeUntilNextRunParameter.DeviceParameter.Info.Name, this.RecurrenceTimeParameter.DeviceParameter.Info.Name };

                // Refresh rate set to 60sec.
                var subId = UipTools.Device.CreateSubscription(parameterNames, 60000, SubscriptionMode.Monitor, null);
                // Once stored, the subscription makes the Any() check above skip this block on
                // later loads.
                this.Subscriptions.Add(subId);
            }

            base.Load();
        }

        /// <summary>
        /// Asynchronously translates the page.
        /// </summary>
        public override void Translate()
        {
            // Call base.
            base.Translate();

            // Call local refresh methods.
            this.RefreshScheduletVerification();
            // The timestamp texts embed localized unit strings from ResourceManager, so they are
            // rebuilt here to follow a language change. SchedulerStatusParameter and
            // RecurrenceTimeParameter must not be null at this point.
            this.RefreshReccurenceTimeValue();
            this.RefreshTimeUntilNextRunValue();
        }
       
        /// <summary>
        /// This is the callback to the API task requested by <see cref="RefreshValues"/>
        /// and can be overridden to extend or change the behavior.
        /// </summary>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // After disposal the parameters are no longer touched. The base call sits outside this
            // check, so it still runs. The professional option is re-read on every refresh, not
            // only when the options change event fires.
            if (!this.disposed)
            {
                // Update software options.
                this.UpdateSoftwareOptions();

                // Reading parameters.
                this.TimeUntilNextRunParameter.DeviceParameter.Value.Invalidate();
                this.RecurrenceTimeParameter.DeviceParameter.Value.Invalidate();
                this.SchedulerStatusParameter.DeviceParameter.Value.Invalidate();
            }

            // Call base.
            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the object and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources;
        /// false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Makes Dispose idempotent: a second call neither unhooks handlers again nor calls the
            // base twice.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // The Options event keeps a delegate to this page until it is removed here, so
                // this line must stay inside the disposing branch.
                this.UipTools.Device.Options.PropertyChanged -= this.OnDeviceOptionsChanged;                
                if (this.RecurrenceTimeParameter != null)
                {
                    this.RecurrenceTimeParameter.PropertyChanged -= this.OnRecurrenceTimeParameterChanged;
                }

                if (this.timeUntilNextRunParameter != null)
                {
                    this.timeUntilNextRunParameter.PropertyChanged -= this.OnTimeUntilNextRunParameterChanged;
                }
            } 

            // Set before the base call so that RefreshValuesSync skips parameter access from this
            // point on.
            this.disposed = true;

            // Always call base class at the end.
            base.Dispose(disposing);
        }
        #endregion

        #region --Events--

        /// <summary>
        /// Handles the event when the scheduled verification value changes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnScheduledVerificationChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only react to DisplayValueText changes.
            if (e.PropertyName == "DisplayValueText")
            {
                // This handler filters on "DisplayValueText", unlike the other two handlers, which
                // filter on DisplayValue. The literal must match the property name actually
                // raised.
                this.RefreshScheduletVerification();
            }
        }

        /// <summary>
        /// Refreshes the scheduled verification values.
        /// </summary>
        private void RefreshScheduletVerification()
        {
            // DisplayValue is compared as a string. "2" shows both the next run and the interval,
            // "1" shows only the next run, and any other value, including null, hides both.
            switch (this.SchedulerStatusParameter.DisplayValue)
            {
                case "2":
                    this.IsTimeUntilNextRunVisible = true;
                    this.IsTimeIntervalVisible = true;
                    break;
                case "1":
                    this.IsTimeUntilNextRunVisible = true;
                    this.IsTimeIntervalVisible = false;
                    break;
                default:
                    this.IsTimeUntilNextRunVisible = false;
                    this.IsTimeIntervalVisible = false;
                    break;
            }
        }

        /// <summary>
        /// Handles the event when the reccurence time value changes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnRecurrenceTimeParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only react to DisplayValue changes.
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                this.RefreshReccurenceTimeValue();
            }
        }

        /// <summary>
        /// Refreshes the reccurence time value.
        /// </summary>
        private void RefreshReccurenceTimeValue()
        {
            // A DisplayValue that does not parse as a uint is shown unchanged, because
            // GetFriendlyScheduleTime returns it as is.
            this.RecurrenceTimeParameterTimestamp = SmvTimestampProvider.GetFriendlyScheduleTime(this.RecurrenceTimeParameter.DisplayValue);
        }

        /// <summary>
        /// Handles the event when the TimeUntilNextRunParameter value changes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnTimeUntilNextRunParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only react to DisplayValue changes.
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                this.RefreshTimeUntilNextRunValue();
            }
        }

        /// <summary>
        /// Refreshes the time until next run value.
        /// </summary>
        private void RefreshTimeUntilNextRunValue()
        {
            // Reads the backing field, which holds the same reference as
            // TimeUntilNextRunParameter. It throws if that parameter was never set.
            this.TimeUntilNextRunParameterTimestamp = SmvTimestampProvider.GetFriendlyScheduleTime(this.timeUntilNextRunParameter.DisplayValue);
        }

        /// <summary>
        /// Handles the event, when the device option changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to other options are ignored. The state is also re-read on every
            // RefreshValuesSync.
            if (e.PropertyName == this.ProfessionalOptionName)
            {
                // Update state depending on option state.
                this.UpdateSoftwareOptions();
            }
        }

        /// <summary>
        /// Updates the enabled/disabled state depending on the professional option.
        /// </summary>
        private void UpdateSoftwareOptions()
        {
            // The option being true enables the section, so the Disabled flag is its negation. It
            // starts as true, so the section stays disabled until the first refresh or option
            // event.
            this.IsSmartMeterVerificationProfessionalDisabled = !this.UipTools.Device.Options.GetBoolOption(this.ProfessionalOptionName);
        }
        #endregion
    }
}
