using System;
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;
using MessageData = System.Collections.Generic.IEnumerable<byte>;

namespace Solmera.Dalnoren.Fieldbus
{
    /// <summary>
    /// Represents Fieldbus <see cref="MessageData"/> parser.
    /// Any exceptions at construction time aren't thrown but aggregated in property <see cref="IsError"/>.
    /// </summary>
    public class FieldbusMessageDataParser
    {
        /// <summary>
        /// Register payload. Only the request/response constructor sets it, for read and write
        /// commands. It stays null after an error, with the single-array constructor, and for
        /// reprogram.
        /// </summary>
        private readonly byte[] request;
        private readonly byte[] response;
        private IEnumerable<IRegister> storage;

        private RegistersData16 registersData;

        /// <summary>
        /// Creates instance for operations with single write or read register request.
        /// </summary>
        /// <param name="data">
        /// Command bytes array [118] to be parsed by specs (Message Data. Data Types and Communications Management.<br/>
        /// Table 13. Message Data for Reading or Writing Holding/Input Registers).
        /// </param>
        /// <param name="isRequest">Flag representing if data is request (or response otherwise).</param>
        /// <param name="storage">Registers storage to get <see cref="IRegister"/> descriptions from.</param>
        public FieldbusMessageDataParser(byte[] data, bool isRequest, IEnumerable<IRegister> storage = null)
        {
            this.storage = storage;

            // The message is always 118 bytes. Null or any other length marks an error and leaves
            // every property at its default (Id 0, OperationType Undefined).
            if (data == null || data.Length != 118)
            {
                IsError = true;
                return;
            }

            // Bytes 0 and 1 form the id big-endian: 0x12, 0x34 gives 0x1234.
            Id = (ushort)((data[0] << 8) + data[1]);
            RequestNumber = data[2];

            // IsDefined accepts the byte because the enum's underlying type is byte. Only 0x00,
            // 0x03, 0x04, 0x0D and 0x10 pass.
            if (!Enum.IsDefined(typeof(RegisterCommandType), data[3]))
            {
                IsError = true;
                return;
            }

            var opType = (RegisterCommandType)data[3];

            // NONE is 0x00, which IsDefined accepts, so an undefined command has to be rejected
            // separately.
            if (opType == RegisterCommandType.NONE)
            {
                IsError = true;
                return;
            }

            OperationType = opType;

            // A response carries no offset or count, so both stay 0 and Registers covers nothing.
            if (isRequest)
            {
                RegistersOffset = (ushort)((data[4] << 8) + data[5]);
                RegistersCount = (ushort)((data[6] << 8) + data[7]);
            }
        }

        /// <summary>
        /// Creates instance for operations with multiple read/write or 655.. command requests/responses.
        /// </summary>
        /// <param name="request">
        /// Request command bytes array [118] to be parsed by specs (Message Data. Data Types and Communications Management.<br/>
        /// Table 13. Message Data for Reading or Writing Holding/Input Registers).
        /// </param>
        /// <param name="response">
        /// Response command bytes array [118] to be parsed by specs (Message Data. Data Types and Communications Management.<br/>
        /// Table 13. Message Data for Reading or Writing Holding/Input Registers).
        /// </param>
        /// <param name="storage">Registers storage to get <see cref="IRegister"/> descriptions from.</param>
        public FieldbusMessageDataParser(byte[] request, byte[] response, IEnumerable<IRegister> storage = null)
        {
            this.request = request;
            this.response = response;
            this.storage = storage;

            if (this.request == null || this.response == null)
            {
                IsError = true;
                return;
            }

            if (request.Length != 118 || response.Length != 118)
            {
                IsError = true;
                return;
            }

            // Id and RequestNumber are taken before the header check, so they stay set when the
            // pair is then rejected.
            Id = (ushort)((request[0] << 8) + request[1]);
            RequestNumber = request[2];

            // Id, request number and command (bytes 0 to 3) must be equal in both messages;
            // otherwise the response belongs to another request.
            if (request[0] != response[0] || request[1] != response[1]
                || request[2] != response[2] || request[3] != response[3])
            {
                IsError = true;
                return;
            }

            if (!Enum.IsDefined(typeof(RegisterCommandType), request[3]))
            {
                IsError = true;
                return;
            }

            var opType = (RegisterCommandType)request[3];

            if (opType == RegisterCommandType.NONE)
            {
                IsError = true;
                return;
            }

            OperationType = opType;
            RegistersOffset = (ushort)((request[4] << 8) + request[5]);
            RegistersCount = (ushort)((request[6] << 8) + request[7]);

            // Read replies carry a length byte at 4 and data from byte 5. Write requests carry it
            // at 8, with data from byte 9. Reprogram gets no payload.
            if (OperationType == RegisterCommandType.ReadHoldingRegisters || OperationType == RegisterCommandType.ReadInputRegisters)
            {
                var dataLength = this.response[4];
                registersData = new RegistersData16(response.SubArray(5, dataLength));
            }
            else if (OperationType == RegisterCommandType.WriteHoldingRegisters)
            {
                var dataLength = this.request[8];
                registersData = new RegistersData16(request.SubArray(9, dataLength));
            }
        }

