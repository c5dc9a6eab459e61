using System;

namespace Solmera.Dalnoren.Communication.Hart
{
    /// <summary>
    /// Represents a hart long address.
    /// </summary>
    public class HartLongAddress : IHartAddress
    {
        /// <summary>
        /// Wire layout, 5 bytes: byte 0 holds master in bit 7, burst in bit 6 and the manufacturer
        /// code in bits 0-5; byte 1 is the device type; bytes 2-4 are the unique ID.
        /// </summary>
        private readonly byte[] deviceUniqueId;

        private byte manufacturerCode;

        private byte deviceTypeCode;

        private byte currentAddressIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="HartLongAddress"/> class.
        /// </summary>
        /// <param name="manufacturerCode">The manufacturer code.</param>
        /// <param name="deviceTypeCode">The device type code.</param>
        /// <param name="deviceUniqueId">The device unique id.</param>
        /// <param name="masterAddress">The master address.</param>
        /// <param name="burstFlag">The burst flag.</param>
        public HartLongAddress(byte manufacturerCode, byte deviceTypeCode, byte[] deviceUniqueId, MasterAddress masterAddress = MasterAddress.Secondary, bool burstFlag = false)
        {
            // The unique ID must have exactly 3 bytes. It is copied, so the caller's array can
            // change afterwards.
            if (deviceUniqueId.Length != 3)
            {
                throw new ArgumentException("Can not create a long address. Unique ID does not contain 3 bytes.");
            }

            currentAddressIndex = 0;
            this.manufacturerCode = manufacturerCode;
            this.deviceTypeCode = deviceTypeCode;
            this.deviceUniqueId = new byte[3];
            this.deviceUniqueId[0] = deviceUniqueId[0];
            this.deviceUniqueId[1] = deviceUniqueId[1];
            this.deviceUniqueId[2] = deviceUniqueId[2];
            MasterAddress = masterAddress;
            BurstFlag = burstFlag;
        }

        /// <summary>
        /// Returns an empty long address.
        /// </summary>
        public static HartLongAddress Empty
        {
            get
            {
                // A new instance each time, so callers can fill it through SetNextByte without
                // sharing state.
                return new HartLongAddress(0, 0, new byte[3]);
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
        /// Returns byte of long address specified by index.
        /// </summary>
        /// <param name="index">The byte index.</param>
        /// <returns>Byte of long address at the given index.</returns>
        public byte this[int index]
        {
            get
            {
                return GetByte(index);
            }
        }

        /// <summary>
        /// Returns a broadcast long address.
        /// </summary>
        /// <param name="masterAddress">The master address.</param>
        /// <returns>Broadcast address.</returns>
        public static HartLongAddress BroadcastAddress(MasterAddress masterAddress = MasterAddress.Secondary)
        {
            // Same bytes as Empty, except that the master bit comes from masterAddress.
            return new HartLongAddress(0, 0, new byte[3], masterAddress);
        }

        /// <summary>
        /// Builds complete address in byte array.
        /// </summary>
        public byte[] ToByteArray()
        {
            return new[] { GetFirstByte(), deviceTypeCode, deviceUniqueId[0], deviceUniqueId[1], deviceUniqueId[2] };
        }

        /// <summary>
        /// Sets next byte of address.
        /// </summary>
        public void SetNextByte(byte nextByte)
        {
            // Bytes are taken in wire order. After the fifth byte the sixth call stores nothing
            // and only resets the index, so the seventh call starts again at byte 0.
            switch (currentAddressIndex)
            {
                case 0:
                    manufacturerCode = (byte)(nextByte & 0x3F);
                    MasterAddress = (MasterAddress)(nextByte >> 7);
                    BurstFlag = Convert.ToBoolean((nextByte >> 6) & 0x01);
                    currentAddressIndex++;
                    break;
                case 1:
                    deviceTypeCode = nextByte;
                    currentAddressIndex++;
                    break;
                case 2:
                    deviceUniqueId[0] = nextByte;
                    currentAddressIndex++;
                    break;
                case 3:
                    deviceUniqueId[1] = nextByte;
                    currentAddressIndex++;
                    break;
                case 4:
                    deviceUniqueId[2] = nextByte;
                    currentAddressIndex++;
                    break;
                default:
                    currentAddressIndex = 0;
                    break;
            }
        }

        /// <summary>
        /// Determines whether the provided address is in the sam as the current one.
        /// </summary>
        /// <param name="address">HART address.</param>
        /// <returns>True - if they're equal.</returns>
        public bool IsTheSame(IHartAddress address)
        {
            // The encoded bytes are compared, master and burst bits included, so the same device
            // with a different master bit does not match. A short address never matches because
            // its length differs.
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
        /// Converts long address to string.
        /// </summary>
        /// <returns>String representation of long address.</returns>
        public override string ToString()
        {
            // Hyphenated hex, e.g. "E6-0A-01-02-03".
            return BitConverter.ToString(ToByteArray(), 0);
        }

        private byte GetFirstByte()
        {
            // Manufacturer 0x26, MasterAddress value 1 and burst set give 0x80 | 0x40 | 0x26 =
            // 0xE6. Code bits above bit 5 are dropped.
            return (byte)((manufacturerCode & 0x3F) | ((byte)MasterAddress << 7) | (Convert.ToByte(BurstFlag) << 6));
        }

        private byte GetByte(int index)
        {
            switch (index)
            {
                case 0:
                    return GetFirstByte();
                case 1:
                    return deviceTypeCode;
                case 2:
                    return deviceUniqueId[0];
                case 3:
                    return deviceUniqueId[1];
                case 4:
                    return deviceUniqueId[2];
                default:
                    // Only indexes 0 to 4 are valid.
                    throw new IndexOutOfRangeException("Hart long address contains 5 bytes only.");
            }
        }
    }
}
