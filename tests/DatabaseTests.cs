/*
 * Exercises the history database end to end: each test writes records through DatabaseManager into
 * an .rmdb file in its own temporary folder, then reads them back through a second manager or
 * plain SQLite queries. Trends come from NewTrend and share their context objects, so the tests
 * can check that a shared context is stored once and comes back shared. Other tests feed device
 * log buffers and XML logs through XmlFileConverter, check that one bad live record leaves the
 * rest of an XML log readable, and check that a file that is no database is refused and left
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.Database.GARTAREX;
using Solmera.Dalnoren.Database.GARTAREX.Converter;
using Solmera.Dalnoren.Framework;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// A GUID-named folder per instance; xUnit creates a new instance for every test, so no
        /// test sees another's files, and Dispose removes the folder with everything written into
        /// it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "DatabaseTests_" + Guid.NewGuid().ToString("N"));

        public DatabaseTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// The header the first test writes and then checks column by column with raw SQL; it also
        /// serves as the write that must be refused once opening a file has failed.
        /// </summary>
        private static DbHeader Header()
        {
            return new DbHeader
            {
                ProtocolType = ProtocolType.Hart, Manufacturer = 38, DeviceType = 9850, SerialNumber = "SN1",
                ModelCode = "5408", Tag = "TANK1", DeviceRevision = "210", DbFormat = 1
            };
        }

        /// <summary>
        /// Adds one surface peak to the details before wrapping them, so every stored record
        /// carries a peak to check after the round trip. CalculateValue runs last because it
        /// derives Value from the details and the level context; level 5 in the 0 to 10 range is
        /// asserted further down as 50.
        /// </summary>
        private static Trend NewTrend(RecordType type, long recordId, long mcu, RecordDetails details, TimeContext time, LevelContext level, ThresholdContext threshold, FalseEchoContext falseEcho)
        {
            details.Peaks.Add(new Peak { Distance = 3.5, Amplitude = 1000, Classification = PeakClassification.Surface });
            var trend = new Trend
            {
                RecordType = type, RecordId = recordId, McuTimestamp = mcu, Details = details, TimeContextInfo = time,
                LevelContextInfo = level, ThresholdContextInfo = threshold, FalseEchoContextInfo = falseEcho
            };
            trend.CalculateValue();
            return trend;
        }

        [Fact]
        public void NewDatabaseGetsHeaderAndTablesAndStoresTrendsWithContexts()
        {
            string path = Path.Combine(this.folder, "SN1.rmdb");
            // DataLogInterval is what GetRealTimestampInterval works from; the test expects 30
            // seconds for the short record that uses this context.
            var time = new TimeContext { McuTimestamp = 100, RealTimestamp = new DateTime(2024, 1, 2, 10, 0, 0, DateTimeKind.Utc), DataLogInterval = 150 };
            var level = new LevelContext { McuTimestamp = 100, LevelUpperRangeValue = 10, LevelLowerRangeValue = 0, PvAssignment = PvAssignment.Level };
            var threshold = new ThresholdContext2 { McuTimestamp = 100, MinimumAmplitude = 5, ThresholdAtDist1 = 7 };
            threshold.Points.Add(new ThresholdPoint { Distance = 1, Amplitude = 20 });
            var falseEcho = new FalseEchoContext { McuTimestamp = 100 };
            falseEcho.Points.Add(new FalseEchoPoint { Distance = 2.5 });
            // Bins lie at ZeroDist + i * BinToDist, so these four samples sit at 1.0, 1.5, 2.0 and
            // 2.5 m; the cut at the end of the test relies on this spacing.
            var echo = new LiveLogDetails { Level = 6.5, SignalData = new byte[] { 1, 2, 3, 4 }, SignalLength = 4, BinToDist = 0.5, ZeroDist = 1 };

            using (var manager = new DatabaseManager(new McuTimestampConverterTool(), GARTAREX.AlertCategoryProvider.ProvideAlertCategory))
            {
                // The file does not exist yet, so this Run creates the database that the header
                // and trends below go into.
                manager.Run(path, false);
                manager.SetHeader(Header());
                // Both trends hand in the same context objects, so the TimeContext row count
                // queried below must be 1, not 2.
                manager.SetRawTrendData(new List<Trend>
                {
                    NewTrend(RecordType.Live, 1, 200, echo, time, level, threshold, falseEcho),
                    NewTrend(RecordType.Short, 2, 300, new ShortLogDetails { Level = 5, LoopVoltage = 12 }, time, level, threshold, falseEcho)
                });
            }

            // The header table is what the plug-in reads to pick the UIP of a .RMDB file.
            using (var connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                // The subquery counts TimeContext rows in the same read as the header, showing
                // that the shared context was written only once.
                using (var command = new SQLiteCommand("SELECT ProtocolType, Manufacturer, DeviceType, (SELECT COUNT(*) FROM TimeContext) FROM DbHeader", connection))
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal((int)ProtocolType.Hart, reader.GetInt32(0));
                    Assert.Equal(38L, reader.GetInt64(1));
                    Assert.Equal(9850L, reader.GetInt64(2));
                    Assert.Equal(1L, reader.GetInt64(3));
                }
            }

            using (var manager = new DatabaseManager(new McuTimestampConverterTool(), GARTAREX.AlertCategoryProvider.ProvideAlertCategory))
            {
                manager.Run(path, false);
                Assert.True(manager.IsInitialized);
                Assert.Equal("TANK1", manager.GetHeader().Tag);
                List<Trend> trends = manager.GetRawTrendData(0, uint.MaxValue);
                Assert.Equal(new[] { RecordType.Live, RecordType.Short }, trends.Select(t => t.RecordType).ToArray());
                var live = (LiveLogDetails)trends[0].Details;
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, live.SignalData);
                Assert.Equal(PeakClassification.Surface, live.Peaks.Single().Classification);
                // 50 is level 5 placed within the 0 to 10 range of the shared level context, as
                // CalculateValue worked it out before storing.
                Assert.Equal(50, trends[1].Value, 6);
                Assert.Equal(12, ((ShortLogDetails)trends[1].Details).LoopVoltage);
                // Records that referenced one context when written must come back referencing one
                // object, not two equal copies.
                Assert.Same(trends[0].TimeContextInfo, trends[1].TimeContextInfo);
                var storedThreshold = Assert.IsAssignableFrom<ThresholdContext2>(trends[0].ThresholdContextInfo);
                Assert.Equal(7, storedThreshold.ThresholdAtDist1);
                Assert.Equal(20, storedThreshold.Points.Single().Amplitude);
                Assert.Equal(2.5, trends[0].FalseEchoContextInfo.Points.Single().Distance);
                Assert.Equal(PvAssignment.Level, trends[0].LevelContextInfo.PvAssignment);
                // TrendItems and ShortLogInfo are filled from what is stored when the file is
                // opened; 300 is the MCU time of the only short record.
                Assert.Equal(2, manager.TrendItems.Count);
                Assert.Equal(300, manager.ShortLogInfo.LastMcuTimestamp);
                Assert.Equal(TimeSpan.FromSeconds(30), manager.GetRealTimestampInterval(trends[1]));

                // The live echo of a report: the curve cut to 1.4 .. 2.1 m keeps the bins at 1.5 and 2.0 m.
                Trend report = manager.ReadLiveLogRecord(1.4, 2.1, 0x1000);
                // Besides cutting the curve, ReadLiveLogRecord moves ZeroDist to the first kept
                // bin and puts its third argument into AlertSummary.
                var cut = (LiveLogDetails)report.Details;
                Assert.Equal(new byte[] { 2, 3 }, cut.SignalData);
                Assert.Equal(1.5, cut.ZeroDist);
                Assert.Equal(0x1000, cut.AlertSummary);
            }
        }

        [Fact]
        public void DeviceLogsAreConvertedToRecordsThroughTheirXmlForm()
        {
            // A data log record as the device sends it: 70 bytes, each 16-bit word byte-swapped.
            var data = new byte[70];
            // Fields are first laid out in natural byte order: record id 5 at offset 0, byte 4,
            // MCU time 1000 at offset 5; the loop below then swaps them into the order the device
            // sends.
            BitConverter.GetBytes(5u).CopyTo(data, 0);
            data[4] = 1;
            BitConverter.GetBytes(1000u).CopyTo(data, 5);
            BitConverter.GetBytes((short)250).CopyTo(data, 13);          // level 2.50 m
            BitConverter.GetBytes((short)350).CopyTo(data, 15);          // peak at 3.50 m
            data[17] = 150;                                              // amplitude 10^(150/50)
            data[18] = (byte)PeakClassification.Surface;
            BitConverter.GetBytes((short)1250).CopyTo(data, 55);         // 25 degrees
            data[57] = 60;                                               // 12 V
            var buffer = new byte[70];
            // Swaps each byte pair so that Parse has to undo the swap to find the fields; 70 is
            // even, so no byte is left over.
            for (int i = 0; i < 70; i += 2)
            {
                buffer[i] = data[i + 1];
                buffer[i + 1] = data[i];
            }

            var record = new DataLogRecord(5);
            uint recordId;
            // Parse returns success and hands back the record id it read, here the 5 written at
            // offset 0.
            Assert.True(record.Parse(buffer, 0, new DateTime(2024, 1, 2), out recordId));
            Assert.Equal(5u, recordId);
            // An empty level context list is enough to keep the record in a short-term log;
            // serialising it gives the SN1_short.xml file the converter picks up.
            var shortLog = new DataLogStorage(DataLogType.ShortTerm, new SortedList<uint, LevelContext>());
            shortLog.AddDataLogRecord(record);
            Serialize(shortLog, "SN1_short.xml");

            // Alert and live echo logs as an older version saved them; the alert log is read and written back.
            File.WriteAllText(Path.Combine(this.folder, "alert.tmp"),
                "<AlertLogStorage><Tag>AlertLog</Tag><ArrayOfAlertLogRecord><AlertLogRecord RecordID=\"7\" RecordType=\"3\" TimeStamp=\"01/02/2024 10:00:00\" TimeStampMcu=\"1200\" AlertCode=\"12\" AlertChangeDir=\"1\" AlertDetails=\"5\" AlertSummary=\"4096\" InfoSummary=\"0\" Level=\"2.5\" SignalStrength=\"80\" IntTemperature=\"25\" DetailsAvailable=\"1\">"
                + "<UserDefined Source1=\"0\" Value1=\"0\" Source2=\"0\" Value2=\"0\" /><ArrayOfTrackedEchoInfo><TrackedEchoInfo Distance=\"3.5\" Amplitude=\"1000\" Class=\"2\" /></ArrayOfTrackedEchoInfo></AlertLogRecord></ArrayOfAlertLogRecord></AlertLogStorage>");
            // The alert log is passed through XmlSerializer, so the file on disk is in the form
            // AlertLogStorage writes itself.
            Serialize(Deserialize<AlertLogStorage>("alert.tmp"), "SN1_alert.xml");
            // The live log is written as text; its Amplitudes string holds one hex pair per
            // sample, so Length 3 matches six characters, expected back as 0x00, 0x32 and 0x64.
            File.WriteAllText(Path.Combine(this.folder, "SN1_live.xml"),
                "<LiveEchoLogStorage><Tag>LiveEcho</Tag><ArrayOfDataLogRecord><DataLogRecord RecordID=\"9\" RecordType=\"0\" TimeStamp=\"01/02/2024 10:01:00\" TimeStampMcu=\"1300\" AlertSummary=\"0\" Level=\"2.5\" IntTemperature=\"25\" LoopVoltage=\"12\">"
                + "<UserDefined Source1=\"0\" Value1=\"0\" Source2=\"0\" Value2=\"0\" /><ArrayOfTrackedEchoInfo /><EchoCurve Length=\"3\" Start=\"0.5\" Step=\"0.25\" Amplitudes=\"003264\" /></DataLogRecord></ArrayOfDataLogRecord></LiveEchoLogStorage>");

            using (var manager = new DatabaseManager(new McuTimestampConverterTool(), GARTAREX.AlertCategoryProvider.ProvideAlertCategory))
            {
                manager.Run(Path.Combine(this.folder, "SN1.rmdb"), false);
                var converter = new XmlFileConverter { FolderPath = this.folder };
                int count;
                // Three of the four files are counted: the SN1_ XML files, but not alert.tmp.
                Assert.True(converter.IsNeedToConvert("SN1", out count));
                Assert.Equal(3, count);
                // The conversion runs in the background, so the test polls IsActive before it
                // reads the database.
                converter.Run(manager);
                while (converter.IsActive)
                {
                    Thread.Sleep(20);
                }

                List<Trend> trends = manager.GetRawTrendData(0, uint.MaxValue);
                // The expected order Short, Alert, Live follows both the record ids 5, 7, 9 and
                // the MCU times 1000, 1200, 1300.
                Assert.Equal(new[] { RecordType.Short, RecordType.Alert, RecordType.Live }, trends.Select(t => t.RecordType).ToArray());
                var shortDetails = (ShortLogDetails)trends[0].Details;
                Assert.Equal(2.5, shortDetails.Level);
                Assert.Equal(12, shortDetails.LoopVoltage, 6);
                Assert.Equal(1000, shortDetails.Peaks.Single().Amplitude, 6);
                var alert = (AlertLogDetails)trends[1].Details;
                // AlertCode, AlertChangeDir and AlertDetails of the XML record must arrive as bit
                // number 12, direction Set and detail 5.
                Assert.Equal(new object[] { 12L, AlertChangeDirection.Set, 5L }, new object[] { alert.AlertBitNumber, alert.AlertChangeDirection, alert.AlertDetailedInfo });
                Assert.Equal(3.5, alert.Peaks.Single().Distance);
                var live = (LiveLogDetails)trends[2].Details;
                Assert.Equal(new byte[] { 0, 0x32, 0x64 }, live.SignalData);
                Assert.Equal(0.25, live.BinToDist, 6);
                Assert.Single(manager.GetAllAlertsWithDetails());
                // Once converted, the SN1 files are no longer reported as needing conversion.
                Assert.False(converter.IsNeedToConvert("SN1", out count));
            }
        }

        [Fact]
        public void LiveRecordWithZeroStepDoesNotSpoilTheRecordsAfterIt()
        {
            // Builds one live record whose MCU time follows its id; the two records differ only in
            // Step.
            string Record(uint id, string step) =>
                "<DataLogRecord RecordID=\"" + id + "\" RecordType=\"0\" TimeStamp=\"01/02/2024 10:01:00\" TimeStampMcu=\"" + (1300 + id) + "\" AlertSummary=\"0\" Level=\"2.5\" IntTemperature=\"25\" LoopVoltage=\"12\">"
                + "<UserDefined Source1=\"0\" Value1=\"0\" Source2=\"0\" Value2=\"0\" /><ArrayOfTrackedEchoInfo /><EchoCurve Length=\"3\" Start=\"0.5\" Step=\"" + step + "\" Amplitudes=\"003264\" /></DataLogRecord>";
            File.WriteAllText(Path.Combine(this.folder, "live.tmp"),
                "<LiveEchoLogStorage><Tag>LiveEcho</Tag><ArrayOfDataLogRecord>" + Record(9, "0") + Record(10, "0.25") + "</ArrayOfDataLogRecord></LiveEchoLogStorage>");

            // Step 0 must neither throw nor drop the rest of the list: record 9 keeps its key with
            // no amplitudes, while record 10 still reads all 3 samples.
            var log = Deserialize<LiveEchoLogStorage>("live.tmp");

            Assert.Equal(new uint[] { 9, 10 }, log.Items.Keys.ToArray());
            Assert.Null(log.Items[9].Amplitudes);
            Assert.Equal(3, log.Items[10].Amplitudes.Length);
        }

        [Fact]
        public void OpeningAFileThatIsNotADatabaseFailsCleanly()
        {
            string path = Path.Combine(this.folder, "notes.rmdb");
            File.WriteAllText(path, "These are no history records, just a long enough text file to not be a database at all.");

            using (var manager = new DatabaseManager(new McuTimestampConverterTool(), GARTAREX.AlertCategoryProvider.ProvideAlertCategory))
            {
                // After a failed Run the manager must stay unusable: not initialised, no header,
                // and writing a header throws; the file's text is checked unchanged at the end.
                Assert.Throws<InvalidDataException>(() => manager.Run(path, false));
                Assert.False(manager.IsInitialized);
                Assert.Null(manager.GetHeader());
                Assert.Throws<InvalidOperationException>(() => manager.SetHeader(Header()));
            }

            Assert.StartsWith("These are no history records", File.ReadAllText(path));
        }

        [Fact]
        public void ExportedTrendCopiesShareTheirContextsInTheNewDatabase()
        {
            // One set of context objects for all three records, so all three reference the same
            // instances when they are stored.
            var time = new TimeContext { McuTimestamp = 1 };
            var level = new LevelContext();
            var threshold = new ThresholdContext();
            var falseEcho = new FalseEchoContext();
            using (var source = new DatabaseManager(new McuTimestampConverterTool(), GARTAREX.AlertCategoryProvider.ProvideAlertCategory))
            using (var export = new DatabaseManager(new McuTimestampConverterTool(), GARTAREX.AlertCategoryProvider.ProvideAlertCategory))
            {
                source.Run(false);
                source.SetRawTrendData(Enumerable.Range(1, 3).Select(i => NewTrend(RecordType.Short, i, i, new ShortLogDetails(), time, level, threshold, falseEcho)).ToList());
                export.Run(Path.Combine(this.folder, "export.rmdb"), false);
                // new Trend(t) copies each record read from the source; the copies must still end
                // up with one time context and one threshold context id in the export file.
                export.SetRawTrendData(source.GetRawTrendData(0, 10).Select(t => new Trend(t)).ToList());

                List<Trend> exported = export.GetRawTrendData(0, 10);
                Assert.Equal(3, exported.Count);
                // Distinct compares references here, so a single element means the three exported
                // records share one context object.
                Assert.Single(exported.Select(t => t.TimeContextInfo).Distinct());
                Assert.Single(exported.Select(t => t.ThresholdContextInfo.ThresholdContextId).Distinct());
            }
        }

        /// <summary>
        /// Serialises under the runtime type of the value, so the XML root matches the storage
        /// class being written, inside the test folder.
        /// </summary>
        private void Serialize(object value, string file)
        {
            using (FileStream stream = File.Create(Path.Combine(this.folder, file)))
            {
                new XmlSerializer(value.GetType()).Serialize(stream, value);
            }
        }

        private T Deserialize<T>(string file)
        {
            using (FileStream stream = File.OpenRead(Path.Combine(this.folder, file)))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
