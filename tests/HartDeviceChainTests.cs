/*
 * Runs named reads and writes, purchased options, the 65k command, the parameter cache and a data
 * service through the HART device over FdiHartConnection to a simulated HART device behind
 * HostDeviceAccess. The constructor connects and loads the device files, so each test starts from
 * a device in the Ready state, and Dispose disconnects. Values are put into the simulator's
 * holding registers and then read back by name. Writes are made by name and checked against the
 * raw register bits.
 */
using System;
using System.Collections.Generic;
using Fdi.Host;
using Solmera.Dalnoren.Fdi;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Hart;
using Solmera.Dalnoren.UI;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// The HART chain as a UIP joins it: SolmeraHartFieldDevice -> FdiHartConnection -> the stand-in FDI host.
    /// </summary>
    public class HartDeviceChainTests : IDisposable
    {
        private const ushort SwFuncActiveAddress = 1212;

        /// <summary>
        /// Given the same register type and address as in the Fieldbus tests; xUnit builds a new
        /// one for each test.
        /// </summary>
        private readonly SimulatedHartDevice simulated = new SimulatedHartDevice(SimulatedRegisterType.Input, SwFuncActiveAddress);
        private readonly FdiHartConnection connection;
        private readonly SolmeraHartFieldDevice device;

        private sealed class Options : FieldDeviceOptionsBase
        {
        }

        public HartDeviceChainTests()
        {
            this.connection = new FdiHartConnection(new HostDeviceAccess(this.simulated));
            Assert.True(this.connection.Connect());

            var info = new SolmeraFieldDeviceInfo(ProtocolType.Hart, 0x26, 0x7A, 1, "1D0", "1.0");
            var unitConverter = new HartUnitConverter(new CommonTemperatureConverter());
            this.device = new SolmeraHartFieldDevice(info, this.connection, unitConverter, new HartUnitConverter(new RangeTemperatureConverter()), new Options());
            this.device.ExternalDeviceLocation = TestDeviceFiles.Folder("Solmera.Dalnoren.GARTAREX.Hart");
            this.device.LoadDeviceInfo(info, typeof(HartDeviceChainTests).Assembly);
        }

        public void Dispose()
        {
            this.connection.Disconnect();
        }

        [Fact]
        public void ConnectOpensAndDisconnectReleasesTheHost()
        {
            // A host of its own, so its lock and access state are not affected by the fixture's
            // connection.
            var host = new HostDeviceAccess(new SimulatedHartDevice());
            var other = new FdiHartConnection(host);

            Assert.True(other.Connect());
            // Connect opens direct access on the host, and Disconnect leaves the host unlocked.
            Assert.True(host.IsDirectAccessOpen);
            Assert.True(other.Disconnect());
            Assert.False(host.IsLocked);
            // A host made with false as its second argument cannot be connected to, and Connect
            // reports this by returning false rather than throwing.
            Assert.False(new FdiHartConnection(new HostDeviceAccess(new SimulatedHartDevice(), false)).Connect());
        }

        [Fact]
        public void DeviceFileIsLoadedAndParametersAreReadByName()
        {
            var date = new DateTime(2026, 12, 10);
            // RegistersData32 carries its start address, 1002 here, so SetRegisters takes only the
            // register type and the bytes.
            var registers = new RegistersData32(1002);
            registers.PutDate(date);
            this.simulated.SetRegisters(SimulatedRegisterType.Holding, registers.GetDataBytes());
            registers = new RegistersData32(1012);
            // The tag placed at 1012 is read back by CM_HART-LongTag as the string TANK 7.
            registers.PutAscii("TANK 7", 32);
            this.simulated.SetRegisters(SimulatedRegisterType.Holding, registers.GetDataBytes());
            this.simulated.SetRegister(SimulatedRegisterType.Holding, 1100, 45u);
            // SetRegister keeps the float as its raw 32-bit pattern, the same form the write test
            // below compares through BitConverter.
            this.simulated.SetRegister(SimulatedRegisterType.Holding, 1302, 21.5f);

            // The HART device reports Ready after loading, where the Fieldbus device reports
            // Loaded.
            Assert.Equal(FieldDeviceState.Ready, this.device.Model.DeviceState);
            List<ReadResult> results = this.device.ReadParameters(new List<string> { "AoutCtrl-HighAlarmCurrent", "CM_Unit-LengthUnit", "CM_HART-LongTag", "CM_HART-Date", "NoSuchParameter" });

            Assert.Equal(21.5f, results[0].Value);
            Assert.Equal(45u, results[1].Value);
            Assert.Equal("TANK 7", results[2].Value);
            Assert.Equal(date, results[3].Value);
            // An unknown name is NotSupported here, where the Fieldbus device gives NoOperation.
            Assert.Equal(ReadStatus.NotSupported, results[4].Status);
            // After the read, the device's parameter also holds the value, as DeviceValue.
            Assert.Equal(21.5f, this.device.GetParameter("AoutCtrl-HighAlarmCurrent").Value.DeviceValue);
        }

        [Fact]
        public void WrittenValueReachesTheDeviceAndARefusedWriteFails()
        {
            // Marks 1304 read-only, which the refused write of AoutCtrl-HighSaturationCurrent
            // relies on; HighAlarmCurrent at 1302 is not touched.
            this.simulated.SetReadOnly(1304);

            List<WriteResult> results = this.device.WriteParameters(new List<WriteSpecifier>
            {
                new WriteSpecifier("AoutCtrl-HighAlarmCurrent", 22.0f),
            });
            List<WriteResult> refused = this.device.WriteParameters(new List<WriteSpecifier>
            {
                new WriteSpecifier("AoutCtrl-HighSaturationCurrent", 20.6f),
            });

            Assert.Equal(WriteStatus.Completed, results[0].Status);
            // 22.0f is compared as its IEEE bit pattern, because the simulator keeps each register
            // as a uint.
            Assert.Equal(BitConverter.ToUInt32(BitConverter.GetBytes(22.0f), 0), this.simulated.GetRegister(SimulatedRegisterType.Holding, 1302));
            Assert.NotEqual(WriteStatus.Completed, refused[0].Status);
        }

        [Fact]
        public void PaidOptionsReadAsNotPurchasedUntilSet()
        {
            var names = new List<string> { "DeviceInfo-SwFuncActive" };
            Assert.Equal(0u, this.device.ReadParameters(names)[0].Value);

            // The set value reads back unchanged through DeviceInfo-SwFuncActive.
            this.simulated.SetPurchasedOptions(5);
            Assert.Equal(5u, this.device.ReadParameters(names)[0].Value);
        }

        [Fact]
        public void Solmera65kCommandIsSentAndItsStatusRead()
        {
            Solmera65kCommandResult result = this.device.Send65kCommand(11, 1, 2, QueuePriority.High, 30000, 0, 1, 0);

            Assert.Equal(Solmera65kCommandStatus.Success, result.Status);
            Received65kCommand sent = this.simulated.Received65kCommands[0];
            Assert.Equal(11u, sent.Command);
            Assert.Equal(2u, sent.Parameter2);
        }

        [Fact]
        public void ParameterCacheShowsTheDeviceValueAndWritesBackOnlyValidInput()
        {
            this.simulated.SetRegister(SimulatedRegisterType.Holding, 1302, 21.5f);
            // The cache reads through the device, and Refresh fetches the current value, 21.5
            // here.
            var cache = new ParameterCache(this.device);
            IParameterViewModel highAlarm = cache.AddParameter("AoutCtrl-HighAlarmCurrent");

            cache.Refresh();
            Assert.Equal(21.5f, System.Convert.ToSingle(highAlarm.ValidatedDisplayValueConverted));

            // 30 fails validation. ApplyChanges still returns true but leaves register 1302 at
            // 21.5, so only valid input is written.
            highAlarm.DisplayValue = "30";
            Assert.True(cache.HasValidationError);
            Assert.True(cache.ApplyChanges(false));
            Assert.Equal(BitConverter.ToUInt32(BitConverter.GetBytes(21.5f), 0), this.simulated.GetRegister(SimulatedRegisterType.Holding, 1302));

            // 22 passes validation and is written to the register.
            highAlarm.DisplayValue = "22";
            Assert.True(cache.ApplyChanges(false));
            Assert.Equal(BitConverter.ToUInt32(BitConverter.GetBytes(22.0f), 0), this.simulated.GetRegister(SimulatedRegisterType.Holding, 1302));
        }

        [Fact]
        public void DataServiceOfTheUipReadsThroughTheHostToo()
        {
            this.simulated.SetRegister(SimulatedRegisterType.Holding, 1302, 21.5f);
            var info = new SolmeraFieldDeviceInfo(ProtocolType.Hart, 0x26, 0x7A, 1, "1D0", "1.0");
            // A generic FieldDevice with the HART data service on the same open connection,
            // reading the same register.
            var fieldDevice = new FieldDevice(this.connection, new Options()) { DataService = new SolmeraHartDeviceDataService() };
            fieldDevice.ExternalDeviceLocation = TestDeviceFiles.Folder("Solmera.Dalnoren.GARTAREX.Hart");
            fieldDevice.LoadDeviceInfo(info, typeof(HartDeviceChainTests).Assembly);

            Assert.Equal(21.5f, fieldDevice.ReadParameters(new List<string> { "AoutCtrl-HighAlarmCurrent" })[0].Value);
        }
    }
}
