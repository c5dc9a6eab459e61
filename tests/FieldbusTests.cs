/*
 * Exercises the Fieldbus side at two levels. The first is the 118-byte message frames made by
 * FieldbusMessageDataBuilder and checked by FieldbusMessageDataParser. The second is named reads,
 * writes, subscriptions and commands sent through a device object over FdiFieldbusConnection to a
 * simulated device behind HostDeviceAccess. The constructor seeds the simulator, connects and
 * loads the device files, so each test starts from a connected, loaded device, and Dispose
 * disconnects. Most tests put raw register or block-parameter bytes into the simulator and check
 * what a named read returns, or write by name and inspect the simulator's registers. Several
 * checks are repeated through a generic FieldDevice fitted with a data service, built by
 * UipDevice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Fdi.Host;
using Solmera.Dalnoren.Fdi;
using Solmera.Dalnoren.Fieldbus;
using Solmera.Dalnoren.Framework;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// The Fieldbus message data and the Fieldbus chain as the UIP joins it:
    /// SolmeraFieldbusFieldDevice -> FdiFieldbusConnection -> the stand-in FDI host.
    /// </summary>
    public class FieldbusTests : IDisposable
    {
        /// <summary>
        /// Register address given to the simulated device together with the input register type;
        /// the reply-matching test builds its input-register read at this same address.
        /// </summary>
        private const ushort SwFuncActiveAddress = 1212;
        /// <summary>
        /// Index of the block whose mode the constructor seeds as Auto and which the mode test
        /// drives to OutOfService through the MTB.MODE_BLK parameters.
        /// </summary>
        private const uint MtbModeBlock = 1105;

        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets a fresh simulator and
        /// register values set in one test never reach another.
        /// </summary>
        private readonly SimulatedFieldbusDevice simulated = new SimulatedFieldbusDevice(SimulatedRegisterType.Input, SwFuncActiveAddress);
        private readonly FdiFieldbusConnection connection;
        private readonly SolmeraFieldbusFieldDevice device;

        /// <summary>
        /// Adds nothing to FieldDeviceOptionsBase; it gives the device constructors an options
        /// instance to take.
        /// </summary>
        private sealed class Options : FieldDeviceOptionsBase
        {
        }

        public FieldbusTests()
        {
            // Gives the block a known Auto mode before any read, so the later switch to
            // OutOfService is a real change.
            this.simulated.AddModeBlock(MtbModeBlock, (byte)BlockMode.Auto);
            this.connection = new FdiFieldbusConnection(new HostDeviceAccess(this.simulated));
            // An assert here fails every test at once if the host refuses the connection, instead
            // of each test failing later on its first read.
            Assert.True(this.connection.Connect());

            var info = new SolmeraFieldDeviceInfo(ProtocolType.Fieldbus, 0x1151, 0x5408, 1, "1D0", "1.0");
            var unitConverter = new FieldbusUnitConverter(new CommonTemperatureConverter());
            this.device = new SolmeraFieldbusFieldDevice(info, this.connection, unitConverter, new FieldbusUnitConverter(new RangeTemperatureConverter()), new Options());
            // Set ahead of LoadDeviceInfo, so the load that follows sees this folder of device
            // files.
            this.device.ExternalDeviceLocation = TestDeviceFiles.Folder("Solmera.Dalnoren.GARTAREX.Fieldbus");
            this.device.LoadDeviceInfo(info, typeof(FieldbusTests).Assembly);
        }

        public void Dispose()
        {
            // Releases the connection the constructor opened; tests that disconnect early still
            // pass through here.
            this.connection.Disconnect();
        }

        [Fact]
        public void MessageDataRequestIsBuiltAndItsReplyParsed()
        {
            // Read request: id 0x1234, request number 7, start register 1302 and two 16-bit
            // registers, which are the four bytes of one float.
            byte[] request = new FieldbusMessageDataBuilder(0x1234, 7, RegisterCommandType.ReadHoldingRegisters, 1302, 2).ToCommandDataBytes();
            var values = new RegistersData16();
            values.PutFloat(21.5f);
            // The reply echoes the request's first four bytes (id in bytes 0 and 1, request number
            // in byte 2, command code in byte 3), then a byte count of 4 at byte 4 and the float's
            // bytes from byte 5, keeping the 118-byte frame length.
            var reply = new byte[118];
            Array.Copy(request, reply, 4);
            reply[4] = 4;
            Array.Copy(values.Data, 0, reply, 5, 4);

            // Given one frame, the parser reads the request fields; given request and reply, it
            // matches the reply to the request and takes out its payload.
            var parsedRequest = new FieldbusMessageDataParser(request, true);
            var parsedReply = new FieldbusMessageDataParser(request, reply);

            Assert.Equal(118, request.Length);
            Assert.Equal(0x1234, parsedRequest.Id);
            Assert.Equal(7, parsedRequest.RequestNumber);
            Assert.Equal(1302, parsedRequest.RegistersOffset);
            Assert.Equal(2, parsedRequest.RegistersCount);
            Assert.False(parsedReply.IsError);
            Assert.Equal(21.5f, new RegistersData16(parsedReply.RawData).GetFloat(0));
            // The plain constructor refuses a write command type with ArgumentException.
            Assert.Throws<ArgumentException>(() => new FieldbusMessageDataBuilder(1, 1, RegisterCommandType.WriteHoldingRegisters, 1302, 2));
        }

        [Fact]
        public void ReplyTooShortOrOfAnotherRequestIsAnError()
        {
            byte[] request = new FieldbusMessageDataBuilder(0x1234, 7, RegisterCommandType.ReadInputRegisters, SwFuncActiveAddress, 2).ToCommandDataBytes();
            var otherRequest = (byte[])request.Clone();
            // Byte 2 is the request number, so this copy answers request 8 instead of 7 and must
            // not be accepted as the reply.
            otherRequest[2] = 8;

            // One byte short of the 118-byte frame length.
            Assert.True(new FieldbusMessageDataParser(request, request.Take(117).ToArray()).IsError);
            Assert.True(new FieldbusMessageDataParser(request, otherRequest).IsError);
            // A zero-filled frame parsed on its own with the flag false is reported as an error.
            Assert.True(new FieldbusMessageDataParser(new byte[118], false).IsError);
        }

        [Fact]
        public void ReprogramRequestCarriesItsSubfunctionAndPacket()
        {
            byte[] packet = FieldbusMessageDataBuilder.CreateReprogramRequest(0x1234, 9, ReprogramSubfunctionCode.PacketWrite, new byte[] { 0xAA, 0xBB }).ToCommandDataBytes();
            byte[] stop = FieldbusMessageDataBuilder.CreateReprogramRequest(0x1234, 10, ReprogramSubfunctionCode.RequestDeviceStop, new byte[] { 0xAA }).ToCommandDataBytes();

            // Layout traced from the assertion: 0x12 0x34 is the id with the high byte first, 9
            // the request number, 0x0D the command code, 3 the length of the subfunction plus the
            // two packet bytes, then the subfunction, the packet and a zero.
            Assert.Equal(new byte[] { 0x12, 0x34, 9, 0x0D, 3, (byte)ReprogramSubfunctionCode.PacketWrite, 0xAA, 0xBB, 0 }, packet.Take(9));
            Assert.Equal(118, packet.Length);
            // For RequestDeviceStop the length is 1 and a zero follows the subfunction, so the
            // 0xAA packet passed in is left out of the frame.
            Assert.Equal(new byte[] { 0x12, 0x34, 10, 0x0D, 1, (byte)ReprogramSubfunctionCode.RequestDeviceStop, 0 }, stop.Take(7));
        }

        [Fact]
        public void RegistersAndBlockParametersAreReadByName()
        {
            var values = new RegistersData16();
            values.PutFloat(21.5f);
            // The float fills registers 1302 and 1303, which the AoutCtrl-HighAlarmCurrent read
            // below returns as 21.5.
            this.simulated.SetRegisters(SimulatedRegisterType.Holding, 1302, values.Data);
            values = new RegistersData16();
            values.PutUInt32(44);
            this.simulated.SetRegisters(SimulatedRegisterType.Holding, 1100, values.Data);
            // Block 1120, index 0 holds 0x03 0xFA, which the read returns as 1018 (3 * 256 + 250),
            // high byte first.
            this.simulated.SetBlockParameter(1120, 0, new byte[] { 0x03, 0xFA });

            // A Fieldbus device with its files loaded reports Loaded, where the HART device tests
            // expect Ready.
            Assert.Equal(FieldDeviceState.Loaded, this.device.Model.DeviceState);
            // The two dashed names read the holding registers set above and the dotted name reads
            // the block parameter; results follow the order of the names.
            List<ReadResult> results = this.device.ReadParameters(new List<string> { "AoutCtrl-HighAlarmCurrent", "CM_Unit-LengthUnit", "MTB.LENGTH_UNITS" });

            Assert.Equal(21.5f, results[0].Value);
            Assert.Equal(44u, results[1].Value);
            Assert.Equal(1018u, results[2].Value);
        }

        [Fact]
        public void WrittenRegisterReachesTheDeviceAndARefusedWriteFails()
        {
            // Marks 1304 read-only. The float at 1302 spans only 1302 and 1303, so the first write
            // passes, while the second relies on AoutCtrl-LowAlarmCurrent being mapped to 1304.
            this.simulated.SetReadOnly(1304);

            List<WriteResult> results = this.device.WriteParameters(new List<WriteSpecifier> { new WriteSpecifier("AoutCtrl-HighAlarmCurrent", 22.0f) });
            List<WriteResult> refused = this.device.WriteParameters(new List<WriteSpecifier> { new WriteSpecifier("AoutCtrl-LowAlarmCurrent", 3.5f) });

            Assert.Equal(WriteStatus.Completed, results[0].Status);
            // Reads back both registers of the float, so the check proves the value arrived and
            // not just that the status was Completed.
            Assert.Equal(22.0f, new RegistersData16(this.simulated.GetRegisters(SimulatedRegisterType.Holding, 1302, 2)).GetFloat(0));
            Assert.NotEqual(WriteStatus.Completed, refused[0].Status);
        }

        [Fact]
        public void BlockModeChangesToOutOfService()
        {
            // Writes the target mode of the block seeded as Auto; the simulator is expected to
            // move the actual mode to match, which is read back below.
            List<WriteResult> results = this.device.WriteParameters(new List<WriteSpecifier> { new WriteSpecifier("MTB.MODE_BLK.TARGET", (uint)BlockMode.OutOfService) });

            Assert.Equal(WriteStatus.Completed, results[0].Status);
            Assert.Equal((uint)BlockMode.OutOfService, Convert.ToUInt32(this.device.ReadParameters(new List<string> { "MTB.MODE_BLK.ACTUAL" })[0].Value));
        }

        [Fact]
        public void PaidOptionsReadAsNotPurchasedUntilSet()
        {
            var names = new List<string> { "DeviceInfo-SwFuncActive" };
            // Nothing has been bought yet, so the options value reads 0.
            Assert.Equal(0u, this.device.ReadParameters(names)[0].Value);

            this.simulated.SetPurchasedOptions(0x10005);
            Assert.Equal(0x10005u, this.device.ReadParameters(names)[0].Value);
        }

        [Fact]
        public void Solmera65kCommandIsSentAndItsStatusRead()
        {
            // The first argument, 11, arrives as the command number and the third, 2, as
            // Parameter2.
            Solmera65kCommandResult result = this.device.Send65kCommand(11, 1, 2, QueuePriority.High, 30000, 0, 1, 0);

            Assert.Equal(Solmera65kCommandStatus.Success, result.Status);
            Received65kCommand sent = this.simulated.Received65kCommands[0];
            Assert.Equal(11u, sent.Command);
            Assert.Equal(2u, sent.Parameter2);
        }

        [Fact]
        public void DataServiceOfTheUipReadsRegistersAndBlockParameters()
        {
            var values = new RegistersData16();
            values.PutFloat(21.5f);
            this.simulated.SetRegisters(SimulatedRegisterType.Holding, 1302, values.Data);
            this.simulated.SetBlockParameter(1120, 0, new byte[] { 0x03, 0xFA });
            var info = new SolmeraFieldDeviceInfo(ProtocolType.Fieldbus, 0x1151, 0x5408, 1, "1D0", "1.0");
            // A generic FieldDevice with the data service in place of the Fieldbus device class,
            // sharing the test's open connection; it must return the same values as the named
            // reads above.
            var fieldDevice = new FieldDevice(this.connection, new Options()) { DataService = new SolmeraFieldbusDeviceDataService() };
            fieldDevice.ExternalDeviceLocation = TestDeviceFiles.Folder("Solmera.Dalnoren.GARTAREX.Fieldbus");
            fieldDevice.LoadDeviceInfo(info, typeof(FieldbusTests).Assembly);

            List<ReadResult> results = fieldDevice.ReadParameters(new List<string> { "AoutCtrl-HighAlarmCurrent", "MTB.LENGTH_UNITS" });

            Assert.Equal(21.5f, results[0].Value);
            Assert.Equal(1018u, results[1].Value);
        }

        [Fact]
        public void ReadOfANameTheDeviceDoesNotHaveIsNoOperation()
        {
            List<ReadResult> results = this.device.ReadParameters(new List<string> { "NoSuchParameter" });

            // An unknown name gives NoOperation on Fieldbus, while the HART device tests expect
            // NotSupported.
            Assert.Equal(ReadStatus.NoOperation, results[0].Status);
        }

        [Fact]
        public void ReadOfANameTheDeviceDoesNotHaveIsNoOperationInTheDataService()
        {
            List<ReadResult> results = this.UipDevice(new SolmeraFieldbusDeviceDataService()).ReadParameters(new List<string> { "NoSuchParameter" });

            Assert.Equal(ReadStatus.NoOperation, results[0].Status);
        }

        [Fact]
        public void ShortRawReadIsOneRequest()
        {
            // Two registers at 1100 come back as a two-byte array. If the read has not ended
            // within 30 seconds, ReadWithin returns null and ?.Length makes the assert fail
            // instead of hanging.
            Assert.Equal(2, ReadWithin(30000, () => this.device.ReadRawDeviceData(1100, 2, RegisterType.Holding, QueuePriority.Normal))?.Length);
        }

        [Fact]
        public void ShortRawReadOfTheDataServiceIsOneRequest()
        {
            FieldDevice fieldDevice = this.UipDevice(new SolmeraFieldbusDeviceDataService());

            Assert.Equal(2, ReadWithin(30000, () => fieldDevice.ReadRawDeviceData(1100, 2, RegisterType.Holding, QueuePriority.Normal))?.Length);
        }

        [Fact]
        public void RegisterWrittenByTheDataServiceRaisesDataChanged()
        {
            var service = new SolmeraFieldbusDeviceDataService();
            FieldDevice fieldDevice = this.UipDevice(service);
            var changed = new List<string>();
            // The event may be raised on another thread, so the list is locked both when it is
            // filled and when it is checked.
            service.DataChanged += (s, e) => { lock (changed) changed.AddRange(e.Notifications.Select(n => n.Name)); };

            fieldDevice.WriteParameters(new List<WriteSpecifier> { new WriteSpecifier("AoutCtrl-HighAlarmCurrent", 22.0f) });

            // The check does not wait, so DataChanged must be raised before WriteParameters
            // returns.
            lock (changed) Assert.Contains("AoutCtrl-HighAlarmCurrent", changed);
        }

        [Fact]
        public void WrittenRegisterReachesTheSubscriptions()
        {
            // The device is disposed to stop the worker of its subscriptions.
            using (this.device)
            using (var called = new ManualResetEvent(false))
            {
                // The callback only signals the event; its arguments are not checked.
                this.device.CreateSubscription(new List<string> { "AoutCtrl-HighAlarmCurrent" }, 0, SubscriptionMode.Monitor, (id, changes) => called.Set());

                this.device.WriteParameters(new List<WriteSpecifier> { new WriteSpecifier("AoutCtrl-HighAlarmCurrent", 22.0f) });

                // Gives the subscription worker up to 5 seconds to report the write.
                Assert.True(called.WaitOne(5000));
            }
        }

        [Fact]
        public void ReprogramMessageThatGetsNoAnswerIsNotAccepted()
        {
            // With the connection closed, the stop request gets no answer, so SendReprogramData
            // returns false; Dispose then disconnects a second time.
            this.connection.Disconnect();

            Assert.False(this.device.SendReprogramData(ReprogramSubfunctionCode.RequestDeviceStop));
        }

        [Fact]
        public void FieldbusUnitCodesConvertThroughTheUipUnits()
        {
            var converter = new FieldbusUnitConverter(new CommonTemperatureConverter());

            // Each assertion fixes one code: 1061 is a velocity unit, 1.0 in unit 1034 is 1000
            // liters, and 1011 has no UIP unit.
            Assert.Equal(UnitType.Velocity, converter.GetProtocolUnitType(1061));
            Assert.Equal(1000.0, converter.ConvertValueToPresentationUnit(1.0, 1034, UnitCode.Liter), 6);
            Assert.Equal(UnitCode.Unknown, converter.ConvertProtocolUnitToUipUnit(1011));
        }

        /// <summary>
        /// Builds a generic FieldDevice on the shared connection with the given data service,
        /// loaded from the same folder and with the same device ids as the constructor's device.
        /// </summary>
        private FieldDevice UipDevice(SolmeraFieldbusDeviceDataService service)
        {
            var fieldDevice = new FieldDevice(this.connection, new Options()) { DataService = service };
            fieldDevice.ExternalDeviceLocation = TestDeviceFiles.Folder("Solmera.Dalnoren.GARTAREX.Fieldbus");
            fieldDevice.LoadDeviceInfo(new SolmeraFieldDeviceInfo(ProtocolType.Fieldbus, 0x1151, 0x5408, 1, "1D0", "1.0"), typeof(FieldbusTests).Assembly);
            return fieldDevice;
        }

        // Without the underflow guard a short read builds millions of requests: stop it rather than let it eat the memory.
        private static byte[] ReadWithin(int milliseconds, Func<byte[]> read)
        {
            // Set from the reading thread through the closure; stays null when the read does not
            // end in time.
            byte[] data = null;
            var reading = new Thread(() => data = read());
            reading.Start();
            // Join waits at most the given time; on timeout the thread is aborted and null is
            // returned.
            if (!reading.Join(milliseconds))
            {
                reading.Abort();
            }

            return data;
        }
    }
}
