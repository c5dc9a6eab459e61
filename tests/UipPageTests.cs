using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Fdi.Host;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// Pages of the UIPs' maps, navigated on the stand-in host as the UIP navigates them.
    /// </summary>
    public class UipPageTests
    {
        private static IPage CurrentPage(UipHarness harness) => ((IRootPage)harness.Tools.Navigation.RootPage).CurrentPage;

        [Fact]
        public void SuppressedEchoesPageShowsTheLengthUnitInItsHeaders()
        {
            // Its headers follow the length unit's text: a refresh that changes nothing must not start them again
            UipHarness.Run("GARTAREX.Hart", UipHarness.HartHost(0x7A, 0x1D0), harness =>
            {
                Assert.Equal("EchoCurveSuppressedEchoes", harness.Navigate("EchoCurveSuppressedEchoes", "EchoCurveSuppressedEchoes", true));
                var page = Assert.IsType<EchoCurveSuppressedEchoesViewModel>(CurrentPage(harness));
                Assert.StartsWith("Distance [", page.DistanceHeader);
            });
        }

        [Theory]
        [InlineData(0x4000u, true)]
        [InlineData(0u, false)]
        public void FenvanorStartShowsCommunicationsForADeviceWithItsHardware(uint hardwareConfiguration, bool shown)
        {
            HostDeviceAccess host = UipHarness.HartHost(0x93, 0x1B0);
            host.HartDevice.SetRegister(SimulatedRegisterType.Input, 1204, hardwareConfiguration);
            UipHarness.Run("FENVANOR.Hart", host, harness =>
            {
                harness.Navigate("StartupDeviceSpecific", "StartupStatusBar");
                Assert.Equal(shown, harness.Tools.Navigation.Menu.MenuItems.Single(entry => entry.Name == "Communications").IsVisible);
            });
        }

        [Fact]
        public void ActiveAlertsPageListsAnActiveAlertWithItsDetails()
        {
            UipHarness.Run("GARTAREX.Hart", null, harness =>
            {
                // As the backup load page reads a backup into the device: bit 3 (antenna) active with two of its details
                foreach (var register in new Dictionary<string, uint> { ["AlertBitTree-AlertSummary"] = 0x8, ["AlertBitTree-Alert_Antenna_Details"] = 0x5 })
                {
                    var result = new ReadResult(register.Key);
                    result.SetResult(register.Value, ReadStatus.Ok, DateTime.Now);
                    harness.Tools.Device.GetAllParameters()[register.Key].Value.SetDeviceValue(result);
                }

                Assert.Equal("DiagActiveAlerts", harness.Navigate("DiagActiveAlerts", "DiagActiveAlerts", true));
                var alert = Assert.Single(Assert.IsType<DiagActiveAlertsEagleViewModel>(CurrentPage(harness)).Alerts);
                Assert.Equal(new uint[] { 3, 5, 2 }, new[] { alert.BitNumber, alert.Details, (uint)alert.Items.Count });
            }, UipMode.Diagnostics);
        }

        [Fact]
        public void LoopTestSetsTheLoopCurrentThroughItsCommand()
        {
            HostDeviceAccess host = UipHarness.HartHost(0x7A, 0x1D0);
            UipHarness.Run("GARTAREX.Hart", host, harness =>
            {
                // 4 mA: the button the page selects when it has read the device
                harness.Navigate("LoopTest", "LoopTest", true);
                var done = new DispatcherFrame();
                ((DevicePageBase)CurrentPage(harness)).ApplyChanges(() => done.Continue = false);
                Dispatcher.PushFrame(done);
                var command = host.HartDevice.Received65kCommands.First();
                Assert.Equal(new uint[] { 1, 0xBADBAD, BitConverter.ToUInt32(BitConverter.GetBytes(4.0f), 0) }, new[] { command.Command, command.Parameter1, command.Parameter2 });
            });
        }
    }
}
