/*
 * Starts each of the three UIPs (GARTAREX over HART and Fieldbus, FENVANOR over HART) through
 * UipHarness.Run on the simulated host that Host picks for it. It then checks what start-up leaves
 * behind: the device files loaded, the startup pages visited, the options and units taken from the
 * device, and how commands and navigation behave afterwards. Theories run the same check for all
 * three UIP names. Facts set registers, options or block parameters on a host before Run to steer
 * the startup pages to one outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Fdi.DeviceAccess;
using Fdi.Host;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.GARTAREX;
using Solmera.Dalnoren.UI;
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
            // Any name other than the two HART UIPs, GARTAREX.Fieldbus among them, gets a Fieldbus
            // host.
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
                // The internal location is the UIP assembly's name followed by ".DeviceFiles.",
                // the prefix of its embedded device file resource names.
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
                    // X2 gives upper-case hex of at least two digits: for example, ManufacturerId
                    // 26 and DeviceType 5 give "1A05_", then GswRevision and ".ini".
                    string iniName = information.ManufacturerId.ToString("X2") + information.DeviceType.ToString("X2") + "_" + information.GswRevision + ".ini";
                    // If no embedded file has this name, GetManifestResourceStream returns null
                    // and the StreamReader constructor throws, which fails the test here.
                    using (var embedded = new StreamReader(harness.Tools.DeviceAssembly.GetManifestResourceStream(device.InternalDeviceLocation + iniName)))
                    {
                        // An extra HREG entry is added after the [HREG] header, so PM_ExternalFile
                        // can only come from the folder copy.
                        File.WriteAllText(Path.Combine(folder, iniName), embedded.ReadToEnd().Replace("[HREG]", "[HREG]\nHREG_Entry=0,PM_ExternalFile,64000,DWORD,0,0,1,"));
                    }

                    device.ExternalDeviceLocation = folder + Path.DirectorySeparatorChar;
                    // Device info is loaded again after the external location is set, so the
                    // parameter list is rebuilt with the folder's file available.
                    device.LoadDeviceInfo(information, harness.Tools.DeviceAssembly);
                    Assert.True(device.GetAllParameters().ContainsKey("PM_ExternalFile"));
                }
                finally
                {
                    // The temporary folder is deleted recursively even when an assertion above
                    // fails.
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
                // Take(3) checks only the order of the first three startup pages, so pages visited
                // after them do not matter.
                Assert.Equal(new[] { "StartupRefreshSettings", "StartupDeviceCheck", "StartupReadCriticalParameters" }, harness.Visited.Take(3));
                // No message means the device check passed without refusing the device.
                Assert.Empty(harness.Messages);
            });
        }

        [Fact]
        public void GartarexFieldbusStartupTakesThePresentationLengthUnitFromTheDevice()
        {
            // MTB.LENGTH_UNITS (2 bytes) in feet, where the settings' default is metres
            HostDeviceAccess host = UipHarness.FieldbusHost();
            // Read as a big-endian 16-bit value, the bytes 0x03 and 0xFA make 1018, the protocol
            // unit code converted below.
            host.FieldbusDevice.SetBlockParameter(1120, 0, new byte[] { 0x03, 0xFA });
            UipHarness.Run("GARTAREX.Fieldbus", host, harness =>
            {
                // On to the next startup page: StartupReadCriticalParameters' callback has updated the units
                Assert.Equal("StartupDeviceSpecific", harness.Navigate(harness.StartPath, "StartupDeviceSpecific"));
                Assert.Empty(harness.Messages);
                // The protocol code is converted to the UIP's unit value in the same way the UIP
                // converts it, so the comparison is made in UIP units.
                uint feet = (uint)harness.Tools.Device.UnitConverter.ConvertProtocolUnitToUipUnit(1018u);
                // The settings' unit must differ from feet, or the next assertion could not tell a
                // value taken from the device from the default.
                Assert.NotEqual(((R5408UipSettings)harness.Tools.Settings).LengthUnit, feet);
                Assert.Equal(feet, harness.Tools.Device.GetParameter("PresentationLengthUnit").Value.DeviceValue);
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
                // Navigation stops on StartupDeviceCheck, before StartupReadCriticalParameters,
                // and the one message raised must name the device's revision.
                Assert.Equal("StartupDeviceCheck", harness.Navigate(harness.StartPath, "StartupReadCriticalParameters"));
                Assert.Contains("2A0", Assert.Single(harness.Messages));
            });
        }

        [Fact]
        public void GartarexHartDeviceKeepsItsOptionsInStepWithTheDeviceAndItsPagesSendTheir65kCommands()
        {
            var device = new SimulatedHartDevice(SimulatedRegisterType.Input, 1212);
            // 8192 | 16384 sets bits 13 and 14 (0x6000) of the purchased options.
            device.SetPurchasedOptions(8192u | 16384u);
            device.SetRegister(SimulatedRegisterType.Input, 1216, 6u);
            device.SetRegister(SimulatedRegisterType.Input, 1534, 1u);
            UipHarness.Run("GARTAREX.Hart", UipHarness.HartHost(0x7A, 0x1D0, device), harness =>
            {
                // Reading these three parameters is what updates the options checked below from
                // the device's values.
                harness.Tools.Device.ReadParameters(new List<string> { "Status-WriteProtectStatus", "DeviceInfo-SwFuncActive", "PM_SystemInfo-OperationalMode" });
                var options = (R5408DeviceOptions)harness.Tools.Device.Options;
                Assert.True(options.IsOptionScaledVariableEnabled && options.IsOptionUserDefinedVariableEnabled && !options.IsSisEnabled);
                Assert.True(options.IsWriteProtected && options.IsWriteProtectedWithPassword);
                Assert.Equal(1u, options.OperationalMode);

                // A page that casts the device to its class: disabling write protection sends the password
                var page = new GARTAREX.Hart.WriteProtectionDisableViewModel(harness.Tools, harness.Tools.Navigation.RootPage);
                page.SelectButton.Execute(0);
                // SpinUntil polls for up to 10000 ms for a command 0x3C carrying 1111, since the
                // write runs asynchronously.
                Assert.True(SpinWait.SpinUntil(() => device.Received65kCommands.Any(c => c.Command == 0x3C && c.Parameter1 == 1111u), 10000));
            });
        }

        [Theory]
        [InlineData("GARTAREX.Hart")]
        [InlineData("GARTAREX.Fieldbus")]
        [InlineData("FENVANOR.Hart")]
        public void UpgradeCommandOfTheUipsCommandSetShowsTheUpgradePage(string uip)
        {
            // (The LoopTest page needs UserInterfaceDispatcher.DispatchAction, whose Dispatcher.Invoke(Action) Mono lacks)
            UipHarness.Run(uip, Host(uip), harness =>
            {
                UiCommands commands = harness.Tools.Commands;
                // Each UIP's command set has its own class. The cast picks the one matching the
                // name and throws InvalidCastException if the harness built another.
                ICommand upgrade = uip == "FENVANOR.Hart" ? ((FENVANOR.Hart.R3408HartUipUiCommands)commands).UpgradeDeviceCommand
                    : uip == "GARTAREX.Hart" ? ((GARTAREX.Hart.R5408HartUipUiCommands)commands).UpgradeDeviceCommand
                    : ((GARTAREX.Fieldbus.R5408FieldbusUipUiCommands)commands).UpgradeDeviceCommand;
                upgrade.Execute(null);
                // The path is checked straight after Execute, so the upgrade navigation has to
                // complete within that call.
                Assert.Equal("UpgradeDevice", harness.Tools.Navigation.CurrentPath);
            });
        }

        [Fact]
        public void NavigationAskedForFromAWorkerThreadShowsThePageOnTheUipsThread()
        {
            UipHarness.Run("GARTAREX.Hart", Host("GARTAREX.Hart"), harness =>
            {
                Thread shownOn = null;
                // The Navigated handler records the thread the page is shown on. The captured
                // variable stays null until the navigation has happened.
                harness.Tools.Navigation.Navigated += (sender, e) => shownOn = Thread.CurrentThread;
                // The navigation is requested from a thread pool thread, not from the test's
                // thread.
                ThreadPool.QueueUserWorkItem(state => harness.Tools.Navigation.ExecuteNavigate("UpgradeDevice", true));
                // RunUntil keeps this thread working until the handler has run, so the dispatched
                // navigation can complete here.
                Assert.True(harness.RunUntil(() => shownOn != null));
                // The page must have been shown on the test's own thread, the one the UIP was
                // started on.
                Assert.Same(Thread.CurrentThread, shownOn);
            });
        }
    }
}
