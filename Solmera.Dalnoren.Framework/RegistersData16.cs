using System;
using System.Linq;

namespace Solmera.Dalnoren.Framework
{
  /// <summary>
  /// Holds 16-bit registers data.
  /// </summary>
  public class RegistersData16
  {
    /// <summary>
    /// Each register is two bytes, high byte first. The length is kept even so RegistersCount is
    /// exact.
    /// </summary>
    private byte[] data;

    #region Properties

    /// <summary>
    /// Number of 16-bit registers.
    /// </summary>
    public ushort RegistersCount => (ushort)(data.Length / 2);

    /// <summary>
    /// Obtains a copy of the data byte array.
    /// </summary>
    public byte[] Data => data.ToArray();
    #endregion

    #region Public methods

    /// <summary>
    /// Initializes new instance of the object.
    /// </summary>
    public RegistersData16()
    {
      this.data = new byte[0];
    }

    /// <summary>
    /// Initializes a new instances of the object.
    /// <param name="data">Data.</param>
    /// </summary>
    public RegistersData16(byte[] data)
    {
      if (data == null)
      {
        throw new ArgumentNullException("Registers data is missing");
      }

      if (data.Length % 2 != 0)
      {
        throw new ArgumentException("Registers data must have even length");
      }
      // Stored without copying, so the caller's array is shared until the first Put reallocates
      // it.
      this.data = data;
    }

    /// <summary>
    /// Returns float value from 2 16-bit registers starting fron <paramref name="registerIndex"/>.
    /// </summary>
    /// <param name="registerIndex">Starting register index (0-based).</param>
    public float GetFloat(int registerIndex)
    {
      // Only the starting register is checked. A read running past the end fails inside Array.Copy
      // instead.
      CheckIndex(registerIndex);
      byte[] temp = new byte[4];
      Array.Copy(data, registerIndex * 2, temp, 0, 4);
      // Same word order as GetUInt32: the first register holds the low 16 bits of the float.
      temp = new byte[] { temp[1], temp[0], temp[3], temp[2] };
      return BitConverter.ToSingle(temp, 0);
    }

    /// <summary>
    /// Returns unsigned 16-bit value from a single 16-bit register.
    /// </summary>
    /// <param name="registerIndex">Register index (0-based).</param>
    public ushort GetUInt16(int registerIndex)
    {
      CheckIndex(registerIndex);
      byte[] temp = new byte[2];
      Array.Copy(data, registerIndex * 2, temp, 0, 2);
      Array.Reverse(temp);
      return BitConverter.ToUInt16(temp, 0);
    }

    /// <summary>
    /// Returns unsigned 32-bit value from 2 16-bit registers starting from <paramref name="registerIndex"/>.
    /// </summary>
    /// <param name="registerIndex">Starting register index (0-based).</param>
    public uint GetUInt32(int registerIndex)
    {
      CheckIndex(registerIndex);
      byte[] temp = new byte[4];
      Array.Copy(data, registerIndex * 2, temp, 0, 4);
      // Bytes are swapped inside each register but register order is kept, so the first register
      // is the low word: registers 0x1234, 0x5678 give 0x56781234 on a little-endian host.
      temp = new byte[] { temp[1], temp[0], temp[3], temp[2] };
      return BitConverter.ToUInt32(temp, 0);
    }

    /// <summary>
    /// Returns a date from 2 16-bit registers (4 bytes) starting from <paramref name="registerIndex"/>.
    /// </summary>
    /// <param name="registerIndex">Starting register index (0-based).</param>
    public DateTime GetDate(int registerIndex)
    {
      CheckIndex(registerIndex);
      byte[] temp = new byte[4];
      Array.Copy(data, registerIndex * 2, temp, 0, 4);
      // The first register holds day (high byte) and month. The second holds the year offset from
      // 1900 (high byte) and an unused byte. A zero month or day makes DateTime throw.
      Array.Reverse(temp);
      int year = temp[1] + 1900;
      int month = temp[2];
      int day = temp[3];
      return new DateTime(year, month, day);
    }

    /// <summary>
    /// Returns ASCII string.
    /// </summary>
    /// <param name="registerIndex">Starting register offset (0-based).</param>
    /// <param name="bytesLength">String length in bytes.</param>
    public string GetAscii(int registerIndex, int bytesLength)
    {
      CheckIndex(registerIndex);
      byte[] temp = new byte[bytesLength];
      Array.Copy(data, registerIndex * 2, temp, 0, bytesLength);
      // bytesLength must be even, or the swap reads past temp. The swap puts each register's low
      // byte first, and Trim drops padding spaces.
      for (int n = 0; n < bytesLength; n += 2)
      {
        byte swapTmp = temp[n];
        temp[n] = temp[n + 1];
        temp[n + 1] = swapTmp;
      }

      object tmp = new AsciiCodec(bytesLength).FromBytes(temp, 0);
      return ((string)tmp).Trim();
    }

    public string GetReverseAscii(int registerIndex, int bytesLength)
    {
      CheckIndex(registerIndex);
      byte[] temp = new byte[bytesLength];
      Array.Copy(data, registerIndex * 2, temp, 0, bytesLength);
      // Unlike GetAscii, bytes are decoded in stored order.
      object tmp = new AsciiCodec(bytesLength).FromBytes(temp, 0);
      return ((string)tmp).Trim();
    }

