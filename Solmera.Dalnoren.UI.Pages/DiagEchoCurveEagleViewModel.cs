namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Solmera.Dalnoren.Database.GARTAREX;
    using Solmera.Dalnoren.Framework;

    /// <summary>
    /// The echo curve of a history database file (UIP mode ParticularDiagnostics): the live echo curve records
    /// of the database, one at a time, chosen on the timeline or played back; with the alerts of the record shown.
    /// The curve is only shown: nothing is written to a device.
    /// </summary>
    public class DiagEchoCurveEagleViewModel : EchoCurveEagleViewModel
    {
        #region Fields

        /// <summary>
        /// Null when the UIP gives no "McuTimestampConverter" tool. GetRealTime then uses its
        /// fallback.
        /// </summary>
        private readonly McuTimestampConverterTool timeConverter;
        private DispatcherTimer playbackTimer;
        private List<Trend> records = new List<Trend>();
        /// <summary>
        /// MaxValue means no time chosen yet. ReadEchoCurveRecord then returns the last record, and
        /// ShowEchoCurveRecord replaces MaxValue with that record's time.
        /// </summary>
        private DateTime selectedTime = DateTime.MaxValue;
        private DateTime firstRecordTime = DateTime.MinValue;
        private DateTime lastRecordTime = DateTime.MinValue;
        /// <summary>
        /// Records per second during playback. It is always positive, because Load replaces a value
        /// of zero or less with 1.0.
        /// </summary>
        private double playbackSpeed = 1.0;
        private bool isPlaying;
        private int alertStatus;
        private int alertsCount;
        private List<string> activeAlerts = new List<string>();
        private bool disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagEchoCurveEagleViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">Convenience class that combines the most common tools to access device, framework and settings.</param>
        /// <param name="parentPage">Reference to parent page.</param>
        internal DiagEchoCurveEagleViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            IUipTool converter = null;
            uipTools?.CustomTools?.TryGetValue("McuTimestampConverter", out converter);
            this.timeConverter = converter as McuTimestampConverterTool;

            // Descending keys: UpdateAlerts takes the first mask that matches, so the highest
            // category wins. If keys 1 and 3 both match, the status is 3.
            this.AlertStatusMask = new SortedDictionary<int, uint>(Comparer<int>.Create((x, y) => y.CompareTo(x)));

            this.PreviousRecordCommand = new RelayCommand<string>(p => this.SelectRecord(-1), p => this.CanSelectRecord(-1));
            this.NextRecordCommand = new RelayCommand<string>(p => this.SelectRecord(1), p => this.CanSelectRecord(1));
            // Playback needs at least two records to step through.
            this.PlayCommand = new RelayCommand<string>(p => this.TogglePlayback(), p => this.records.Count > 1);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the internal name of the page.
        /// </summary>
        public override string Name => "DiagEchoCurve";

        /// <summary>
        /// Gets a value indicating whether the chart only shows the curve: a database record cannot be edited.
        /// </summary>
        public override bool OfflineMode => true;

        /// <summary>
        /// Gets or sets the time chosen on the timeline: the record shown is the last one logged up to it.
        /// </summary>
        public DateTime SelectedTime
        {
            get => this.selectedTime;
            set
            {
                // Set returns true only when the value changes, so assigning the same time does
                // not reread the curve.
                if (this.Set(nameof(this.SelectedTime), ref this.selectedTime, value))
                {
                    this.UpdateEchoCurve();
                }
            }
        }

        /// <summary>
        /// Gets the time of the first live echo curve record of the database.
        /// </summary>
        public DateTime FirstRecordTime
        {
            get => this.firstRecordTime;
            private set => this.Set(nameof(this.FirstRecordTime), ref this.firstRecordTime, value);
        }

        /// <summary>
        /// Gets the time of the last live echo curve record of the database.
        /// </summary>
        public DateTime LastRecordTime
        {
            get => this.lastRecordTime;
            private set => this.Set(nameof(this.LastRecordTime), ref this.lastRecordTime, value);
        }

        /// <summary>
        /// Gets a value indicating whether the records are being played back.
        /// </summary>
        public bool IsPlaying
        {
            get => this.isPlaying;
            private set => this.Set(nameof(this.IsPlaying), ref this.isPlaying, value);
        }

        /// <summary>
        /// Gets the category of the most severe alert of the record shown (0 none).
        /// </summary>
        public int AlertStatus
        {
            get => this.alertStatus;
            private set => this.Set(nameof(this.AlertStatus), ref this.alertStatus, value);
        }

        /// <summary>
        /// Gets the number of alerts of the record shown.
        /// </summary>
        public int AlertsCount
        {
            get => this.alertsCount;
            private set => this.Set(nameof(this.AlertsCount), ref this.alertsCount, value);
        }

        /// <summary>
        /// Gets the headers of the alerts of the record shown.
        /// </summary>
        public List<string> ActiveAlerts
        {
            get => this.activeAlerts;
            private set => this.Set(nameof(this.ActiveAlerts), ref this.activeAlerts, value);
        }

        /// <summary>
        /// Gets the command that shows the record before the one shown.
        /// </summary>
        public ICommand PreviousRecordCommand { get; }

        /// <summary>
        /// Gets the command that shows the record after the one shown.
        /// </summary>
        public ICommand NextRecordCommand { get; }

        /// <summary>
        /// Gets the command that starts or stops the playback of the records.
        /// </summary>
        public ICommand PlayCommand { get; }

        /// <summary>
        /// Gets or sets the alert summary parameter; shows the alert summary of the record.
        /// </summary>
        public IParameterViewModel AlertSummaryParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the mask of the alerts counted.
        /// </summary>
        internal uint AlertsCountMask { get; set; }

        /// <summary>
        /// Gets the alert summary masks per alert category, the most severe category first.
        /// </summary>
        internal IDictionary<int, uint> AlertStatusMask { get; }

        /// <summary>
        /// Gets the name of the options page of this echo curve.
        /// </summary>
        protected override string OptionsPageName => "DiagCurveOptions";

        #endregion

        #region Public methods

        /// <summary>
        /// Loads the page: reads the playback speed and the records of the database.
        /// </summary>
        public override void Load()
        {
            var settings = this.UipTools.Settings as GeneralUipSettings;
            if (settings != null)
            {
                settings.ReadSettings();
                // A speed of zero or less would give an infinite or negative timer interval.
                this.playbackSpeed = settings.PlaybackSpeed > 0 ? settings.PlaybackSpeed : 1.0;
            }

            // The speed is read before base.Load, which reads the records.
            base.Load();
        }

        /// <summary>
        /// Unloads the page: stops the playback.
        /// </summary>
        public override void Unload()
        {
            this.StopPlayback();

            base.Unload();
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Reads the live echo curve record logged last up to the selected time (the last record if none is selected).
        /// </summary>
        /// <returns>The record, or null if the database holds none.</returns>
        protected override Trend ReadEchoCurveRecord()
        {
            if (this.DatabaseManager == null)
            {
                return null;
            }

            // A list is judged by its first item only: it is taken whole when that item is Live.
            // Sorting by MCU timestamp makes the index steps of the commands follow time order.
            // The list is rebuilt on every read.
            List<Trend> live = this.DatabaseManager.TrendItems
                .Where(list => list.Count > 0 && list[0].RecordType == RecordType.Live)
                .SelectMany(list => list)
                .OrderBy(trend => trend.McuTimestamp)
                .ToList();
            this.records = live;

            if (live.Count == 0)
            {
                return null;
            }

            DateTime selected = this.selectedTime;
            // Takes the last record at or before the selected time. A time before all records
            // gives the first one.
            return live.LastOrDefault(trend => this.GetRealTime(trend) <= selected) ?? live[0];
        }

        /// <summary>
        /// Shows the record, its time on the timeline and its alerts.
        /// </summary>
        /// <param name="record">The record, or null.</param>
        protected override void ShowEchoCurveRecord(Trend record)
        {
            base.ShowEchoCurveRecord(record);

            // With no records, the timeline bounds keep their previous values.
            if (this.records.Count > 0)
            {
                this.FirstRecordTime = this.GetRealTime(this.records[0]);
                this.LastRecordTime = this.GetRealTime(this.records[this.records.Count - 1]);
            }

            if (record == null)
            {
                this.UpdateAlerts(0);
                this.StopPlayback();
                return;
            }

            // Sets the field and raises the event itself, so the SelectedTime setter does not call
            // UpdateEchoCurve again while the record is being shown.
            if (this.selectedTime == DateTime.MaxValue)
            {
                this.selectedTime = this.GetRealTime(record);
                this.RaisePropertyChanged(nameof(this.SelectedTime));
            }

            long alertSummary;
            // Details are read under the database lock because the database manager owns the
            // record.
            lock (this.DatabaseManager.DatabaseLock)
            {
                alertSummary = record.Details?.AlertSummary ?? 0;
            }

            // Only the low 32 bits of the summary are kept.
            this.UpdateAlerts((uint)alertSummary);
        }

        /// <summary>
        /// Stops the playback and releases the page.
        /// </summary>
        /// <param name="disposing">'True' when called from Dispose().</param>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.StopPlayback();
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        #endregion

        #region Private methods

        private DateTime GetRealTime(Trend trend)
        {
            // Fallback: the timestamp counts 200 ms ticks from DateTime.MinValue, so 50 gives 10 s
            // after MinValue. Only the converter path truncates the timestamp to uint.
            return this.timeConverter != null
                ? this.timeConverter.GetRealTime((uint)trend.McuTimestamp)
                : DateTime.MinValue.AddMilliseconds(trend.McuTimestamp * 200.0);
        }

        private int GetSelectedIndex()
        {
            DateTime selected = this.selectedTime;
            int index = this.records.FindLastIndex(trend => this.GetRealTime(trend) <= selected);
            // A time before the first record maps to index 0, matching the first-record fallback
            // in ReadEchoCurveRecord.
            return index < 0 ? 0 : index;
        }

        private bool CanSelectRecord(int step)
        {
            int index = this.GetSelectedIndex() + step;
            return this.records.Count > 0 && index >= 0 && index < this.records.Count;
        }

        private bool SelectRecord(int step)
        {
            if (!this.CanSelectRecord(step))
            {
                return false;
            }

            this.SelectedTime = this.GetRealTime(this.records[this.GetSelectedIndex() + step]);
            return true;
        }

        private void TogglePlayback()
        {
            if (this.IsPlaying)
            {
                this.StopPlayback();
                return;
            }

            // Starting playback from the last record restarts it at the first.
            if (this.GetSelectedIndex() >= this.records.Count - 1)
            {
                this.SelectedTime = this.GetRealTime(this.records[0]);
            }

            if (this.playbackTimer == null)
            {
                // The timer and its Tick handler are created once, so toggling playback repeatedly
                // never adds handlers.
                this.playbackTimer = new DispatcherTimer();
                this.playbackTimer.Tick += this.OnPlaybackTimerTick;
            }

            // The interval is set on every start, so a changed speed applies: 2.0 gives 500 ms per
            // record.
            this.playbackTimer.Interval = TimeSpan.FromMilliseconds(1000.0 / this.playbackSpeed);
            this.playbackTimer.Start();
            this.IsPlaying = true;
        }

        private void StopPlayback()
        {
            this.playbackTimer?.Stop();
            this.IsPlaying = false;
        }

        private void OnPlaybackTimerTick(object sender, EventArgs e)
        {
            // Playback stops after the last record, when SelectRecord fails, or once the page is
            // disposed.
            if (this.disposed || !this.SelectRecord(1))
            {
                this.StopPlayback();
            }
        }

        /// <summary>
        /// Shows the alert summary of the record: its most severe category, the number of alerts counted and their headers.
        /// </summary>
        private void UpdateAlerts(uint alertSummary)
        {
            this.AlertSummaryParameter?.DeviceParameter.Value.SetDeviceValue(alertSummary);

            int status = 0;
            foreach (KeyValuePair<int, uint> item in this.AlertStatusMask)
            {
                if ((alertSummary & item.Value) != 0)
                {
                    status = item.Key;
                    break;
                }
            }

            this.AlertStatus = status;

            // Only bits in AlertsCountMask count, from bit 0 upward. Summary 0b1010 with mask
            // 0b0010 gives one alert, for bit 1.
            uint counted = alertSummary & this.AlertsCountMask;
            var alerts = new List<string>();
            for (int bit = 0; bit < 32; bit++)
            {
                if ((counted & (1u << bit)) != 0)
                {
                    // Without a header provider, the bit number is shown instead.
                    alerts.Add(this.AlertInformationProvider?.ProvideAlertHeader(bit) ?? bit.ToString(System.Globalization.CultureInfo.CurrentCulture));
                }
            }

            this.AlertsCount = alerts.Count;
            // A new list is assigned each time, so Set sees a different reference and raises the
            // change.
            this.ActiveAlerts = alerts;
        }

        #endregion
    }
}
