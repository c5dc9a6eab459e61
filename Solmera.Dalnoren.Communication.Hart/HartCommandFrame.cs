/*
 * Holds one HART frame in decoded form and converts it both ways: ToByteArray lays out preamble,
 * delimiter, address, command, length, data and an XOR checksum, ToHartCommand unpacks the
 * two-byte number that expanded commands carry in their data, and ToStrings yields the six fields
 * HartLogItem reads. HartCommandParser fills frames byte by byte and validates them with
 * IsChecksumCorrect. BuildByteArray is the one layout behind both output and checksum, so the two
 * agree on byte order.
 */
using System;

namespace Solmera.Dalnoren.Communication.Hart
{
    internal class HartCommandFrame
    {
        public HartCommandFrame()
        {
        }

        public HartCommandFrame(int preambleLength, byte startDelimiter, IHartAddress address, byte commandNumber, byte[] data)
        {
            PreambleLength = preambleLength;
            StartDelimiter = new HartStartDelimiter(startDelimiter);
            Address = address;
            CommandNumber = commandNumber;
            Data = data;
            Timestamp = DateTime.Now;
        }

        public HartCommandFrame(HartCommandFrame cmd)
        {
            if (cmd != null)
            {
                Copy(cmd);
            }
        }

        public int PreambleLength { get; set; }

        public HartStartDelimiter StartDelimiter { get; set; }

        public IHartAddress Address { get; set; }

        public byte CommandNumber { get; set; }

        public byte[] Data { get; set; }

        public HartStatus Status { get; set; }

        public DateTime Timestamp { get; set; }

        /// <summary>
        /// This and BurstFlag read through to Address, so they throw if no address has been set
        /// yet, as after the parameterless constructor.
        /// </summary>
        public MasterAddress MasterAddress
        {
            get
            {
                return Address.MasterAddress;
            }
        }

        public bool BurstFlag
        {
            get
            {
                return Address.BurstFlag;
            }
        }

        /// <summary>
        /// Makes a copy that shares no mutable object with the source: a one-byte address becomes a
        /// short address and any other length a long one, rebuilt by replaying its bytes through
        /// SetNextByte on an empty address, while the start delimiter and Data are new objects.
        /// </summary>
        public void Copy(HartCommandFrame cmd)
        {
            if (cmd != null)
            {
                PreambleLength = cmd.PreambleLength;
                StartDelimiter = new HartStartDelimiter(cmd.StartDelimiter.Data);
                byte[] a = cmd.Address.ToByteArray();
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
                    for (int i = 0; i < Data.Length; i++)
                    {
                        Data[i] = cmd.Data[i];
                    }
                }

                Status = cmd.Status;
                Timestamp = cmd.Timestamp;
            }
        }

        public bool IsChecksumCorrect(byte checksum)
        {
            return CalculateChecksum() == checksum;
        }

        public byte[] ToByteArray()
        {
            byte[] b = BuildByteArray();
            // BuildByteArray leaves the final slot free, and the checksum is written into it here.
            b[b.Length - 1] = CalculateChecksum();
            return b;
        }

        /// <summary>
        /// Returns six strings in the order HartLogItem reads them: time as unpadded
        /// hour:minute:second:millisecond, frame type, master address, address in hex, command
        /// number, and data as dash-separated hex, "Empty" for no bytes, or "Error" on a CommError
        /// status or null Data.
        /// </summary>
        public string[] ToStrings()
        {
            return new[]
                {
                    Timestamp.Hour + ":" + Timestamp.Minute + ":" + Timestamp.Second + ":" + Timestamp.Millisecond,
                    StartDelimiter.FrameType.ToString(),
                    Address.MasterAddress.ToString(),
                    Address.ToString(),
                    CommandNumber.ToString(),
                    Status == HartStatus.CommError ? "Error" : Data != null ? Data.Length > 0 ? BitConverter.ToString(Data, 0) : "Empty" : "Error",
                };
        }

