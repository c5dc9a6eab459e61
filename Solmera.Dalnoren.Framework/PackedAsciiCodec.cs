/*
 * Packs fixed-length text into HART packed ASCII and back, writing each character's low six bits
 * one after another from the high bit of the first byte.
 */
using System.Text;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Converts a fixed-length string to and from HART packed ASCII: four 6-bit characters in three bytes.
    /// </summary>
    public class PackedAsciiCodec
    {
        private readonly int length;

        /// <param name="length">The string length in characters; the data takes length * 3 / 4 bytes.</param>
        public PackedAsciiCodec(int length)
        {
            this.length = length;
        }

        public object FromBytes(byte[] data, int offset)
        {
            var text = new StringBuilder(this.length);
            for (int i = 0; i < this.length; i++)
            {
                int bit = i * 6;
                int index = offset + (bit / 8);
                // Takes a 16-bit window over the byte holding the character's first bit and the
                // byte after it, so codes that straddle a byte border are caught; bytes past the
                // data read as zero.
                int word = (index < data.Length ? data[index] << 8 : 0) | (index + 1 < data.Length ? data[index + 1] : 0);
                // The shift brings the code to the low bits: character 1 starts at bit 6, so the
                // shift is 10 - 6 = 4.
                int code = (word >> (10 - (bit % 8))) & 0x3F;
                // Codes without bit 0x20 get 0x40 added, so 0x01 becomes 'A' and 0x20 stays a
                // space.
                text.Append((char)((code & 0x20) == 0 ? code | 0x40 : code));
            }

            return text.ToString();
        }

        public byte[] ToBytes(string value)
        {
            var data = new byte[this.length * 3 / 4];
            for (int i = 0; i < this.length; i++)
            {
                // Missing characters pad with spaces, and lower case is upper-cased first, so 'a'
                // packs as 0x01.
                int code = (i < value.Length ? char.ToUpperInvariant(value[i]) : ' ') & 0x3F;
                int bit = i * 6;
                int index = bit / 8;
                int word = code << (10 - (bit % 8));
                data[index] |= (byte)(word >> 8);
                if (index + 1 < data.Length)
                {
                    data[index + 1] |= (byte)word;
                }
            }

            return data;
        }
    }
}
