/*
 * Sets up a temporary folder of empty files named like UIP assemblies, then writes a backup file
 * and a history database for a device. It checks that Plugin.GetAssemblyPath maps each file to the
 * path of the matching assembly in that folder, or to null. xUnit builds a new instance for each
 * test, so the constructor and Dispose give every test its own folder.
 */
using System;
using System.IO;
using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.Database.GARTAREX;
using Solmera.Dalnoren.Database.GARTAREX.Converter;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Plugins;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// The plug-in picks the UIP assembly that opens a backup (.RMBAK) or history database (.RMDB) file.
    /// </summary>
    public class PluginTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "PluginTests_" + Guid.NewGuid().ToString("N"));

        public PluginTests()
        {
            Directory.CreateDirectory(this.folder);
            foreach (string uip in new[] { "Solmera.Dalnoren.GARTAREX.Hart.dll", "Solmera.Dalnoren.GARTAREX.Fieldbus.dll", "Solmera.Dalnoren.FENVANOR.Hart.dll" })
            {
                // The files stay empty because the tests only compare the path that comes back.
                File.WriteAllBytes(Path.Combine(this.folder, uip), new byte[0]);
            }
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void BackupAndDatabaseFilesFindTheUipOfTheirDevice()
        {
            string backup = Path.Combine(this.folder, "tank.rmbak");
            File.WriteAllLines(backup, new[] { "[INFO]", "Protocol=HART", "DeviceType=3408", "[HREG]" });
            string database = Path.Combine(this.folder, "tank.RMDB");
            // The manager is disposed before the lookup opens the database whose header names the
            // Fieldbus protocol.
            using (var manager = new DatabaseManager(new McuTimestampConverterTool(), GARTAREX.AlertCategoryProvider.ProvideAlertCategory))
            {
                manager.Run(database, false);
                manager.SetHeader(new DbHeader { ProtocolType = ProtocolType.Fieldbus, Manufacturer = 0x1151, DeviceType = 0x5408, SerialNumber = "SN1", DbFormat = 1 });
            }

            // Both files are recognised although one extension is written in lower case and the
            // other in upper case.
            Assert.Equal(Path.Combine(this.folder, "Solmera.Dalnoren.FENVANOR.Hart.dll"), Plugin.GetAssemblyPath(backup, this.folder));
            Assert.Equal(Path.Combine(this.folder, "Solmera.Dalnoren.GARTAREX.Fieldbus.dll"), Plugin.GetAssemblyPath(database, this.folder));
        }

        [Fact]
        public void UnknownDeviceOrFileTypeFindsNoUip()
        {
            string backup = Path.Combine(this.folder, "other.rmbak");
            File.WriteAllLines(backup, new[] { "[INFO]", "Protocol=HART", "DeviceType=9999" });
            string text = Path.Combine(this.folder, "notes.txt");
            File.WriteAllText(text, "Protocol=HART");

            Assert.Null(Plugin.GetAssemblyPath(backup, this.folder));
            Assert.Null(Plugin.GetAssemblyPath(text, this.folder));
            // An unknown device type, a file of another type and a database file that does not
            // exist all give null rather than an exception.
            Assert.Null(Plugin.GetAssemblyPath(Path.Combine(this.folder, "broken.rmdb"), this.folder));
        }
    }
}
