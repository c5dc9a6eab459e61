// Simulated Foundation Fieldbus device of the stand-in FDI host, for tests and the example host (not the vendor's code).
//
// It answers the object dictionary reads and writes that the Fieldbus classes send (FieldbusFieldDevice,
// SolmeraFieldbusFieldDevice, SolmeraFieldbusDeviceDataService):
// - block parameters (MODE_BLK, units, ...): raw bytes per index and sub-index as the device description gives them
//   (BlockParameters of the device XML). A write to the TARGET (sub-index 1) of a mode block sets its ACTUAL
//   (sub-index 2) too: the block goes to the target mode at once.
// - index 1152: the message data session id (2 bytes, big-endian; read by GetMessageDataSessionId).
// - indexes 1153 to 1155: Solmera message data blocks of 118 bytes. A write is a request (FieldbusMessageDataBuilder,
//   MessageDataReprogramRequest): id (2), request number, register command, then for 0x03/0x04 (read holding/input)
//   start (2) and count (2); for 0x10 (write holding) start (2), count (2), byte count, values; for 0x0D (reprogram)
//   length, subfunction, data. The following read of the block returns the reply (FieldbusMessageDataParser): the first
//   4 bytes of the request, then for a read the byte count and the values, for a write start (2) and count (2), for a
//   reprogram length and subfunction; zero padded to 118 bytes. A refused request answers the command byte with 0x80
//   set and an exception code, which the parser takes as an error.
// Registers are 16 bits wide, sent big-endian; a 32-bit value takes two registers in the layout of RegistersData16
// (low word first). A write of 6 registers at 65000 is a 65k command: command, parameter 1, parameter 2. The log
// commands 1200 to 1203 fill raw holding register areas from the device's Logs (SimulatedDeviceLogs).
// A failed object dictionary access answers with an error class (FMS style: 6, access) and an additional code.

using System;
using System.Collections.Generic;

namespace Fdi.Host
{
    /// <summary>
    /// A simulated Solmera Foundation Fieldbus device: block parameters, message data registers, 65k commands.
    /// Registers that were never set read 0. The paid software options read 0 until <see cref="SetPurchasedOptions"/>
    /// is called.
    /// </summary>
    public class SimulatedFieldbusDevice : SimulatedSolmeraDevice
    {
        /// <summary>
        /// Object dictionary index of the message data session id.
        /// </summary>
        public const uint SessionIdIndex = 1152;

        /// <summary>
        /// Length of a message data block.
        /// </summary>
        public const int MessageDataLength = 118;

        /// <summary>
        /// Error class of a failed object dictionary access.
        /// </summary>
        public const ushort ErrorClassAccess = 6;

        /// <summary>
        /// Additional code: the object does not exist.
        /// </summary>
        public const short AdditionalCodeObjectNonExistent = 6;

        /// <summary>
        /// Additional code: the data does not fit the object.
        /// </summary>
        public const short AdditionalCodeTypeConflict = 7;

        /// <summary>
        /// Exception code of a message data reply: unknown register command.
        /// </summary>
        public const byte ExceptionIllegalFunction = 1;

        /// <summary>
        /// Exception code of a message data reply: read-only register, software options register, or too many registers.
        /// </summary>
        public const byte ExceptionIllegalDataAddress = 2;

        private const uint FirstMessageDataIndex = 1153;
        private const uint LastMessageDataIndex = 1155;
        private const byte ReadHoldingRegisters = 0x03;
        private const byte ReadInputRegisters = 0x04;
        private const byte Reprogram = 0x0D;
        private const byte WriteHoldingRegisters = 0x10;
        private const byte ExceptionFlag = 0x80;
        private const ushort Solmera65kCommandAddress = 65000;