    public string GetPackedAscii(int registerIndex, int bytesLength)
    {
      CheckIndex(registerIndex);
      byte[] temp = new byte[bytesLength];

      Array.Copy(data, registerIndex * 2, temp, 0, bytesLength);
      for (int n = 0; n < bytesLength; n += 2)
      {
        byte swapTmp = temp[n];
        temp[n] = temp[n + 1];
        temp[n + 1] = swapTmp;
      }

      // The character count is bytesLength * 4 / 3, truncated: 12 bytes give 16 characters.
      object tmp = new PackedAsciiCodec(bytesLength * 4 / 3).FromBytes(temp, 0);
      return ((string)tmp).Trim();
    }

    /// <summary>
    /// Puts unsigned 16-bit <paramref name="value"/>.
    /// </summary>
    /// <param name="value"><paramref name="value"/>.</param>
    public bool PutUInt16(ushort value)
    {
      byte[] temp = BitConverter.GetBytes(value);
      Array.Reverse(temp);
      return PutRegisterValue(temp);
    }

    /// <summary>
    /// Puts unsigned 32-bit <paramref name="value"/>.
    /// </summary>
    /// <param name="value"><paramref name="value"/>.</param>
    public bool PutUInt32(uint value)
    {
      byte[] temp = BitConverter.GetBytes(value);
      temp = new byte[] { temp[1], temp[0], temp[3], temp[2] };
      return PutRegisterValue(temp);
    }

    /// <summary>
    /// Puts float <paramref name="value"/>.
    /// </summary>
    /// <param name="value">32-bit float <paramref name="value"/>.</param>
    public bool PutFloat(float value)
    {
      byte[] temp = BitConverter.GetBytes(value);
      temp = new byte[] { temp[1], temp[0], temp[3], temp[2] };
      return PutRegisterValue(temp);
    }

    /// <summary>
    /// Puts date<paramref name="value"/>.
    /// </summary>
    /// <param name="value">Date<paramref name="value"/>.</param>
    public bool PutDate(DateTime value)
    {
      byte[] temp = new byte[4];
      // Only years 1900–2155 fit the byte and round-trip through GetDate. temp[0] stays zero and
      // ends up in the unused last byte.
      temp[1] = (byte)(value.Year - 1900);
      temp[2] = (byte)(value.Month);
      temp[3] = (byte)(value.Day);
      Array.Reverse(temp);
      return PutRegisterValue(temp);
    }

    /// <summary>
    /// Puts ASCII string
    /// </summary>
    /// <param name="value">String value.</param>
    /// <param name="length">String length in bytes. String will be padded with spaces if needed.</param>
    public bool PutAscii(string value, int length)
    {
      // A rejected value returns false and appends nothing.
      if (length % 2 == 1 || value.Length > length)
      {
        return false;
      }

      string newValue = value.PadRight(length, ' ');
      byte[] temp = new AsciiCodec(length).ToBytes(newValue);
      for (int n = 0; n < length; n += 2)
      {
        byte swapTmp = temp[n];
        temp[n] = temp[n + 1];
        temp[n + 1] = swapTmp;
      }
      return PutRegisterValue(temp);
    }

    public bool PutReverseAscii(string value, int length)
    {
      if (length % 2 == 1 || value.Length > length)
      {
        return false;
      }

      string newValue = value.PadRight(length, ' ');
      byte[] temp = new AsciiCodec(length).ToBytes(newValue);
      return PutRegisterValue(temp);
    }

    public bool PutPackedAscii(string value, int parameterSize)
    {
      // For example, parameterSize 12 gives 16 characters.
      int newStringLength = parameterSize * 4 / 3;

      string fixedString = value.PadRight(newStringLength, ' ');

      byte[] temp = new PackedAsciiCodec(newStringLength).ToBytes(fixedString);

      for (int n = 0; n < temp.Length; n += 2)
      {
        byte swapTmp = temp[n];
        temp[n] = temp[n + 1];
        temp[n + 1] = swapTmp;
      }

      // Rounds up to a multiple of 4: 6 becomes 8, and 12 stays 12. Resize zero-pads or cuts the
      // codec output to that size. The even length means PutRegisterValue accepts it.
      int tempLength = (parameterSize % 4 == 0) ? parameterSize : (parameterSize / 4 + 1) * 4;
      Array.Resize(ref temp, tempLength);
      return PutRegisterValue(temp);
    }
    #endregion

    #region Private methods

    private bool PutRegisterValue(byte[] data)
    {
      // Odd input is refused so every register stays whole.
      if (data.Length % 2 != 0) return false;
      int off = this.data.Length;
      Array.Resize(ref this.data, off + data.Length);
      Array.Copy(data, 0, this.data, off, data.Length);
      return true;
    }

    private void CheckIndex(int registerIndex)
    {
      // Negative indexes are refused, as well as those past the last register.
      if (registerIndex >= RegistersCount || registerIndex < 0)
      {
        throw new IndexOutOfRangeException("Register index is out of range");
      }
    }
    #endregion
  }
}
