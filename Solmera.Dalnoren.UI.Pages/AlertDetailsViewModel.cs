using System;
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Database.GARTAREX;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using HistoryTimeline = Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// The alert details page: the occurrences of one alert, the active one first, then those of the
    /// alert log of the history database ("DataManager"), newest first. Each is shown by the alert page the device's
    /// alerts page (an <see cref="AlertsEagleViewModel"/>) shows it with.
    /// </summary>
    public class AlertDetailsViewModel : AlertDetailsEagleViewModel
    {
        /// <summary>
        /// The resolution of the device's timestamps in milliseconds.
        /// </summary>
        private const uint McuResolution = 200;

        /// <summary>
        /// Null when the "DataManager" tool is missing or is not a DatabaseManager. In that case
        /// only the active alert is listed, and its category is None.
        /// </summary>
        private readonly DatabaseManager databaseManager;
        private readonly Func<IPage, AlertsEagleViewModel> createAlertsPage;
        /// <summary>
        /// Made by createAlertsPage on the first listing and reused after that. This page owns it
        /// and disposes it.
        /// </summary>
        private AlertsEagleViewModel alertPageFactory;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertDetailsViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="createAlertsPage">Makes the device's alerts page (its parent given), whose alert pages show the alerts.</param>
        public AlertDetailsViewModel(UipUiTools uipTools, IPage parentPage, Func<IPage, AlertsEagleViewModel> createAlertsPage)
            : base(uipTools, parentPage)
        {
            this.createAlertsPage = createAlertsPage;
            IUipTool tool;
            if (this.UipTools.CustomTools.TryGetValue("DataManager", out tool))
            {
                this.databaseManager = tool as DatabaseManager;
            }
        }

        /// <summary>
        /// Lists the occurrences of an alert as alert pages.
        /// </summary>
        /// <param name="alertCode">The alert code (alert bit number).</param>
        /// <param name="alertDetails">The details of the active alert.</param>
        /// <returns>The alert pages: the active alert first (if the page shows an active alert), then the logged ones, newest first.</returns>
        protected override List<AlertPageBase> GetAlertDetailsList(uint alertCode, uint alertDetails)
        {
            if (this.alertPageFactory == null)
            {
                this.alertPageFactory = this.createAlertsPage(this);
            }

            return this.GetAlertRecords(alertCode, alertDetails).Select(record => this.alertPageFactory.GetAlertViewModel(record)).ToList();
        }

        /// <summary>
        /// Releases the page that makes the alert pages.
        /// </summary>
        /// <param name="disposing">'True' when called by Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose returns here, so the alerts page is disposed only once.
            if (this.disposed)
            {
                return;
            }

            if (disposing && this.alertPageFactory != null)
            {
                this.alertPageFactory.Dispose();
                this.alertPageFactory = null;
            }

            this.disposed = true;
            base.Dispose(disposing);
        }

        private List<HistoryTimeline.AlertRecord> GetAlertRecords(uint alertCode, uint alertDetails)
        {
            var records = new List<HistoryTimeline.AlertRecord>();
            int category = this.databaseManager != null ? this.databaseManager.ProvideAlertCategory(alertCode) : HistoryTimeline.AlertCategories.None;

            if (this.databaseManager != null && this.databaseManager.IsInitialized)
            {
                List<Trend> alerts;
                // The alert log is read under the database's lock. The pairing below runs on the
                // returned list outside the lock.
                lock (this.databaseManager.DatabaseLock)
                {
                    alerts = this.databaseManager.GetAllAlertsWithDetails();
                }

                HistoryTimeline.AlertRecord open = null;
                // Entries are paired in the order the list returns them. A Set opens a record only
                // when none is open, so repeated Sets are dropped. The next non-Set entry closes
                // the open record, and one that comes with nothing open is ignored.
                foreach (var trend in alerts)
                {
                    var details = trend.Details as AlertLogDetails;
                    if (details == null || trend.TimeContextInfo == null || details.AlertBitNumber != alertCode)
                    {
                        continue;
                    }

                    // Each trend gets its own converter, with its origin at the trend's time
                    // context. At 200 ms per tick, a trend 50 ticks after its origin falls 10 s
                    // after the origin's local time.
                    var converter = new McuTimestampConverterTool();
                    converter.SetOrigin(Convert.ToUInt32(trend.TimeContextInfo.McuTimestamp), trend.TimeContextInfo.GetRealTimestampLocal(), McuResolution);
                    DateTime time = converter.GetRealTime(Convert.ToUInt32(trend.McuTimestamp));

                    if (details.AlertChangeDirection == AlertChangeDirection.Set)
                    {
                        if (open == null)
                        {
                            // DateTime.MaxValue marks a record that has no closing entry yet.
                            open = new HistoryTimeline.AlertRecord(trend.TrendId, trend.Value, time, this.databaseManager.GetRealTimestampInterval(trend), DateTime.MaxValue,
                                category, (int)alertCode, (uint)details.AlertDetailedInfo, false);
                            records.Add(open);
                        }
                    }
                    else if (open != null)
                    {
                        open.EndTimestamp = time;
                        open = null;
                    }
                }

                // While an active alert is shown, an unclosed record is dropped, because the
                // active entry inserted below stands for it.
                if (this.IsActive && open != null)
                {
                    // The alert of the log is still active: it is the active alert.
                    records.Remove(open);
                }
            }

            // Newest start time first.
            records = records.OrderByDescending(record => record.Timestamp).ToList();
            if (this.IsActive)
            {
                // Inserted after sorting so the active alert stays first. Id -1 is never used for
                // navigation, because active pages navigate by alert code.
                records.Insert(0, new HistoryTimeline.AlertRecord(-1, 0, DateTime.Now, TimeSpan.FromMinutes(1), DateTime.MaxValue, category, (int)alertCode, alertDetails, true));
            }

            return records;
        }
    }
}