        private readonly Dictionary<ushort, ushort> inputRegisters = new Dictionary<ushort, ushort>();
        private readonly Dictionary<ushort, ushort> holdingRegisters = new Dictionary<ushort, ushort>();
        private readonly Dictionary<Tuple<uint, uint>, byte[]> blockParameters = new Dictionary<Tuple<uint, uint>, byte[]>();
        private readonly HashSet<uint> modeBlocks = new HashSet<uint>();
        private readonly Dictionary<uint, byte[]> messageReplies = new Dictionary<uint, byte[]>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulatedFieldbusDevice"/> class without a software options register.
        /// </summary>
        public SimulatedFieldbusDevice()
        {
            this.SessionId = 0x2A01;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulatedFieldbusDevice"/> class.
        /// </summary>
        /// <param name="optionsRegisterType">Register space of the software options ("DeviceInfo-SwFuncActive").</param>
        /// <param name="optionsRegisterAddress">Address of the software options register (two 16-bit registers). It reads
        /// as the purchased options (0 until <see cref="SetPurchasedOptions"/>) and cannot be written.</param>
        public SimulatedFieldbusDevice(SimulatedRegisterType optionsRegisterType, ushort optionsRegisterAddress)
            : base(optionsRegisterType, optionsRegisterAddress)
        {
            this.SessionId = 0x2A01;
        }

        /// <summary>
        /// Gets or sets the message data session id read at <see cref="SessionIdIndex"/>.
        /// </summary>
        public ushort SessionId { get; set; }

        /// <summary>
        /// Sets consecutive 16-bit registers from big-endian words, e.g. the Data of a RegistersData16 of
        /// Solmera.Dalnoren.Framework.
        /// </summary>
        /// <param name="type">Register space.</param>
        /// <param name="start">Address of the first register.</param>
        /// <param name="words">Two bytes per register.</param>
        public void SetRegisters(SimulatedRegisterType type, ushort start, byte[] words)
        {
            lock (this.SyncRoot)
            {
                for (int i = 0; i < words.Length / 2; i++)
                {
                    if (this.IsOptionsRegister(type, start + i))
                    {
                        throw new InvalidOperationException("The software options register is set with SetPurchasedOptions only.");
                    }

                    this.Registers(type)[(ushort)(start + i)] = (ushort)((words[i * 2] << 8) | words[(i * 2) + 1]);
                }
            }
        }

        /// <summary>
        /// Gets consecutive 16-bit registers as big-endian words.
        /// </summary>
        /// <param name="type">Register space.</param>
        /// <param name="start">Address of the first register.</param>
        /// <param name="count">Number of registers.</param>
        /// <returns>Two bytes per register.</returns>
        public byte[] GetRegisters(SimulatedRegisterType type, ushort start, int count)
        {
            lock (this.SyncRoot)
            {
                var words = new byte[count * 2];
                for (int i = 0; i < count; i++)
                {
                    ushort value = this.ReadRegister(type, start + i);
                    words[i * 2] = (byte)(value >> 8);
                    words[(i * 2) + 1] = (byte)value;
                }

                return words;
            }
        }

        /// <summary>
        /// Sets the raw value of a block parameter; only parameters that were set can be read and written.
        /// </summary>
        /// <param name="index">Object dictionary index.</param>
        /// <param name="subIndex">Object dictionary sub-index.</param>
        /// <param name="value">The value bytes as the device sends them.</param>
        public void SetBlockParameter(uint index, uint subIndex, byte[] value)
        {
            lock (this.SyncRoot)
            {
                this.blockParameters[Tuple.Create(index, subIndex)] = (byte[])value.Clone();
            }
        }

        /// <summary>
        /// Gets the raw value of a block parameter.
        /// </summary>
        /// <param name="index">Object dictionary index.</param>
        /// <param name="subIndex">Object dictionary sub-index.</param>
        /// <returns>The value bytes, or null if the parameter was never set.</returns>
        public byte[] GetBlockParameter(uint index, uint subIndex)
        {
            lock (this.SyncRoot)
            {
                byte[] value;
                return this.blockParameters.TryGetValue(Tuple.Create(index, subIndex), out value) ? (byte[])value.Clone() : null;
            }
        }

        /// <summary>
        /// Adds a mode block (MODE_BLK) at <paramref name="index"/> with the given mode as its target and actual mode.
        /// A write of the target mode sets the actual mode too.
        /// </summary>
        /// <param name="index">Object dictionary index of the MODE_BLK record.</param>
        /// <param name="mode">The mode byte as it is sent: the bit string in reversed bit order (0x10 auto (8), 0x01 out of service (128)).</param>
        public void AddModeBlock(uint index, byte mode)
        {
            lock (this.SyncRoot)
            {
                this.modeBlocks.Add(index);
                this.blockParameters[Tuple.Create(index, 1u)] = new[] { mode };
                this.blockParameters[Tuple.Create(index, 2u)] = new[] { mode };
            }
        }

        /// <summary>
        /// Answers an object dictionary read.
        /// </summary>
        /// <param name="index">Object dictionary index.</param>
        /// <param name="subIndex">Object dictionary sub-index.</param>
        /// <param name="errorClass">0, or <see cref="ErrorClassAccess"/> if the object does not exist.</param>
        /// <param name="additionalCode">The additional error code.</param>
        /// <returns>The data read.</returns>
        public virtual byte[] Read(uint index, uint subIndex, out ushort errorClass, out short additionalCode)
        {
            errorClass = 0;
            additionalCode = 0;
            lock (this.SyncRoot)
            {
                if (index == SessionIdIndex)
                {
                    return new[] { (byte)(this.SessionId >> 8), (byte)this.SessionId };
                }

                if (IsMessageData(index))
                {
                    byte[] reply;
                    return this.messageReplies.TryGetValue(index, out reply) ? reply : new byte[MessageDataLength];
                }

                byte[] value;
                if (this.blockParameters.TryGetValue(Tuple.Create(index, subIndex), out value))
                {
                    return (byte[])value.Clone();
                }
            }

            errorClass = ErrorClassAccess;
            additionalCode = AdditionalCodeObjectNonExistent;
            return new byte[0];
        }

        /// <summary>
        /// Answers an object dictionary write.
        /// </summary>
        /// <param name="index">Object dictionary index.</param>
        /// <param name="subIndex">Object dictionary sub-index.</param>
        /// <param name="data">The data written.</param>
        /// <param name="errorClass">0, or <see cref="ErrorClassAccess"/> if the object does not exist or the data does not fit.</param>
        /// <param name="additionalCode">The additional error code.</param>
        public virtual void Write(uint index, uint subIndex, byte[] data, out ushort errorClass, out short additionalCode)
        {
            errorClass = 0;
            additionalCode = 0;
            lock (this.SyncRoot)
            {
                var key = Tuple.Create(index, subIndex);
                if (IsMessageData(index) && data.Length == MessageDataLength)
                {
                    this.messageReplies[index] = this.ProcessMessage(data);
                    return;
                }

                if (this.blockParameters.ContainsKey(key) && this.blockParameters[key].Length == data.Length)
                {
                    this.blockParameters[key] = (byte[])data.Clone();
                    if (subIndex == 1 && this.modeBlocks.Contains(index))
                    {
                        this.blockParameters[Tuple.Create(index, 2u)] = (byte[])data.Clone();
                    }

                    return;
                }

                errorClass = ErrorClassAccess;
                additionalCode = this.blockParameters.ContainsKey(key) || IsMessageData(index)
                    ? AdditionalCodeTypeConflict
                    : AdditionalCodeObjectNonExistent;
            }
        }

        /// <summary>
        /// Writes bytes into holding registers as a raw read gives them back (each register little-endian).
        /// </summary>
        /// <param name="address">The first register.</param>
        /// <param name="data">The bytes (an even count).</param>
        protected override void WriteRawData(int address, byte[] data)
        {
            for (int i = 0; i < data.Length / 2; i++)
            {
                this.holdingRegisters[(ushort)(address + i)] = (ushort)(data[i * 2] | (data[(i * 2) + 1] << 8));
            }
        }

        private byte[] ProcessMessage(byte[] request)
        {
            var reply = new byte[MessageDataLength];
            Array.Copy(request, reply, 4);
            byte command = request[3];
            int start = (request[4] << 8) | request[5];
            int count = (request[6] << 8) | request[7];

            switch (command)
            {
                case ReadHoldingRegisters:
                case ReadInputRegisters:
                    if (count * 2 > MessageDataLength - 5)
                    {
                        return ExceptionReply(reply, ExceptionIllegalDataAddress);
                    }

                    reply[4] = (byte)(count * 2);
                    var type = command == ReadInputRegisters ? SimulatedRegisterType.Input : SimulatedRegisterType.Holding;
                    for (int i = 0; i < count; i++)
                    {
                        ushort value = this.ReadRegister(type, start + i);
                        reply[5 + (i * 2)] = (byte)(value >> 8);
                        reply[6 + (i * 2)] = (byte)value;
                    }

                    return reply;

                case WriteHoldingRegisters:
                    if (request[8] != count * 2 || 9 + (count * 2) > MessageDataLength)
                    {
                        return ExceptionReply(reply, ExceptionIllegalDataAddress);
                    }

                    for (int i = 0; i < count; i++)
                    {
                        if (this.IsReadOnly(start + i) || this.IsOptionsRegister(SimulatedRegisterType.Holding, start + i))
                        {
                            return ExceptionReply(reply, ExceptionIllegalDataAddress);
                        }
                    }

                    for (int i = 0; i < count; i++)
                    {
                        this.holdingRegisters[(ushort)(start + i)] = (ushort)((request[9 + (i * 2)] << 8) | request[10 + (i * 2)]);
                    }

                    if (start == Solmera65kCommandAddress)
                    {
                        this.Add65kCommand(new Received65kCommand(this.ReadUInt32(start), this.ReadUInt32(start + 2), this.ReadUInt32(start + 4)));
                    }

                    Array.Copy(request, 4, reply, 4, 4);
                    return reply;

                case Reprogram:
                    reply[4] = 1;
                    reply[5] = request[5];
                    return reply;

                default:
                    return ExceptionReply(reply, ExceptionIllegalFunction);
            }
        }

        private static bool IsMessageData(uint index)
        {
            return index >= FirstMessageDataIndex && index <= LastMessageDataIndex;
        }

        private static byte[] ExceptionReply(byte[] reply, byte exceptionCode)
        {
            reply[3] |= ExceptionFlag;
            reply[4] = exceptionCode;
            return reply;
        }

        private uint ReadUInt32(int address)
        {
            return this.ReadRegister(SimulatedRegisterType.Holding, address) | ((uint)this.ReadRegister(SimulatedRegisterType.Holding, address + 1) << 16);
        }

        private ushort ReadRegister(SimulatedRegisterType type, int address)
        {
            if (this.IsOptionsRegister(type, address))
            {
                return (ushort)(address == this.OptionsRegisterAddress ? this.PurchasedOptions : this.PurchasedOptions >> 16);
            }

            ushort value;
            this.Registers(type).TryGetValue((ushort)address, out value);
            return value;
        }

        private bool IsOptionsRegister(SimulatedRegisterType type, int address)
        {
            return this.HasOptionsRegister && this.OptionsRegisterType == type
                   && (address == this.OptionsRegisterAddress || address == this.OptionsRegisterAddress + 1);
        }

        private Dictionary<ushort, ushort> Registers(SimulatedRegisterType type)
        {
            return type == SimulatedRegisterType.Input ? this.inputRegisters : this.holdingRegisters;
        }
    }
}
