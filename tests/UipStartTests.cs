using System;
using System.Globalization;
using System.IO;
using Fdi.DeviceAccess;
using Fdi.Host;
using Solmera.Dalnoren.Fdi.UI;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// Each UIP started as its UserInterface.Init starts it (UipStart, then UipStartup), on the stand-in host.
    /// </summary>
    public class UipStartTests
    {
        private static IDeviceAccess Host(string uip) => uip == "GARTAREX.Fieldbus"
            ? new HostDeviceAccess(new SimulatedFieldbusDevice())
            : new HostDeviceAccess(new SimulatedHartDevice());

        private static UipUiTools CreateRootPage(string uip, IDeviceAccess host, out FieldDeviceInfo deviceInformation)
        {
            var culture = CultureInfo.GetCultureInfo("en-US");
            switch (uip)
            {
                case "GARTAREX.Hart":
                    deviceInformation = GARTAREX.Hart.UipStart.DeviceInformation;
                    return GARTAREX.Hart.UipStart.CreateRootPage(host, culture, null, null, UipMode.Standard).UipTools;
                case "GARTAREX.Fieldbus":
                    deviceInformation = GARTAREX.Fieldbus.UipStart.DeviceInformation;
                    return GARTAREX.Fieldbus.UipStart.CreateRootPage(host, culture, null, null, UipMode.Standard).UipTools;
                default:
                    deviceInformation = FENVANOR.Hart.UipStart.DeviceInformation;
                    return FENVANOR.Hart.UipStart.CreateRootPage(host, culture, null, null, UipMode.Standard).UipTools;
            }
        }

        [Theory]
        [InlineData("GARTAREX.Hart")]
        [InlineData("GARTAREX.Fieldbus")]
        [InlineData("FENVANOR.Hart")]
        public void StartLoadsTheDeviceFilesFromTheUipAssemblyAndAnExternalFileWins(string uip)
        {
            UipUiTools uipTools = CreateRootPage(uip, Host(uip), out FieldDeviceInfo deviceInformation);

            Assert.Equal("StartupRefreshSettings", UipStartup.Start(uipTools, deviceInformation, UipMode.Standard, true, string.Empty));
            FieldDeviceBase device = uipTools.Device;
            Assert.Equal(uipTools.DeviceAssembly.GetName().Name + ".DeviceFiles.", device.InternalDeviceLocation);
            foreach (string name in new[] { "PM_SystemInfo-OperationalMode", "Status-WriteProtectStatus", "DeviceInfo-SwFuncActive" })
            {
                Assert.True(device.GetAllParameters().ContainsKey(name), name);
            }

            // A device file in the device folder is taken before the one in the assembly
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            try
            {
                var solmeraInformation = (SolmeraFieldDeviceInfo)deviceInformation;
                string iniName = solmeraInformation.ManufacturerId.ToString("X2") + solmeraInformation.DeviceType.ToString("X2") + "_" + solmeraInformation.GswRevision + ".ini";
                using (var embedded = new StreamReader(uipTools.DeviceAssembly.GetManifestResourceStream(device.InternalDeviceLocation + iniName)))
                {
                    File.WriteAllText(Path.Combine(folder, iniName), embedded.ReadToEnd().Replace("[HREG]", "[HREG]\nHREG_Entry=0,PM_ExternalFile,64000,DWORD,0,0,1,"));
                }

                device.ExternalDeviceLocation = folder + Path.DirectorySeparatorChar;
                device.LoadDeviceInfo(deviceInformation, uipTools.DeviceAssembly);
                Assert.True(device.GetAllParameters().ContainsKey("PM_ExternalFile"));
            }
            finally
            {
                uipTools.Connection.Disconnect();
                Directory.Delete(folder, true);
            }
        }
    }
}
