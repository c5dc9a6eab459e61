// Simulated HART device of the stand-in FDI host, for tests and the example host (not the vendor's code).
//
// It answers the HART commands that the HART data services (HartDeviceDataService, SolmeraHartDeviceDataService)
// send. Every reply starts with [response code][device status]: SolmeraHartDeviceDataService reads replies as
// "[Response Code] [Device Status] [data bytes ...]" (ParseReadHartDataResponse, ParseWriteHartDataResponse).
// Numbers are big-endian (HART). Registers are 32 bits wide; register n+1 has the address of register n plus 2
// (RegistersData32 and the "Offset + i * 2" look-ups of ParseReadHartDataResponse).
//
// 0   identity. Request: none. Reply data (HART 7): 254, expanded device type (2), preambles, universal rev,
//     device rev, software rev, hardware rev << 3, flags, device id (3), preambles, max device variables,
//     configuration change counter (2), extended status, manufacturer id (2), distributor (2), profile.
//     HART 6 ends after the extended status (17 bytes), HART 5 after the device id (12 bytes); both carry
//     manufacturer id and device type as one byte each in bytes 1 and 2.
// 210 read input registers, 211 read holding registers (numbers: the SolmeraHartDeviceDataService constructor).
//     Request: start address (2), register count (2) (HartCommandData.PutValue in BeginReadRawDeviceData and
//     PrepareReadRegistersRequest; read back with GetUInt16(0)/GetUInt16(2) when the read failed).
//     Reply: RC, DS, start address (2), count (2), count x 4 value bytes: the RegistersData32 block that
//     ParseReadHartDataResponse parses (Data[2..]; it must be exactly 4 + 4 x count long) and that the raw read
//     (ReadRawDeviceDataCallback) takes from byte 6 on.
// 212 write holding registers. Request: RegistersData32.GetDataBytes() = start (2), count (2), count x 4 value
//     bytes (PrepareWriteRegistersRequest). Reply as for a read, echoing the stored registers (parsed back by
//     ParseWriteHartDataResponse).
//     Refused with RC 2 (out of range) or RC 7 (read-only register, software options register); nothing is
//     stored then, and ParseWriteHartDataResponse marks the written parameters as failed.
// 65k commands: a 212 write of 3 registers at 65000: command, parameter 1, parameter 2 (BeginSend65kCommand).
//     The reply needs at least 2 bytes; a response code other than 0 is a failed command (Send65kCommandCallback).
//     Afterwards Send65kCommand may read "CM_HregCmdInfo-CmdStatus" / "-CmdDetailedStatus"; these are
//     ordinary registers here, at the addresses the device description gives them. The log commands 1200 to 1203
//     fill raw holding register areas from the device's Logs (SimulatedDeviceLogs).
// Any other command: RC 64 (command not implemented).

using System;
using System.Collections.Generic;

namespace Fdi.Host
{
    /// <summary>
    /// A simulated Solmera HART device: identity, input and holding registers, 65k commands.
    /// Registers that were never set read 0. The paid software options read 0 until <see cref="SetPurchasedOptions"/>
    /// is called.
    /// </summary>
    public class SimulatedHartDevice : SimulatedSolmeraDevice
    {
        /// <summary>
        /// HART command 0: read unique identifier.
        /// </summary>
        public const ushort IdentityCommand = 0;

        /// <summary>
        /// Solmera command: read input registers.
        /// </summary>
        public const ushort ReadInputRegistersCommand = 210;

        /// <summary>
        /// Solmera command: read holding registers.
        /// </summary>
        public const ushort ReadHoldingRegistersCommand = 211;

        /// <summary>
        /// Solmera command: write holding registers.
        /// </summary>
        public const ushort WriteHoldingRegistersCommand = 212;

        /// <summary>
        /// Holding register address of a 65k command (command number; parameters at +2 and +4).
        /// </summary>
        public const ushort Solmera65kCommandAddress = 65000;

        /// <summary>
        /// HART response code: success.
        /// </summary>
        public const byte ResponseCodeSuccess = 0;

        /// <summary>
        /// HART response code: invalid selection (register out of range).
        /// </summary>
        public const byte ResponseCodeInvalidSelection = 2;

        /// <summary>
        /// HART response code: too few data bytes received.
        /// </summary>
        public const byte ResponseCodeTooFewDataBytes = 5;

        /// <summary>
        /// HART response code: in write protect mode (read-only register).
        /// </summary>
        public const byte ResponseCodeWriteProtected = 7;

