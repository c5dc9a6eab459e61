using System;
using System.IO;
using System.Linq;
using Fdi.DeviceAccess;
using Fdi.Host;
using Solmera.Dalnoren.Framework;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// Each UIP started as its UserInterface.Init starts it, on the stand-in host.
    /// </summary>
    public class UipStartTests
    {
        private static IDeviceAccess Host(string uip)
        {
            switch (uip)
            {
                case "GARTAREX.Hart":
                    return UipHarness.HartHost(0x7A, 0x1D0);
                case "FENVANOR.Hart":
                    return UipHarness.HartHost(0x93, 0x1B0);
                default:
                    return UipHarness.FieldbusHost();
            }
        }

        [Theory]
        [InlineData("GARTAREX.Hart")]
        [InlineData("GARTAREX.Fieldbus")]
        [InlineData("FENVANOR.Hart")]
        public void StartLoadsTheDeviceFilesFromTheUipAssemblyAndAnExternalFileWins(string uip)
        {
            UipHarness.Run(uip, Host(uip), harness =>
            {
                FieldDeviceBase device = harness.Tools.Device;
                Assert.Equal(harness.Tools.DeviceAssembly.GetName().Name + ".DeviceFiles.", device.InternalDeviceLocation);
                foreach (string name in new[] { "PM_SystemInfo-OperationalMode", "Status-WriteProtectStatus", "DeviceInfo-SwFuncActive" })
                {
                    Assert.True(device.GetAllParameters().ContainsKey(name), name);
                }

                // A device file in the device folder is taken before the one in the assembly
                string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(folder);
                try
                {
                    var information = (SolmeraFieldDeviceInfo)harness.DeviceInformation;
                    string iniName = information.ManufacturerId.ToString("X2") + information.DeviceType.ToString("X2") + "_" + information.GswRevision + ".ini";
                    using (var embedded = new StreamReader(harness.Tools.DeviceAssembly.GetManifestResourceStream(device.InternalDeviceLocation + iniName)))
                    {
                        File.WriteAllText(Path.Combine(folder, iniName), embedded.ReadToEnd().Replace("[HREG]", "[HREG]\nHREG_Entry=0,PM_ExternalFile,64000,DWORD,0,0,1,"));
                    }

                    device.ExternalDeviceLocation = folder + Path.DirectorySeparatorChar;
                    device.LoadDeviceInfo(information, harness.Tools.DeviceAssembly);
                    Assert.True(device.GetAllParameters().ContainsKey("PM_ExternalFile"));
                }
                finally
                {
                    Directory.Delete(folder, true);
                }
            });
        }

        [Theory]
        [InlineData("GARTAREX.Hart")]
        [InlineData("GARTAREX.Fieldbus")]
        [InlineData("FENVANOR.Hart")]
        public void StartupPagesReadTheDeviceAndPassTheDeviceCheck(string uip)
        {
            UipHarness.Run(uip, Host(uip), harness =>
            {
                harness.Navigate(harness.StartPath, "StartupReadCriticalParameters");
                Assert.Equal(new[] { "StartupRefreshSettings", "StartupDeviceCheck", "StartupReadCriticalParameters" }, harness.Visited.Take(3));
                Assert.Empty(harness.Messages);
            });
        }

        [Fact]
        public void DeviceOfASoftwareRevisionWithoutDeviceFilesIsRefused()
        {
            // Revision 2A0 needs device files of 2A0 or newer: the UIP has 1D0 only
            HostDeviceAccess host = UipHarness.HartHost(0x7A, 0x2A0);
            host.HartDevice.SetRegister(SimulatedRegisterType.Input, 1204, 0x2A0u);
            UipHarness.Run("GARTAREX.Hart", host, harness =>
            {
                Assert.Equal("StartupDeviceCheck", harness.Navigate(harness.StartPath, "StartupReadCriticalParameters"));
                Assert.Contains("2A0", Assert.Single(harness.Messages));
            });
        }
    }
}
