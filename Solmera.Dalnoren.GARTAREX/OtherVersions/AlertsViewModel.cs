/*
 * Builds the Alerts page: a device alert timeline plus a sorted, filterable list of per-alert view
 * models, combined from the database manager's trend and alert log data and the device's polled
 * alert summary bitmask. Database events and changes to the polled registers all lead to
 * RefreshItems. RefreshItems converts trends to records, closes logged alerts with their end
 * entries, merges alerts that the summary reports as active, applies the active filter, publishes
 * Items and restores the selection. View model rebuilding and view sorting are marshalled to the
 * UI dispatcher. Selection runs both ways: timeline to list through SetSelectedItem and
 * RefreshSelectedViewModel, and list to timeline through SelectedAlertViewOutput. Three locks keep
 * these paths apart.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.ComponentModel;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.Database.GARTAREX;
    using Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// A class that implements view model to Alerts View
    /// </summary>
    public class AlertsViewModel : DevicePageBase
    {
        /// <summary>
        /// Attached property holding an AlertPageBase on an element. Its change callback only
        /// scrolls a ListBox to the new value. The default is null, so nothing scrolls until a
        /// value is set.
        /// </summary>
        public static readonly DependencyProperty SelectedAlertProperty = DependencyProperty.RegisterAttached("SelectedAlert", typeof(AlertPageBase), typeof(AlertsViewModel), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(SelectedAlertPropertyChanged)));

        /// <summary>
        /// Taken from the UipTools custom tools in the constructor. It supplies the trend series,
        /// the alert log and the init and sync events, and every handler attached to it is removed
        /// in Dispose.
        /// </summary>
        private readonly DatabaseManager databaseManager;
        /// <summary>
        /// The same list instance backs ViewModelsView the whole time. RefreshViewModelsView edits
        /// it in place and then asks SetViewModelsView to re-sort and refresh the view over it.
        /// </summary>
        private List<AlertPageBase> vmList = [];
        /// <summary>
        /// Path segments saved by Navigate and consumed once by CheckDelayedNavigation when the
        /// page is shown. Null means no navigation is pending.
        /// </summary>
        private string[] delayedNavigation;
        /// <summary>
        /// Set by RefreshValuesCallback. Together with the database's initialized state, it decides
        /// whether RefreshValuesCallback or OnInitialized ends up calling ShowPage.
        /// </summary>
        private bool dataLoaded;
        private bool isActiveFiltered;
        private bool isHistoryFiltered;
        private bool isSeveritySorted;
        private bool isTimeSorted;
        private bool isNoActiveAlertsVisible;
        /// <summary>
        /// Serializes RefreshValuesCallback and OnInitialized, so each sees a consistent pair of
        /// dataLoaded and the database state when deciding to show the page.
        /// </summary>
        private object showPageLock = new object();
        private ICollectionView viewModelsView;
        /// <summary>
        /// Guards snapshots and rebuilds of ViewModelsView. RefreshSelectedViewModel takes it while
        /// selectionLock is already held, so code holding this lock must not then take
        /// selectionLock.
        /// </summary>
        private readonly object viewModelsViewLock = new object();
        private AlertPageBase selectedAlertView;
        private DateTime startTime;
        private TimeSpan range;
        /// <summary>
        /// Last known alert summary bitmask, where bit i set means alert code i is reported active.
        /// OnAlertSummaryChanged compares against it so an unchanged value causes no refresh.
        /// </summary>
        private uint activeAlertSummary;
        private bool disposed;

        /// <summary>
        /// Timeline data, with one inner list per non-empty trend series plus, when needed, one
        /// extra list of synthesized active alerts. RefreshItems builds a new outer list and
        /// replaces this one as a whole.
        /// </summary>
        private List<List<RecordBase>> items = new List<List<RecordBase>>();
        private DateTime selectedTime = DateTime.Now;
        private RecordBase selectedItem;
        private bool isDbInitialized;
        /// <summary>
        /// Lets only the first TrendItemsChanged event also rebuild the alert view models. Later
        /// events update the timeline items only.
        /// </summary>
        private bool isFirstTrendItemsChangedEvent = true;
        /// <summary>
        /// Serializes selection changes with the publication of Items. SelectedAlertViewOutput
        /// takes it on a thread-pool thread, and RefreshItems takes it on whatever thread raised
        /// the database event.
        /// </summary>
        private readonly object selectionLock = new object();

        /// <summary>
        /// Exactly 32 detail register names, where the array index equals the alert bit number.
        /// GetActiveAlertDetails indexes this array directly with the bit number, so the order must
        /// match the summary bits; for example, bit 12 reads "AlertBitTree-Alert_LevMeas_Details".
        /// </summary>
        private readonly string[] alertDetailsRegNames = [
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
            ];

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertsViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">
        /// The UIP Tools.
        /// </param>
        /// <param name="parentPage">
        /// The parent page.
        /// </param>
        public AlertsViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Alerts";

            // The cast assumes the custom tool registered under "DataManager" is a
            // DatabaseManager; any other type makes construction throw.
            this.databaseManager = (DatabaseManager)this.UipTools.CustomTools["DataManager"];

            // Add parameters to be used by the PageBase as displayed parameters on the page.
            this.Parameters.AddParameter("AlertBitTree-AlertSummary", ParameterHandling.Polled);
            // Every detail register is registered here, so the later Parameters[n] lookups in
            // ShowPage, Dispose and GetActiveAlertDetails can find them.
            foreach (var n in this.alertDetailsRegNames)
            {
                this.Parameters.AddParameter(n, ParameterHandling.Polled);
            }

            // Trend changes, alert updates and alert log sync changes all lead to RefreshItems.
            // Initialized instead takes part in the ShowPage handshake.
            this.databaseManager.TrendItemsChanged += this.OnTrendItemsChanged;
            this.databaseManager.AlertsUpdated += this.OnAlertsUpdated;

            // Captured before subscribing to Initialized, so IsDbInitialized is already true when
            // the database finished first.
            this.isDbInitialized = this.databaseManager.IsInitialized;
            this.databaseManager.Initialized += this.OnInitialized;

            this.databaseManager.AlertLogSynchronizationChanged += this.OnAlertLogSynchronizationChanged;

            // Gives the page a view over the still-empty list at once, so setters and snapshots
            // never see a null view before the first refresh.
            this.ViewModelsView = CollectionViewSource.GetDefaultView(this.vmList);
        }

        /// <summary>
        /// Gets the name as a simple string which this page can be recognized by.
        /// </summary>
        public override string Name
        {
            get { return "Alerts"; }
        }

        /// <summary>
        /// Gets or sets timeline start time
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return this.startTime;
            }

            set
            {
                this.Set(() => this.StartTime, ref this.startTime, value);
            }
        }

        /// <summary>
        /// Gets or sets timeline range
        /// </summary>
        public TimeSpan Range
        {
            get { return this.range; }

            set { this.Set(() => this.Range, ref this.range, value); }
        }

        /// <summary>
        /// Gets value indicating whether to display only active alerts
        /// </summary>
        public bool IsActiveFiltered
        {
            get => this.isActiveFiltered;
            set
            {
                // Only a change to true does any work; setting false just stores the value. The
                // other flags are written straight to their fields, not through their setters, so
                // no sort is rebuilt here. RefreshItems(true) ends in SetViewModelsView, which
                // applies the sort chosen by these flags. isHistoryFiltered is cleared without a
                // change notification.
                if (this.Set(() => this.IsActiveFiltered, ref this.isActiveFiltered, value) && this.isActiveFiltered)
                {
                    this.isHistoryFiltered = false;
                    this.isSeveritySorted = true;
                    this.isTimeSorted = false;
                    this.RaisePropertyChanged("IsTimeSorted");
                    this.RaisePropertyChanged("IsSeveritySorted");
                    // A full refresh is required because the active filter is applied inside
                    // RefreshItems, which drops inactive alert records before the view models are
                    // built.
                    this.RefreshItems(true);
                }
            }
        }

        /// <summary>
        /// Gets value indicating whether to display all alerts
        /// </summary>
        public bool IsHistoryFiltered
        {
            get => this.isHistoryFiltered;
            set
            {
                if (this.Set(() => this.IsHistoryFiltered, ref this.isHistoryFiltered, value))
                {
                    // The mirror of IsActiveFiltered: history mode clears the active filter and
                    // switches to newest-first ordering, with category as the tie-breaker.
                    if (value)
                    {
                        this.isActiveFiltered = false;
                        this.isTimeSorted = true;
                        this.isSeveritySorted = false;
                        this.RaisePropertyChanged("IsTimeSorted");
                        this.RaisePropertyChanged("IsSeveritySorted");
                        // The refresh brings back inactive alerts that the active filter had
                        // removed. It may also add the "Downloading" placeholder while the alert
                        // log is not yet synchronized.
                        this.RefreshItems(true);
                    }
                }
            }
        }

        /// <summary>
        /// Gets value indicating whether to display sorted by severity
        /// </summary>
        public bool IsSeveritySorted
        {
            get => this.isSeveritySorted;
            set
            {
                if (this.Set(() => this.IsSeveritySorted, ref this.isSeveritySorted, value))
                {
                    if (value)
                    {
                        // Taken because SetViewModelsView can replace or re-sort the view at the
                        // same moment on the UI thread.
                        lock (this.viewModelsViewLock)
                        {
                            // DeferRefresh batches the clear and the two adds, so the view
                            // re-sorts once when the using block ends instead of after each
                            // change.
                            using (this.ViewModelsView.DeferRefresh())
                            {
                                this.ViewModelsView.SortDescriptions.Clear();
                                // Sorts by highest category first; alerts with equal category come
                                // newest first.
                                this.ViewModelsView.SortDescriptions.Add(new SortDescription("AlertRecord.AlertCategory", ListSortDirection.Descending));
                                this.ViewModelsView.SortDescriptions.Add(new SortDescription("AlertRecord.Timestamp", ListSortDirection.Descending));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets value indicating whether to display sorted by time
        /// </summary>
        public bool IsTimeSorted
        {
            get => this.isTimeSorted;
            set
            {
                if (this.Set(() => this.IsTimeSorted, ref this.isTimeSorted, value))
                {
                    if (value)
                    {
                        lock (this.viewModelsViewLock)
                        {
                            // Same batching as in IsSeveritySorted, with the key order swapped:
                            // newest timestamp first, then category.
                            using (this.ViewModelsView.DeferRefresh())
                            {
                                this.ViewModelsView.SortDescriptions.Clear();
                                this.ViewModelsView.SortDescriptions.Add(new SortDescription("AlertRecord.Timestamp", ListSortDirection.Descending));
                                this.ViewModelsView.SortDescriptions.Add(new SortDescription("AlertRecord.AlertCategory", ListSortDirection.Descending));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets value indicating whether to display message that there are no currently active alerts
        /// </summary>
        public bool IsNoActiveAlertsVisible
        {
            get
            {
                return this.isNoActiveAlertsVisible;
            }

            // Only UpdateVisibility writes this property.
            private set
            {
                this.Set(() => this.IsNoActiveAlertsVisible, ref this.isNoActiveAlertsVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets list of alerts / their view
        /// </summary>
        public ICollectionView ViewModelsView
        {
            get => this.viewModelsView;
            // Replaced only by SetViewModelsView, under viewModelsViewLock.
            private set
            {
                this.Set(() => this.ViewModelsView, ref this.viewModelsView, value);
            }
        }

        /// <summary>
        /// Gets or sets selected alert
        /// </summary>
        public AlertPageBase SelectedAlertView
        {
            get => this.selectedAlertView;
            // Written by the dispatched actions in CheckDelayedNavigation and by
            // RefreshSelectedViewModel.
            private set
            {
                this.Set(() => this.SelectedAlertView, ref this.selectedAlertView, value);
            }
        }

        /// <summary>
        /// Write side for the UI to pick an alert from the list. The getter returns the same field
        /// as SelectedAlertView. The setter stores nothing itself: it maps the chosen view model
        /// back to a timeline record, and selectedAlertView is then updated through SetSelectedItem
        /// and RefreshSelectedViewModel.
        /// </summary>
        public AlertPageBase SelectedAlertViewOutput
        {
            get => this.selectedAlertView;
            set
            {
                // The lookup is queued on the thread pool, so the setter returns at once, and the
                // work waits for selectionLock if a refresh is publishing Items.
                ThreadPool.QueueUserWorkItem((obj) =>
                {
                    lock (this.selectionLock)
                    {
                        RecordBase item = null;
                        if (value != null)
                        {
                            var alertRecord = value.AlertRecord;
                            // An active record with a negative Id was synthesized by
                            // MergeActiveAlerts. All of these carry Id -1, so they can only be
                            // told apart by alert code.
                            if (alertRecord.IsActive && alertRecord.Id < 0)
                            {
                                item = this.FindActiveAlertInItems(alertRecord.AlertCode);
                            }
                            else
                            {
                                item = this.FindRecordInItems(alertRecord.Id);
                            }
                        }

                        // A null value, or a record no longer present in Items, clears the
                        // selection on the timeline and in the list.
                        this.SetSelectedItem(item);
                    }
                });
            }
        }

        /// <summary>
        /// Sets the selected alert.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetSelectedAlert(UIElement element, AlertPageBase value)
        {
            element.SetValue(SelectedAlertProperty, value);
        }

        /// <summary>
        /// Gets the selected alert.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>Selected Alert</returns>
        public static AlertPageBase GetSelectedAlert(UIElement element)
        {
            return (AlertPageBase)element.GetValue(SelectedAlertProperty);
        }

        /// <summary>
        /// Navigation method is here to delay navigation till page was loaded.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="isBackAvailable">The is back available.</param>
        /// <param name="currentPage">The current page.</param>
        /// <param name="history">The history.</param>
        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            // Example: "X\Active\12" gives three segments. Index 1 picks the filter and index 2
            // picks the alert, matched by code for Active and by record Id for History.
            var pathSegments = path.Split(['\\']);
            this.delayedNavigation = pathSegments;
            // The base receives an empty path, and the stored segments are applied later by
            // CheckDelayedNavigation, once ShowPage runs with data loaded.
            base.Navigate(string.Empty, isBackAvailable, currentPage, history);
        }

        /// <summary>
        /// Load on first activation.
        /// </summary>
        public override void Load()
        {
            var currentTime = DateTime.Now;

            var settings = (R5408UipSettings)this.UipTools.Settings;
            // Settings are re-read on each Load, so a changed TimelineResolution takes effect on
            // the next activation.
            settings.ReadSettings();

            double maxHours = settings.TimelineResolution;

            // Example: TimelineResolution 24 gives StartTime = now minus 22.8 hours and Range = 24
            // hours, so the current time sits at 95% of the visible window.
            this.StartTime = currentTime - TimeSpan.FromHours(maxHours * 0.95);
            this.Range = TimeSpan.FromHours(maxHours);

            // This page creates 2 subscriptions.
            if (this.Subscriptions.Count == 0)
            {
                // Subscriptions are created only when none exist, so loading again does not add
                // duplicates. The detail registers share one subscription with interval argument
                // 10000.
                var paramList = new List<string>(this.alertDetailsRegNames);
                var sub = this.UipTools.Device.CreateSubscription(paramList, 10000, SubscriptionMode.Polled);
                this.Subscriptions.Add(sub);
                // The summary register gets its own subscription with the smaller interval
                // argument 5000.
                sub = this.UipTools.Device.CreateSubscription(["AlertBitTree-AlertSummary"], 5000, SubscriptionMode.Polled);
                this.Subscriptions.Add(sub);
            }
        }

        /// <summary>
        /// Refresh Values of parameters regardless of the subscription configuration.
        /// </summary>
        /// <param name="operationCallback">
        /// Delegate to be invoked on UI thread after operation was completed asynchronously.
        /// </param>
        /// <returns>
        /// true when this operation has been started. All parameters have status set to OperationInProgress.
        /// false when this operation is skipped. EditMode is not active, there are no parameters to be refreshed.
        /// </returns>
        public override bool RefreshValues(Action operationCallback)
        {
            // The progress dialog is hidden only when the page is shown, by RefreshValuesCallback
            // or OnInitialized. It stays up while the database is not initialized.
            this.UipTools.Dialog.Progress.Show();
            return base.RefreshValues(operationCallback);
        }

        /// <summary>
        /// Translate the visible status messages based on the currently active language.
        /// </summary>
        public override void Translate()
        {
            this.RefreshItems(true);
            base.Translate();
        }

        /// <summary>
        /// Call that the Body of the Page to refresh itself based on the data that shuold already be loaded.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Handshake with OnInitialized under the same lock. If the database is already
            // initialized, the page is shown here; otherwise dataLoaded is left true and
            // OnInitialized shows it later.
            lock (this.showPageLock)
            {
                // After Dispose, neither the page nor the base callback runs.
                if (!this.disposed)
                {
                    if (this.databaseManager.IsInitialized)
                    {
                        this.ShowPage();
                        this.UipTools.Dialog.Progress.Hide();
                    }

                    // Set even when the database was not ready, so that OnInitialized knows the
                    // values have arrived.
                    this.dataLoaded = true;

                    base.RefreshValuesCallback();
                }
            }
        }

        /// <summary>
        /// Release subscription and any other objects created in this class.
        /// </summary>
        /// <param name="disposing">A value indicating whether to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // A repeated Dispose call returns here without removing handlers again or calling the
            // base a second time.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                ((INotifyPropertyChanged)this.Parameters["AlertBitTree-AlertSummary"]).PropertyChanged -= this.OnAlertSummaryChanged;
                // Removes the handlers that ShowPage attached to the summary register and to every
                // detail register.
                foreach (var n in this.alertDetailsRegNames)
                {
                    ((INotifyPropertyChanged)this.Parameters[n]).PropertyChanged -= this.OnAlertSummaryChanged;
                }

                // After these removals, database events no longer reach this instance.
                this.databaseManager.TrendItemsChanged -= this.OnTrendItemsChanged;
                this.databaseManager.AlertsUpdated -= this.OnAlertsUpdated;
                this.databaseManager.Initialized -= this.OnInitialized;
                this.databaseManager.AlertLogSynchronizationChanged -= this.OnAlertLogSynchronizationChanged;
            }

            // RefreshItems, the show callbacks and GetActiveAlertDetails check this flag, so late
            // calls after disposal do nothing.
            this.disposed = true;
            base.Dispose(disposing);
        }

        private static void SelectedAlertPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a ListBox target scrolls; other element types and a null new value are ignored.
            var listBox = d as ListBox;
            if (listBox != null && e.NewValue != null)
            {
                lock (listBox)
                {
                    // Scroll into view after content has been refreshed.
                    listBox.ScrollIntoView(e.NewValue);
                }
            }
        }

        private void ShowPage()
        {
            // The summary is captured before the handlers attach, so the first change notification
            // refreshes only on a real difference. Unlike OnAlertSummaryChanged, which uses
            // TryParse, this conversion throws if DisplayValue is not numeric.
            this.activeAlertSummary = Convert.ToUInt32(this.Parameters["AlertBitTree-AlertSummary"].DisplayValue);

            // Navigation runs only here, after data and database are both available, so it can
            // look up alerts in the view.
            this.CheckDelayedNavigation();

            ((INotifyPropertyChanged)this.Parameters["AlertBitTree-AlertSummary"]).PropertyChanged += this.OnAlertSummaryChanged;
            // Summary and detail registers all report to the same handler, which always re-reads
            // the summary register.
            foreach (var n in this.alertDetailsRegNames)
            {
                ((INotifyPropertyChanged)this.Parameters[n]).PropertyChanged += this.OnAlertSummaryChanged;
            }
        }

        /// <summary>
        /// Handle navigation from inside of this app. Example: reference from another page
        /// </summary>
        private void CheckDelayedNavigation()
        {
            if (this.delayedNavigation != null)
            {
                var path = this.delayedNavigation;
                // Cleared before processing, so a stored navigation is applied at most once, even
                // if it matches nothing.
                this.delayedNavigation = null;

                // With two or more segments, only "Active" or "History" at index 1 does anything,
                // compared case-sensitively. Any other value is dropped silently.
                if (path.Count() >= 2)
                {

                    if (path[1] == "Active")
                    {
                        // The setter runs RefreshItems(true). When called off the dispatcher
                        // thread, the view model rebuild is posted, so the snapshot below may
                        // still hold the previous view models.
                        this.IsActiveFiltered = true;
                        
                        if (path.Count() >= 3)
                        {
                            List<AlertPageBase> alerts;
                            lock (this.viewModelsViewLock)
                            {
                                // The view is copied under the lock and iterated outside it, so a
                                // concurrent rebuild cannot change it mid-loop.
                                alerts = [.. this.ViewModelsView.Cast<AlertPageBase>()];
                            }

                            foreach (var item in alerts)
                            {
                                if (item.AlertRecord.IsActive)
                                {
                                    // The segment is compared with the alert code as text; for
                                    // example, "12" matches an active alert with AlertCode 12.
                                    if (item.AlertRecord.AlertCode.ToString().Equals(path[2]))
                                    {
                                        var o = item;
                                        // The selection is posted to the UI dispatcher and runs
                                        // after this method returns. The loop stops at the first
                                        // match.
                                        _ = Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            this.SelectedAlertView = o;
                                            o.AlertRecord.IsSelected = true;
                                        }));
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (path[1] == "History")
                    {
                        this.IsHistoryFiltered = true;
                        
                        if (path.Count() >= 3)
                        {
                            List<AlertPageBase> alerts;
                            lock (this.viewModelsViewLock)
                            {
                                alerts = [.. this.ViewModelsView.Cast<AlertPageBase>()];
                            }

                            foreach (var item in alerts)
                            {
                                if (!item.AlertRecord.IsActive)
                                {
                                    // History entries are matched by record Id text and only among
                                    // inactive alerts, so an active alert with the same Id is
                                    // skipped.
                                    if (item.AlertRecord.Id.ToString().Equals(path[2]))
                                    {
                                        var o = item;
                                        _ = Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            this.SelectedAlertView = o;
                                            o.AlertRecord.IsSelected = true;
                                        }));
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No filter segment: the page opens on active alerts and selects the first
                    // entry in sorted view order. That entry may be a placeholder item.
                    this.IsActiveFiltered = true;

                    List<AlertPageBase> alerts;
                    lock (this.viewModelsViewLock)
                    {
                        alerts = [.. this.ViewModelsView.Cast<AlertPageBase>()];
                    }
                    // Nothing is selected when the view is empty.
                    if (alerts.Count > 0)
                    {
                        _ = Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.SelectedAlertView = alerts[0];
                            alerts[0].AlertRecord.IsSelected = true;
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Updates IsNoActiveAlertsVisible
        /// </summary>
        private void UpdateVisibility()
        {
            List<AlertPageBase> alerts;
            lock (this.viewModelsViewLock)
            {
                alerts = [.. this.viewModelsView.Cast<AlertPageBase>()];
            }

            // The message is shown only in active mode with an empty view. History mode, or any
            // entry in the view including a placeholder, hides it.
            if (this.IsActiveFiltered && alerts.Count <= 0)
            {
                this.IsNoActiveAlertsVisible = true;
            }
            else
            {
                this.IsNoActiveAlertsVisible = false;
            }
        }

        /// <summary>
        /// Gets Alert View Model for current protocol
        /// </summary>
        /// <param name="record">Alert record</param>
        /// <returns>AlertPageBase</returns>
        private AlertPageBase GetAlertViewModel(AlertRecord record)
        {
            AlertPageBase vm;

            // Chosen by AlertCode. Codes 2, 7 and 29 also depend on the device protocol, with Hart
            // and Intranet getting distinct view models. The codes -1 and -2, every unlisted code
            // and any other protocol fall to AlertUnknownViewModel, so this never returns null.
            switch (record.AlertCode)
            {
                case -1:
                case -2:
                    vm = new AlertUnknownViewModel(this.UipTools, this, record);
                    break;

                case 0:
                    vm = new AlertElectronicsFailureTransmitterViewModel(this.UipTools, this, record);
                    break;

                case 1:
                    vm = new AlertElectronicsFailureSensorModuleViewModel(this.UipTools, this, record);
                    break;

                case 2:
                    // ProfiBus and Unknown are listed only to show they share the default branch.
                    switch (this.UipTools.Device.DeviceInformation.Protocol)
                    {
                        case ProtocolType.Hart:
                            vm = new AlertDeviceMemoryFailureHartViewModel(this.UipTools, this, record);
                            break;

                        case ProtocolType.Intranet:
                            vm = new AlertDeviceMemoryFailureFieldbusViewModel(this.UipTools, this, record);
                            break;

                        case ProtocolType.Unknown:
                        case ProtocolType.ProfiBus:
                        default:
                            vm = new AlertUnknownViewModel(this.UipTools, this, record);
                            break;
                    }

                    break;

                case 4:
                    vm = new AlertRadarSignalFailureViewModel(this.UipTools, this, record);
                    break;

                case 6:
                    vm = new AlertStartupFailureViewModel(this.UipTools, this, record);
                    break;

                case 7:
                    switch (this.UipTools.Device.DeviceInformation.Protocol)
                    {
                        case ProtocolType.Hart:
                            vm = new AlertSoftwareErrorHartViewModel(this.UipTools, this, record);
                            break;

                        case ProtocolType.Intranet:
                            vm = new AlertSoftwareErrorFieldbusViewModel(this.UipTools, this, record);
                            break;

                        case ProtocolType.Unknown:
                        case ProtocolType.ProfiBus:
                        default:
                            vm = new AlertUnknownViewModel(this.UipTools, this, record);
                            break;
                    }

                    break;

                case 9:
                    vm = new AlertConfigurationErrorViewModel(this.UipTools, this, record);
                    break;

                case 12:
                    vm = new AlertLevelMeasurementLostViewModel(this.UipTools, this, record);
                    break;

                case 14:
                    vm = new AlertElectronicsTemperatureOutOfLimitsViewModel(this.UipTools, this, record);
                    break;

                case 15:
                    vm = new AlertSupplyVoltageLowViewModel(this.UipTools, this, record);
                    break;

                case 16:
                    vm = new AlertLowSignalQualityViewModel(this.UipTools, this, record);
                    break;

                case 17:
                    vm = new AlertHighUserDefinedViewModel(this.UipTools, this, record);
                    break;

                case 18:
                    vm = new AlertLowUserDefinedViewModel(this.UipTools, this, record);
                    break;

                case 25:
                    vm = new AlertLinearizedVariableOutOfRangeViewModel(this.UipTools, this, record);
                    break;

                case 26:
                    vm = new AlertDielectricConstantEstimationDegradedViewModel(this.UipTools, this, record);
                    break;

                case 28:
                    vm = new AlertSafetyModeNotActivatedViewModel(this.UipTools, this, record);
                    break;

                case 29:
                    switch (this.UipTools.Device.DeviceInformation.Protocol)
                    {
                        case ProtocolType.Hart:
                            vm = new AlertSimulationTestActiveHartViewModel(this.UipTools, this, record);
                            break;

                        case ProtocolType.Intranet:
                            vm = new AlertSimulationTestActiveFieldbusViewModel(this.UipTools, this, record);
                            break;

                        case ProtocolType.Unknown:
                        case ProtocolType.ProfiBus:
                        default:
                            vm = new AlertUnknownViewModel(this.UipTools, this, record);
                            break;
                    }

                    break;

                case 30:
                    vm = new AlertOtherNonCriticalErrorViewModel(this.UipTools, this, record);
                    break;

                case 31:
                    vm = new AlertDeviceNotInServiceViewModel(this.UipTools, this, record);
                    break;

                default:
                    vm = new AlertUnknownViewModel(this.UipTools, this, record);
                    break;
            }

            return vm;
        }

        /// <summary>
        /// Gets trend items
        /// </summary>
        public List<List<RecordBase>> Items
        {
            get { return this.items; }
            // Replaced only by RefreshItems, under selectionLock.
            private set { this.Set(() => this.Items, ref this.items, value); }
        }

        /// <summary>
        /// Gets or sets selected time from the timeline
        /// </summary>
        public DateTime SelectedTime
        {
            get { return this.selectedTime; }
            // Choosing a time drops the selected item, since SelectTime clears it before storing
            // the time.
            set { this.SelectTime(value); }
        }

        /// <summary>
        /// Gets or sets selected item from the timeline
        /// </summary>
        public RecordBase SelectedItem
        {
            get { return this.selectedItem; }
            // Goes through SelectItem, which serializes with refreshes on selectionLock.
            set { this.SelectItem(value); }
        }

        /// <summary>
        /// Gets value indicating whether database has been initialized
        /// </summary>
        public bool IsDbInitialized
        {
            get { return this.isDbInitialized; }
            private set { this.Set(() => this.IsDbInitialized, ref this.isDbInitialized, value); }
        }

        private void SelectItem(RecordBase item)
        {
            lock (this.selectionLock)
            {
                this.SetSelectedItem(item);
            }
        }

        /// <summary>
        /// Select item from timeline based on time
        /// </summary>
        /// <param name="time">Time</param>
        private void SelectTime(DateTime time)
        {
            lock (this.selectionLock)
            {
                this.SetSelectedTime(time);
            }
        }

        private void OnTrendItemsChanged(object sender, EventArgs e)
        {
            // Only the first event passes true and rebuilds the alert view models. Later trend
            // changes update the timeline only.
            this.RefreshItems(this.isFirstTrendItemsChangedEvent);
            this.isFirstTrendItemsChangedEvent = false;
        }

        private void OnAlertsUpdated(object sender, EventArgs e)
        {
            this.RefreshItems(true);
        }

        private void OnAlertLogSynchronizationChanged(object sender, EventArgs e)
        {
            this.RefreshItems(true);
        }

        private void OnAlertSummaryChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayValue changes count. Because the summary is re-read even when a detail
            // register fires, a detail change alone refreshes nothing unless the summary also
            // differs.
            if (e.PropertyName == "DisplayValue")
            {
                // A non-numeric summary is ignored and the previous bitmask is kept.
                if (uint.TryParse((string)this.Parameters["AlertBitTree-AlertSummary"].DisplayValue, out uint tempSummary))
                {
                    // Example: the summary changes from 4 to 5, bit 0 becomes set, and a full
                    // refresh adds the alert with code 0.
                    if (this.activeAlertSummary != tempSummary)
                    {
                        this.activeAlertSummary = tempSummary;
                        this.RefreshItems(true);
                    }
                }
            }
        }

        private void RefreshItems(bool refreshAlertsView)
        {
            // Events can still arrive from database threads after Dispose; this check makes them
            // no-ops.
            if (!this.disposed)
            {
                var trendItems = this.databaseManager.TrendItems;
                var items = new List<List<RecordBase>>();
                // Despite its name, this local holds DateTime.MaxValue. Alerts with no closing log
                // entry get it as their end, and MergeActiveAlerts treats that value as still
                // open.
                var now = DateTime.MaxValue;

                if (trendItems.Count > 0)
                {
                    // The alert list is fetched once per refresh and searched by FindAlertEndTrend
                    // for every alert record.
                    var alerts = this.databaseManager.GetAllAlertsWithDetails();

                    for (var i = 0; i < trendItems.Count; i++)
                    {
                        var trends = trendItems[i];
                        // Empty series are skipped, so the lists built from the database are never
                        // empty.
                        if (trends.Count > 0)
                        {
                            var list = new List<RecordBase>();
                            for (var j = 0; j < trends.Count; j++)
                            {
                                RecordBase r = null;
                                // Conversion and the end search each take the database lock
                                // separately; the lock is released between the two.
                                lock (this.databaseManager.DatabaseLock)
                                {
                                    r = this.ConvertTrendToRecord(trends[j]);
                                }

                                if (r is AlertRecord record)
                                {
                                    Trend location = null;
                                    lock (this.databaseManager.DatabaseLock)
                                    {
                                        location = this.FindAlertEndTrend(record.Id, alerts);
                                    }

                                    if (location != null)
                                    {
                                        // The end time is derived from the end entry's own time
                                        // context, the same way ConvertTrendToRecord converts
                                        // start times.
                                        var converterTool = new McuTimestampConverterTool();
                                        converterTool.SetOrigin(Convert.ToUInt32(location.TimeContextInfo.McuTimestamp), location.TimeContextInfo.GetRealTimestampLocal(), 200);
                                        record.EndTimestamp = converterTool.GetRealTime(Convert.ToUInt32(location.McuTimestamp));
                                    }
                                    else
                                    {
                                        record.EndTimestamp = now;
                                    }
                                }

                                list.Add(r);
                            }

                            items.Add(list);
                        }
                    }
                }

                // A zero summary means no device-reported alerts, so nothing is synthesized.
                if (this.activeAlertSummary > 0)
                {
                    this.MergeActiveAlerts(items, this.activeAlertSummary);
                }

                // Active mode keeps TrendRecords and active alerts, drops inactive AlertRecords,
                // then drops any list left empty. Removals are collected first because a List
                // cannot be changed while foreach enumerates it.
                if (this.isActiveFiltered)
                {
                    var activeListsToRemove = new List<List<RecordBase>>();

                    foreach (var list in items)
                    {
                        var itemsToRemove = new List<RecordBase>();

                        foreach (var item in list)
                        {
                            if (item is AlertRecord alert && !alert.IsActive)
                            {
                                itemsToRemove.Add(item);
                            }
                        }

                        if (itemsToRemove.Count > 0)
                        {
                            foreach (var item in itemsToRemove)
                            {
                                list.Remove(item);
                            }
                        }

                        if (list.Count == 0)
                        {
                            activeListsToRemove.Add(list);
                        }
                    }

                    if (activeListsToRemove.Count > 0)
                    {
                        foreach (var item in activeListsToRemove)
                        {
                            items.Remove(item);
                        }
                    }
                }

                // Items is published and the selection restored under selectionLock, so a queued
                // SelectedAlertViewOutput lookup never runs between the two.
                lock (this.selectionLock)
                {
                    this.Items = items;

                    if (refreshAlertsView)
                    {
                        // Skipped when false; the existing view models then stay as they are.
                        this.RefreshViewModelsView();
                    }

                    RecordBase selected = null;
                    // Records are rebuilt as new objects on every refresh, so the previous
                    // selection is found again: synthesized active alerts by code, all others by
                    // Id. If no match is found, the selection is cleared.
                    if (this.selectedItem is AlertRecord alertRecord && alertRecord.IsActive && alertRecord.Id < 0)
                    {
                        selected = this.FindActiveAlertInItems(alertRecord.AlertCode);
                    }
                    else if (this.selectedItem != null)
                    {
                        selected = this.FindRecordInItems(this.selectedItem.Id);
                    }

                    this.SetSelectedItem(selected);
                }
            }
        }

        private void RefreshViewModelsView()
        {
            // Off the UI thread the rebuild is posted and this call returns at once, so callers
            // release selectionLock before it runs. With no dispatcher, it runs on the calling
            // thread.
            if (Application.Current.Dispatcher != null && !Application.Current.Dispatcher.CheckAccess())
            {
                _ = Application.Current.Dispatcher.BeginInvoke(new Action(this.RefreshViewModelsView));
                return;
            }

            // One fresh view model per AlertRecord in Items; TrendRecords get none.
            var tempList = new List<AlertPageBase>();

            foreach (var list in this.items)
            {
                foreach (var item in list)
                {
                    if (item is AlertRecord alert)
                    {
                        var vm = this.GetAlertViewModel(alert);
                        if (vm != null)
                        {
                            tempList.Add(vm);
                        }
                    }
                }
            }

            // Remove outdated vm from list
            var tempList2 = new List<AlertPageBase>();

            // Reconciliation: an existing view model whose fresh match has the same Id is kept and
            // updated, and the fresh copy is disposed. Any other existing view model is removed
            // and disposed. Fresh view models left over are the new entries.
            foreach (var vm in this.vmList)
            {
                var vmTemp = this.FindVmInList(vm, tempList);

                if (vmTemp != null)
                {
                    // FindVmInList can match active alerts by code alone. If the Ids differ, for
                    // example a synthesized Id -1 entry now backed by a logged alert, the old view
                    // model is replaced rather than updated.
                    if (vm.AlertRecord.Id == vmTemp.AlertRecord.Id)
                    {
                        if (vm.AlertRecord.AlertDetails != vmTemp.AlertRecord.AlertDetails)
                        {
                            // Only changed fields are copied, each raising its own notification,
                            // so bindings on the kept instance update in place.
                            vm.AlertRecord.AlertDetails = vmTemp.AlertRecord.AlertDetails;
                            vm.AlertRecord.RaisePropertyChanged("AlertDetails");
                        }

                        if (vm.AlertRecord.Timestamp != vmTemp.AlertRecord.Timestamp)
                        {
                            vm.AlertRecord.Timestamp = vmTemp.AlertRecord.Timestamp;
                            vm.AlertRecord.RaisePropertyChanged("Timestamp");
                        }

                        if (vm.AlertRecord.EndTimestamp != vmTemp.AlertRecord.EndTimestamp)
                        {
                            vm.AlertRecord.EndTimestamp = vmTemp.AlertRecord.EndTimestamp;
                            vm.AlertRecord.RaisePropertyChanged("EndTimestamp");
                        }

                        tempList.Remove(vmTemp);
                        vmTemp.Dispose();
                    }
                    else
                    {
                        tempList2.Add(vm);
                    }
                }
                else
                {
                    tempList2.Add(vm);
                }
            }

            if (tempList2.Count > 0)
            {
                foreach (var vm in tempList2)
                {
                    this.vmList.Remove(vm);
                    vm.Dispose();
                }
            }

            // Placeholders are added after reconciliation, on every pass where their condition
            // holds.
            if (this.IsHistoryFiltered && !this.databaseManager.IsAlertLogSynchronized)
            {
                // Add item "Downloading..."
                tempList.Add(this.GetAlertViewModel(new AlertRecord(0, 0, default, default, default, AlertCategories.Downloading, AlertCategories.Downloading, 0, true)));
            }
            else if (this.IsActiveFiltered && this.vmList.Count == 0 && tempList.Count == 0)
            {
                // Add item "There are currently no active alerts."
                tempList.Add(this.GetAlertViewModel(new AlertRecord(0, 0, default, default, default, AlertCategories.NoActiveAlerts, AlertCategories.NoActiveAlerts, 0, true)));
            }

            // Leftover fresh view models and any placeholder are appended to the same list
            // instance the view wraps.
            if (tempList.Count > 0)
            {
                this.vmList.AddRange(tempList);
            }

            // vmList is a plain List that raises no change events, so the view has to be re-sorted
            // and refreshed explicitly.
            this.SetViewModelsView(this.vmList);
        }

        private AlertPageBase FindVmInList(AlertPageBase vmTemplate, List<AlertPageBase> list)
        {
            AlertPageBase vm = null;
            foreach (var item in list)
            {
                // && binds tighter than ||. A template with Id 0 or above matches equal Ids. Any
                // active pair with the same code also matches; for example, an active template
                // with Id -1 and code 4 matches the first active item with code 4, whatever its
                // Id.
                if ((vmTemplate.AlertRecord.Id >= 0 && vmTemplate.AlertRecord.Id == item.AlertRecord.Id) || vmTemplate.AlertRecord.IsActive && item.AlertRecord.IsActive && vmTemplate.AlertRecord.AlertCode == item.AlertRecord.AlertCode)
                {
                    vm = item;
                    break;
                }
            }

            return vm;
        }

        private void SetViewModelsView(List<AlertPageBase> vmList)
        {
            // Without a dispatcher the method returns without touching the view or visibility.
            if (Application.Current.Dispatcher != null)
            {
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    _ = Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.SetViewModelsView(vmList);
                    }));
                    return;
                }
            }
            else
            {
                return;
            }

            lock (this.viewModelsViewLock)
            {
                // For the same list, WPF returns its cached default view. When the DeferRefresh
                // block ends, the view is refreshed once, picking up both the new sort and the
                // list's changes.
                this.ViewModelsView = CollectionViewSource.GetDefaultView(vmList);
                using (this.ViewModelsView.DeferRefresh())
                {
                    this.ViewModelsView.SortDescriptions.Clear();
                    if (this.IsSeveritySorted)
                    {
                        this.ViewModelsView.SortDescriptions.Add(new SortDescription("AlertRecord.AlertCategory", ListSortDirection.Descending));
                        this.ViewModelsView.SortDescriptions.Add(new SortDescription("AlertRecord.Timestamp", ListSortDirection.Descending));
                    }
                    else
                    {
                        this.ViewModelsView.SortDescriptions.Add(new SortDescription("AlertRecord.Timestamp", ListSortDirection.Descending));
                        this.ViewModelsView.SortDescriptions.Add(new SortDescription("AlertRecord.AlertCategory", ListSortDirection.Descending));
                    }
                }
            }

            // Runs after the view is rebuilt, so the no-alerts flag reflects the new contents.
            this.UpdateVisibility();
        }

        /// <summary>
        /// Convert <see cref="Trend"/> to <see cref="RecordBase"/>
        /// </summary>
        /// <param name="trend">Trend</param>
        /// <returns>RecordBase</returns>
        /// <exception cref="NotImplementedException">NotImplementedException</exception>
        private RecordBase ConvertTrendToRecord(Trend trend)
        {
            RecordBase record = null;

            // Trend, Alert and AlertDone entries all become plain TrendRecords. Only Alert4
            // entries can produce an AlertRecord.
            switch (trend.RecordType)
            {
                case RecordType.Trend:
                case RecordType.Alert:
                case RecordType.AlertDone:
                    var converterTool = new McuTimestampConverterTool();
                    converterTool.SetOrigin(Convert.ToUInt32(trend.TimeContextInfo.McuTimestamp), trend.TimeContextInfo.GetRealTimestampLocal(), 200);
                    record = new TrendRecord(trend.TrendId, trend.Value, converterTool.GetRealTime(Convert.ToUInt32(trend.McuTimestamp)), this.databaseManager.GetRealTimestampInterval(trend));
                    break;

                case RecordType.Alert4:
                    converterTool = new McuTimestampConverterTool();
                    converterTool.SetOrigin(Convert.ToUInt32(trend.TimeContextInfo.McuTimestamp), trend.TimeContextInfo.GetRealTimestampLocal(), 200);
                    // A Raise entry starts an alert, recorded as inactive with end MaxValue;
                    // RefreshItems later sets the real end. Any other direction becomes a plain
                    // TrendRecord point.
                    if (((AlertLogDetails)trend.Details).AlertChangeDirection == AlertChangeDirection.Raise)
                    {
                        // Have to change provided AlertCode to match alert container alertCode
                        var alertCode = this.databaseManager.ProvideAlertCategory(Convert.ToUInt32(((AlertLogDetails)trend.Details).AlertBitNumber));
                        // The category comes from the database manager for the entry's bit number.
                        // The bit number and detail info are stored as int.
                        record = new AlertRecord(trend.TrendId, trend.Value, converterTool.GetRealTime(Convert.ToUInt32(trend.McuTimestamp)), this.databaseManager.GetRealTimestampInterval(trend), DateTime.MaxValue, alertCode, Convert.ToInt32(((AlertLogDetails)trend.Details).AlertBitNumber), Convert.ToInt32(((AlertLogDetails)trend.Details).AlertDetailedInfo), false);
                    }
                    else
                    {
                        record = new TrendRecord(trend.TrendId, trend.Value, converterTool.GetRealTime(Convert.ToUInt32(trend.McuTimestamp)), this.databaseManager.GetRealTimestampInterval(trend));
                    }

                    break;

                default:
                    // Any other record type throws, and the exception propagates out of
                    // RefreshItems into the event handler that called it.
                    throw new NotImplementedException();
            }

            return record;
        }

        /// <summary>
        /// Example: for [A(Id 5, bit 3, Raise), B(bit 7, Raise), C(bit 3, non-Raise)], Id 5 finds
        /// C. If C were also a Raise entry, the search stops there and returns null.
        /// </summary>
        private Trend FindAlertEndTrend(long id, List<Trend> alerts)
        {
            Trend trend = null;

            Trend locationRec = null;
            // Ids of 0 or below, which includes synthesized and placeholder records, never get an
            // end entry.
            if (id > 0 && alerts != null && alerts.Count > 0)
            {
                var index = -1;
                for (var i = 0; i < alerts.Count; i++)
                {
                    if (id == alerts[i].TrendId)
                    {
                        index = i;
                        locationRec = alerts[i];
                        break;
                    }
                }

                // When the match is the last alert entry, there is nothing after it that could
                // close it.
                if (index >= 0 && index < (alerts.Count - 1))
                {
                    // There should be another Alert record to identify end of this alert and to act as start of the following alert
                    if (locationRec.Details is AlertLogDetails details)
                    {
                        for (var i = index + 1; i < alerts.Count; i++)
                        {
                            // Entries for other bit numbers are passed over; only the next entry
                            // with the same bit decides the result.
                            if (alerts[i].Details is AlertLogDetails trendDetails && details.AlertBitNumber == trendDetails.AlertBitNumber)
                            {
                                if (trendDetails.AlertChangeDirection != AlertChangeDirection.Raise)
                                {
                                    // This is end of the alert = found the end right record
                                    trend = alerts[i];
                                    break;
                                }
                                else
                                {
                                    // This is beginning of another alert but not end of this one
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return trend;
        }

        private void MergeActiveAlerts(List<List<RecordBase>> records, uint activeAlertsSummary)
        {
            var alerts = new List<RecordBase>();

            // The mask walks bits 0 to 31, one per loop, matching the 32 detail register names.
            uint mask = 1;
            // Active alerts = in range 0 .. 31
            var now = DateTime.Now;
            // Example: summary 20, binary 10100, sets bits 2 and 4, so active records with codes 2
            // and 4 are synthesized.
            for (var i = 0; i < 32; i++)
            {
                if ((activeAlertsSummary & mask) > 0)
                {
                    // Synthesized records get Id -1, the current time, a 60-second interval, end
                    // MaxValue, the category for the bit, and detail info read from that bit's
                    // register.
                    var record = new AlertRecord(-1, 0, now, TimeSpan.FromMilliseconds(60000), DateTime.MaxValue, this.databaseManager.ProvideAlertCategory((uint)i), i, (int)this.GetActiveAlertDetails((uint)i), true);
                    alerts.Add(record);
                }

                mask <<= 1;
            }

            if (alerts.Count > 0)
            {
                // Remove active alerts from the alerts list if the list already contains more recent alert
                var toRemove = new List<RecordBase>();

                foreach (var alert in alerts)
                {
                    // The search runs from the last list to the first, and within each list from
                    // the last entry backwards. The first record with the same code decides the
                    // outcome for that alert.
                    for (var i = records.Count - 1; i >= 0; i--)
                    {
                        var foundAlertWithSameCode = false;
                        var list = records[i];

                        for (var j = list.Count - 1; j >= 0; j--)
                        {
                            if (list[j] is AlertRecord existingInactiveAlert && existingInactiveAlert.AlertCode == ((AlertRecord)alert).AlertCode)
                            {
                                var max = DateTime.MaxValue;
                                // A logged alert that is still open is marked active and replaces
                                // the synthesized copy. A logged alert that has ended leaves the
                                // synthesized copy in place, since the device still reports the
                                // bit.
                                if (max.Equals(existingInactiveAlert.EndTimestamp))
                                {
                                    existingInactiveAlert.IsActive = true;
                                    toRemove.Add(alert);
                                }

                                foundAlertWithSameCode = true;

                                break;
                            }
                        }

                        if (foundAlertWithSameCode)
                        {
                            break;
                        }
                    }
                }

                if (toRemove.Count > 0)
                {
                    foreach (var item in toRemove)
                    {
                        alerts.Remove(item);
                    }
                }
            }

            if (alerts.Count > 0)
            {
                // The remaining synthesized alerts are added as one extra inner list.
                records.Add(alerts);
            }
        }

        /// <summary>
        /// Finds <see cref="RecordBase"/> by id in <see cref="Items"/>
        /// </summary>
        /// <param name="id">record id</param>
        /// <returns>RecordBase</returns>
        private RecordBase FindRecordInItems(long id)
        {
            RecordBase record = null;

            var completed = false;
            // Returns the first record with the given Id. Several synthesized alerts share Id -1,
            // so the first of them wins.
            foreach (var list in this.items)
            {
                foreach (var item in list)
                {
                    if (item.Id == id)
                    {
                        record = item;
                        completed = true;
                        break;
                    }
                }

                if (completed)
                {
                    break;
                }
            }

            return record;
        }

        /// <summary>
        /// Finds <see cref="AlertRecord"/> by alert code in <see cref="Items"/>
        /// </summary>
        /// <param name="alertCode">Alert Code</param>
        /// <returns>RecordBase</returns>
        private RecordBase FindActiveAlertInItems(int alertCode)
        {
            RecordBase record = null;

            var completed = false;
            // Returns the first active alert with this code, whether synthesized or promoted from
            // the log.
            foreach (var list in this.items)
            {
                foreach (var item in list)
                {
                    if (item is AlertRecord alert && alert.IsActive && alert.AlertCode == alertCode)
                    {
                        record = item;
                        completed = true;
                        break;
                    }
                }

                if (completed)
                {
                    break;
                }
            }

            return record;
        }

        /// <summary>
        /// Every caller holds selectionLock. Each record's IsSelected is set by Equals against the
        /// new selection, so null deselects them all.
        /// </summary>
        private void SetSelectedItem(RecordBase record)
        {
            // Select item
            foreach (var list in this.Items)
            {
                foreach (var item in list)
                {
                    item.IsSelected = item.Equals(record);
                }
            }

            this.selectedItem = record;

            this.RaisePropertyChanged("SelectedItem");

            // The selected time follows the selected record's timestamp. A null selection leaves
            // the time unchanged.
            if (record != null && !this.selectedTime.Equals(record.Timestamp))
            {
                this.selectedTime = record.Timestamp;
                this.RaisePropertyChanged("SelectedTime");
            }

            this.RefreshSelectedViewModel();
        }

        private void SetSelectedTime(DateTime timestamp)
        {
            // Clears the item selection first, so the new time stands alone without a selected
            // record.
            this.SetSelectedItem(null);

            this.selectedTime = timestamp;
            this.RaisePropertyChanged("SelectedTime");

            this.RefreshSelectedViewModel();
        }

        private void RefreshSelectedViewModel()
        {
            List<AlertPageBase> vms;
            lock (this.viewModelsViewLock)
            {
                // The view is snapshotted under its lock because SetViewModelsView can replace it
                // from the UI thread.
                vms = [.. this.viewModelsView.Cast<AlertPageBase>()];
            }

            if (this.selectedItem != null)
            {
                foreach (var vm in vms)
                {
                    if (this.selectedItem is AlertRecord record)
                    {
                        // A view model with a positive Id matches by Id; one with a negative Id
                        // matches an active selection by code. Placeholders with Id 0 never match,
                        // and a TrendRecord selection leaves SelectedAlertView unchanged.
                        if ((vm.AlertRecord.Id > 0 && vm.AlertRecord.Id == record.Id) || (vm.AlertRecord.Id < 0 && vm.AlertRecord.IsActive && record.IsActive && vm.AlertRecord.AlertCode == record.AlertCode))
                        {
                            this.SelectedAlertView = vm;
                            this.SelectedAlertView.AlertRecord.IsSelected = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // With no selection, every view model is deselected, but SelectedAlertView keeps
                // its previous value.
                foreach (var vm in vms)
                {
                    vm.AlertRecord.IsSelected = false;
                }
            }
        }

        private void OnInitialized(object sender, EventArgs e)
        {
            lock (this.showPageLock)
            {
                if (!this.disposed)
                {
                    // This is the other half of the RefreshValuesCallback handshake: the page is
                    // shown here only when values already arrived before the database became
                    // ready.
                    if (this.dataLoaded)
                    {
                        this.ShowPage();
                        this.UipTools.Dialog.Progress.Hide();
                    }

                    // Set even before values load, so bindings to IsDbInitialized update as soon
                    // as the database is ready.
                    this.IsDbInitialized = true;

                }
            }
        }

        private uint GetActiveAlertDetails(uint alertCode)
        {
            uint result = 0;

            // The upper bound keeps the index inside the 32-entry register array. This also
            // returns 0 after disposal.
            if (!this.disposed && alertCode >= 0 && alertCode < 32)
            {
                var regName = this.alertDetailsRegNames[alertCode];
                var parameter = this.Parameters[regName].DeviceParameter;
                // A register with no device value yet yields detail 0.
                if (parameter.Value.DeviceValue != null)
                {
                    result = Convert.ToUInt32(parameter.Value.DeviceValue);
                }
            }

            return result;
        }
    }
}
