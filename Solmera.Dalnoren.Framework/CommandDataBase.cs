/*
 * Keeps a command payload as one byte array that only grows. Every Put method appends to the end,
 * Get methods read from a given offset, and Data returns the array itself. Integers are written in
 * the reverse of BitConverter's byte order, and bitfields are stored lowest bit first. Subclasses
 * supply the float, uint, date and ASCII formats.
 */
using System;
using System.Linq;
using System.Text;

namespace Solmera.Dalnoren.Framework
{
  public abstract class CommandDataBase
  {
    #region Fields

    /// <summary>
    /// Only Array.Resize in PutBytes and PutBitfield grows this array, so a reference taken from
    /// Data earlier misses later appends.
    /// </summary>
    private byte[] data;

    #endregion

    #region Abstracts

    public abstract void PutValue(uint value);

    public abstract void PutValue(float value);

    public abstract short GetInt16(int offset);

    public abstract ushort GetUInt16(int offset);

    public abstract int GetInt32(int offset);

    public abstract uint GetUInt32(int offset);

    public abstract float GetFloat(int offset);

    public abstract string GetAscii(int index, int length);

    public abstract DateTime GetDate(int index);

    public abstract void PutValue(DateTime value);

    public abstract void PutAscii(string value, int length);

    #endregion

    #region Public methods

    public CommandDataBase(byte[] data)
    {
      this.data = data;
    }

    public byte[] Data
    {
      get { return data; }
    }

    public void PutBytes(byte[] data)
    {
      // An empty input leaves the buffer and its reference as they were.
      if (data.Length == 0)
      {
        return;
      }

      int sLen = this.data.Length;
      Array.Resize(ref this.data, sLen + data.Length);
      Array.Copy(data, 0, this.data, sLen, data.Length);
    }

    public void PutBitfield(uint value, int size)
    {
      // Pads to size*8 binary digits and reverses them, so the lowest bit comes first. For
      // example, value 1 with size 1 gives "10000000" and the byte 0x80. Bits above size*8 fall
      // outside the substrings and are dropped.
      string bits = Convert.ToString(value, 2).PadLeft(size * 8, '0').Reverse().Aggregate(string.Empty, (a, b) => a + b);
      byte[] newData = new byte[size];
      for (int n = 0; n < size; n++)
      {
        newData[n] = Convert.ToByte(bits.Substring(8 * n, 8), 2);
      }

      int off = data.Length;
      Array.Resize(ref data, off + newData.Length);
      Array.Copy(newData, 0, data, off, newData.Length);
    }

    public uint GetBitfield(int offset, ushort size)
    {
      string bits = string.Empty;
      for (int n = offset; n < offset + size; n++)
      {
        // Each byte becomes eight digits, and reversing the whole string below undoes PutBitfield,
        // so 0x80 reads back as 1.
        bits += Convert.ToString((byte)data[n], 2).PadLeft(8, '0');
      }

      bits = bits.Reverse().Aggregate(string.Empty, (a, b) => a + b);

      return Convert.ToUInt32(bits, 2);
    }

    public void PutByte(byte value)
    {
      PutBytes(new byte[] { value });
    }

    public void PutValue(int value)
    {
      byte[] bytes = BitConverter.GetBytes(value);
      // On a little-endian machine, this puts the most significant byte first.
      Array.Reverse(bytes);
      PutBytes(bytes);
    }

    public void PutValue(short value)
    {
      byte[] bytes = BitConverter.GetBytes(value);
      Array.Reverse(bytes);
      PutBytes(bytes);
    }

    public void PutValue(ushort value)
    {
      byte[] bytes = BitConverter.GetBytes(value);
      Array.Reverse(bytes);
      PutBytes(bytes);
    }
    #endregion

    public override string ToString()
    {
      string str = string.Empty;
      if (data != null)
      {
        for (int n = 0; n < data.Length; n++)
        {
          str += data[n].ToString("X2");
          // Adds a space after every second byte, so 01 02 03 gives "0102 03".
          if ((n + 1) % 2 == 0) str += " ";
        }
      }

      return str;
    }
  }
}
