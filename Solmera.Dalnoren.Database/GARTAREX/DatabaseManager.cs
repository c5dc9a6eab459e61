using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Database.GARTAREX.Converter;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    /// <summary>
    /// What the background reading of the device's logs is doing. Pause holds it between records
    /// until Unpause restores the state before.
    /// </summary>
    public enum DatabaseManagerState
    {
        Stop,
        Pause,
        Unpause,
        Initialize,
        AlertLog,
        DataLog,
    }

    /// <summary>
    /// RecordType
    /// </summary>
    public enum RecordType
    {
        /// <summary>
        /// These numbers are stored as the discriminator of the details (see
        /// DatabaseContext.OnModelCreating). Do not reorder them.
        /// </summary>
        Live,
        Long,
        Short,
        Alert,

        /// <summary>
        /// A record of the short-term data log, logged at the fast cycle (same as <see cref="Short"/>).
        /// </summary>
        FastCycle = Short,

        /// <summary>
        /// A record of the short-term data log, whose intervals show the gaps of the log (same as <see cref="Short"/>).
        /// </summary>
        Gap = Short,

        /// <summary>
        /// A record of the long-term data log, logged at the slow cycle (same as <see cref="Long"/>).
        /// </summary>
        SlowCycle = Long,

        /// <summary>
        /// A record of the long-term data log, of low time resolution (same as <see cref="Long"/>).
        /// </summary>
        LowResCycle = Long
    }

    /// <summary>
    /// Keeps the history database (.RMDB) of a GARTAREX: its header and the trends (data log, alert log and
    /// live echo records with their time, level, threshold and false echo contexts).
    /// While the device is online it reads the records of the device's logs that the database lacks, newest first,
    /// in the background (<see cref="LogHeaderFrame"/>, <see cref="SimpleAlertLogFrame"/>, <see cref="DataLogFrame"/>).
    /// Registered in the UIP tools as "DataManager".
    /// </summary>
    public class DatabaseManager : UipToolBase
    {
        /// <summary>
        /// Resolution of the MCU timestamps in milliseconds.
        /// </summary>
        private const uint McuTimestampResolution = 200;

        private readonly McuTimestampConverterTool timeConverter;
        private readonly Func<uint, int> alertCategoryProvider;
        /// <summary>
        /// Guards context, state, trend lists, log ranges and the pause wait. The code here never
        /// holds it together with deviceLock, which keeps lock order from deadlocking.
        /// </summary>
        private readonly object databaseLock = new object();
        /// <summary>
        /// Serializes the traffic with the device between the synchronization thread and
        /// ReadLiveLogRecord.
        /// </summary>
        private readonly object deviceLock = new object();

        private DatabaseContext context;
        private DatabaseManagerState state = DatabaseManagerState.Stop;
        private DatabaseManagerState stateBeforePause = DatabaseManagerState.Stop;
        /// <summary>
        /// Always replaced as a whole and never changed in place, so the copies TrendItems hands
        /// out stay consistent.
        /// </summary>
        private List<List<Trend>> trendItems = new List<List<Trend>>();
        private LogHeaderInfo shortLogInfo = new LogHeaderInfo();
        private LogHeaderInfo longLogInfo = new LogHeaderInfo();
        private bool isInitialized;
        private bool isAlertLogSynchronized;
        private uint synchronizationPercent;
        private bool isOnline;
        /// <summary>
        /// Index 0 is the short term log, 1 the long term log, 2 the alert log. Null until the
        /// device's log header has been read.
        /// </summary>
        private LogHeaderInfo[] deviceLogInfos;
        private Thread synchronizationThread;
        /// <summary>
        /// Read without the lock by IsInterrupted between records.
        /// </summary>
        private volatile bool isStopRequested;
        private TimeContext deviceTimeContext;
        private LevelContext deviceLevelContext;
        private ThresholdContext deviceThresholdContext;
        private FalseEchoContext deviceFalseEchoContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseManager"/> class.
        /// </summary>
        /// <param name="timeConverter">The converter between MCU timestamps and real time of the device.</param>
        /// <param name="alertCategoryProvider">Gives the category of an alert of the device (its alert bit number).</param>
        public DatabaseManager(McuTimestampConverterTool timeConverter, Func<uint, int> alertCategoryProvider)
        {
            // With no converter given, a default one is used.
            this.timeConverter = timeConverter ?? new McuTimestampConverterTool();
            this.alertCategoryProvider = alertCategoryProvider;
        }

        /// <summary>
        /// Occurs when a database has been opened and its trends are loaded.
        /// </summary>
        public event EventHandler Initialized;

        /// <summary>
        /// Occurs when <see cref="SynchronizationPercent"/> changes.
        /// </summary>
        public event EventHandler SynchronizationChanged;

        /// <summary>
        /// Occurs when <see cref="IsAlertLogSynchronized"/> changes.
        /// </summary>
        public event EventHandler AlertLogSynchronizationChanged;

        /// <summary>
        /// Occurs when <see cref="TrendItems"/> has been reloaded.
        /// </summary>
        public event EventHandler TrendItemsChanged;

        /// <summary>
        /// Occurs when alert records have been added to the database.
        /// </summary>
        public event EventHandler AlertsUpdated;

        /// <summary>
        /// Occurs while <see cref="ReadLiveLogRecord"/> reads the live echo curve from the device.
        /// </summary>
        public event EventHandler<ReadLiveLogRecordProgressChangedEventArgs> ReadLiveLogRecordProgressChanged;

        /// <summary>
        /// Gets the state of the manager.
        /// </summary>
        public DatabaseManagerState State
        {
            get { return this.state; }
        }

        /// <summary>
        /// Gets a value indicating whether a database is open and its trends are loaded.
        /// </summary>
        public bool IsInitialized
        {
            get { return this.isInitialized; }
        }

        /// <summary>
        /// Gets how much of the device's logs the database holds, in percent.
        /// </summary>
        public uint SynchronizationPercent
        {
            get { return this.synchronizationPercent; }
        }

        /// <summary>
        /// Gets a value indicating whether the database holds the whole alert log of the device.
        /// </summary>
        public bool IsAlertLogSynchronized
        {
            get { return this.isAlertLogSynchronized; }
        }

        /// <summary>
        /// Gets the record range of the short term data log in the database.
        /// </summary>
        public LogHeaderInfo ShortLogInfo
        {
            get { return this.shortLogInfo; }
        }

        /// <summary>
        /// Gets the record range of the long term data log in the database.
        /// </summary>
        public LogHeaderInfo LongLogInfo
        {
            get { return this.longLogInfo; }
        }

        /// <summary>
        /// Gets the trends of the database, one list per record type that has trends
        /// (long, short, alert, live), each ordered by MCU timestamp.
        /// Lock <see cref="DatabaseLock"/> while reading their linked contexts and details.
        /// </summary>
        public List<List<Trend>> TrendItems
        {
            get
            {
                lock (this.databaseLock)
                {
                    // The lists are copied so that callers can enumerate them while LoadTrendItems
                    // replaces them. The trends in them are the tracked objects themselves.
                    return this.trendItems.Select(list => new List<Trend>(list)).ToList();
                }
            }
        }

        /// <summary>
        /// Gets the object that guards every access to the database.
        /// </summary>
        public object DatabaseLock
        {
            get { return this.databaseLock; }
        }

        /// <summary>
        /// Opens a volatile (in-memory) database.
        /// </summary>
        /// <param name="isOnline">'True' if the device is connected.</param>
        public void Run(bool isOnline)
        {
            this.Run(null, isOnline);
        }

        /// <summary>
        /// Opens the database file of a device; a file that does not exist is created with the tables of the model.
        /// Online, the records of the device's logs that the database lacks are read into it in the background.
        /// </summary>
        /// <param name="path">The database file; null or empty for a volatile (in-memory) database.</param>
        /// <param name="isOnline">'True' if the device is connected.</param>
        /// <exception cref="InvalidDataException">The file exists but is not a device history database.</exception>
        /// <exception cref="IOException">The database file cannot be created.</exception>
        public void Run(string path, bool isOnline)
        {
            bool isVolatile = string.IsNullOrEmpty(path);
            // Checked before opening, because opening creates the file and afterwards a bad file
            // could not be told from a new one.
            bool fileExisted = !isVolatile && File.Exists(path);

            // Outside databaseLock, since it waits for the thread, which takes that lock in GoOn
            // and on exit.
            this.StopSynchronization();
            lock (this.databaseLock)
            {
                this.Close();
                this.state = DatabaseManagerState.Initialize;

                DatabaseContext newContext = null;
                try
                {
                    newContext = isVolatile ? DatabaseContext.GetContext() : DatabaseContext.GetContext(path);

                    // Reading the header checks that the file is a database with the tables of the model.
                    newContext.GetHeader();
                    this.context = newContext;
                    this.LoadTrendItems();
                }
                catch (Exception ex)
                {
                    if (newContext != null)
                    {
                        newContext.Dispose();
                    }

                    this.context = null;
                    this.state = DatabaseManagerState.Stop;
                    Logger.Trace(ex, "Cannot open database '{0}'.", path);
                    if (fileExisted)
                    {
                        throw new InvalidDataException(string.Format("'{0}' is not a device history database.", path), ex);
                    }

                    throw new IOException(string.Format("Cannot create the database '{0}'.", path), ex);
                }

                // Online, the device's logs are read in the background; a file holds all there is to show.
                this.state = DatabaseManagerState.Stop;
                this.isInitialized = true;
                // The log frames cast the device to ISolmeraFieldDevice, so any other device
                // counts as offline.
                this.isOnline = isOnline && this.UipTools?.Device is ISolmeraFieldDevice;
                // Offline there is nothing to read, so the database counts as complete.
                this.synchronizationPercent = this.isOnline ? 0u : 100u;
                this.isAlertLogSynchronized = !this.isOnline;
                if (this.isOnline)
                {
                    // StopSynchronization left this set. The new thread would quit at its first
                    // GoOn if it were not reset.
                    this.isStopRequested = false;
                    // A background thread does not keep the process alive.
                    this.synchronizationThread = new Thread(this.Synchronize) { IsBackground = true, Name = "DatabaseManager" };
                    this.synchronizationThread.Start();
                }
            }

            Logger.Trace(TraceLevel.Info, "Database '{0}' opened.", isVolatile ? ":memory:" : path);
            // Raised after the lock is released, so no handler runs while databaseLock is held.
            this.Raise(this.Initialized);
            this.Raise(this.SynchronizationChanged);
            this.Raise(this.AlertLogSynchronizationChanged);
            this.Raise(this.TrendItemsChanged);
        }

        /// <summary>
        /// Pauses the work with the device (e.g. while its software is upgraded).
        /// </summary>
        public void Pause()
        {
            lock (this.databaseLock)
            {
                // A second Pause keeps the state saved by the first.
                if (this.state != DatabaseManagerState.Pause)
                {
                    this.stateBeforePause = this.state;
                    this.state = DatabaseManagerState.Pause;
                }
            }
        }

        /// <summary>
        /// Resumes the work paused by <see cref="Pause"/>.
        /// </summary>
        public void Unpause()
        {
            lock (this.databaseLock)
            {
                if (this.state == DatabaseManagerState.Pause)
                {
                    this.state = this.stateBeforePause;
                    // Wakes the synchronization thread waiting in GoOn.
                    Monitor.PulseAll(this.databaseLock);
                }
            }
        }

        /// <summary>
        /// Gets the header of the open database.
        /// </summary>
        /// <returns>The header, or null if no database is open or it has no header yet.</returns>
        public DbHeader GetHeader()
        {
            lock (this.databaseLock)
            {
                return this.context != null ? this.context.GetHeader() : null;
            }
        }

        /// <summary>
        /// Writes the header of the open database (the first one, or replaces its values).
        /// </summary>
        /// <param name="header">The header.</param>
        public void SetHeader(DbHeader header)
        {
            if (header == null)
            {
                throw new ArgumentNullException("header");
            }

            lock (this.databaseLock)
            {
                this.CheckOpen();
                this.context.SetHeader(header);
            }
        }

        /// <summary>
        /// Gets the trends (with details, peaks and contexts) whose MCU timestamps lie in the range.
        /// </summary>
        /// <param name="startMcuTime">First MCU timestamp.</param>
        /// <param name="endMcuTime">Last MCU timestamp.</param>
        /// <returns>The trends, ordered by MCU timestamp.</returns>
        public List<Trend> GetRawTrendData(uint startMcuTime, uint endMcuTime)
        {
            lock (this.databaseLock)
            {
                if (this.context == null)
                {
                    return new List<Trend>();
                }

                return WithAllLinks(this.context.Trends)
                    .Where(trend => trend.McuTimestamp >= startMcuTime && trend.McuTimestamp <= endMcuTime)
                    .OrderBy(trend => trend.McuTimestamp)
                    .ToList();
            }
        }

        /// <summary>
        /// Adds trends with their details and contexts to the database.
        /// Contexts shared by several trends (same object, or same id from another database) are stored once.
        /// </summary>
        /// <param name="trends">The new trends.</param>
        public void SetRawTrendData(List<Trend> trends)
        {
            if (trends == null || trends.Count == 0)
            {
                return;
            }

            bool hasAlerts;
            lock (this.databaseLock)
            {
                this.CheckOpen();

                // Keyed by context id and valid for this call only. Contexts with id 0 are never
                // merged here.
                var timeContexts = new Dictionary<long, TimeContext>();
                var levelContexts = new Dictionary<long, LevelContext>();
                var thresholdContexts = new Dictionary<long, ThresholdContext>();
                var falseEchoContexts = new Dictionary<long, FalseEchoContext>();
                foreach (Trend trend in trends)
                {
                    // The first context seen with an id is kept, and later trends with the same id
                    // get that same object. Example: two different TimeContext objects with id 7
                    // end up as one.
                    trend.TimeContextInfo = Shared(timeContexts, trend.TimeContextInfo, trend.TimeContextInfo?.TimeContextId ?? 0);
                    trend.LevelContextInfo = Shared(levelContexts, trend.LevelContextInfo, trend.LevelContextInfo?.LevelContextId ?? 0);
                    trend.ThresholdContextInfo = Shared(thresholdContexts, trend.ThresholdContextInfo, trend.ThresholdContextInfo?.ThresholdContextId ?? 0);
                    trend.FalseEchoContextInfo = Shared(falseEchoContexts, trend.FalseEchoContextInfo, trend.FalseEchoContextInfo?.FalseEchoContextId ?? 0);
                }

                this.context.AddTrends(trends);
                this.LoadTrendItems();
                // Decided under the lock. The events go out after it is released.
                hasAlerts = trends.Any(trend => trend.RecordType == RecordType.Alert);
            }

            this.Raise(this.TrendItemsChanged);
            if (hasAlerts)
            {
                this.Raise(this.AlertsUpdated);
            }
        }

        /// <summary>
        /// Gets the alert records with their details, in the order they were logged.
        /// </summary>
        /// <returns>The alert trends, ordered by MCU timestamp.</returns>
        public List<Trend> GetAllAlertsWithDetails()
        {
            lock (this.databaseLock)
            {
                if (this.context == null)
                {
                    return new List<Trend>();
                }

                return this.context.Trends
                    .Include(trend => trend.Details)
                    .Include(trend => trend.TimeContextInfo)
                    .Where(trend => trend.RecordType == RecordType.Alert)
                    .OrderBy(trend => trend.McuTimestamp)
                    .ThenBy(trend => trend.RecordId)
                    .ToList();
            }
        }

        /// <summary>
        /// Gets the time one record of the trend's log stands for.
        /// </summary>
        /// <param name="trend">The trend.</param>
        /// <returns>The logging interval of the short term log, the scaled interval of the long term log,
        /// or the live record interval for alert and live records.</returns>
        public TimeSpan GetRealTimestampInterval(Trend trend)
        {
            long mcuInterval = LiveLogFrame.RecordInterval;
            TimeContext timeContext = trend.TimeContextInfo;
            if (timeContext != null && timeContext.DataLogInterval > 0)
            {
                if (trend.RecordType == RecordType.Short)
                {
                    mcuInterval = timeContext.DataLogInterval;
                }
                else if (trend.RecordType == RecordType.Long)
                {
                    // A scaling of 0 counts as 1. Example: interval 300 and scaling 12 give 3600
                    // ticks, i.e. 720 s. The short term log with interval 300 gives 60 s.
                    mcuInterval = timeContext.DataLogInterval * Math.Max(1, timeContext.DataLogScaling);
                }
            }

            // Ticks × 200 ms, e.g. 300 gives 60 s.
            return TimeSpan.FromMilliseconds(mcuInterval * (double)McuTimestampResolution);
        }

        /// <summary>
        /// Gets the category of an alert, as the device's alert category provider gives it.
        /// </summary>
        /// <param name="alertCode">The alert bit number (0..31).</param>
        /// <returns>4 critical, 3 important, 2 information, 1 warning, 0 none.</returns>
        public int ProvideAlertCategory(uint alertCode)
        {
            return this.alertCategoryProvider(alertCode);
        }

        /// <summary>
        /// Reads the live echo curve from the device (online and not paused) and stores it as a live record; gets
        /// the newest live echo curve record of the database, cut to the distance range.
        /// </summary>
        /// <param name="minDistance">Smallest distance to keep, in meters.</param>
        /// <param name="maxDistance">Largest distance to keep, in meters.</param>
        /// <param name="alertSummary">The alert summary to store with the record.</param>
        /// <returns>A copy of the record, or null if the database holds no live echo record.</returns>
        public Trend ReadLiveLogRecord(double minDistance, double maxDistance, uint alertSummary)
        {
            Trend live = null;
            // Read without the lock. A Pause that comes later lets this read go on.
            if (this.isOnline && this.state != DatabaseManagerState.Pause)
            {
                // Keeps the echo curve read from interleaving with a data log frame of the
                // synchronization thread.
                lock (this.deviceLock)
                {
                    live = new LiveLogFrame().ReadRecord(this.UipTools, progress => this.ReadLiveLogRecordProgressChanged?.Invoke(this, new ReadLiveLogRecordProgressChangedEventArgs(progress)));
                    if (live != null)
                    {
                        this.WithDeviceContexts(live);
                    }
                }

                if (live != null)
                {
                    // Stored without TrendItemsChanged: the echo curve page reads the live echo curve again on it
                    live.Details.AlertSummary = alertSummary;
                    lock (this.databaseLock)
                    {
                        // The database may have been closed while the device was read. The record
                        // is then not stored.
                        if (this.context != null)
                        {
                            this.context.AddTrends(new List<Trend> { live });
                            this.LoadTrendItems();
                        }
                    }
                }
            }

            lock (this.databaseLock)
            {
                if (this.context == null)
                {
                    return null;
                }

                // When nothing was read, the newest live record of the database is used.
                live = live ?? WithAllLinks(this.context.Trends)
                    .Where(trend => trend.RecordType == RecordType.Live)
                    .OrderByDescending(trend => trend.McuTimestamp)
                    .FirstOrDefault();
                if (live == null)
                {
                    return null;
                }

                // Cut on a copy, so the stored record keeps its whole curve.
                live = new Trend(live);
            }

            var details = (LiveLogDetails)live.Details;
            details.AlertSummary = alertSummary;
            if (details.SignalData != null && details.BinToDist > 0)
            {
                // Bins inside [minDistance, maxDistance], clamped to the curve. Example: ZeroDist
                // 0.5, BinToDist 0.01, range 1.0 to 2.0 keeps bins 50 to 150 (101 bins), and
                // ZeroDist becomes 1.0.
                int first = Math.Max(0, (int)Math.Ceiling((minDistance - details.ZeroDist) / details.BinToDist));
                int last = Math.Min(details.SignalData.Length - 1, (int)Math.Floor((maxDistance - details.ZeroDist) / details.BinToDist));
                // A range that misses the curve gives an empty signal.
                byte[] signal = last >= first ? details.SignalData.Skip(first).Take(last - first + 1).ToArray() : new byte[0];
                details.ZeroDist += first * details.BinToDist;
                details.SignalData = signal;
                details.SignalLength = signal.Length;
            }

            return live;
        }

        /// <summary>
        /// Gets the MCU timestamp of the device at a real time.
        /// </summary>
        /// <param name="time">The real time.</param>
        /// <returns>The MCU timestamp, 0 before the origin of the device time.</returns>
        public uint GetMcuTime(DateTime time)
        {
            return this.timeConverter.GetMcuTime(time);
        }

        /// <summary>
        /// Closes the database.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Outside databaseLock for the same reason as in Run.
                this.StopSynchronization();
                lock (this.databaseLock)
                {
                    this.Close();
                }
            }

            base.Dispose(disposing);
        }

        private static IQueryable<Trend> WithAllLinks(IQueryable<Trend> trends)
        {
            // Including Details.Peaks also loads Details, and the Points includes also load their
            // contexts.
            return trends
                .Include(trend => trend.Details.Peaks)
                .Include(trend => trend.TimeContextInfo)
                .Include(trend => trend.LevelContextInfo)
                .Include(trend => trend.ThresholdContextInfo.Points)
                .Include(trend => trend.FalseEchoContextInfo.Points);
        }

        private static T Shared<T>(Dictionary<long, T> contexts, T item, long id)
            where T : class
        {
            // A missing context or an unsaved one (id 0) is passed through as it is.
            if (item == null || id == 0)
            {
                return item;
            }

            T shared;
            if (!contexts.TryGetValue(id, out shared))
            {
                contexts[id] = item;
                shared = item;
            }

            return shared;
        }

        private void CheckOpen()
        {
            if (this.context == null)
            {
                throw new InvalidOperationException("No database is open: call Run first.");
            }
        }

        /// <summary>
        /// Reloads the trend lists and the log ranges. Call with <see cref="databaseLock"/> held.
        /// </summary>
        private void LoadTrendItems()
        {
            // Sorted by timestamp and then record id. Every per-type list keeps this order.
            List<Trend> trends = this.context.Trends.OrderBy(trend => trend.McuTimestamp).ThenBy(trend => trend.RecordId).ToList();
            var items = new List<List<Trend>>();
            foreach (RecordType recordType in new[] { RecordType.Long, RecordType.Short, RecordType.Alert, RecordType.Live })
            {
                List<Trend> list = trends.FindAll(trend => trend.RecordType == recordType);
                if (list.Count > 0)
                {
                    // Empty types are left out, so a position in TrendItems does not name a record
                    // type.
                    items.Add(list);
                }
            }

            this.trendItems = items;
            // Before the device's log header is read, the ranges are those of the database's own
            // records.
            this.shortLogInfo = GetLogInfo(trends, RecordType.Short, this.deviceLogInfos?[0]);
            this.longLogInfo = GetLogInfo(trends, RecordType.Long, this.deviceLogInfos?[1]);
            if (this.deviceLogInfos != null)
            {
                LogHeaderInfo alertLogInfo = GetLogInfo(trends, RecordType.Alert, this.deviceLogInfos[2]);
                // Weighted by record count. Example: short 1000 at 50 %, long 200 at 100 %, alert
                // 100 at 0 % give 70000 / 1300 = 53 %. With no records at all it is 100 %.
                long count = this.shortLogInfo.RecordCount + this.longLogInfo.RecordCount + alertLogInfo.RecordCount;
                long held = this.shortLogInfo.RecordCount * this.shortLogInfo.SynchronizationPercent + this.longLogInfo.RecordCount * this.longLogInfo.SynchronizationPercent
                            + alertLogInfo.RecordCount * alertLogInfo.SynchronizationPercent;
                this.synchronizationPercent = count > 0 ? (uint)(held / count) : 100u;
                this.isAlertLogSynchronized = alertLogInfo.IsSynchronized;
            }
        }

        /// <summary>
        /// Gets the record range of a log: of the device's log (<paramref name="deviceLog"/>), with the share the
        /// database holds, or of the database's records.
        /// </summary>
        private static LogHeaderInfo GetLogInfo(List<Trend> trends, RecordType recordType, LogHeaderInfo deviceLog)
        {
            var info = new LogHeaderInfo();
            List<Trend> log = trends.FindAll(trend => trend.RecordType == recordType);
            if (deviceLog != null)
            {
                info.RecordCount = deviceLog.RecordCount;
                info.FirstRecordId = deviceLog.FirstRecordId;
                info.LastRecordId = deviceLog.LastRecordId;
                info.FirstMcuTimestamp = deviceLog.FirstMcuTimestamp;
                info.LastMcuTimestamp = deviceLog.LastMcuTimestamp;
                // Only distinct ids inside the device's current range count. Records the device no
                // longer holds do not.
                long held = log.Select(trend => trend.RecordId).Distinct().Count(id => id >= deviceLog.FirstRecordId && id <= deviceLog.LastRecordId);
                // Integer division truncates, so 100 % means every record is held. Example: 400 of
                // 1000 gives 40 %. An empty log counts as 100 %.
                info.SynchronizationPercent = deviceLog.RecordCount > 0 ? (uint)(held * 100 / deviceLog.RecordCount) : 100u;
                return info;
            }

            if (log.Count > 0)
            {
                info.RecordCount = log.Count;
                info.FirstRecordId = log.Min(trend => trend.RecordId);
                info.LastRecordId = log.Max(trend => trend.RecordId);
                info.FirstMcuTimestamp = log.Min(trend => trend.McuTimestamp);
                info.LastMcuTimestamp = log.Max(trend => trend.McuTimestamp);
            }

            // Without the device's log header, the database's records are all there is, so the log
            // counts as complete.
            info.SynchronizationPercent = 100;
            return info;
        }

        private void Close()
        {
            if (this.context != null)
            {
                this.context.Dispose();
                this.context = null;
            }

            this.trendItems = new List<List<Trend>>();
            this.shortLogInfo = new LogHeaderInfo();
            this.longLogInfo = new LogHeaderInfo();
            this.deviceLogInfos = null;
            // Makes the next WithDeviceContexts read the device's contexts again.
            this.deviceTimeContext = null;
            this.isOnline = false;
            this.isInitialized = false;
            this.state = DatabaseManagerState.Stop;
        }

        /// <summary>
        /// Stops the reading of the device's logs and waits for it. Call without <see cref="databaseLock"/> held.
        /// </summary>
        private void StopSynchronization()
        {
            Thread thread;
            lock (this.databaseLock)
            {
                thread = this.synchronizationThread;
                this.synchronizationThread = null;
                // Also wakes a thread waiting in GoOn, which then sees the stop.
                this.isStopRequested = true;
                Monitor.PulseAll(this.databaseLock);
            }

            // A thread joining itself would wait forever.
            if (thread != null && thread != Thread.CurrentThread)
            {
                // Joined outside the lock, since the thread takes databaseLock on its way out.
                thread.Join();
            }
        }

        /// <summary>
        /// Waits while the work with the device is paused.
        /// </summary>
        /// <param name="state">The state of the work that goes on.</param>
        /// <returns>False if the reading of the logs is to stop.</returns>
        private bool GoOn(DatabaseManagerState state)
        {
            lock (this.databaseLock)
            {
                while (this.state == DatabaseManagerState.Pause && !this.isStopRequested)
                {
                    // The waiting work saves its own state, so Unpause resumes it whatever Pause
                    // saved.
                    this.stateBeforePause = state;
                    Monitor.Wait(this.databaseLock);
                }

                if (!this.isStopRequested)
                {
                    // After a stop the state is left alone, so Close's Stop is not overwritten.
                    this.state = state;
                }

                return !this.isStopRequested;
            }
        }

        /// <summary>
        /// Reads the device's logs into the database: the alert log, then the short and the long term data logs,
        /// each newest first, the records the database lacks.
        /// </summary>
        private void Synchronize()
        {
            try
            {
                if (!this.GoOn(DatabaseManagerState.Initialize))
                {
                    return;
                }

                LogHeaderInfo[] logs;
                lock (this.deviceLock)
                {
                    logs = new LogHeaderFrame().Read(this.UipTools);
                    this.ReadDeviceContexts();
                }

                // Without the log header nothing is read, and the ranges stay those of the
                // database.
                if (logs == null)
                {
                    return;
                }

                lock (this.databaseLock)
                {
                    this.deviceLogInfos = logs;
                    this.LoadTrendItems();
                }

                this.Raise(this.SynchronizationChanged);
                this.Raise(this.AlertLogSynchronizationChanged);
                // The alert log is read first, then the short and the long term data logs.
                this.SynchronizeLog(logs[2], RecordType.Alert);
                this.SynchronizeLog(logs[0], RecordType.Short);
                this.SynchronizeLog(logs[1], RecordType.Long);
            }
            catch (Exception ex) when (!(ex is ThreadAbortException))
            {
                Logger.Trace(ex, "Reading the device's logs into the history database failed.");
            }
            finally
            {
                lock (this.databaseLock)
                {
                    // A pause at the end stays a pause. Unpause then returns to Stop.
                    if (this.state != DatabaseManagerState.Pause)
                    {
                        this.state = DatabaseManagerState.Stop;
                    }

                    this.stateBeforePause = DatabaseManagerState.Stop;
                }
            }
        }

        /// <summary>
        /// Reads the records of a log that the database lacks, newest first, a frame at a time.
        /// </summary>
        private void SynchronizeLog(LogHeaderInfo log, RecordType recordType)
        {
            HashSet<long> held;
            lock (this.databaseLock)
            {
                // Taken once per log. Records added during this run are not in it, but the read
                // only moves down, so they are not met again.
                held = new HashSet<long>(this.trendItems.SelectMany(list => list).Where(trend => trend.RecordType == recordType).Select(trend => trend.RecordId));
            }

            bool isAlertLog = recordType == RecordType.Alert;
            long recordId = log.LastRecordId;
            // An empty log reads nothing. The ids go from LastRecordId down to FirstRecordId.
            while (log.RecordCount > 0 && recordId >= log.FirstRecordId)
            {
                // Ids the database holds are passed one by one without device traffic.
                if (held.Contains(recordId))
                {
                    --recordId;
                    continue;
                }

                if (!this.GoOn(isAlertLog ? DatabaseManagerState.AlertLog : DatabaseManagerState.DataLog))
                {
                    return;
                }

                var trends = new List<Trend>();
                long nextRecordId = -1;
                long frameLength = isAlertLog ? SimpleAlertLogFrame.AlertLogFrameMaxLength : DataLogFrame.DataLogFrameMaxLength;
                // The frame ends at recordId and reaches down at most frameLength ids, never below
                // the log's first id. Example: recordId 1000, length 13, log from 100 give 988 to
                // 1000.
                long firstRecordId = Math.Max(log.FirstRecordId, recordId - frameLength + 1);
                lock (this.deviceLock)
                {
                    if (isAlertLog)
                    {
                        var request = new AlertLogReadRequestInfo(recordId);
                        var frame = new SimpleAlertLogFrame((uint)(request.RecordId - firstRecordId + 1), (uint)request.RecordId, (uint)firstRecordId);
                        while (!frame.EndOfFrame && frame.NextRecordId >= firstRecordId && frame.NextRecordId <= request.RecordId)
                        {
                            if (this.IsInterrupted())
                            {
                                // An interrupted frame resumes at its unread record after GoOn,
                                // instead of skipping the rest.
                                nextRecordId = frame.NextRecordId;
                                break;
                            }

                            if (held.Contains(frame.NextRecordId))
                            {
                                frame.SkipNextRecord();
                                continue;
                            }

                            Trend trend = frame.ReadNextRecord(this.UipTools);
                            if (trend != null)
                            {
                                trends.Add(this.WithDeviceContexts(trend));
                            }
                        }
                    }
                    else
                    {
                        var request = new DataLogReadRequestInfo(DataLogCursorPosition.InsideRange, DataLogReadDirection.Backward, firstRecordId, log.FirstMcuTimestamp, log.LastMcuTimestamp);
                        // The backward frame takes request.RecordId as its lowest id and walks
                        // down from recordId.
                        var frame = new DataLogFrame((uint)(recordId - request.RecordId + 1), (uint)request.RecordId, request.ReadDirection);
                        // If the request fails the frame yields nothing, and its ids are passed
                        // over in this run.
                        bool isRequested = frame.Request(this.UipTools, recordType);
                        while (isRequested && !frame.EndOfFrame)
                        {
                            if (this.IsInterrupted())
                            {
                                nextRecordId = frame.NextRecordId;
                                break;
                            }

                            if (held.Contains(frame.NextRecordId))
                            {
                                frame.SkipNextRecord();
                                continue;
                            }

                            Trend trend = frame.ReadNextRecord(this.UipTools);
                            // A record of the other data log is dropped.
                            if (trend != null && trend.RecordType == recordType)
                            {
                                trends.Add(this.WithDeviceContexts(trend));
                            }
                        }
                    }
                }

                bool wasAlertLogSynchronized = this.isAlertLogSynchronized;
                // An empty list is not stored. The contexts of the new trends are stored once.
                this.SetRawTrendData(trends);
                this.Raise(this.SynchronizationChanged);
                if (wasAlertLogSynchronized != this.isAlertLogSynchronized)
                {
                    this.Raise(this.AlertLogSynchronizationChanged);
                }

                // Goes on below the frame, or at the record where it was interrupted.
                recordId = nextRecordId >= 0 ? nextRecordId : firstRecordId - 1;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the work with the device is paused or to stop: a frame stops between records.
        /// </summary>
        private bool IsInterrupted()
        {
            // Read without the lock, so a frame notices a stop or pause between two records.
            return this.isStopRequested || this.state == DatabaseManagerState.Pause;
        }

        /// <summary>
        /// Reads the device's configuration that the records of the device are stored with: the time, level,
        /// threshold and false echo contexts. Call with <see cref="deviceLock"/> held.
        /// </summary>
        private void ReadDeviceContexts()
        {
            var device = this.UipTools.Device as FieldDeviceBase;
            var names = new List<string>
            {
                "PM_SystemInfo-OperationTime", "CM_MeasCtrl-ShortTermWriteInterval", "CM_MeasCtrl-LongTermWriteIntervalFactor",
                "PM_Tank-ReferenceHeight", "PM_Tank-ReferenceOffset", "PM_Tank-BottomOffset", "AoutCtrl-UpperRangeValue", "AoutCtrl-LowerRangeValue",
                "PM_RangeInfo-LevelAtURV", "PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-UllageAtURV", "PM_RangeInfo-UllageAtLRV", "AoutCtrl-PVAssignment",
            };
            // Only parameters the device knows are asked for. Without a FieldDeviceBase every name
            // is removed and all values are 0.
            names.RemoveAll(name => device == null || device.GetParameter(name) == null);
            var values = new Dictionary<string, ReadResult>();
            if (names.Count > 0)
            {
                foreach (ReadResult result in device.ReadParameters(names, QueuePriority.Low))
                {
                    if (result.Status == ReadStatus.Success && result.Value != null)
                    {
                        values[result.Name] = result;
                    }
                }
            }

            // A parameter that was not read gives 0.
            Func<string, double> value = name => values.ContainsKey(name) ? Convert.ToDouble(values[name].Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
            ReadResult operationTime;
            values.TryGetValue("PM_SystemInfo-OperationTime", out operationTime);
            DateTime now = DateTime.Now;
            this.deviceTimeContext = new TimeContext
            {
                McuTimestamp = operationTime != null ? (long)value(operationTime.Name) : this.timeConverter.GetMcuTime(now),
                RealTimestamp = operationTime != null ? operationTime.Timestamp : now,
                DataLogInterval = (long)value("CM_MeasCtrl-ShortTermWriteInterval"),
                DataLogScaling = (long)value("CM_MeasCtrl-LongTermWriteIntervalFactor"),
            };
            // -1 marks an assignment that was not read: 0 is Level, 1 is Distance, anything else
            // Unknown.
            double pvAssignment = values.ContainsKey("AoutCtrl-PVAssignment") ? value("AoutCtrl-PVAssignment") : -1;
            this.deviceLevelContext = new LevelContext
            {
                McuTimestamp = this.deviceTimeContext.McuTimestamp,
                TankHeight = value("PM_Tank-ReferenceHeight"),
                ReferenceHeight = value("PM_Tank-ReferenceHeight"),
                ReferenceOffset = value("PM_Tank-ReferenceOffset"),
                BottomOffset = value("PM_Tank-BottomOffset"),
                UpperRangeValue = value("AoutCtrl-UpperRangeValue"),
                LowerRangeValue = value("AoutCtrl-LowerRangeValue"),
                LevelUpperRangeValue = value("PM_RangeInfo-LevelAtURV"),
                LevelLowerRangeValue = value("PM_RangeInfo-LevelAtLRV"),
                DistanceUpperRangeValue = value("PM_RangeInfo-UllageAtURV"),
                DistanceLowerRangeValue = value("PM_RangeInfo-UllageAtLRV"),
                PvAssignment = pvAssignment == 0 ? PvAssignment.Level : pvAssignment == 1 ? PvAssignment.Distance : PvAssignment.Unknown,
            };
            // The threshold and false echo contexts carry only the timestamp.
            this.deviceThresholdContext = new ThresholdContext { McuTimestamp = this.deviceTimeContext.McuTimestamp };
            this.deviceFalseEchoContext = new FalseEchoContext { McuTimestamp = this.deviceTimeContext.McuTimestamp };
        }

        /// <summary>
        /// Links a record read from the device to the contexts of the device's configuration, and gives its value.
        /// </summary>
        private Trend WithDeviceContexts(Trend trend)
        {
            // Read once per open database (Close resets it). All callers here hold deviceLock, as
            // ReadDeviceContexts requires.
            if (this.deviceTimeContext == null)
            {
                this.ReadDeviceContexts();
            }

            // All records read in a run share these objects, so SetRawTrendData stores each
            // context once.
            trend.TimeContextInfo = this.deviceTimeContext;
            trend.LevelContextInfo = this.deviceLevelContext;
            trend.ThresholdContextInfo = this.deviceThresholdContext;
            trend.FalseEchoContextInfo = this.deviceFalseEchoContext;
            trend.CalculateValue();
            return trend;
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
