/*
 * Tests a HART UIP started without a host, on a file: a backup file that the load page reads into
 * the device model, and history databases whose header fills the status bar. Each test writes its
 * file into a temporary folder made per test instance and deleted on Dispose; xUnit creates a new
 * instance per test. The UIP is started through UipHarness.Run with a diagnostics mode and the
 * file path, and Navigate pumps until the named page is shown.
 */
using System;
using System.IO;
using System.Linq;
using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.Database.GARTAREX;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Plugins;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// A HART UIP started on a file, as the plug-ins start it: a backup (.rmbak) or a history database (.rmdb).
    /// </summary>
    public class UipFileStartTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" form (32 hex digits) keeps the folders of separate test instances apart.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "UipFileStartTests_" + Guid.NewGuid().ToString("N"));

        public UipFileStartTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            // A recursive delete; it throws if a file in the folder is still open, so databases
            // must be disposed first.
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void BackupFileStartReadsTheFileIntoTheDevice()
        {
            // As ConfigurationReportViewModel.Backup writes it (it reads the whole device, so it is written here)
            string path = Path.Combine(this.folder, "TANK1.rmbak");
            // An INFO section identifying the device, then two sections of parameter names and
            // values.
            File.WriteAllLines(path, new[]
            {
                "[INFO]", "Protocol=HART", "Address=0", "DeviceTag=TANK1", "DeviceType=5408", "Version=1D0", "IniVersion=1D0",
                "SensorBusConnection=0", "UnitID=SN1", "Time_Stamp=01/02/2024 10:00:00", string.Empty,
                "[HREG]", "CM_HART-Date=02/01/2024", "CM_HART-Tag=TANK1", "CM_Unit-LengthUnit=44", "AoutCtrl-UpperRangeValue=12.5", "CM_Factory-ModelCode_0=5408-A", string.Empty,
                "[IREG]", "DeviceInfo-ApplSWVerNum=464"
            });

            // Until the load page has read the file: DiagOverview, which it goes on to, needs WPF (Visibility, converters)
            UipHarness.Run("GARTAREX.Hart", null, harness =>
            {
                // The file path follows the page name in the navigation path. Navigate returns the
                // current path, so equality shows navigation stopped on the load page.
                Assert.Equal("DiagBackupStartupDeviceLoad\\" + path, harness.Navigate(harness.StartPath, "DiagBackupStartupDeviceLoad\\" + path));
                Assert.Empty(harness.Messages);
                var parameters = harness.Tools.Device.GetAllParameters();
                // The file's "02/01/2024" must come back as 2 January 2024, so the date is read
                // day first. 44 must come back as a uint and 12.5 as a float.
                Assert.Equal(new object[] { new DateTime(2024, 1, 2), "TANK1", 44u, 12.5f }, new[] { "CM_HART-Date", "CM_HART-Tag", "CM_Unit-LengthUnit", "AoutCtrl-UpperRangeValue" }.Select(name => parameters[name].Value.DeviceValue));
                // A parameter absent from the file keeps a null value; only the listed ones are
                // filled.
                Assert.Null(parameters["CM_HART-Descriptor"].Value.DeviceValue);
            }, UipMode.Diagnostics, path);
        }

        [Fact]
        public void HistoryDatabaseStartShowsTheDatabaseHeaderAndTheEchoCurve()
        {
            // As ConfigStartupHistoryDatabaseEagleViewModel makes it for the device
            string path = Path.Combine(this.folder, "SN1.rmdb");
            // The using block closes the database before the UIP opens the same file.
            using (var manager = new DatabaseManager(new McuTimestampConverterTool(), GARTAREX.AlertCategoryProvider.ProvideAlertCategory))
            {
                // Passes false where UipHistoryDatabaseTests.Start passes Connection.IsOnline.
                manager.Run(path, false);
                manager.SetHeader(new DbHeader
                {
                    ProtocolType = ProtocolType.Hart, Manufacturer = 0x26, DeviceType = 0x267A, SerialNumber = "SN1",
                    ModelCode = "5408-A", Tag = "TANK1", DeviceRevision = "1D0", DbFormat = 1
                });
            }

            UipHarness.Run("GARTAREX.Hart", null, harness =>
            {
                Assert.Equal("DiagEchoCurve", harness.Navigate(harness.StartPath, "DiagEchoCurve"));
                Assert.Empty(harness.Messages);
                var statusBar = (StatusBarViewModel)((IRootPage)harness.Tools.Navigation.RootPage).StatusBar;
                // The header's DeviceRevision "1D0" is shown as "1.D0", and Tag, SerialNumber and
                // ModelCode are shown as written.
                Assert.Equal(new[] { "TANK1", "SN1", "5408-A", "1.D0", "GARTAREX R5408" }, new[] { statusBar.Tag, statusBar.SerialNumber, statusBar.ModelCode, statusBar.SoftwareRevision, statusBar.DeviceType });
            }, UipMode.ParticularDiagnostics, path);
        }

        /// <summary>
        /// For each HART UIP, the first run makes the database with the ids its own startup page
        /// supplies. An empty assembly file then lets Plugin.GetAssemblyPath map the database back
        /// to that UIP, and the second run opens it.
        /// </summary>
        [Theory]
        [InlineData("GARTAREX.Hart", "1D0")]
        [InlineData("FENVANOR.Hart", "1B0")]
        public void HistoryDatabaseOfTheUipsStartupPageOpensAgainWithItsUip(string uip, string revision)
        {
            // The database and header as the UIP's startup page makes them (the page reads the revision through a WPF converter)
            string path = Path.Combine(this.folder, "SN7.rmdb");
            UipHarness.Run(uip, null, harness =>
            {
                using (var page = (ConfigStartupHistoryDatabaseEagleViewModel)harness.Tools.Navigation.CreatePage("StartupDeviceHistoryDatabase"))
                {
                    // The manager belongs to the UIP's custom tools, so the harness's Dispose
                    // disposes it, not this test.
                    var manager = (DatabaseManager)harness.Tools.CustomTools["DataManager"];
                    manager.Run(path, false);
                    manager.SetHeader(new DbHeader { ProtocolType = ProtocolType.Hart, Manufacturer = page.ManufacturerId, DeviceType = page.DeviceType, SerialNumber = "SN7", DeviceRevision = revision, DbFormat = 1 });
                }
            });

            string assembly = Path.Combine(this.folder, "Solmera.Dalnoren." + uip + ".dll");
            // An empty file is enough: only its name and presence are checked, and it is never
            // loaded.
            File.WriteAllBytes(assembly, new byte[0]);
            Assert.Equal(assembly, Plugin.GetAssemblyPath(path, this.folder));
            UipHarness.Run(uip, null, harness =>
            {
                Assert.Equal("DiagEchoCurve", harness.Navigate(harness.StartPath, "DiagEchoCurve"));
                Assert.Empty(harness.Messages);
            }, UipMode.ParticularDiagnostics, path);
        }
    }
}
