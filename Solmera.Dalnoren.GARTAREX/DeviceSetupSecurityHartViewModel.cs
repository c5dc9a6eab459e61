/*
 * Backs the HART security page. Three enumerated parameter view models mirror write protection,
 * operational mode and safety mode from the device options as 0 or 1. Two booleans decide whether
 * the SIS controls are shown and whether they are disabled. A text line combines the SIS mode
 * counter with a relative description of when it last changed. RefreshPage runs all five Update
 * methods. The options handler and the counter and timestamp handler each run only the update that
 * matches the changed property. Subscriptions made in the constructor are removed in Dispose.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{

    public class DeviceSetupSecurityHartViewModel : DevicePageBase
    {
        // Private member data
        private IParameterViewModel writeProtectionParameter;
        /// <summary>
        /// Like writeProtectionParameter and safetyModeParameter, it wraps a device parameter once
        /// in the constructor and receives its value from the matching Update method, taken from
        /// the device options.
        /// </summary>
        private IParameterViewModel operationalModeParameter;
        private IParameterViewModel safetyModeParameter;

        /// <summary>
        /// Shown text: the counter plus when it last changed, or "..." when either value does not
        /// parse as uint.
        /// </summary>
        private string counterAndTimestamp;

        /// <summary>
        /// Together with isSisVisible, this is set only by UpdateSoftwareOptions.
        /// </summary>
        private bool isSisDisabled;
        private bool isSisVisible;

        /// <summary>
        /// Guards Dispose so that the three handlers are removed only once.
        /// </summary>
        private bool disposed = false;

        // Constructors
        public DeviceSetupSecurityHartViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Security";
            Parameters.AddParameter("DeviceInfo-SwFuncActive");
            Parameters.AddParameter("Status-WriteProtectStatus");
            Parameters.AddParameter("PM_SystemInfo-OperationalMode");
            Parameters.AddParameter("CM_HostData-Scratch_0");
            Parameters.AddParameter("PM_SystemInfo-SISModeTimeStamp");
            Parameters.AddParameter("PM_SystemInfo-SISModeCounter");
            // These wrap device parameters fetched directly with GetParameter rather than entries
            // of Parameters, and Translate translates them explicitly.
            writeProtectionParameter = new EnumeratedParameterViewModel(((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.GetParameter("WriteProtectionLocal"));
            operationalModeParameter = new EnumeratedParameterViewModel(((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.GetParameter("OperationalMode"));
            safetyModeParameter = new EnumeratedParameterViewModel(((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.GetParameter("SafetyMode"));
            // Placeholder that UpdateCounterAndTimestamp replaces a few lines below.
            CounterAndTimestamp = "...";

            // Each Update runs once before any handler is attached, so the page starts with values
            // instead of waiting for the first change.
            UpdateSoftwareOptions();
            UpdateWriteProtection();
            UpdateOperationalMode();
            UpdateSafetyMode();
            UpdateCounterAndTimestamp();

            ((INotifyPropertyChanged)((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.Options).PropertyChanged += OnDeviceOptionsChanged;
            ((INotifyPropertyChanged)Parameters["PM_SystemInfo-SISModeTimeStamp"]).PropertyChanged += OnCounterAndTimestampChanged;
            ((INotifyPropertyChanged)Parameters["PM_SystemInfo-SISModeCounter"]).PropertyChanged += OnCounterAndTimestampChanged;
        }

        // Properties
        public override string Name
        {
            get
            {
                return "Security";
            }
        }

        public IParameterViewModel WriteProtectionParameter
        {
            get { return writeProtectionParameter; }
            set { this.Set(nameof(WriteProtectionParameter), ref writeProtectionParameter, value); }
        }

        public IParameterViewModel OperationalModeParameter
        {
            get { return operationalModeParameter; }
            set { this.Set(nameof(OperationalModeParameter), ref operationalModeParameter, value); }
        }

        public IParameterViewModel SafetyModeParameter
        {
            get { return safetyModeParameter; }
            set { this.Set(nameof(SafetyModeParameter), ref safetyModeParameter, value); }
        }

        public string CounterAndTimestamp
        {
            get { return counterAndTimestamp; }
            set { this.Set(nameof(CounterAndTimestamp), ref counterAndTimestamp, value); }
        }

        public bool IsSisDisabled
        {
            get { return isSisDisabled; }
            private set { this.Set(nameof(IsSisDisabled), ref isSisDisabled, value); }
        }

        public bool IsSisVisible
        {
            get { return isSisVisible; }
            private set { this.Set(nameof(IsSisVisible), ref isSisVisible, value); }
        }

        public override void Load()
        {
            base.Load();
            // The text holds a relative age such as minutes ago, which goes stale while the page
            // is not shown, so it is rebuilt on each load.
            UpdateCounterAndTimestamp();
        }

        public override void Translate()
        {
            base.Translate();
            ((ILocalizable)WriteProtectionParameter).Translate();
            ((ILocalizable)OperationalModeParameter).Translate();
            ((ILocalizable)SafetyModeParameter).Translate();
            // The counter text contains localized words and a culture-formatted date, so it is
            // rebuilt after the translations.
            UpdateCounterAndTimestamp();
        }

        protected override void Dispose(bool disposing)
        {
            // A second call returns at once, so the handlers are never removed twice.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                ((INotifyPropertyChanged)((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.Options).PropertyChanged -= OnDeviceOptionsChanged;
                ((INotifyPropertyChanged)Parameters["PM_SystemInfo-SISModeTimeStamp"]).PropertyChanged -= OnCounterAndTimestampChanged;
                ((INotifyPropertyChanged)Parameters["PM_SystemInfo-SISModeCounter"]).PropertyChanged -= OnCounterAndTimestampChanged;
            }

            disposed = true;

            base.Dispose(disposing);
        }

        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Both values are marked invalid before the base refresh runs, so that refresh treats
            // them as needing a new read.
            Parameters["PM_SystemInfo-SISModeTimeStamp"].DeviceParameter.Value.Invalidate();
            Parameters["PM_SystemInfo-SISModeCounter"].DeviceParameter.Value.Invalidate();
            base.RefreshValuesSync(operationCallback);
        }

        protected override void RefreshValuesCallback()
        {
            // Re-derives the mirrored values and the counter text first, then lets the base
            // complete its callback.
            RefreshPage();
            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            RefreshPage();
            base.ForceRefreshValuesCallback();
        }

        // Private member functions
        protected void UpdateWriteProtection()
        {
            // True becomes 1 and false becomes 0.
            WriteProtectionParameter.DeviceParameter.Value.SetDeviceValue(((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.Options.IsWriteProtected ? 1 : 0);
        }

        protected void UpdateOperationalMode()
        {
            // Any nonzero operational mode collapses to 1. For example, mode 3 shows as 1, and
            // only 0 stays 0.
            OperationalModeParameter.DeviceParameter.Value.SetDeviceValue(((R5408DeviceOptions)((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.Options).OperationalMode == 0 ? 0 : 1);
        }

        protected void UpdateSafetyMode()
        {
            // True becomes 1 and false becomes 0.
            SafetyModeParameter.DeviceParameter.Value.SetDeviceValue(((R5408DeviceOptions)((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.Options).IsSafetyModeEnabled ? 1 : 0);
        }

        protected void UpdateCounterAndTimestamp()
        {
            string newValue = string.Empty;

            uint counter;
            uint timestamp;
            // Both display strings must parse as uint. If either one is empty, non-numeric or
            // negative, the text falls back to "...".
            if (uint.TryParse(Parameters["PM_SystemInfo-SISModeCounter"].DisplayValue, out counter) && uint.TryParse(Parameters["PM_SystemInfo-SISModeTimeStamp"].DisplayValue, out timestamp))
            {
                // The raw timestamp becomes a DateTime through the McuTimestampConverter custom
                // tool. The cast throws if that tool is of another type.
                DateTime dt = ((McuTimestampConverterTool)((Solmera.Dalnoren.Framework.UipTools)base.UipTools).CustomTools["McuTimestampConverter"]).GetRealTime(timestamp);

                // The age is measured against the local clock. A timestamp in the future gives a
                // negative span, which is shown as Unknown.
                TimeSpan ts = DateTime.Now - dt;
                string relativeTimestamp = string.Empty;
                // Every branch ends with ")" to close the parenthesis that is opened when newValue
                // is built.
                if (ts.TotalSeconds < 0.0)
                {
                    relativeTimestamp = Solmera.Dalnoren.UI.ResourceManager.FindString("STR_Unknown") + ")";
                }
                else if (ts.TotalSeconds < 60.0)
                {
                    relativeTimestamp = Solmera.Dalnoren.UI.ResourceManager.FindString("STR_aFewSecondsAgo") + ")";
                }
                else if (ts.TotalMinutes < 15.0)
                {
                    // Here TotalMinutes is from 1 up to under 15, so Minutes is 1 to 14. For
                    // example, 90 s gives 1 with the singular word, and 5 min 40 s gives 5 with
                    // the plural word.
                    if (ts.Minutes == 1)
                    {
                        relativeTimestamp = ts.Minutes.ToString() + " " + Solmera.Dalnoren.UI.ResourceManager.FindString("STR_MinuteAgo") + ")";
                    }
                    else
                    {
                        relativeTimestamp = ts.Minutes.ToString() + " " + Solmera.Dalnoren.UI.ResourceManager.FindString("STR_MinutesAgo") + ")";
                    }
                }
                else if (DateTime.Today == dt.Date)
                {
                    // At least 15 minutes old but from today gives the time only. Older dates show
                    // only the short date.
                    relativeTimestamp = Solmera.Dalnoren.UI.ResourceManager.FindString("STR_TodayAt") + " " + dt.ToShortTimeString() + ")";
                }
                else
                {
                    relativeTimestamp = dt.ToShortDateString() + ")";
                }

                // Example: counter 7 changed 3 minutes ago gives "7   (" + LastChanged + " 3 " +
                // MinutesAgo + ")".
                newValue = counter.ToString() + "   (" + Solmera.Dalnoren.UI.ResourceManager.FindString("STR_LastChanged") + " " + relativeTimestamp;
            }
            else
            {
                newValue = "...";
            }

            CounterAndTimestamp = newValue;
        }

        protected void UpdateSoftwareOptions()
        {
            // SIS enabled means visible and not disabled, capable only means visible but disabled,
            // and neither means hidden.
            if (((R5408DeviceOptions)((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.Options).IsSisEnabled)
            {
                IsSisDisabled = false;
                IsSisVisible = true;
            }
            else if (((R5408DeviceOptions)((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.Options).IsSisCapable)
            {
                IsSisDisabled = true;
                IsSisVisible = true;
            }
            else
            {
                IsSisDisabled = false;
                IsSisVisible = false;
            }
        }

        protected virtual void RefreshPage()
        {
            // Same order as the constructor. Being virtual, it lets a subclass add steps to every
            // refresh callback.
            UpdateSoftwareOptions();
            UpdateWriteProtection();
            UpdateOperationalMode();
            UpdateSafetyMode();
            UpdateCounterAndTimestamp();
        }

        private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the named options properties trigger their own update. IsSisEnabled and
            // IsSisCapable both lead to UpdateSoftwareOptions, and every other name is ignored.
            switch (e.PropertyName)
            {
                case "IsWriteProtected":
                    UpdateWriteProtection();
                    break;
                case "OperationalMode":
                    UpdateOperationalMode();
                    break;
                case "IsSafetyModeEnabled":
                    UpdateSafetyMode();
                    break;
                case "IsSisEnabled":
                    UpdateSoftwareOptions();
                    break;
                case "IsSisCapable":
                    UpdateSoftwareOptions();
                    break;
                default:
                    break;
            }
        }

        private void OnCounterAndTimestampChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only DisplayValue changes of the counter or the timestamp rebuild the text.
                // Either one may fire, and each time both are parsed again.
                case "DisplayValue":
                    UpdateCounterAndTimestamp();
                    break;
                default:
                    break;
            }
        }
    }
}
