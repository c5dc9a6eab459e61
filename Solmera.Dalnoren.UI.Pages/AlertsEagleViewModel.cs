namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using Solmera.Dalnoren.Database.GARTAREX;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline;
    using UI;

    /// <summary>
    /// Alerts page of the Eagle devices: lists the device's active alerts (alert summary and alert details
    /// registers) and the alerts of the alert log of the history database ("DataManager"), filtered (active or
    /// history) and sorted (severity or time). The device's UIP tells which page shows an alert
    /// (<see cref="GetAlertViewModel"/>).
    /// </summary>
    public abstract class AlertsEagleViewModel : DevicePageBase
    {
        /// <summary>
        /// Name of the alert summary register (one bit per alert).
        /// </summary>
        private const string AlertSummaryName = "AlertBitTree-AlertSummary";

        /// <summary>
        /// Resolution of the MCU timestamps of the alert log, in milliseconds.
        /// </summary>
        private const uint McuResolution = 200;

        /// <summary>
        /// Names of the alert details registers, by alert bit number.
        /// </summary>
        private static readonly string[] AlertDetailsNames =
        {
            "AlertBitTree-Alert_Electronics_Com",
            "AlertBitTree-Alert_Electronics_Sensor",
            "AlertBitTree-Alert_Database_Details",
            "AlertBitTree-Alert_Antenna_Details",
            "AlertBitTree-Alert_Signal_Details",
            "AlertBitTree-Alert_RemHous_Details",
            "AlertBitTree-Alert_Startup_Details",
            "AlertBitTree-Alert_Software_Details",
            "AlertBitTree-Alert_Supply_Details",
            "AlertBitTree-Alert_Config_Details",
            "AlertBitTree-Alert_10_Details",
            "AlertBitTree-Alert_LevSuper_Details",
            "AlertBitTree-Alert_LevMeas_Details",
            "AlertBitTree-Alert_13_Details",
            "AlertBitTree-Alert_TempRange_Details",
            "AlertBitTree-Alert_SupplyLow_Details",
            "AlertBitTree-Alert_Low_Sqm_Details",
            "AlertBitTree-Alert_High_User_Details",
            "AlertBitTree-Alert_Low_User_Details",
            "AlertBitTree-Alert_19_Details",
            "AlertBitTree-Alert_20_Details",
            "AlertBitTree-Alert_21_Details",
            "AlertBitTree-Alert_22_Details",
            "AlertBitTree-Alert_23_Details",
            "AlertBitTree-Alert_DVC_Details",
            "AlertBitTree-Alert_LinVar_Details",
            "AlertBitTree-Alert_DcEst_Details",
            "AlertBitTree-Alert_PowerAdv_Details",
            "AlertBitTree-Alert_Safety_Details",
            "AlertBitTree-Alert_SimTest_Details",
            "AlertBitTree-Alert_Other_Details",
            "AlertBitTree-Alert_NoServ_Details"
        };

        /// <summary>
        /// Null when the UIP tools hold no "DataManager" tool, or when that tool is not a
        /// DatabaseManager. Every use checks for null, and without it only the active alerts are
        /// listed.
        /// </summary>
        private readonly DatabaseManager databaseManager;
        /// <summary>
        /// The subset of AlertDetailsNames that the device knows, in table order. Only these are
        /// subscribed, and only these are read by ReadAlertDetails.
        /// </summary>
        private readonly List<string> alertDetailsNames = new List<string>();
        /// <summary>
        /// Guards viewModels between the UI thread and the callers of Dispose and ApplySorting.
        /// </summary>
        private readonly object viewModelsLock = new object();
        private readonly List<AlertPageBase> viewModels = new List<AlertPageBase>();

        private ICollectionView viewModelsView;
        private AlertPageBase selectedAlertView;
        /// <summary>
        /// The split navigation path, kept until the page has been shown once. It is set back to
        /// null as soon as it is applied, so each path is applied only once.
        /// </summary>
        private string[] delayedNavigation;
        /// <summary>
        /// One bit per alert. Bit n is the alert whose details register is AlertDetailsNames[n].
        /// </summary>
        private uint activeAlertSummary;
        private bool isActiveFiltered = true;
        private bool isHistoryFiltered;
        private bool isSeveritySorted = true;
        private bool isTimeSorted;
        private bool isNoActiveAlertsVisible;
        private bool isDbInitialized;
        /// <summary>
        /// Becomes true in the first RefreshValuesCallback, when the parameter handlers are hooked.
        /// Dispose unhooks them only if this is true.
        /// </summary>
        private bool isShown;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertsEagleViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        protected AlertsEagleViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Alerts";

            IUipTool tool;
            // The history database is optional. Without it, no alert log is listed and every
            // category is None.
            if (this.UipTools.CustomTools.TryGetValue("DataManager", out tool))
            {
                this.databaseManager = tool as DatabaseManager;
            }

            this.Parameters.AddParameter(AlertSummaryName, ParameterHandling.Polled);

            // Only the alert details registers the device description holds.
            var deviceParameters = this.UipTools.Device.GetAllParameters();
            // The position in AlertDetailsNames is the alert bit number, so entries must not be
            // reordered or removed, even for registers a device lacks.
            foreach (var name in AlertDetailsNames)
            {
                if (deviceParameters.ContainsKey(name))
                {
                    this.Parameters.AddParameter(name, ParameterHandling.Polled);
                    this.alertDetailsNames.Add(name);
                }
            }

            if (this.databaseManager != null)
            {
                this.isDbInitialized = this.databaseManager.IsInitialized;
                // The same handler serves all three events. Dispose removes all three.
                this.databaseManager.Initialized += this.OnDatabaseChanged;
                this.databaseManager.AlertsUpdated += this.OnDatabaseChanged;
                this.databaseManager.AlertLogSynchronizationChanged += this.OnDatabaseChanged;
            }

            // Filtering is done by rebuilding the list itself. The view only sorts it.
            this.viewModelsView = CollectionViewSource.GetDefaultView(this.viewModels);
        }

        /// <summary>
        /// Gets the name of this view model.
        /// </summary>
        public override string Name
        {
            get { return "Alerts"; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether only the active alerts are listed.
        /// </summary>
        public bool IsActiveFiltered
        {
            get
            {
                return this.isActiveFiltered;
            }

            set
            {
                // Only the switch to true does anything. Setting false leaves both filters false
                // and the list as it is. The other field is written directly so that its setter
                // does not run and refresh twice.
                if (this.Set("IsActiveFiltered", ref this.isActiveFiltered, value) && value)
                {
                    this.isHistoryFiltered = false;
                    this.RaisePropertyChanged("IsHistoryFiltered");
                    // The active list always starts sorted by severity. The history list (below)
                    // always starts sorted by time.
                    this.IsSeveritySorted = true;
                    this.RefreshAlerts();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all alerts of the alert log are listed.
        /// </summary>
        public bool IsHistoryFiltered
        {
            get
            {
                return this.isHistoryFiltered;
            }

            set
            {
                if (this.Set("IsHistoryFiltered", ref this.isHistoryFiltered, value) && value)
                {
                    this.isActiveFiltered = false;
                    this.RaisePropertyChanged("IsActiveFiltered");
                    this.IsTimeSorted = true;
                    this.RefreshAlerts();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the list is sorted by severity (then time).
        /// </summary>
        public bool IsSeveritySorted
        {
            get
            {
                return this.isSeveritySorted;
            }

            set
            {
                if (this.Set("IsSeveritySorted", ref this.isSeveritySorted, value) && value)
                {
                    this.isTimeSorted = false;
                    this.RaisePropertyChanged("IsTimeSorted");
                    this.ApplySorting();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the list is sorted by time (then severity).
        /// </summary>
        public bool IsTimeSorted
        {
            get
            {
                return this.isTimeSorted;
            }

            set
            {
                if (this.Set("IsTimeSorted", ref this.isTimeSorted, value) && value)
                {
                    this.isSeveritySorted = false;
                    this.RaisePropertyChanged("IsSeveritySorted");
                    this.ApplySorting();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the message 'there are currently no active alerts' is shown.
        /// </summary>
        public bool IsNoActiveAlertsVisible
        {
            get { return this.isNoActiveAlertsVisible; }
            private set { this.Set("IsNoActiveAlertsVisible", ref this.isNoActiveAlertsVisible, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the history database has been initialized.
        /// </summary>
        public bool IsDbInitialized
        {
            get { return this.isDbInitialized; }
            private set { this.Set("IsDbInitialized", ref this.isDbInitialized, value); }
        }

        /// <summary>
        /// Gets the listed alert pages, sorted.
        /// </summary>
        public ICollectionView ViewModelsView
        {
            get { return this.viewModelsView; }
            private set { this.Set("ViewModelsView", ref this.viewModelsView, value); }
        }

        /// <summary>
        /// Gets or sets the selected alert page.
        /// </summary>
        public AlertPageBase SelectedAlertView
        {
            get
            {
                return this.selectedAlertView;
            }

            set
            {
                AlertPageBase previous = this.selectedAlertView;
                // Moves the IsSelected mark from the previous record to the new one, so that at
                // most one record carries it.
                if (this.Set("SelectedAlertView", ref this.selectedAlertView, value))
                {
                    if (previous != null)
                    {
                        previous.AlertRecord.IsSelected = false;
                    }

                    if (value != null)
                    {
                        value.AlertRecord.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the navigation path until the alerts are known.
        /// Path format: "Alerts" [\ "Active" [\ alert code] | \ "History" [\ record id]].
        /// </summary>
        /// <param name="path">The navigation path.</param>
        /// <param name="isBackAvailable">If set to <c>true</c> a back button is available.</param>
        /// <param name="currentPage">Current page next to path navigation.</param>
        /// <param name="history">Back buttons path history.</param>
        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            // The path is stored rather than passed on, because the alerts may not be listed yet.
            // It is applied at once only after the first refresh. Otherwise it is applied in
            // RefreshValuesCallback.
            this.delayedNavigation = (path ?? string.Empty).Split('\\');
            if (this.isShown)
            {
                this.CheckDelayedNavigation();
            }

            base.Navigate(string.Empty, isBackAvailable, currentPage, history);
        }

        /// <summary>
        /// Subscribes to the alert summary and the alert details on first activation.
        /// </summary>
        public override void Load()
        {
            // Subscribes only on the first load. Later loads reuse the existing subscriptions.
            if (this.Subscriptions.Count == 0)
            {
                if (this.alertDetailsNames.Count > 0)
                {
                    // The details registers are polled less often than the summary (10000 against
                    // 5000). No details subscription is made when the device has none of them.
                    this.Subscriptions.Add(this.UipTools.Device.CreateSubscription(new List<string>(this.alertDetailsNames), 10000, SubscriptionMode.Poll));
                }

                this.Subscriptions.Add(this.UipTools.Device.CreateSubscription(new List<string> { AlertSummaryName }, 5000, SubscriptionMode.Poll));
            }

            base.Load();
        }

        /// <summary>
        /// Rebuilds the alert pages in the current language.
        /// </summary>
        public override void Translate()
        {
            base.Translate();
            this.RefreshAlerts();
        }

        /// <summary>
        /// Gets the page that shows an alert.
        /// </summary>
        /// <param name="record">The alert (active, of the alert log, or a special record of <see cref="AlertCategories"/>).</param>
        /// <returns>The alert page.</returns>
        protected internal abstract AlertPageBase GetAlertViewModel(AlertRecord record);

        /// <summary>
        /// Gets the category of an alert (4 critical .. 0 none).
        /// </summary>
        /// <param name="alertCode">The alert bit number.</param>
        /// <returns>The category.</returns>
        protected virtual int ProvideAlertCategory(uint alertCode)
        {
            return this.databaseManager != null ? this.databaseManager.ProvideAlertCategory(alertCode) : AlertCategories.None;
        }

        /// <summary>
        /// Lists the alerts once the alert summary has been read.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            if (!this.IsDisposed)
            {
                // The summary is read before the handlers are hooked and before the list is built,
                // so the first list already shows the current active alerts.
                this.activeAlertSummary = this.ReadAlertSummary();

                if (!this.isShown)
                {
                    this.isShown = true;
                    ((INotifyPropertyChanged)this.Parameters[AlertSummaryName]).PropertyChanged += this.OnAlertParameterChanged;
                    foreach (var name in this.alertDetailsNames)
                    {
                        ((INotifyPropertyChanged)this.Parameters[name]).PropertyChanged += this.OnAlertParameterChanged;
                    }
                }

                this.RefreshAlerts();
                // Runs after RefreshAlerts, so that a kept path selects from the pages just built.
                this.CheckDelayedNavigation();
            }

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Releases the events and the alert pages.
        /// </summary>
        /// <param name="disposing">A value indicating whether to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !this.IsDisposed)
            {
                // The handlers were only hooked if the page was shown.
                if (this.isShown)
                {
                    ((INotifyPropertyChanged)this.Parameters[AlertSummaryName]).PropertyChanged -= this.OnAlertParameterChanged;
                    foreach (var name in this.alertDetailsNames)
                    {
                        ((INotifyPropertyChanged)this.Parameters[name]).PropertyChanged -= this.OnAlertParameterChanged;
                    }
                }

                if (this.databaseManager != null)
                {
                    this.databaseManager.Initialized -= this.OnDatabaseChanged;
                    this.databaseManager.AlertsUpdated -= this.OnDatabaseChanged;
                    this.databaseManager.AlertLogSynchronizationChanged -= this.OnDatabaseChanged;
                }

                // Disposes the pages still listed. Pages dropped earlier were disposed in
                // RefreshAlerts.
                lock (this.viewModelsLock)
                {
                    foreach (var vm in this.viewModels)
                    {
                        vm.Dispose();
                    }

                    this.viewModels.Clear();
                }
            }

            base.Dispose(disposing);
        }

        private static bool IsSameAlert(AlertRecord a, AlertRecord b)
        {
            // Active alerts that are not in the log all have Id -1, so the alert code is what
            // tells them apart.
            return a.Id == b.Id && a.AlertCode == b.AlertCode;
        }

        private uint ReadAlertSummary()
        {
            object value = this.Parameters[AlertSummaryName].DeviceValue;
            // An unread summary counts as 0, that is, no active alert.
            return value == null ? 0u : Convert.ToUInt32(value, CultureInfo.InvariantCulture);
        }

        private uint ReadAlertDetails(uint alertCode)
        {
            // Gives 0 for a bit beyond the table or for a register the device does not have, so a
            // missing register never throws.
            if (alertCode >= AlertDetailsNames.Length || !this.alertDetailsNames.Contains(AlertDetailsNames[alertCode]))
            {
                return 0;
            }

            object value = this.Parameters[AlertDetailsNames[alertCode]].DeviceValue;
            return value == null ? 0u : Convert.ToUInt32(value, CultureInfo.InvariantCulture);
        }

        private void OnAlertParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayValue" || e.PropertyName == "DeviceValue")
            {
                // A change to any details register also rereads the summary and rebuilds the whole
                // list.
                this.activeAlertSummary = this.ReadAlertSummary();
                this.RefreshAlerts();
            }
        }

        private void OnDatabaseChanged(object sender, EventArgs e)
        {
            // Keeps IsDbInitialized up to date even before the page is shown. The list itself is
            // only rebuilt once the page is shown.
            this.IsDbInitialized = this.databaseManager.IsInitialized;
            if (this.isShown)
            {
                this.RefreshAlerts();
            }
        }

        /// <summary>
        /// Builds the alert records: the active alerts of the alert summary, and the alerts of the alert log
        /// (an alert of the log that has not been cleared yet and is still active is shown as active).
        /// </summary>
        /// <returns>The alert records.</returns>
        private List<AlertRecord> GetAlertRecords()
        {
            var records = new List<AlertRecord>();
            var openRecords = new Dictionary<long, AlertRecord>();

            if (this.databaseManager != null && this.databaseManager.IsInitialized)
            {
                List<Trend> alerts;
                // The list is taken under the database lock. The records are built after the lock
                // is released.
                lock (this.databaseManager.DatabaseLock)
                {
                    alerts = this.databaseManager.GetAllAlertsWithDetails();
                }

                foreach (var trend in alerts)
                {
                    var details = trend.Details as AlertLogDetails;
                    if (details == null || trend.TimeContextInfo == null)
                    {
                        continue;
                    }

                    var converter = new McuTimestampConverterTool();
                    // Each log entry is converted against its own time context, using its MCU
                    // timestamp as origin and the 200 ms resolution.
                    converter.SetOrigin(Convert.ToUInt32(trend.TimeContextInfo.McuTimestamp), trend.TimeContextInfo.GetRealTimestampLocal(), McuResolution);
                    DateTime time = converter.GetRealTime(Convert.ToUInt32(trend.McuTimestamp));

                    AlertRecord open;
                    // The log is walked in the order the database gives. A Set opens a record for
                    // its bit, and a second Set while one is open is ignored. A clear closes the
                    // open record, and a clear with no open record is ignored. Records never
                    // closed keep DateTime.MaxValue as their end.
                    if (details.AlertChangeDirection == AlertChangeDirection.Set)
                    {
                        if (!openRecords.ContainsKey(details.AlertBitNumber))
                        {
                            open = new AlertRecord(trend.TrendId, trend.Value, time, this.databaseManager.GetRealTimestampInterval(trend), DateTime.MaxValue,
                                this.ProvideAlertCategory((uint)details.AlertBitNumber), (int)details.AlertBitNumber, (uint)details.AlertDetailedInfo, false);
                            openRecords[details.AlertBitNumber] = open;
                            records.Add(open);
                        }
                    }
                    else if (openRecords.TryGetValue(details.AlertBitNumber, out open))
                    {
                        open.EndTimestamp = time;
                        openRecords.Remove(details.AlertBitNumber);
                    }
                }
            }

            DateTime now = DateTime.Now;
            // Example: a summary of 5 (binary 101) marks bits 0 and 2 as active.
            for (uint bit = 0; bit < 32; bit++)
            {
                if ((this.activeAlertSummary & (1u << (int)bit)) == 0)
                {
                    continue;
                }

                AlertRecord logged;
                // Only records still open can match an active bit. A closed record of the same bit
                // stays in the list as history.
                if (openRecords.TryGetValue(bit, out logged))
                {
                    // The alert of the log is still active: show it as active, with the current details.
                    records[records.IndexOf(logged)] = new AlertRecord(logged.Id, logged.PercentValue, logged.Timestamp, logged.TimeSelectionInterval,
                        DateTime.MaxValue, logged.AlertCategory, logged.AlertCode, this.ReadAlertDetails(bit), true);
                }
                else
                {
                    // An active alert with no open log record gets Id -1, the current time and a
                    // one-minute interval.
                    records.Add(new AlertRecord(-1, 0, now, TimeSpan.FromMinutes(1), DateTime.MaxValue, this.ProvideAlertCategory(bit), (int)bit, this.ReadAlertDetails(bit), true));
                }
            }

            return records;
        }

        /// <summary>
        /// Lists the alert pages of the chosen filter; keeps the pages of alerts listed before.
        /// </summary>
        private void RefreshAlerts()
        {
            if (this.IsDisposed)
            {
                return;
            }

            // The parameter and database events can come from other threads. The list and the view
            // are only changed on the UI thread, so the call is posted there and returns at once.
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(this.RefreshAlerts));
                return;
            }

            List<AlertRecord> records = this.GetAlertRecords();
            if (this.isActiveFiltered)
            {
                records = records.Where(record => record.IsActive).ToList();
            }

            // Only one special record is added. "Downloading" while the log is being synchronized
            // in history mode, or "no active alerts" when the active list is empty.
            if (this.isHistoryFiltered && this.databaseManager != null && !this.databaseManager.IsAlertLogSynchronized)
            {
                records.Add(new AlertRecord(0, 0, DateTime.Now, TimeSpan.Zero, DateTime.MaxValue, AlertCategories.Downloading, AlertCategories.Downloading, 0, false));
            }
            else if (this.isActiveFiltered && records.Count == 0)
            {
                records.Add(new AlertRecord(0, 0, DateTime.Now, TimeSpan.Zero, DateTime.MaxValue, AlertCategories.NoActiveAlerts, AlertCategories.NoActiveAlerts, 0, true));
            }

            lock (this.viewModelsLock)
            {
                var kept = new List<AlertPageBase>();
                foreach (var record in records)
                {
                    // A page is reused only if id, code, active state and details all match, which
                    // keeps its selection. Only the end time is carried over. Any other change
                    // builds a new page.
                    AlertPageBase vm = this.viewModels.FirstOrDefault(item => IsSameAlert(item.AlertRecord, record)
                        && item.AlertRecord.IsActive == record.IsActive && item.AlertRecord.AlertDetails == record.AlertDetails);
                    if (vm != null)
                    {
                        vm.AlertRecord.EndTimestamp = record.EndTimestamp;
                    }
                    else
                    {
                        vm = this.GetAlertViewModel(record);
                    }

                    // GetAlertViewModel may return null. Such records are not listed.
                    if (vm != null)
                    {
                        kept.Add(vm);
                    }
                }

                foreach (var vm in this.viewModels.Except(kept).ToList())
                {
                    // The page is deselected before it is disposed, so its record is marked
                    // unselected first.
                    if (vm == this.selectedAlertView)
                    {
                        this.SelectedAlertView = null;
                    }

                    vm.Dispose();
                }

                this.viewModels.Clear();
                this.viewModels.AddRange(kept);
            }

            this.ViewModelsView = CollectionViewSource.GetDefaultView(this.viewModels);
            this.ApplySorting();

            // Decided from the listed pages. The rule counts only active records whose alert code
            // is 0 or more.
            this.IsNoActiveAlertsVisible = this.isActiveFiltered && !this.viewModels.Any(vm => vm.AlertRecord.IsActive && vm.AlertRecord.AlertCode >= 0);
        }

        private void ApplySorting()
        {
            if (this.viewModelsView == null)
            {
                return;
            }

            lock (this.viewModelsLock)
            {
                // DeferRefresh makes the view sort once after both descriptions are set, not once
                // per change.
                using (this.viewModelsView.DeferRefresh())
                {
                    this.viewModelsView.SortDescriptions.Clear();
                    if (this.isSeveritySorted)
                    {
                        // The property paths are strings and must match the AlertRecord property
                        // names.
                        this.viewModelsView.SortDescriptions.Add(new SortDescription("AlertRecord.AlertCategory", ListSortDirection.Descending));
                        this.viewModelsView.SortDescriptions.Add(new SortDescription("AlertRecord.Timestamp", ListSortDirection.Descending));
                    }
                    else
                    {
                        this.viewModelsView.SortDescriptions.Add(new SortDescription("AlertRecord.Timestamp", ListSortDirection.Descending));
                        this.viewModelsView.SortDescriptions.Add(new SortDescription("AlertRecord.AlertCategory", ListSortDirection.Descending));
                    }
                }
            }
        }

        /// <summary>
        /// Applies the kept navigation path: the filter, and the alert to select.
        /// </summary>
        private void CheckDelayedNavigation()
        {
            string[] path = this.delayedNavigation;
            if (path == null)
            {
                return;
            }

            // Cleared before the filter setters run, because they call RefreshAlerts.
            this.delayedNavigation = null;

            // path[0] is "Alerts". Anything other than "History" in the second element, or no
            // second element at all, selects the active filter.
            bool history = path.Length >= 2 && path[1] == "History";
            if (history)
            {
                this.IsHistoryFiltered = true;
            }
            else
            {
                this.IsActiveFiltered = true;
            }

            List<AlertPageBase> alerts;
            lock (this.viewModelsLock)
            {
                // Taken from the sorted view, so without a third element the first page in sort
                // order is selected.
                alerts = this.viewModelsView.Cast<AlertPageBase>().ToList();
            }

            AlertPageBase selected = alerts.FirstOrDefault();
            if (path.Length >= 3)
            {
                // Example: "Alerts\Active\5" selects the active alert with code 5, and
                // "Alerts\History\123" selects the log record with id 123. If nothing matches, the
                // selection is cleared.
                selected = history
                    ? alerts.FirstOrDefault(vm => !vm.AlertRecord.IsActive && vm.AlertRecord.Id.ToString(CultureInfo.InvariantCulture) == path[2])
                    : alerts.FirstOrDefault(vm => vm.AlertRecord.IsActive && vm.AlertRecord.AlertCode.ToString(CultureInfo.InvariantCulture) == path[2]);
            }

            this.SelectedAlertView = selected;
        }
    }
}
