using System;
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
    /// <summary>
    /// Builds the fixed-length data block of one register command. The block starts with a 4-byte
    /// header: Id high byte, Id low byte, request number and operation type.
    /// </summary>
    public class FieldbusMessageDataBuilder
    {
        /// <summary>
        /// Shorter blocks are zero-padded up to this length. Longer ones are returned as they are,
        /// without truncation.
        /// </summary>
        private const uint DefaultMessageDataLength = 118;
        /// <summary>
        /// Every 655xx command writes at this one address. The command index travels in the data,
        /// not in the address.
        /// </summary>
        private const ushort Default65kCommandRegisterAddress = 65000;
        private readonly bool is65kCommand;
        private readonly uint commandNumber;
        private readonly uint parameter1;
        private readonly uint parameter2;
        private readonly ushort readRegistersStartAdress;
        private readonly ushort readRegistersRegistersCount;
        private readonly Dictionary<IRegister, WriteSpecifier> registerValues;
        private readonly IEnumerable<IRegister> registers;

        /// <summary>
        /// Built lazily by GetRegistersData and then reused, so RegistersCount and
        /// ToCommandDataBytes encode the same bytes.
        /// </summary>
        private RegistersData16 registersData;

        /// <summary>
        /// Creates builder for write registers commands.
        /// </summary>
        /// <param name="id">Command id.</param>
        /// <param name="requestNumber">Command sequent number starting from wraparound.</param>
        /// <param name="operationType">Type of register operations to make, should be WRITE.</param>
        /// <param name="registerValues">Registers and values about to be set.</param>
        public FieldbusMessageDataBuilder(
            ushort id,
            byte requestNumber,
            RegisterCommandType operationType,
            Dictionary<IRegister, WriteSpecifier> registerValues)
            : this(id, requestNumber, operationType)
        {
            if (operationType != RegisterCommandType.WriteHoldingRegisters)
            {
                throw new ArgumentException("Operation type must be set among WRITE operations", "operationType");
            }

            this.registerValues = registerValues ?? throw new ArgumentNullException("registerValues");
        }

        /// <summary>
        /// Creates builder for read registers commands.
        /// </summary>
        /// <param name="id">Command id.</param>
        /// <param name="requestNumber">Command sequent number starting from wraparound.</param>
        /// <param name="operationType">Type of register operations to make, should be READ.</param>
        /// <param name="registers">Registers to get values from.</param>
        public FieldbusMessageDataBuilder(
            ushort id,
            byte requestNumber,
            RegisterCommandType operationType,
            IEnumerable<IRegister> registers)
            : this(id, requestNumber, operationType)
        {
            if (operationType != RegisterCommandType.ReadHoldingRegisters
                && operationType != RegisterCommandType.ReadInputRegisters)
            {
                throw new ArgumentException("Operation type must be set among READ operations", "operationType");
            }

            this.registers = registers ?? throw new ArgumentNullException("registers");
        }

        /// <summary>
        /// Creates builder for 655xx command.
        /// </summary>
        /// <param name="id">Command id.</param>
        /// <param name="requestNumber">Command sequent number starting from wraparound.</param>
        /// <param name="operationType">Type of register operations to make, should be WRITE.</param>
        /// <param name="commandNumber">655xx index number (0 => 65500, 1 => 65501 etc).</param>
        /// <param name="param1">Param1 to send to 655xx command.</param>
        /// <param name="param2">Param2 to send to 655xx command.</param>
        public FieldbusMessageDataBuilder(
            ushort id,
            byte requestNumber,
            RegisterCommandType operationType,
            uint commandNumber,
            uint param1,
            uint param2)
            : this(id, requestNumber, operationType)
        {
            if (operationType != RegisterCommandType.WriteHoldingRegisters)
            {
                throw new ArgumentException(
                    string.Format("Operation type must be set to {0} for 65k commands", RegisterCommandType.WriteHoldingRegisters),
                    "operationType");
            }

            // This flag takes precedence over operation type in both ToCommandDataBytes and
            // GetRegistersData.
            is65kCommand = true;
            this.commandNumber = commandNumber;
            parameter1 = param1;
            parameter2 = param2;
        }

        /// <summary>
        /// Creates builder for READ command.
        /// </summary>
        /// <param name="id">Command id.</param>
        /// <param name="requestNumber">Command sequent number starting from wraparound.</param>
        /// <param name="operationType">Type of register operations to make, should be READ.</param>
        /// <param name="startAdress">Start address of the registers group to read.</param>
        /// <param name="registersCount">Used registers count.</param>
        public FieldbusMessageDataBuilder(ushort id, byte requestNumber, RegisterCommandType operationType, ushort startAdress, ushort registersCount)
            : this(id, requestNumber, operationType)
        {
            if (operationType != RegisterCommandType.ReadHoldingRegisters
                && operationType != RegisterCommandType.ReadInputRegisters)
            {
                throw new ArgumentException("Operation type must be set among READ operations", "operationType");
            }

            // Used only when no registers collection was given, i.e. when this constructor was
            // used.
            readRegistersStartAdress = startAdress;
            readRegistersRegistersCount = registersCount;
        }

        /// <summary>
        /// Leaves registers and registerValues null. Later code tells the constructors apart by
        /// those nulls and by is65kCommand.
        /// </summary>
        private FieldbusMessageDataBuilder(ushort id, byte requestNumber, RegisterCommandType operationType)
        {
            Id = id;
            RequestNumber = requestNumber;
            OperationType = operationType;
        }

        /// <summary>
        /// Gets command id.
        /// </summary>
        public ushort Id { get; }

        /// <summary>
        /// Gets command sequent number starting from wraparound.
        /// </summary>
        public byte RequestNumber { get; }

        /// <summary>
        /// Gets operation type being made in command.
        /// </summary>
        public RegisterCommandType OperationType { get; }

        /// <summary>
        /// Gets used registers count in current request.
        /// </summary>
        public ushort RegistersCount
        {
            get
            {
                if (OperationType == RegisterCommandType.ReadHoldingRegisters
                    || OperationType == RegisterCommandType.ReadInputRegisters)
                {
                    if (registers != null && registers.Any())
                    {
                        // The count spans from the lowest address to the end of the
                        // highest-addressed register, with Size halved into 16-bit registers. Gaps
                        // are included: registers at 100 and 110 with Size 4 give (110 - 100) + 2
                        // = 12.
                        var firstReg = registers.OrderBy(reg => reg.RegisterInfo.Address).First();
                        var lastReg = registers.OrderBy(reg => reg.RegisterInfo.Address).Last();
                        // The ushort cast keeps only the low 16 bits of the span.
                        return (ushort)((lastReg.RegisterInfo.Address - firstReg.RegisterInfo.Address) + (lastReg.Info.Size / 2));
                    }

                    // When the registers collection is empty or absent, the explicit count is
                    // used. That count is 0 unless the address/count constructor was used.
                    return readRegistersRegistersCount;
                }
                else if (is65kCommand || (registerValues != null && registerValues.Any()))
                {
                    // Write counts come from the encoded values, so reading this property builds
                    // the cached data.
                    return GetRegistersData().RegistersCount;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Creates data for doing reprogramming operations.
        /// </summary>
        /// <param name="sessionId">Session id.</param>
        /// <param name="requestNumber">Request number.</param>
        /// <param name="subfunctionCode">Reprogramming subfunction code.</param>
        /// <param name="data">Data used depending on subfunction type.</param>
        /// <returns><see cref="IMessageDataRequest"/></returns>
        public static IMessageDataRequest CreateReprogramRequest(ushort sessionId, byte requestNumber, ReprogramSubfunctionCode subfunctionCode, byte[] data = null)
        {
            // Only PacketWrite carries a payload. For any other code, data is ignored and may be
            // null.
            if (subfunctionCode != ReprogramSubfunctionCode.PacketWrite)
            {
                return new MessageDataReprogramRequest(sessionId, requestNumber, subfunctionCode);
            }

            // A null data here throws ArgumentNullException from the request constructor.
            return new MessageDataReprogramRequest(sessionId, requestNumber, subfunctionCode, data);
        }

        /// <summary>
        /// Converts current entity to raw bytes representation.
        /// </summary>
        /// <returns>Array of bytes.</returns>
        public byte[] ToCommandDataBytes()
        {
            // Id is written high byte first; for example, 0x1234 gives 0x12, 0x34.
            var data = new List<byte> { (byte)(Id / 256), (byte)(Id % 256), RequestNumber, (byte)OperationType };

            if (is65kCommand)
            {
                // The address and register count follow the header as two 16-bit values. Then
                // comes a byte count and the data.
                var opTypeData = new RegistersData16();
                opTypeData.PutUInt16(Default65kCommandRegisterAddress);
                opTypeData.PutUInt16(RegistersCount);

                data.AddRange(opTypeData.Data);
                // The byte cast keeps only the low 8 bits, so more than 127 registers would wrap
                // the byte count.
                data.Add((byte)(RegistersCount * 2));
                data.AddRange(GetRegistersData().Data);
            }
            else if (OperationType == RegisterCommandType.ReadHoldingRegisters
                || OperationType == RegisterCommandType.ReadInputRegisters)
            {
                var opTypeData = new RegistersData16();

                if (registers != null)
                {
                    // The start address is the lowest address, matching the base RegistersCount
                    // measures from.
                    var firstReg = registers.Min(r => r.RegisterInfo.Address);
                    opTypeData.PutUInt16(firstReg);
                    opTypeData.PutUInt16(RegistersCount);
                }
                else
                {
                    opTypeData.PutUInt16(readRegistersStartAdress);
                    opTypeData.PutUInt16(RegistersCount);
                }

                data.AddRange(opTypeData.Data);
            }
            else if (OperationType == RegisterCommandType.WriteHoldingRegisters)
            {
                var opTypeData = new RegistersData16();
                // Values are encoded in address order in GetRegistersData, so the data starts at
                // this address.
                var firstReg = registerValues.Min(r => r.Key.RegisterInfo.Address);
                opTypeData.PutUInt16(firstReg);
                opTypeData.PutUInt16(RegistersCount);

                data.AddRange(opTypeData.Data);
                data.Add((byte)(RegistersCount * 2));
                data.AddRange(GetRegistersData().Data);
            }

            // Every block leaves here at least DefaultMessageDataLength bytes long.
            while (data.Count < DefaultMessageDataLength)
            {
                data.Add(0);
            }

            return data.ToArray();
        }

        /// <summary>
        /// Get command data of registers to work with depending on operation type.
        /// </summary>
        /// <returns>Registers data array.</returns>
        private RegistersData16 GetRegistersData()
        {
            // All inputs are readonly, so the cached data never goes stale.
            if (registersData != null)
            {
                return registersData;
            }

            if (is65kCommand)
            {
                registersData = new RegistersData16();
                // Order is command index, then param1, then param2, each as 32 bits.
                registersData.PutUInt32(commandNumber);
                registersData.PutUInt32(parameter1);
                registersData.PutUInt32(parameter2);

                return registersData;
            }

            registersData = new RegistersData16();

            // Sorting by address keeps the value order in step with the start address written in
            // the header.
            foreach (var pair in registerValues.OrderBy(kv => kv.Key.RegisterInfo.Address))
            {
                var register = pair.Key;
                var value = pair.Value;

                // Parameter types without a case add no bytes for that register.
                switch (register.Info.ParameterType)
                {
                    case ParameterType.Float:
                        registersData.PutFloat(Convert.ToSingle(value.Value));
                        break;

                    case ParameterType.Int32:
                    case ParameterType.uint32:
                    case ParameterType.BitField16:
                        registersData.PutUInt32(Convert.ToUInt32(value.Value));
                        break;

                    case ParameterType.Date:
                        registersData.PutDate(Convert.ToDateTime(value.Value));
                        break;

                    case ParameterType.PackedAsciiString:
                        // The register's Size is passed as the field length for the string.
                        registersData.PutPackedAscii(Convert.ToString(value.Value), (int)register.Info.Size);
                        break;

                    case ParameterType.AsciiString:
                        registersData.PutAscii(Convert.ToString(value.Value), (int)register.Info.Size);
                        break;

                    case ParameterType.ReverseAscii:
                        registersData.PutReverseAscii(Convert.ToString(value.Value), (int)register.Info.Size);
                        break;
                }
            }

            return registersData;
        }
    }
}