        internal HartCommand ToHartCommand()
        {
            HartCommand cmd;
            // Only a frame carrying the expanded-command number is unpacked; any other passes its
            // address, number, data and status through unchanged.
            if (CommandNumber == (byte)HartCommandNumber.ExpandedHartCommand)
            {
                ushort hartCommandNumber;
                // Responses put the two status bytes first and the 16-bit number after them: Data
                // 00 40 02 0A 55 gives command 0x020A with data 00 40 55.
                if (StartDelimiter.FrameType == FrameType.Ack || StartDelimiter.FrameType == FrameType.Back)
                {
                    // Expanded Response
                    if (Data.Length >= 4)
                    {
                        byte[] tmpData = new byte[Data.Length - 2];

                        // Cut out device-status and comm-status
                        tmpData[0] = Data[0];
                        tmpData[1] = Data[1];

                        // Cut out expanded-command number
                        hartCommandNumber = (ushort)((Data[2] << 8) | Data[3]);
                        if (Data.Length > 4)
                        {
                            ArrCpy(tmpData, Data, 2, 4);
                        }

                        cmd = new HartCommand(Address, hartCommandNumber, tmpData, Status);
                    }
                    else
                    {
                        // Too short to hold status bytes and a number, so the frame is returned
                        // under the expanded-command number itself.
                        cmd = new HartCommand(Address, (byte)HartCommandNumber.ExpandedHartCommand, Data, Status);
                    }
                }
                else
                {
                    // Expanded Request
                    if (Data.Length < 2)
                    {
                        return new HartCommand(Address, (byte)HartCommandNumber.ExpandedHartCommand, Data, Status);
                    }

                    // Requests carry the 16-bit number first, high byte leading: Data 02 0A 11
                    // gives command 0x020A with data 11.
                    byte[] tmpData = new byte[Data.Length - 2];

                    // Cut out expanded-command number
                    hartCommandNumber = (ushort)((Data[0] << 8) | Data[1]);
                    if (Data.Length > 2)
                    {
                        ArrCpy(tmpData, Data, 0, 2);
                    }

                    cmd = new HartCommand(Address, hartCommandNumber, tmpData, Status);
                }
            }
            else
            {
                // Universal or Common-practice command
                cmd = new HartCommand(Address, CommandNumber, Data, Status);
            }

            return cmd;
        }

        private byte[] BuildByteArray()
        {
            // The four added bytes are delimiter, command, data length and a trailing checksum
            // slot left at zero.
            byte[] b = new byte[PreambleLength + Data.Length + Address.ToByteArray().Length + 1 + 1 + 1 + 1];
            int byteIndex = 0;
            for (int i = 0; i < PreambleLength; i++)
            {
                b[byteIndex] = 0xFF;
                byteIndex++;
            }

            b[byteIndex] = StartDelimiter.Data;
            byteIndex++;
            ArrCpy(b, Address.ToByteArray(), byteIndex);
            byteIndex += Address.ToByteArray().Length;
            b[byteIndex] = CommandNumber;
            byteIndex++;
            b[byteIndex] = (byte)Data.Length;
            byteIndex++;
            ArrCpy(b, Data, byteIndex);
            return b;
        }

        /// <summary>
        /// XORs every byte from the delimiter through the last data byte, skipping preamble and
        /// checksum slot; delimiter 02, address 80, command 00 and no data give 0x82.
        /// </summary>
        private byte CalculateChecksum()
        {
            byte[] arr = BuildByteArray();
            byte checksum = 0;
            for (int i = PreambleLength; i < arr.Length - 1; i++)
            {
                checksum ^= arr[i];
            }

            return checksum;
        }

        private void ArrCpy(byte[] destination, byte[] source, int destinationOffset, int sourceOffset = 0)
        {
            for (int i = sourceOffset; i < source.Length; i++)
            {
                destination[i - sourceOffset + destinationOffset] = source[i];
            }
        }
    }
}
