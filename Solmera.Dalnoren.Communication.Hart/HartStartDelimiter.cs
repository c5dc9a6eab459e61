/*
 * Packs the HART start-delimiter byte: bits 0-2 frame type, bits 3-4 physical layer type, bits 5-6
 * expansion-byte count, bit 7 address type, with each property reading or rewriting only its own
 * bits of Data.
 */
using System;

namespace Solmera.Dalnoren.Communication.Hart
{
    internal class HartStartDelimiter
    {
        public HartStartDelimiter()
        {
            Data = 0;
        }

        public HartStartDelimiter(byte data)
        {
            Data = data;
        }

        /// <summary>
        /// Starts from zero and sets each field in turn, so the byte is assembled from the four
        /// arguments.
        /// </summary>
        public HartStartDelimiter(AddressType addressType, FrameType frameType, PhysicalLayerType phisicalLayerType = PhysicalLayerType.Asynch, int expBytes = 0)
        {
            Data = 0;
            AddressType = addressType;
            FrameType = frameType;
            PhisicalLayerType = phisicalLayerType;
            ExpansionBytes = expBytes;
        }

        public byte Data { get; set; }

        public AddressType AddressType
        {
            get
            {
                return (AddressType)(Data >> 7);
            }

            set
            {
                // For example, Data 0x02 with an address type of value 1 becomes 0x82.
                Data = (byte)((Data & 0x7F) | ((byte)value << 7));
            }
        }

        public FrameType FrameType
        {
            get
            {
                return (FrameType)(Data & 0x07);
            }

            set
            {
                Data = (byte)((Data & 0xF8) | (byte)value);
            }
        }

        public PhysicalLayerType PhisicalLayerType
        {
            get
            {
                return (PhysicalLayerType)((Data >> 3) & 0x03);
            }

            set
            {
                Data = (byte)((Data & 0xE7) | ((byte)value << 3));
            }
        }

        public int ExpansionBytes
        {
            get
            {
                return (Data >> 5) & 0x03;
            }

            set
            {
                // Only two bits hold this count, so values outside 0 to 3 are refused; 2 sets bits
                // 0x40.
                if (value < 0 || value > 3)
                {
                    throw new ArgumentException();
                }

                Data = (byte)((Data & 0x9F) | (byte)(value << 5));
            }
        }
    }
}