        /// <summary>
        /// HART response code: command not implemented.
        /// </summary>
        public const byte ResponseCodeCommandNotImplemented = 64;

        private readonly Dictionary<ushort, uint> inputRegisters = new Dictionary<ushort, uint>();
        private readonly Dictionary<ushort, uint> holdingRegisters = new Dictionary<ushort, uint>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulatedHartDevice"/> class without a software options register.
        /// </summary>
        public SimulatedHartDevice()
        {
            this.Identity = new HartIdentity();
            this.InputRegisterLimit = 0x10000;
            this.HoldingRegisterLimit = 0x10000;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulatedHartDevice"/> class.
        /// </summary>
        /// <param name="optionsRegisterType">Register space of the software options ("DeviceInfo-SwFuncActive").</param>
        /// <param name="optionsRegisterAddress">Address of the software options register. It reads as the purchased
        /// options (0 until <see cref="SetPurchasedOptions"/>), cannot be written over HART and cannot be set with
        /// <see cref="SetRegister(SimulatedRegisterType, ushort, uint)"/>.</param>
        public SimulatedHartDevice(SimulatedRegisterType optionsRegisterType, ushort optionsRegisterAddress)
            : base(optionsRegisterType, optionsRegisterAddress)
        {
            this.Identity = new HartIdentity();
            this.InputRegisterLimit = 0x10000;
            this.HoldingRegisterLimit = 0x10000;
        }

        /// <summary>
        /// Gets the identity reported by command 0; set its properties.
        /// </summary>
        public HartIdentity Identity { get; }

        /// <summary>
        /// Gets or sets the device status byte sent in every reply (0 by default).
        /// </summary>
        public byte DeviceStatus { get; set; }

        /// <summary>
        /// Gets or sets the first input register address that is out of range (0x10000 by default: none).
        /// </summary>
        public int InputRegisterLimit { get; set; }

        /// <summary>
        /// Gets or sets the first holding register address that is out of range (0x10000 by default: none).
        /// The 65k command registers 65000 to 65004 are always in range.
        /// </summary>
        public int HoldingRegisterLimit { get; set; }

        /// <summary>
        /// Sets a 32-bit register (unsigned integer, enumeration, bit set).
        /// </summary>
        /// <param name="type">Register space.</param>
        /// <param name="address">Register address.</param>
        /// <param name="value">The value.</param>
        public void SetRegister(SimulatedRegisterType type, ushort address, uint value)
        {
            lock (this.SyncRoot)
            {
                this.CheckNotOptionsRegister(type, address);
                this.Registers(type)[address] = value;
            }
        }

        /// <summary>
        /// Sets a 32-bit register to a float (IEEE 754 single).
        /// </summary>
        /// <param name="type">Register space.</param>
        /// <param name="address">Register address.</param>
        /// <param name="value">The value.</param>
        public void SetRegister(SimulatedRegisterType type, ushort address, float value)
        {
            this.SetRegister(type, address, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));
        }

        /// <summary>
        /// Sets consecutive registers from a block in the layout of RegistersData32.GetDataBytes(): start address (2 bytes),
        /// count (2 bytes), count x 4 value bytes, big-endian. Any parameter value type (text, date, ...) can be encoded with
        /// RegistersData32 of Solmera.Dalnoren.Framework.
        /// </summary>
        /// <param name="type">Register space.</param>
        /// <param name="registersData">The register block.</param>
        public void SetRegisters(SimulatedRegisterType type, byte[] registersData)
        {
            if (registersData == null)
            {
                throw new ArgumentNullException(nameof(registersData));
            }

            ushort start = ReadUInt16(registersData, 0);
            ushort count = ReadUInt16(registersData, 2);
            if (registersData.Length != 4 + (count * 4))
            {
                throw new ArgumentException("The block must hold 4 + 4 x count bytes.", nameof(registersData));
            }

            lock (this.SyncRoot)
            {
                for (int i = 0; i < count; i++)
                {
                    this.CheckNotOptionsRegister(type, (ushort)(start + (i * 2)));
                }

                for (int i = 0; i < count; i++)
                {
                    this.Registers(type)[(ushort)(start + (i * 2))] = ReadUInt32(registersData, 4 + (i * 4));
                }
            }
        }

