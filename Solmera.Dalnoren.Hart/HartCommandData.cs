using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Hart
{
    /// <summary>
    /// The number and data bytes of a HART command or of its reply. Numbers are big-endian; a date is three
    /// bytes: day, month, year - 1900.
    /// </summary>
    public class HartCommandData : CommandDataBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HartCommandData"/> class without data.
        /// </summary>
        /// <param name="commandNumber">The HART command number.</param>
        public HartCommandData(ushort commandNumber)
            : this(commandNumber, new byte[0])
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HartCommandData"/> class.
        /// </summary>
        /// <param name="commandNumber">The HART command number.</param>
        /// <param name="data">The data bytes; a reply starts with the response code and the device status.</param>
        public HartCommandData(ushort commandNumber, byte[] data)
            : base(data ?? new byte[0])
        {
            // A null data is replaced by an empty array before it reaches the base.
            this.CommandNumber = commandNumber;
        }

        #endregion

        #region Enums

        /// <summary>
        /// HART commands known by name.
        /// </summary>
        public enum KnownCommand : ushort
        {
            /// <summary>
            /// Universal command 7: read loop configuration (polling address, loop current mode).
            /// </summary>
            ReadLoopConfiguration = 7
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the HART command number.
        /// </summary>
        public ushort CommandNumber { get; }

        #endregion

        #region Reading

        /// <seealso cref="CommandDataBase.GetInt16"/>
        public override short GetInt16(int offset)
        {
            // The bytes are reversed on little-endian hosts, e.g. 0x01 0x02 gives 258.
            return BitConverter.ToInt16(this.GetBigEndian(offset, 2), 0);
        }

        /// <seealso cref="CommandDataBase.GetUInt16"/>
        public override ushort GetUInt16(int offset)
        {
            return BitConverter.ToUInt16(this.GetBigEndian(offset, 2), 0);
        }

        /// <seealso cref="CommandDataBase.GetInt32"/>
        public override int GetInt32(int offset)
        {
            return BitConverter.ToInt32(this.GetBigEndian(offset, 4), 0);
        }

        /// <seealso cref="CommandDataBase.GetUInt32"/>
        public override uint GetUInt32(int offset)
        {
            return BitConverter.ToUInt32(this.GetBigEndian(offset, 4), 0);
        }

        /// <seealso cref="CommandDataBase.GetFloat"/>
        public override float GetFloat(int offset)
        {
            // Four bytes of an IEEE 754 single, most significant first, e.g. 3F 80 00 00 gives
            // 1.0.
            return BitConverter.ToSingle(this.GetBigEndian(offset, 4), 0);
        }

        /// <seealso cref="CommandDataBase.GetAscii"/>
        public override string GetAscii(int index, int length)
        {
            // An index or length past the end of Data makes Array.Copy throw ArgumentException.
            byte[] bytes = new byte[length];
            Array.Copy(this.Data, index, bytes, 0, length);
            // Trim removes the space padding PutAscii adds, and leading spaces as well.
            return ((string)new AsciiCodec(length).FromBytes(bytes, 0)).Trim();
        }

        /// <summary>
        /// Gets a HART date: day, month, year - 1900.
        /// </summary>
        /// <param name="index">The offset of the day byte.</param>
        /// <returns>The date.</returns>
        public override DateTime GetDate(int index)
        {
            // A year byte covers 1900 to 2155. A day or month out of range throws
            // ArgumentOutOfRangeException.
            return new DateTime(this.Data[index + 2] + 1900, this.Data[index + 1], this.Data[index]);
        }

        #endregion

        #region Writing

        /// <seealso cref="CommandDataBase.PutValue(uint)"/>
        public override void PutValue(uint value)
        {
            // Written as four bytes, most significant first, the order the Get methods read.
            this.PutBigEndian(BitConverter.GetBytes(value));
        }

        /// <seealso cref="CommandDataBase.PutValue(float)"/>
        public override void PutValue(float value)
        {
            this.PutBigEndian(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Appends a HART date: day, month, year - 1900.
        /// </summary>
        /// <param name="value">The date.</param>
        public override void PutValue(DateTime value)
        {
            // Only years 1900 to 2155 fit in the year byte; other years do not round-trip.
            this.PutBytes(new byte[] { (byte)value.Day, (byte)value.Month, (byte)(value.Year - 1900) });
        }

        /// <seealso cref="CommandDataBase.PutAscii"/>
        public override void PutAscii(string value, int length)
        {
            // Padded with spaces to the field length; GetAscii trims them again.
            this.PutBytes(new AsciiCodec(length).ToBytes(value.PadRight(length, ' ')));
        }

        #endregion

        /// <summary>
        /// Returns the command number and the data bytes in hex.
        /// </summary>
        /// <returns>The command as text.</returns>
        public override string ToString()
        {
            return "Cmd " + this.CommandNumber + ": " + base.ToString();
        }

        /// <summary>
        /// Works on a copy, so Data itself is never reordered.
        /// </summary>
        private byte[] GetBigEndian(int offset, int length)
        {
            byte[] bytes = new byte[length];
            Array.Copy(this.Data, offset, bytes, 0, length);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// Reverses the caller's array in place. The callers here pass fresh arrays from GetBytes.
        /// </summary>
        private void PutBigEndian(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            this.PutBytes(bytes);
        }
    }
}
