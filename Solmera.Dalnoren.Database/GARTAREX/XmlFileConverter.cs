using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Database.GARTAREX.Converter;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    /// <summary>
    /// Converts the XML log files of older versions (a device's data logs, alert log and live echo log, saved as
    /// DataLogStorage, AlertLogStorage, LiveEchoLogStorage or TimelineDbManager documents named after the
    /// device's serial number) into trends of its history database. A converted file is renamed to *.converted.
    /// </summary>
    public class XmlFileConverter
    {
        /// <summary>
        /// Extension added to the name of a converted file.
        /// </summary>
        private const string ConvertedExtension = ".converted";

        /// <summary>
        /// Interval scaling of the long term log (as DataLogStorage uses it), when its file does not tell it.
        /// </summary>
        private const uint LongLogIntervalScaling = 15;

        /// <summary>
        /// IsNeedToConvert replaces this list, and Run copies it for the worker.
        /// </summary>
        private List<string> files = new List<string>();
        private Thread worker;
        /// <summary>
        /// These flags are volatile because they are read on caller threads while the worker thread
        /// writes them.
        /// </summary>
        private volatile bool isActive;
        private volatile bool stopRequested;
        /// <summary>
        /// Incremented with Interlocked on the worker thread and read through CurrentFilesCount.
        /// </summary>
        private int currentFilesCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlFileConverter"/> class,
        /// looking for the files in the default data folder of the application.
        /// </summary>
        public XmlFileConverter()
        {
            // The default folder is under the user's Documents folder, with environment variables
            // expanded.
            this.FolderPath = Environment.ExpandEnvironmentVariables(@"%UserProfile%\Documents\Pelvato Radar Master\");
        }

        /// <summary>
        /// Gets or sets the folder of the XML log files.
        /// </summary>
        public string FolderPath { get; set; }

        /// <summary>
        /// Gets a value indicating whether a conversion is running.
        /// </summary>
        public bool IsActive
        {
            get { return this.isActive; }
        }

        /// <summary>
        /// Gets the number of files processed by the running (or last) conversion.
        /// </summary>
        public int CurrentFilesCount
        {
            get { return this.currentFilesCount; }
        }

        /// <summary>
        /// Gets the number of files to convert.
        /// </summary>
        public int TotalFilesCount
        {
            get { return this.files.Count; }
        }

        /// <summary>
        /// Looks for XML log files of the device that are not converted yet.
        /// </summary>
        /// <param name="serialNumber">The serial number of the device, the start of the file names.</param>
        /// <param name="count">The number of files found.</param>
        /// <returns>'True' if there are files to convert.</returns>
        public bool IsNeedToConvert(string serialNumber, out int count)
        {
            this.files = new List<string>();
            // An empty serial number or a missing folder leaves the list empty, so the count is 0.
            if (!string.IsNullOrEmpty(serialNumber) && !string.IsNullOrEmpty(this.FolderPath) && Directory.Exists(this.FolderPath))
            {
                // The Where filter is needed because a three-letter extension pattern in GetFiles
                // also matches longer extensions. Files are converted in ordinal, case-insensitive
                // name order.
                this.files = Directory.GetFiles(this.FolderPath, serialNumber + "*.xml")
                    .Where(file => string.Equals(Path.GetExtension(file), ".xml", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(file => file, StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }

            count = this.files.Count;
            return count > 0;
        }

        /// <summary>
        /// Starts converting the files into the database of the manager (in the background).
        /// </summary>
        /// <param name="databaseManager">The manager of the device's open database.</param>
        public void Run(DatabaseManager databaseManager)
        {
            if (databaseManager == null)
            {
                throw new ArgumentNullException("databaseManager");
            }

            // Calling Run again while a conversion runs does nothing.
            if (this.isActive)
            {
                return;
            }

            // Without an earlier IsNeedToConvert, the serial number comes from the database
            // header. With no header the list stays empty, and the worker ends at once.
            if (this.files.Count == 0)
            {
                int count;
                DbHeader header = databaseManager.GetHeader();
                this.IsNeedToConvert(header != null ? header.SerialNumber : null, out count);
            }

            // The worker gets a copy, so a later IsNeedToConvert cannot change the list it
            // iterates.
            List<string> toConvert = new List<string>(this.files);
            this.stopRequested = false;
            this.currentFilesCount = 0;
            // Set before the thread starts, so IsActive is true as soon as Run returns and a
            // second Run is ignored.
            this.isActive = true;
            // A background thread does not keep the process alive.
            this.worker = new Thread(() => this.Convert(databaseManager, toConvert))
            {
                IsBackground = true,
                Name = "XmlFileConverter"
            };
            this.worker.Start();
        }

        /// <summary>
        /// Stops the conversion after the file being converted, and waits for it.
        /// </summary>
        public void Stop()
        {
            this.stopRequested = true;
            Thread thread = this.worker;
            // Stop before Run finds no thread. Joining from the worker itself would never return,
            // so that case is skipped.
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }

        private void Convert(DatabaseManager databaseManager, List<string> toConvert)
        {
            try
            {
                foreach (string file in toConvert)
                {
                    // Stop is checked only between files, so the file in progress finishes.
                    if (this.stopRequested)
                    {
                        break;
                    }

                    try
                    {
                        List<Trend> trends = ReadTrends(file);
                        databaseManager.SetRawTrendData(trends);
                        // The file is renamed only after its trends are stored. A file that fails
                        // stays *.xml and is found again by the next search. If the rename itself
                        // fails, its trends are already stored.
                        File.Move(file, file + ConvertedExtension);
                        Logger.Trace(TraceLevel.Info, "Converted {0} records of '{1}'.", trends.Count, file);
                    }
                    catch (Exception ex)
                    {
                        Logger.Trace(ex, "Cannot convert '{0}'.", file);
                    }

                    // Failed files are counted too, so CurrentFilesCount can reach
                    // TotalFilesCount.
                    Interlocked.Increment(ref this.currentFilesCount);
                }
            }
            finally
            {
                // Runs even if the loop throws, so IsActive always goes back to false.
                this.isActive = false;
            }
        }

        /// <summary>
        /// Reads the logs of an XML file and converts their records to trends.
        /// </summary>
        private static List<Trend> ReadTrends(string file)
        {
            // Only the root element is read here to choose the type. The reader is closed before
            // Deserialize opens the file again.
            string rootName;
            using (XmlReader reader = XmlReader.Create(file))
            {
                reader.MoveToContent();
                rootName = reader.LocalName;
            }

            var logs = new List<DataLogStorage>();
            var levelContexts = new SortedList<uint, LevelContext>();
            switch (rootName)
            {
                case "TimelineDbManager":
                    var timeline = (TimelineDbManager)Deserialize(file, typeof(TimelineDbManager));
                    // A timeline gives its alert, short and long logs. Any that are null are
                    // skipped below.
                    logs.Add(timeline.AlertLog);
                    logs.Add(timeline.ShortLog);
                    logs.Add(timeline.LongLog);
                    // Only a timeline carries level contexts. Other files leave the list empty, so
                    // their trends get a default level context.
                    levelContexts = timeline.ContextList;
                    break;
                case "DataLogStorage":
                    logs.Add((DataLogStorage)Deserialize(file, typeof(DataLogStorage)));
                    break;
                case "AlertLogStorage":
                    logs.Add((AlertLogStorage)Deserialize(file, typeof(AlertLogStorage)));
                    break;
                case "LiveEchoLogStorage":
                    logs.Add((LiveEchoLogStorage)Deserialize(file, typeof(LiveEchoLogStorage)));
                    break;
                default:
                    throw new InvalidDataException(string.Format("'{0}' holds no log (root element '{1}').", file, rootName));
            }

            var trends = new List<Trend>();
            // One threshold context and one false echo context are shared by every trend of the
            // file.
            var thresholdContext = new ThresholdContext();
            var falseEchoContext = new FalseEchoContext();
            foreach (DataLogStorage log in logs.Where(log => log != null))
            {
                trends.AddRange(ConvertLog(log, levelContexts, thresholdContext, falseEchoContext));
            }

            return trends;
        }

        private static object Deserialize(string file, Type type)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }

        /// <summary>
        /// Converts the records of a log to trends, with one time context for the log.
        /// </summary>
        private static List<Trend> ConvertLog(DataLogStorage log, SortedList<uint, LevelContext> levelContexts, ThresholdContext thresholdContext, FalseEchoContext falseEchoContext)
        {
            RecordType recordType = GetRecordType(log);
            var trends = new List<Trend>();
            var defaultLevelContext = new LevelContext();
            TimeContext timeContext = null;
            // A record without details is skipped and does not start the time context.
            foreach (DataLogRecord record in log.Items.Values)
            {
                RecordDetails details = CreateDetails(record, recordType);
                if (details == null)
                {
                    continue;
                }

                if (timeContext == null)
                {
                    // The first converted record sets the time context shared by all trends of the
                    // log. A long log whose scaling is 1 gets 15 instead.
                    timeContext = new TimeContext()
                    {
                        McuTimestamp = record.McuTimeStamp,
                        RealTimestamp = record.TimeStamp,
                        DataLogInterval = log.Interval,
                        DataLogScaling = (recordType == RecordType.Long && log.IntervalScaling == 1) ? LongLogIntervalScaling : log.IntervalScaling
                    };
                }

                var trend = new Trend()
                {
                    RecordType = recordType,
                    RecordId = record.RecordID,
                    McuTimestamp = record.McuTimeStamp,
                    Details = details,
                    TimeContextInfo = timeContext,
                    LevelContextInfo = FindLevelContext(levelContexts, record.McuTimeStamp) ?? defaultLevelContext,
                    ThresholdContextInfo = thresholdContext,
                    FalseEchoContextInfo = falseEchoContext
                };
                // Called after all contexts and details are set.
                trend.CalculateValue();
                trends.Add(trend);
            }

            return trends;
        }

        private static RecordType GetRecordType(DataLogStorage log)
        {
            // The storage type is checked before LogType, so the subclass decides first.
            if (log is AlertLogStorage)
            {
                return RecordType.Alert;
            }

            if (log is LiveEchoLogStorage)
            {
                return RecordType.Live;
            }

            switch (log.LogType)
            {
                case DataLogType.LongTerm:
                    return RecordType.Long;
                case DataLogType.AlertLog:
                    return RecordType.Alert;
                case DataLogType.LiveEcho:
                    return RecordType.Live;
                default:
                    return RecordType.Short;
            }
        }

        /// <summary>
        /// Gets the level context in force at the MCU timestamp: the last one that starts before it, else the first one.
        /// </summary>
        private static LevelContext FindLevelContext(SortedList<uint, LevelContext> levelContexts, uint mcuTimestamp)
        {
            if (levelContexts == null || levelContexts.Count == 0)
            {
                return null;
            }

            // With keys 100 and 500: timestamp 50 gets 100's context, 300 gets 100's, and 500 gets
            // 500's. A key equal to the timestamp counts as in force.
            LevelContext levelContext = levelContexts.Values[0];
            foreach (KeyValuePair<uint, LevelContext> pair in levelContexts)
            {
                if (pair.Key > mcuTimestamp)
                {
                    break;
                }

                levelContext = pair.Value;
            }

            return levelContext;
        }

        /// <summary>
        /// Creates the details of a record; null for a live record without echo curve.
        /// </summary>
        private static RecordDetails CreateDetails(DataLogRecord record, RecordType recordType)
        {
            RecordDetails details;
            switch (recordType)
            {
                case RecordType.Live:
                    // With fewer than two distances there is no echo curve, so the record is
                    // skipped.
                    if (record.Amplitudes == null || record.Distances == null || record.Distances.Length < 2)
                    {
                        return null;
                    }

                    int length;
                    double binToDist;
                    double zeroDist;
                    double scalingFactor;
                    double scalingOffset;
                    var live = new LiveLogDetails();
                    live.SignalData = record.SerializeEchoCurve(out length, out binToDist, out zeroDist, out scalingFactor, out scalingOffset);
                    live.SignalLength = length;
                    live.BinToDist = binToDist;
                    live.ZeroDist = zeroDist;
                    live.ScalingFactor = scalingFactor;
                    live.ScalingOffset = scalingOffset;
                    details = live;
                    break;

                case RecordType.Alert:
                    var alertDetails = new AlertLogDetails();
                    // An alert record of another type keeps the default alert fields.
                    var alertRecord = record as AlertLogRecord;
                    if (alertRecord != null)
                    {
                        alertDetails.AlertChangeDirection = alertRecord.IsAlertWasSetHere ? AlertChangeDirection.Set : AlertChangeDirection.Cleared;
                        alertDetails.AlertBitNumber = alertRecord.AlertCode;
                        alertDetails.AlertDetailedInfo = alertRecord.AlertDetailedInfo;
                        alertDetails.InfoSummary = alertRecord.InfoSummary;
                        alertDetails.SignalStrength = Number(alertRecord.SignalStrength);
                    }

                    details = SetHistory(alertDetails, record);
                    break;

                case RecordType.Long:
                    var longDetails = new LongLogDetails() { LoopVoltage = Number(record.LoopVoltage) };
                    details = SetHistory(longDetails, record);
                    break;

                default:
                    var shortDetails = new ShortLogDetails() { LoopVoltage = Number(record.LoopVoltage) };
                    details = SetHistory(shortDetails, record);
                    break;
            }

            // These fields are set for every record type.
            details.Level = Number(record.Level);
            details.AlertSummary = record.AlertSummary;
            if (record.TrackedEcho != null)
            {
                foreach (TrackedEchoInfo echo in record.TrackedEcho)
                {
                    details.Peaks.Add(new Peak()
                    {
                        Distance = Number(echo.Distance),
                        Amplitude = Number(echo.Amplitude),
                        Classification = Enum.IsDefined(typeof(PeakClassification), (int)echo.Class) ? (PeakClassification)echo.Class : PeakClassification.Unknown
                    });
                }
            }

            return details;
        }

        private static HistoryRecordDetails SetHistory(HistoryRecordDetails details, DataLogRecord record)
        {
            details.InternalTemperature = Number(record.InternalTemperature);
            details.UserSource1 = record.UserDefinedSource1;
            details.UserSource2 = record.UserDefinedSource2;
            details.UserValue1 = record.UserDefined1;
            details.UserValue2 = record.UserDefined2;
            return details;
        }

        /// <summary>
        /// A value the database can store: the logs mark missing values with NaN, SQLite would store them as NULL.
        /// </summary>
        private static double Number(double value)
        {
            // Infinity is also stored as 0. For example, NaN becomes 0.
            return double.IsNaN(value) || double.IsInfinity(value) ? 0 : value;
        }
    }
}