        /// <summary>
        /// Gets the value of a 32-bit register as the device reports it.
        /// </summary>
        /// <param name="type">Register space.</param>
        /// <param name="address">Register address.</param>
        /// <returns>The value (0 if never set).</returns>
        public uint GetRegister(SimulatedRegisterType type, ushort address)
        {
            lock (this.SyncRoot)
            {
                return this.ReadValue(type, address);
            }
        }

        /// <summary>
        /// Answers one HART command.
        /// </summary>
        /// <param name="command">The command number.</param>
        /// <param name="request">The request data bytes.</param>
        /// <returns>The reply: response code, device status, data.</returns>
        public virtual byte[] ProcessCommand(ushort command, byte[] request)
        {
            request = request ?? new byte[0];

            lock (this.SyncRoot)
            {
                switch (command)
                {
                    case IdentityCommand:
                        return this.ReadIdentity();
                    case ReadInputRegistersCommand:
                        return this.ReadRegisters(SimulatedRegisterType.Input, request);
                    case ReadHoldingRegistersCommand:
                        return this.ReadRegisters(SimulatedRegisterType.Holding, request);
                    case WriteHoldingRegistersCommand:
                        return this.WriteRegisters(request);
                    default:
                        return this.CommandNotImplementedReply();
                }
            }
        }

        /// <summary>
        /// Gets the reply to a command the device does not know.
        /// </summary>
        /// <returns>Response code <see cref="ResponseCodeCommandNotImplemented"/> and the device status.</returns>
        public byte[] CommandNotImplementedReply()
        {
            return this.ErrorReply(ResponseCodeCommandNotImplemented);
        }

        /// <summary>
        /// Called (under the device lock) when a 65k command has been written. Override to simulate its effect,
        /// e.g. set the command status registers.
        /// </summary>
        /// <param name="command">The received command.</param>
        /// <returns>The HART response code of the write (0: accepted).</returns>
        protected virtual byte On65kCommand(Received65kCommand command)
        {
            return ResponseCodeSuccess;
        }

        /// <summary>
        /// Writes bytes into holding registers as a raw read gives them back: an even address is the low half of
        /// its 32-bit register, an odd one the high half.
        /// </summary>
        /// <param name="address">The address of the first word.</param>
        /// <param name="data">The bytes (an even count).</param>
        protected override void WriteRawData(int address, byte[] data)
        {
            for (int i = 0; i < data.Length / 2; i++)
            {
                int word = address + i;
                ushort key = (ushort)(word & ~1);
                uint value = data[i * 2] | ((uint)data[(i * 2) + 1] << 8);
                uint old;
                this.holdingRegisters.TryGetValue(key, out old);
                this.holdingRegisters[key] = (word & 1) == 0 ? (old & 0xFFFF0000u) | value : (old & 0xFFFFu) | (value << 16);
            }
        }

        private static ushort ReadUInt16(byte[] data, int index)
        {
            return (ushort)((data[index] << 8) | data[index + 1]);
        }

        private static uint ReadUInt32(byte[] data, int index)
        {
            return ((uint)data[index] << 24) | ((uint)data[index + 1] << 16) | ((uint)data[index + 2] << 8) | data[index + 3];
        }

        private static void WriteUInt16(byte[] data, int index, ushort value)
        {
            data[index] = (byte)(value >> 8);
            data[index + 1] = (byte)value;
        }

        private static void WriteUInt32(byte[] data, int index, uint value)
        {
            data[index] = (byte)(value >> 24);
            data[index + 1] = (byte)(value >> 16);
            data[index + 2] = (byte)(value >> 8);
            data[index + 3] = (byte)value;
        }

        private byte[] ErrorReply(byte responseCode)
        {
            return new[] { responseCode, this.DeviceStatus };
        }

        private byte[] ReadIdentity()
        {
            HartIdentity identity = this.Identity;
            var reply = new byte[2 + 22];
            reply[0] = ResponseCodeSuccess;
            reply[1] = this.DeviceStatus;
            reply[2] = 254;
            WriteUInt16(reply, 3, identity.DeviceType);
            reply[5] = 5;
            reply[6] = identity.UniversalRevision;
            reply[7] = identity.DeviceRevision;
            reply[8] = identity.SoftwareRevision;
            reply[9] = (byte)(identity.HardwareRevision << 3);
            reply[10] = 0;
            reply[11] = (byte)(identity.DeviceId >> 16);
            reply[12] = (byte)(identity.DeviceId >> 8);
            reply[13] = (byte)identity.DeviceId;
            reply[14] = 5;
            reply[15] = 4;
            WriteUInt16(reply, 16, identity.ConfigurationChangeCounter);
            reply[18] = 0;
            WriteUInt16(reply, 19, identity.ManufacturerId);
            WriteUInt16(reply, 21, identity.ManufacturerId);
            reply[23] = 1;

            if (identity.UniversalRevision < 7)
            {
                reply[3] = (byte)identity.ManufacturerId;
                reply[4] = (byte)identity.DeviceType;
                Array.Resize(ref reply, identity.UniversalRevision == 6 ? 2 + 17 : 2 + 12);
            }

            return reply;
        }

