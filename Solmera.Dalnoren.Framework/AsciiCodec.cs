using System.Text;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Converts a fixed-length string to and from one byte per character.
    /// </summary>
    public class AsciiCodec
    {
        private readonly int length;

        /// <param name="length">The string length in characters (and bytes).</param>
        public AsciiCodec(int length)
        {
            this.length = length;
        }

        public object FromBytes(byte[] data, int offset)
        {
            var text = new StringBuilder(this.length);
            // The loop also stops at the end of the array, so a buffer that ends early gives a
            // shorter string instead of an exception.
            for (int i = offset; i < offset + this.length && i < data.Length; i++)
            {
                text.Append((char)data[i]);
            }

            return text.ToString();
        }

        public byte[] ToBytes(string value)
        {
            var data = new byte[this.length];
            for (int i = 0; i < this.length; i++)
            {
                // A shorter string is padded with spaces, and a longer one is cut to the length.
                data[i] = i < value.Length ? (byte)value[i] : (byte)' ';
            }

            return data;
        }
    }
}
