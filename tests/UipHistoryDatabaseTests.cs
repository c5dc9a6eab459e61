/*
 * Tests the history database that a connected HART UIP fills from the device's logs. The
 * constructor gives the simulated device a length unit, a reference height, a level range, and
 * data and alert log records. Start runs the UIP, opens a database in a per-instance temporary
 * folder, waits until synchronization is complete and the manager has stopped, then passes harness
 * and manager to the test. The host lives in the instance, so a test can start twice on the same
 * device and database.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Fdi.Host;
using Solmera.Dalnoren.Database.GARTAREX;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// The history database of a connected GARTAREX HART, as its startup opens it: the device's logs and its live echo curve.
    /// </summary>
    public class UipHistoryDatabaseTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "UipHistoryDatabaseTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One device per test instance: its logs and received commands carry over between Start
        /// calls within a test.
        /// </summary>
        private readonly HostDeviceAccess host = UipHarness.HartHost(0x7A, 0x1D0);

        public UipHistoryDatabaseTests()
        {
            Directory.CreateDirectory(this.folder);

            // Length unit m, reference height 5 m, level range 0 to 8 m
            this.host.HartDevice.SetRegister(SimulatedRegisterType.Holding, 1100, 45u);
            this.host.HartDevice.SetRegister(SimulatedRegisterType.Holding, 2024, 5f);
            this.host.HartDevice.SetRegister(SimulatedRegisterType.Input, 1526, 8f);

            SimulatedDeviceLogs logs = this.host.HartDevice.Logs;
            // The assertions bear out the first argument choosing the log: the false records 11
            // and 12 (timestamps 1100, 1200) go to the short log, and the true record 3 to the
            // long log.
            logs.AddDataLogRecord(false, 11, 1100, 0, 4.0);
            logs.AddDataLogRecord(false, 12, 1200, 0, 4.5);
            logs.AddDataLogRecord(true, 3, 900, 0, 3.0);
            // Alert 7 is set, with bit 5, details 0x21, summary 0x20 and level 3.5. Alert 8 clears
            // bit 5.
            logs.AddAlertLogRecord(7, 1000, true, 5, 0x21, 0x20, 3.5f);
            logs.AddAlertLogRecord(8, 1150, false, 5, 0, 0, 4.2f);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void StartReadsTheDeviceLogsIntoTheHistoryDatabase()
        {
            this.Start((harness, manager) =>
            {
                Assert.True(manager.IsAlertLogSynchronized);
                Assert.Equal(new long[] { 2, 11, 12, 1100, 1200 }, new[] { manager.ShortLogInfo.RecordCount, manager.ShortLogInfo.FirstRecordId, manager.ShortLogInfo.LastRecordId, manager.ShortLogInfo.FirstMcuTimestamp, manager.ShortLogInfo.LastMcuTimestamp });
                Assert.Equal(new long[] { 1, 3, 3 }, new[] { manager.LongLogInfo.RecordCount, manager.LongLogInfo.FirstRecordId, manager.LongLogInfo.LastRecordId });
                // Non-alert records come back as 3, 11, 12: the long record (timestamp 900) ahead
                // of the short ones.
                Assert.Equal(new long[] { 3, 11, 12 }, manager.GetRawTrendData(0, uint.MaxValue).Where(trend => trend.RecordType != RecordType.Alert).Select(trend => trend.RecordId));
                Assert.Equal(new[] { 4.0, 4.5 }, manager.GetRawTrendData(0, uint.MaxValue).Where(trend => trend.RecordType == RecordType.Short).Select(trend => trend.Details.Level));

                // The alerts with their details, the level in percent of the device's range (0 to 8 m)
                var alerts = manager.GetAllAlertsWithDetails();
                Assert.Equal(new long[] { 7, 8 }, alerts.Select(trend => trend.RecordId));
                var set = (AlertLogDetails)alerts[0].Details;
                // The value is the level in percent of the range: 3.5 / 8 × 100 = 43.75.
                Assert.Equal(new object[] { AlertChangeDirection.Set, 5L, 0x21L, 0x20L, 3.5, 43.75 }, new object[] { set.AlertChangeDirection, set.AlertBitNumber, set.AlertDetailedInfo, set.AlertSummary, set.Level, alerts[0].Value });
                Assert.Equal(AlertChangeDirection.Cleared, ((AlertLogDetails)alerts[1].Details).AlertChangeDirection);
            });
        }

        [Fact]
        public void ASecondStartReadsOnlyTheNewRecords()
        {
            this.Start((harness, manager) => { });
            this.host.HartDevice.Logs.AddDataLogRecord(false, 13, 1300, 0, 5.0);
            this.host.HartDevice.Logs.AddAlertLogRecord(9, 1250, true, 2, 0, 4, 4.8f);
            // Only commands sent after this count are checked below, so the first start's reads
            // are left out.
            int commandsBefore = this.host.HartDevice.Received65kCommands.Count;

            this.Start((harness, manager) =>
            {
                Assert.Equal(new long[] { 3, 11, 12, 13 }, manager.GetRawTrendData(0, uint.MaxValue).Where(trend => trend.RecordType != RecordType.Alert).Select(trend => trend.RecordId));
                Assert.Equal(new long[] { 7, 8, 9 }, manager.GetAllAlertsWithDetails().Select(trend => trend.RecordId));
            });

            // The log header, the new alert and one short term log frame (of which the new record is read)
            var commands = this.host.HartDevice.Received65kCommands.Skip(commandsBefore).Where(command => command.Command >= 1200 && command.Command <= 1203);
            // Equal compares in order, so the header read must come before the alert and frame
            // reads. The alert read asks for 9 alone, and the frame read is asked for with 11.
            Assert.Equal(new[] { "1200 0", "1202 9", "1201 11" }, commands.Select(command => command.Command + " " + command.Parameter1));
        }

        /// <summary>
        /// Opens the database online directly and pauses it. After 5 s, the command count must stay
        /// unchanged for 3 s. After Unpause, synchronization must reach 100 percent within a
        /// minute.
        /// </summary>
        [Fact]
        public void PausedReadingSendsNothingToTheDeviceUntilUnpaused()
        {
            // As a software upgrade pauses it
            UipHarness.Run("GARTAREX.Hart", this.host, harness =>
            {
                var manager = (DatabaseManager)harness.Tools.CustomTools["DataManager"];
                manager.Run(Path.Combine(this.folder, "SN18.rmdb"), true);
                manager.Pause();

                // A command asked for before the pause is done by then; then nothing
                Thread.Sleep(5000);
                int commands = this.host.HartDevice.Received65kCommands.Count;
                Thread.Sleep(3000);
                Assert.Equal(commands, this.host.HartDevice.Received65kCommands.Count);
                Assert.Equal(DatabaseManagerState.Pause, manager.State);

                manager.Unpause();
                // SpinUntil polls without pumping this thread's dispatcher, so the progress
                // counted here is made without the test pumping it.
                Assert.True(SpinWait.SpinUntil(() => manager.SynchronizationPercent == 100, TimeSpan.FromMinutes(1)));
            });
        }

        [Fact]
        public void EchoCurvePageShowsTheLiveEchoCurveOfTheDevice()
        {
            // 600 samples cycling through 0–249. The assertions bear out a start distance of 0.5
            // and a level of 4.5.
            this.host.HartDevice.Logs.SetLiveEchoCurve(1400, 4.5f, 0.01f, 0.5f, Enumerable.Range(0, 600).Select(i => (byte)(i % 250)).ToArray());
            this.Start((harness, manager) =>
            {
                harness.Navigate("EchoCurve", "EchoCurve");
                var page = Assert.IsType<EchoCurveEagleViewModel>(((IRootPage)harness.Tools.Navigation.RootPage).CurrentPage);
                // Data is null until the page has read. The lifted comparison then yields false
                // rather than throwing, and RunUntil keeps pumping.
                Assert.True(harness.RunUntil(() => page.Data?.Curves.Count > 0));

                // Cut to the distance range: to the reference height (5 m) and a margin (0.3 m)
                var curve = page.Data.Curves.Single();
                Assert.Equal(0.5, curve.First().Distance, 3);
                // The cut lies at 5 + 0.3 = 5.3 m. The last kept sample must lie within 0.02 below
                // it.
                Assert.InRange(curve.Last().Distance, 5.28, 5.3);
                Assert.Equal(4.5, page.Data.LevelValue, 3);
                // The newest trend group must hold just the live record the page read.
                Assert.Equal(RecordType.Live, manager.TrendItems.Last().Single().RecordType);
            });
        }

        /// <summary>
        /// Navigate waits for the page's callback so that later updates cannot overwrite the dates
        /// set here. With the start at 1 January 1900, an end date of yesterday must raise no
        /// validation error.
        /// </summary>
        [Fact]
        public void ExportEndDateBeforeTodayIsAcceptedWhenTheStartIsTheFirstDate()
        {
            this.Start((harness, manager) =>
            {
                harness.Navigate("EchoCurveExport", "EchoCurveExport", true);
                var page = Assert.IsType<EchoCurveEagleExportViewModel>(((IRootPage)harness.Tools.Navigation.RootPage).CurrentPage);
                page.StartTimeParameter.DisplayValue = new DateTime(1900, 1, 1).ToShortDateString();
                page.EndTimeParameter.DisplayValue = DateTime.Today.AddDays(-1).ToShortDateString();
                Assert.False(page.EndTimeParameter.ErrorStatus.Validation.IsSet);
                Assert.Equal(DateTime.Today.AddDays(-1), page.EndTimeParameter.ValidatedDisplayValue);
            });
        }

        /// <summary>
        /// Starts the UIP on the device and opens its history database as the history database page does (whose
        /// revision converter needs WPF), and waits until the database holds the device's logs.
        /// </summary>
        private void Start(Action<UipHarness, DatabaseManager> test)
        {
            UipHarness.Run("GARTAREX.Hart", this.host, harness =>
            {
                var manager = (DatabaseManager)harness.Tools.CustomTools["DataManager"];
                // Passes the connection state, online here since a host was given.
                manager.Run(Path.Combine(this.folder, "SN18.rmdb"), harness.Tools.Connection.IsOnline);
                // Both conditions are waited for, since 100 percent alone may be seen before the
                // manager has returned to Stop.
                Assert.True(SpinWait.SpinUntil(() => manager.SynchronizationPercent == 100 && manager.State == DatabaseManagerState.Stop, TimeSpan.FromMinutes(1)));
                test(harness, manager);
            });
        }
    }
}
