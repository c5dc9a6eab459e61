namespace Solmera.Dalnoren.Communication.Hart
{
    /// <summary>
    /// Represents a HART command.
    /// </summary>
    public class HartCommand
    {
        /// <summary>
        /// Construct a new HART command.
        /// </summary>
        /// <param name="address">Address of the device.</param>
        /// <param name="commandNumber">Command number specified in the HART specification.</param>
        /// <param name="data">Data.</param>
        public HartCommand(IHartAddress address, ushort commandNumber, byte[] data)
        {
            // The data array is stored as given, not copied, so later changes by the caller show
            // through; Copy builds an independent array instead.
            Address = address;
            CommandNumber = commandNumber;
            Data = data;
            Status = HartStatus.Undefined;
        }

        /// <summary>
        /// Creates a HART command based on an existing command. This method copies all the data from one command to another.
        /// </summary>
        /// <param name="cmd">HART command to be copied.</param>
        public HartCommand(HartCommand cmd)
        {
            // With a null cmd every property keeps its default, so Address and Data stay null.
            if (cmd != null)
            {
                Copy(cmd);
            }
        }

        internal HartCommand(IHartAddress address, ushort commandNumber, byte[] data, HartStatus status)
        {
            Address = address;
            CommandNumber = commandNumber;
            Data = data;
            Status = status;
        }

        /// <summary>
        /// Builds a result that carries only a status, with an empty short address, command 0 and
        /// no data.
        /// </summary>
        internal HartCommand(HartStatus status)
        {
            Address = HartShortAddress.Empty;
            CommandNumber = 0;
            Data = new byte[0];
            Status = status;
        }

        /// <summary>
        /// Gets or sets the address of the device.
        /// </summary>
        public IHartAddress Address { get; set; }

        /// <summary>
        /// Gets or sets the command number as defined in the HART protocol specification.
        /// </summary>
        public ushort CommandNumber { get; set; }

        /// <summary>
        /// Gets or sets command data.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Gets the command status.
        /// </summary>
        public HartStatus Status { get; private set; }

        /// <summary>
        /// Copies data from the specified command to the local command.
        /// </summary>
        /// <param name="cmd">HART command to be copied.</param>
        public void Copy(HartCommand cmd)
        {
            // cmd.Address and cmd.Data must not be null. The address is rebuilt byte by byte into
            // a new instance, so the copy does not share the address object with cmd.
            if (cmd != null)
            {
                byte[] a = cmd.Address.ToByteArray();
                // A one-byte address is short and any other length is long, matching the 1 and 5
                // bytes the address types produce.
                if (a.Length == 1)
                {
                    Address = HartShortAddress.Empty;
                }
                else
                {
                    Address = HartLongAddress.Empty;
                }

                for (int i = 0; i < a.Length; i++)
                {
                    Address.SetNextByte(a[i]);
                }

                CommandNumber = cmd.CommandNumber;
                Data = new byte[cmd.Data.Length];
                if (Data.Length > 0)
                {
                    for (int i = 0; i < cmd.Data.Length; i++)
                    {
                        Data[i] = cmd.Data[i];
                    }
                }

                // Status has a private setter, so copying and the constructors are the only ways
                // to set it.
                Status = cmd.Status;
            }
        }

        internal HartCommandFrame ToHartCommandFrame(int preambleLength, HartStartDelimiter startDelimiter)
        {
            HartCommandFrame hartCommandFrame;
            // Numbers above 255 do not fit the one-byte command field. They go out as
            // ExpandedHartCommand with the 16-bit number big-endian in the data, e.g. 1025 =
            // 0x0401 gives 0x04, 0x01.
            if (CommandNumber > 255)
            {
                // In STX frames the expanded number opens the data.
                if (startDelimiter.FrameType == FrameType.Stx)
                {
                    byte[] tmpData = new byte[Data.Length + 2];
                    tmpData[0] = (byte)(CommandNumber >> 8);
                    tmpData[1] = (byte)(CommandNumber & 255);
                    if (Data.Length > 0)
                    {
                        // No device-status or comm-status
                        ArrCpy(tmpData, Data, 2);
                    }

                    hartCommandFrame = new HartCommandFrame(preambleLength, startDelimiter.Data, Address, (byte)HartCommandNumber.ExpandedHartCommand, tmpData);
                }
                else
                {
                    // In other frames the first two data bytes are device-status and comm-status,
                    // so the number goes after them. With fewer than two bytes the data is sent
                    // unchanged and carries no expanded number.
                    if (Data.Length >= 2)
                    {
                        byte[] tmpData = new byte[Data.Length + 2];

                        // Append device-status and comm-status
                        tmpData[0] = Data[0];
                        tmpData[1] = Data[1];

                        // Append expanded-command number
                        tmpData[2] = (byte)(CommandNumber >> 8);
                        tmpData[3] = (byte)(CommandNumber & 255);
                        if (Data.Length > 2)
                        {
                            // Data[2..] lands at tmpData[4..], which fits because tmpData is two
                            // bytes longer than Data.
                            ArrCpy(tmpData, Data, 4, 2);
                        }

                        hartCommandFrame = new HartCommandFrame(preambleLength, startDelimiter.Data, Address, (byte)HartCommandNumber.ExpandedHartCommand, tmpData);
                    }
                    else
                    {
                        hartCommandFrame = new HartCommandFrame(preambleLength, startDelimiter.Data, Address, (byte)HartCommandNumber.ExpandedHartCommand, Data);
                    }
                }
            }
            else
            {
                hartCommandFrame = new HartCommandFrame(preambleLength, startDelimiter.Data, Address, (byte)CommandNumber, Data);
            }

            return hartCommandFrame;
        }

        /// <summary>
        /// Copies source from sourceOffset to its end, placing it at destinationOffset. The
        /// destination must hold destinationOffset + source.Length - sourceOffset bytes.
        /// </summary>
        private void ArrCpy(byte[] destination, byte[] source, int destinationOffset, int sourceOffset = 0)
        {
            for (int i = sourceOffset; i < source.Length; i++)
            {
                destination[i - sourceOffset + destinationOffset] = source[i];
            }
        }
    }
}