        /// <summary>
        /// Gets registers offset of current command.
        /// </summary>
        public ushort RegistersOffset { get; }

        /// <summary>
        /// Gets registers count of current command.
        /// </summary>
        public ushort RegistersCount { get; }

        /// <summary>
        /// Gets command id.
        /// </summary>
        public ushort Id { get; }

        /// <summary>
        /// Gets command sequent number starting from wraparound.
        /// </summary>
        public byte RequestNumber { get; }

        /// <summary>
        /// Detects the command parser is broken.
        /// </summary>
        /// <returns>If true the parser is broken and command parameters aren't fully determined.</returns>
        public bool IsError { get; }

        /// <summary>
        /// Gets operation type being made in command.
        /// </summary>
        public RegisterCommandType OperationType { get; }

        /// <summary>
        /// Gets registers covered by current request.
        /// </summary>
        public IEnumerable<IRegister> Registers
        {
            get
            {
                // Half-open range: offset 100 and count 4 select addresses 100 to 103. The sum is
                // computed in int, so it cannot wrap.
                if (storage != null)
                {
                    return storage.Where(r => r.RegisterInfo.Address >= RegistersOffset
                                                && r.RegisterInfo.Address < RegistersOffset + RegistersCount);
                }

                // A new empty list on every call when no storage is attached.
                return new List<IRegister>();
            }
        }

        /// <summary>
        /// Gets raw registers data of current command.
        /// </summary>
        public byte[] RawData
        {
            get
            {
                if (registersData == null)
                {
                    return new byte[0];
                }

                return registersData.Data;
            }
        }

        /// <summary>
        /// Gets values for every register from command depending on operation type.
        /// </summary>
        public IEnumerable<FieldbusMessageDataEntity> Values
        {
            // Lazy iterator: storage is read when enumerated, so a storage set later with
            // SetRegistersStorage is used.
            get
            {
                if (storage == null || registersData == null)
                {
                    yield break;
                }

                // Addresses in the range with no register in storage are skipped. With duplicate
                // addresses, the first match is used.
                for (int i = RegistersOffset; i < RegistersOffset + RegistersCount; i++)
                {
                    int offset = i - RegistersOffset;
                    var register = storage.FirstOrDefault(r => r.RegisterInfo.Address == i);

                    if (register == null)
                    {
                        continue;
                    }

                    FieldbusMessageDataEntity entity = null;

                    // Any failure decoding one register, including an unsupported type, yields an
                    // error entity for that register, and the loop goes on.
                    try
                    {
                        object val = null;

                        switch (register.Info.ParameterType)
                        {
                            case ParameterType.Float:
                                val = registersData.GetFloat(offset);
                                break;

                            case ParameterType.Int32:
                            // Int32 and BitField16 are read with GetUInt32 as well.
                            case ParameterType.uint32:
                            case ParameterType.BitField16:
                                val = registersData.GetUInt32(offset);
                                break;

                            case ParameterType.Date:
                                val = registersData.GetDate(offset);
                                break;

                            case ParameterType.PackedAsciiString:
                                val = registersData.GetPackedAscii(offset, (int)register.Info.Size);
                                break;

                            case ParameterType.AsciiString:
                                val = registersData.GetAscii(offset, (int)register.Info.Size);
                                break;

                            case ParameterType.ReverseAscii:
                                val = registersData.GetReverseAscii(offset, (int)register.Info.Size);
                                break;

                            default:
                                throw new ArgumentException("Unsupported parameter type.");
                        }

                        entity = new FieldbusMessageDataEntity(register, val, false);
                    }
                    catch (Exception)
                    {
                        entity = new FieldbusMessageDataEntity(register, null, true);
                    }

                    yield return entity;
                }
            }
        }

        /// <summary>
        /// Attaches storage with registers after instance construction.
        /// </summary>
        /// <param name="storage">Registers source dictionary.</param>
        public void SetRegistersStorage(IEnumerable<IRegister> storage)
        {
            // Unlike the constructors, this refuses null.
            this.storage = storage ?? throw new ArgumentNullException("storage");
        }
    }
}
