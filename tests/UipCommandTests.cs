/*
 * Tests that the commands a UIP's views bind to act on simulated HART or Fieldbus devices as
 * expected: register writes, 65k commands, messages and page changes. Each test builds a host,
 * then starts the UIP with UipHarness.Run on a thread of its own. It fires a command through
 * reflection by property name and pumps the dispatcher with RunUntil until the effect appears.
 * Messages land in harness.Messages instead of a dialog, so tests check their start against
 * resource strings, and IsProgressShown tells whether a progress dialog was left open.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Fdi.Host;
using Solmera.Dalnoren.Fieldbus;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// The device commands of each UIP's command set, taken as the views bind them (UipTools.Commands.Name), run on the
    /// stand-in devices.
    /// </summary>
    public class UipCommandTests
    {
        /// <summary>
        /// Resolves the command by property name, as a binding to Commands.Name would. An unknown
        /// name makes GetProperty return null, so the call throws a NullReferenceException. The
        /// commands take no parameter, hence Execute(null).
        /// </summary>
        private static void Execute(UipHarness harness, string name)
        {
            UiCommands commands = harness.Tools.Commands;
            ((ICommand)commands.GetType().GetProperty(name).GetValue(commands)).Execute(null);
        }

        /// <summary>
        /// Writes a status value to input register 1216, then reads the write protect status
        /// parameter so the UIP's model holds it before the next command checks it. The HART device
        /// takes the uint as is. The Fieldbus device gets it packed into 16-bit registers by
        /// RegistersData16.PutUInt32. Any other device type fails the cast.
        /// </summary>
        private static void ReadWriteProtectStatus(UipHarness harness, SimulatedSolmeraDevice device, uint status)
        {
            var hart = device as SimulatedHartDevice;
            if (hart != null)
            {
                hart.SetRegister(SimulatedRegisterType.Input, 1216, status);
            }
            else
            {
                var registers = new RegistersData16();
                registers.PutUInt32(status);
                ((SimulatedFieldbusDevice)device).SetRegisters(SimulatedRegisterType.Input, 1216, registers.Data);
            }

            // Without this read, the commands would still see the status read at startup, not the
            // one just written.
            harness.Tools.Device.ReadParameters(new List<string> { "Status-WriteProtectStatus" });
        }

        /// <summary>
        /// Reads the parameter fresh from the device rather than from the cache; the cast throws if
        /// its value is not a BlockMode.
        /// </summary>
        private static BlockMode ReadMode(UipHarness harness, string name)
        {
            return (BlockMode)harness.Tools.Device.ReadParameters(new List<string> { name })[0].Value;
        }

        /// <summary>
        /// The harness answers any Yes/No question with Yes, so the first run is confirmed and
        /// writes 1034. The second run sets status 8 and must only show the hardware-protected
        /// message.
        /// </summary>
        [Fact]
        public void FieldbusWriteProtectionIsWrittenWhenConfirmedAndRefusedUnderTheHardwareLock()
        {
            HostDeviceAccess host = UipHarness.FieldbusHost();
            SimulatedFieldbusDevice device = host.FieldbusDevice;
            UipHarness.Run("GARTAREX.Fieldbus", host, harness =>
            {
                // Confirmed: the feature select's write lock bit, then the lock (2, locked)
                Execute(harness, "ChangeWriteProtectionCommand");
                // The command writes from queued callbacks, so the value is polled while the
                // dispatcher is pumped rather than read once.
                Assert.True(harness.RunUntil(() => device.GetBlockParameter(1034, 0)[0] == 2));
                Assert.Single(harness.Messages);

                // The hardware lock (bit 8 of the write protect status): its message, and nothing written
                device.SetBlockParameter(1034, 0, new byte[] { 1 });
                ReadWriteProtectStatus(harness, device, 8u);
                // Cleared so that Assert.Single below sees only the second run's message.
                harness.Messages.Clear();
                Execute(harness, "ChangeWriteProtectionCommand");
                Assert.True(harness.RunUntil(() => harness.Messages.Count > 0));
                Assert.StartsWith(ResourceManager.FindString("STR_HardwareWriteProtectedMsg"), Assert.Single(harness.Messages));
                // Still the 1 set above, so the refused command wrote nothing.
                Assert.Equal(1, device.GetBlockParameter(1034, 0)[0]);
            });
        }

        /// <summary>
        /// With no status set, the command goes to the WriteProtectionEnable page. Once status
        /// 65536 has been read, the same command must show the safety-mode message and nothing
        /// else.
        /// </summary>
        [Fact]
        public void HartWriteProtectionShowsTheEnablePageAndTheSafetyModeMessageWhileInSafetyMode()
        {
            HostDeviceAccess host = UipHarness.HartHost(0x7A, 0x1D0);
            UipHarness.Run("GARTAREX.Hart", host, harness =>
            {
                Execute(harness, "ChangeWriteProtectionCommand");
                Assert.True(harness.RunUntil(() => harness.Tools.Navigation.CurrentPath == "WriteProtectionEnable"));

                ReadWriteProtectStatus(harness, host.HartDevice, 65536u);
                Execute(harness, "ChangeWriteProtectionCommand");
                // No RunUntil here: the test expects the message to be in Messages as soon as
                // Execute returns.
                Assert.StartsWith(ResourceManager.FindString("STR_ChangeWriteProtectionWhenInSafety"), Assert.Single(harness.Messages));
            });
        }

        /// <summary>
        /// The registers are set before the UIP starts: 90 at 1504, 40 at 1506 and 5 at 1512. After
        /// the reset, the UIP's parameters must equal them, and exactly one 65k command, 20030,
        /// must have gone out.
        /// </summary>
        [Fact]
        public void SignalQualityResetSendsItsCommandAndReadsTheMinimumMaximumAndTimeAgain()
        {
            HostDeviceAccess host = UipHarness.HartHost(0x7A, 0x1D0);
            host.HartDevice.SetRegister(SimulatedRegisterType.Input, 1504, 90f);
            host.HartDevice.SetRegister(SimulatedRegisterType.Input, 1506, 40f);
            host.HartDevice.SetRegister(SimulatedRegisterType.Input, 1512, 5u);
            UipHarness.Run("GARTAREX.Hart", host, harness =>
            {
                Execute(harness, "ResetSignalQualityMetricsCommand");
                FieldDeviceBase device = harness.Tools.Device;
                // DeviceValue is an object, and 5u.Equals matches only a boxed uint 5, so an int 5
                // would keep RunUntil waiting.
                Assert.True(harness.RunUntil(() => 5u.Equals(device.GetParameter("PM_LevelMeasInfo-TimeSinceLastSigQReset").Value.DeviceValue)));
                Assert.Equal(90f, device.GetParameter("PM_LevelMeasInfo-MaxSignalQuality").Value.DeviceValue);
                Assert.Equal(40f, device.GetParameter("PM_LevelMeasInfo-MinSignalQuality").Value.DeviceValue);
                // Single fails both when no command was received and when more than one was.
                Assert.Equal(20030u, host.HartDevice.Received65kCommands.Single().Command);
            });
        }

        /// <summary>
        /// Expects exactly one 65k command, number 71 with first parameter 9999.
        /// </summary>
        [Fact]
        public void StopSimulationSendsItsCommand()
        {
            HostDeviceAccess host = UipHarness.FieldbusHost();
            UipHarness.Run("GARTAREX.Fieldbus", host, harness =>
            {
                Execute(harness, "StopSimulationCommand");
                Assert.True(harness.RunUntil(() => host.FieldbusDevice.Received65kCommands.Any()));
                Received65kCommand command = host.FieldbusDevice.Received65kCommands.Single();
                // Comparing command and parameter as one array makes a failure show both values
                // together.
                Assert.Equal(new uint[] { 71, 9999 }, new[] { command.Command, command.Parameter1 });
            });
        }

        /// <summary>
        /// FieldbusHost starts all three mode blocks alike. The command's confirmation is captured
        /// and answered, after which only the resource block's target becomes Oos, while the MTB
        /// target stays Auto.
        /// </summary>
        [Fact]
        public void ResourceBlockModeCommandSetsTheResourceBlocksTargetMode()
        {
            HostDeviceAccess host = UipHarness.FieldbusHost();
            UipHarness.Run("GARTAREX.Fieldbus", host, harness =>
            {
                // All blocks in auto: asked, the resource block goes out of service (128)
                Execute(harness, "ChangeRbModeCommand");
                // The confirmation comes before the write, so the test waits for the message
                // first.
                Assert.True(harness.RunUntil(() => harness.Messages.Count > 0));
                Assert.True(harness.RunUntil(() => ReadMode(harness, "RB.MODE_BLK.TARGET") == BlockMode.Oos));
                Assert.Equal(BlockMode.Auto, ReadMode(harness, "MTB.MODE_BLK.TARGET"));
            });
        }

        /// <summary>
        /// Status 16 is read once. Then each mode command in turn must refuse with the
        /// disable-write-protection message and leave no progress dialog shown.
        /// </summary>
        [Fact]
        public void FieldbusModeCommandsUnderSoftwareWriteProtectionHideTheProgress()
        {
            HostDeviceAccess host = UipHarness.FieldbusHost();
            UipHarness.Run("GARTAREX.Fieldbus", host, harness =>
            {
                ReadWriteProtectStatus(harness, host.FieldbusDevice, 16u);
                foreach (string name in new[] { "ChangeDeviceModeCommand", "ChangeRbModeCommand" })
                {
                    harness.Messages.Clear();
                    Execute(harness, name);
                    Assert.True(harness.RunUntil(() => harness.Messages.Count > 0));
                    Assert.StartsWith(ResourceManager.FindString("STR_DisableWriteProtectionTryAgainMsg"), Assert.Single(harness.Messages));
                    // False means the progress dialog was either never shown or hidden again by
                    // one of the Hide overloads.
                    Assert.False(harness.IsProgressShown);
                }
            });
        }

        /// <summary>
        /// Builds the run-command page directly instead of navigating to it. It picks the first
        /// command whose first argument is a DWORD and gives it "x", which cannot parse. First
        /// throws if no such command exists.
        /// </summary>
        [Fact]
        public void GartarexRunDeviceCommandWithAnArgumentThatDoesNotParseHidesTheProgress()
        {
            UipHarness.Run("GARTAREX.Fieldbus", UipHarness.FieldbusHost(), harness =>
            {
                var page = new GARTAREX.RunDeviceCommandViewModel(harness.Tools, null);
                page.SelectedCommand = ((ISolmeraFieldDevice)harness.Tools.Device).Solmera65kCommands.First(c => c.Value.FirstArgType == "DWORD").Key;
                page.FirstArgument = "x";
                page.RunCommand.Execute(null);
                Assert.True(harness.RunUntil(() => harness.Messages.Count > 0));
                Assert.StartsWith(ResourceManager.FindString("STR_InvalidFirstArgument"), Assert.Single(harness.Messages));
                Assert.False(harness.IsProgressShown);
            });
        }

        /// <summary>
        /// The same check on the other HART UIP's page class, which takes the command list from
        /// Device.Model instead of casting the device.
        /// </summary>
        [Fact]
        public void FenvanorRunDeviceCommandWithAnArgumentThatDoesNotParseHidesTheProgress()
        {
            UipHarness.Run("FENVANOR.Hart", UipHarness.HartHost(0x93, 0x1B0), harness =>
            {
                var page = new UI.Pages.RunDeviceCommandViewModel(harness.Tools, null);
                page.SelectedCommand = harness.Tools.Device.Model.Solmera65kCommands.First(c => c.Value.FirstArgType == "DWORD").Key;
                page.FirstArgument = "x";
                page.RunCommand.Execute(null);
                Assert.True(harness.RunUntil(() => harness.Messages.Count > 0));
                Assert.StartsWith(ResourceManager.FindString("STR_InvalidFirstArgument"), Assert.Single(harness.Messages));
                Assert.False(harness.IsProgressShown);
            });
        }

        /// <summary>
        /// Holding register 1400 is set to 1 before start. The reset must then send exactly one 65k
        /// command, 1800, with first parameter 1.
        /// </summary>
        [Fact]
        public void FenvanorBluetoothResetSendsItsCommand()
        {
            HostDeviceAccess host = UipHarness.HartHost(0x93, 0x1B0);
            host.HartDevice.SetRegister(SimulatedRegisterType.Holding, 1400, 1u);
            UipHarness.Run("FENVANOR.Hart", host, harness =>
            {
                Execute(harness, "ResetBluetoothCommand");
                Assert.True(harness.RunUntil(() => host.HartDevice.Received65kCommands.Any()));
                Received65kCommand command = host.HartDevice.Received65kCommands.Single();
                Assert.Equal(new uint[] { 1800, 1 }, new[] { command.Command, command.Parameter1 });
            });
        }
    }
}