        private byte[] ReadRegisters(SimulatedRegisterType type, byte[] request)
        {
            if (request.Length < 4)
            {
                return this.ErrorReply(ResponseCodeTooFewDataBytes);
            }

            ushort start = ReadUInt16(request, 0);
            ushort count = ReadUInt16(request, 2);

            var reply = new byte[2 + 4 + (count * 4)];
            reply[0] = ResponseCodeSuccess;
            reply[1] = this.DeviceStatus;
            WriteUInt16(reply, 2, start);
            WriteUInt16(reply, 4, count);

            for (int i = 0; i < count; i++)
            {
                int address = start + (i * 2);
                if (!this.IsInRange(type, address))
                {
                    return this.ErrorReply(ResponseCodeInvalidSelection);
                }

                WriteUInt32(reply, 6 + (i * 4), this.ReadValue(type, (ushort)address));
            }

            return reply;
        }

        private byte[] WriteRegisters(byte[] request)
        {
            if (request.Length < 4)
            {
                return this.ErrorReply(ResponseCodeTooFewDataBytes);
            }

            ushort start = ReadUInt16(request, 0);
            ushort count = ReadUInt16(request, 2);
            if (request.Length < 4 + (count * 4))
            {
                return this.ErrorReply(ResponseCodeTooFewDataBytes);
            }

            for (int i = 0; i < count; i++)
            {
                int address = start + (i * 2);
                if (!this.IsInRange(SimulatedRegisterType.Holding, address))
                {
                    return this.ErrorReply(ResponseCodeInvalidSelection);
                }

                if (this.IsReadOnly(address) || this.IsOptionsRegister(SimulatedRegisterType.Holding, (ushort)address))
                {
                    return this.ErrorReply(ResponseCodeWriteProtected);
                }
            }

            for (int i = 0; i < count; i++)
            {
                this.holdingRegisters[(ushort)(start + (i * 2))] = ReadUInt32(request, 4 + (i * 4));
            }

            if (start == Solmera65kCommandAddress && count > 0)
            {
                var command = new Received65kCommand(
                    ReadUInt32(request, 4),
                    count > 1 ? ReadUInt32(request, 8) : 0,
                    count > 2 ? ReadUInt32(request, 12) : 0);
                this.Add65kCommand(command);

                byte responseCode = this.On65kCommand(command);
                if (responseCode != ResponseCodeSuccess)
                {
                    return this.ErrorReply(responseCode);
                }
            }

            return this.ReadRegisters(SimulatedRegisterType.Holding, new[] { request[0], request[1], request[2], request[3] });
        }

        private bool IsInRange(SimulatedRegisterType type, int address)
        {
            if (address > ushort.MaxValue)
            {
                return false;
            }

            if (type == SimulatedRegisterType.Input)
            {
                return address < this.InputRegisterLimit;
            }

            return address < this.HoldingRegisterLimit
                   || (address >= Solmera65kCommandAddress && address <= Solmera65kCommandAddress + 4);
        }

        private uint ReadValue(SimulatedRegisterType type, ushort address)
        {
            if (this.IsOptionsRegister(type, address))
            {
                return this.PurchasedOptions;
            }

            uint value;
            this.Registers(type).TryGetValue(address, out value);
            return value;
        }

        private bool IsOptionsRegister(SimulatedRegisterType type, ushort address)
        {
            return this.HasOptionsRegister && this.OptionsRegisterType == type && this.OptionsRegisterAddress == address;
        }

        private void CheckNotOptionsRegister(SimulatedRegisterType type, ushort address)
        {
            if (this.IsOptionsRegister(type, address))
            {
                throw new InvalidOperationException("The software options register is set with SetPurchasedOptions only.");
            }
        }

        private Dictionary<ushort, uint> Registers(SimulatedRegisterType type)
        {
            return type == SimulatedRegisterType.Input ? this.inputRegisters : this.holdingRegisters;
        }
    }
}
