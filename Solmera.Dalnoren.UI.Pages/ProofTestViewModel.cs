/*
 * View model for a device page that shows whether a named device option is on and summarizes
 * alerts from a parameter's display value. It holds two parameter view models, and each property
 * setter moves the PropertyChanged handler from the old parameter to the new one. A "DisplayValue"
 * change on the options parameter re-reads the option, and one on the alert summary recomputes
 * AlertStatus and AlertsCount. The option is also re-read before each base refresh. Dispose sets
 * both parameters to null, which detaches the handlers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.AccessControl;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// A view model for the <see cref="ProofTestView"/> view.
    /// </summary>
    /// <seealso cref="DevicePageBase" />
    public class ProofTestViewModel : DevicePageBase
    {
        bool disposed;
        /// <summary>
        /// Starts as disabled, so the page shows the disabled state until the first option read.
        /// </summary>
        bool isSmartProofTestDisabled = true;
        bool isSmartProofTestEnabled;
        IParameterViewModel alertSummaryParameter;
        IParameterViewModel deviceOptionsParameter;
        int alertStatus;
        int alertsCount;

        /// <summary>
        /// Iteration order comes from the given comparer, and UpdateAlerts takes the first key in
        /// that order whose mask matches the status.
        /// </summary>
        internal IDictionary<int, uint> AlertStatusMask { get; } = new SortedDictionary<int, uint>(new ReverseComparer<int>());

        #region INIT

        /// <summary>
        /// Initializes a new instance of the <see cref="ProofTestViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        internal ProofTestViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            Label.Reference = "STR_ProofTest";
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets the name of the page.
        /// </summary>
        /// <value>The name.</value>
        public override string Name { get { return "ProofTest"; } }

        /// <summary>
        /// Gets a value indicating whether smart proof test is disabled or not.
        /// </summary>
        public bool IsSmartProofTestDisabled
        {
            get { return isSmartProofTestDisabled; }
            private set { Set(nameof(IsSmartProofTestDisabled), ref isSmartProofTestDisabled, value); }
        }

        /// <summary>
        /// Gets a value indicating whether smart proof test is enabled or not.
        /// </summary>
        public bool IsSmartProofTestEnabled
        {
            get { return isSmartProofTestEnabled; }
            private set { Set(nameof(IsSmartProofTestEnabled), ref isSmartProofTestEnabled, value); }
        }

        /// <summary>
        /// Gets the status of alert.
        /// </summary>
        public int AlertStatus
        {
            get { return alertStatus; }
            private set { Set(nameof(AlertStatus), ref alertStatus, value); }
        }

        /// <summary>
        /// Gets the alerts count.
        /// </summary>
        public int AlertsCount
        {
            get { return alertsCount; }
            private set { Set(nameof(AlertsCount), ref alertsCount, value); }
        }

        /// <summary>
        /// Only status bits inside this mask are counted into AlertsCount.
        /// </summary>
        internal uint AlertsCountMask { get; set; }

        internal IParameterViewModel AlertSummaryParameter
        {
            get { return alertSummaryParameter; }
            set
            {
                // Detaching before the reassignment means that setting the same instance again
                // does not add a second subscription.
                if (alertSummaryParameter != null)
                {
                    alertSummaryParameter.PropertyChanged -= OnAlertSummaryChanged;
                }

                if (alertSummaryParameter != value)
                {
                    alertSummaryParameter = value;
                }

                if (alertSummaryParameter != null)
                {
                    alertSummaryParameter.PropertyChanged += OnAlertSummaryChanged;
                }
            }
        }

        internal IParameterViewModel DeviceOptionsParameter
        {
            get { return deviceOptionsParameter; }
            set
            {
                if (deviceOptionsParameter != null)
                {
                    deviceOptionsParameter.PropertyChanged -= OptionsChanged;
                }

                if (deviceOptionsParameter != value)
                {
                    deviceOptionsParameter = value;
                }

                if (deviceOptionsParameter != null)
                {
                    deviceOptionsParameter.PropertyChanged += OptionsChanged;
                }
            }
        }

        /// <summary>
        /// Option name passed to GetBoolOption, so it must be set before any refresh or options
        /// change triggers UpdateSoftwareOptions.
        /// </summary>
        internal string ProofTestOption { get; set; }

        #endregion

        #region METHODS

        /// <summary>
        /// Refreshes the values callback.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // The option is re-read before the base refresh runs.
            UpdateSoftwareOptions();
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Forces the refresh values callback.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            UpdateSoftwareOptions();
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Assigning null through the setters removes this instance's handlers from both
            // parameters.
            if (disposing)
            {
                DeviceOptionsParameter = null;
                AlertSummaryParameter = null;
            }

            disposed = true;
            base.Dispose(disposing);
        }

        private void OptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores option changes that arrive after disposal.
            if (!disposed && e.PropertyName == "DisplayValue")
            {
                UpdateSoftwareOptions();
            }
        }

        private void UpdateSoftwareOptions()
        {
            // A false option value gives Disabled true and Enabled false, and the two properties
            // stay opposite.
            IsSmartProofTestDisabled = !UipTools.Device.Options.GetBoolOption(ProofTestOption);
            IsSmartProofTestEnabled = !IsSmartProofTestDisabled;
        }

        private void OnAlertSummaryChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayValue")
            {
                // A null parameter or a display value that is not an unsigned integer fails the
                // parse, and the alert values stay unchanged.
                if (uint.TryParse(AlertSummaryParameter?.DisplayValue, out uint status))
                {
                    UpdateAlerts(status);
                }
            }
        }

        private void UpdateAlerts(uint status)
        {
            bool hasAlert = false;
            // Example: if the dictionary yields key 2 (mask 0x4) before key 1 (mask 0x1), a status
            // of 0x5 sets AlertStatus to 2 and stops there.
            foreach (var alertPair in AlertStatusMask)
            {
                if ((status & alertPair.Value) != 0)
                {
                    AlertStatus = alertPair.Key;
                    hasAlert = true;
                    break;
                }
            }

            // When no mask overlaps the status, AlertStatus is reset to 0.
            if (!hasAlert)
            {
                AlertStatus = 0;
            }

            status &= AlertsCountMask;
            int alertsCount = 0;
            // Each pass clears the lowest set bit, so the loop runs once per set bit. Example:
            // status 0x16 with AlertsCountMask 0x0F leaves 0x06, so the loop runs twice and
            // AlertsCount becomes 2.
            while (status != 0)
            {
                status &= status - 1;
                alertsCount++;
            }
            AlertsCount = alertsCount;
        }

        #endregion
    }
}
