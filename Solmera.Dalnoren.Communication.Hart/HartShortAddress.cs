using System;

namespace Solmera.Dalnoren.Communication.Hart
{
    /// <summary>
    /// Represents a hart short address.
    /// </summary>
    public class HartShortAddress : IHartAddress
    {
        /// <summary>
        /// Only bits 0-5 are used (0-63). On the wire, bit 6 is burst and bit 7 is master.
        /// </summary>
        private byte pollingAddress;

        /// <summary>
        /// Initializes a new instance of the <see cref="HartShortAddress" /> class.
        /// </summary>
        public HartShortAddress(byte pollingAddress, MasterAddress masterAddress = MasterAddress.Secondary, bool burstFlag = false)
        {
            // Values above 63 would overlap the burst and master bits.
            if (pollingAddress > 0x3F || pollingAddress < 0)
            {
                throw new ArgumentException("Can not create a short address. Polling address should be between 0 and 63.");
            }

            this.pollingAddress = pollingAddress;
            MasterAddress = masterAddress;
            BurstFlag = burstFlag;
        }

        /// <summary>
        /// Returns an empty short address object.
        /// </summary>
        public static HartShortAddress Empty
        {
            get
            {
                // A new instance each call with polling address 0, so filling one never changes
                // another.
                return new HartShortAddress(0);
            }
        }

        /// <summary>
        /// Gets or sets burst flag.
        /// </summary>
        public bool BurstFlag { get; set; }

        /// <summary>
        /// Gets or sets master address.
        /// </summary>
        public MasterAddress MasterAddress { get; set; }

        /// <summary>
        /// Returns byte of short address specified by index.
        /// </summary>
        /// <param name="index">The byte index.</param>
        /// <returns>Byte of short address at the given index.</returns>
        public byte this[int index]
        {
            get
            {
                return GetByte(index);
            }
        }

        /// <summary>
        /// Builds a complete address byte in an array.
        /// </summary>
        public byte[] ToByteArray()
        {
            return new[] { GetFirstByte() };
        }

        /// <summary>
        /// Sets the next byte of the address (reads the address).
        /// </summary>
        public void SetNextByte(byte nextByte)
        {
            // Each call overwrites the whole address, since it is a single byte with no running
            // index.
            pollingAddress = (byte)(nextByte & 0x3F);
            MasterAddress = (MasterAddress)(nextByte >> 7);
            BurstFlag = Convert.ToBoolean((nextByte >> 6) & 0x01);
        }

        /// <summary>
        /// Checks if provided address is equal to this instance.
        /// </summary>
        /// <param name="address">Target HartAddress.</param>
        /// <returns>True if both objects are the same.</returns>
        public bool IsTheSame(IHartAddress address)
        {
            // Compares the single encoded byte, master and burst bits included. A 5-byte long
            // address never matches.
            if (address == null || address.ToByteArray().Length != ToByteArray().Length)
            {
                return false;
            }

            for (int i = 0; i < ToByteArray().Length; i++)
            {
                if (this[i] != address[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Converts the address to its string representation.
        /// </summary>
        /// <returns>A String containing a hexadecimal representation of the address.</returns>
        public override string ToString()
        {
            return BitConverter.ToString(ToByteArray(), 0);
        }

        private byte GetFirstByte()
        {
            // Polling address 5 with MasterAddress value 1 and no burst gives 0x80 | 0x05 = 0x85.
            return (byte)((pollingAddress & 0x3F) | ((byte)MasterAddress << 7) | (Convert.ToByte(BurstFlag) << 6));
        }

        private byte GetByte(int index)
        {
            if (index == 0)
            {
                return GetFirstByte();
            }

            // Index 0 is the only valid index.
            throw new IndexOutOfRangeException("Hart short address contains 1 byte only.");
        }
    }
}
