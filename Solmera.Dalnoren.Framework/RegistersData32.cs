using System;
using System.Linq;

namespace Solmera.Dalnoren.Framework
{
  /// <summary>
  /// Holds 32-bit registers data.
  /// </summary>
  public class RegistersData32
  {
    /// <summary>
    /// Registers are kept 4 bytes each, most significant byte first, and every Put grows this array
    /// by copying.
    /// </summary>
    private byte[] data;
    /// <summary>
    /// These are trimmed from both ends of decoded strings: padding spaces, NULs, control
    /// whitespace and backslash.
    /// </summary>
    private readonly char[] charsToTrim = new[] { ' ', '\x0000', '\n', '\r', '\b', '\f', '\t', '\v', '\\' };
    #region Properties

    /// <summary>
    /// Data register offset.
    /// </summary>
    public ushort Offset { get; private set; }

    /// <summary>
    /// Number of 32-bit registers.
    /// </summary>
    public ushort Count { get; private set; }

    /// <summary>
    /// The layout is Offset and Count, 2 bytes each with the high byte first, then the registers:
    /// Offset 0x0102 with one register gives 01 02 00 01 plus 4 bytes.
    /// </summary>
    public byte[] GetDataBytes()
    {
      var result = new byte[4 + Count * 4];
      result[0] = (byte)((Offset & 0xFF00) >> 8);
      result[1] = (byte)(Offset & 0xFF);
      result[2] = (byte)((Count & 0xFF00) >> 8);
      result[3] = (byte)(Count & 0xFF);
      if (Count > 0)
      {
        Array.Copy(data, 0, result, 4, data.Length);
      }

      return result;
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Initializes new instance of the object.
    /// </summary>
    public RegistersData32()
    {
      this.Offset = 0;
      this.Count = 0;
      this.data = new byte[0];
    }

    public RegistersData32(ushort offset) : this()
    {
      this.Offset = offset;
    }

    /// <summary>
    /// Initializes new instance of the object from data block.
    /// </summary>
    /// <param name="data">Incoming data block.</param>
    public RegistersData32(byte[] data) : this()
    {
      // A null block throws NullReferenceException, not ArgumentNullException.
      if (data == null)
      {
        throw new NullReferenceException("Registers data is missing");
      }

      // For a block shorter than the header, Offset and Count stay 0.
      if (data.Length < 4)
      {
        return;
      }

      this.Offset = (ushort)((data[0] << 8) | (data[1]));
      this.Count = (ushort)((data[2] << 8) | (data[3]));
      // Bytes are copied only if the block is exactly the header plus 4 bytes per register: Count
      // 2 needs 12 bytes.
      if (Count * 4 + 4 == data.Length && Count > 0)
      {
        this.data = new byte[Count * 4];
        Array.Copy(data, 4, this.data, 0, this.data.Length);
      }
    }

    /// <summary>
    /// Puts bytes array <paramref name="data"/> as a new 32-bit register at the end of the data.
    /// </summary>
    /// <param name="data">32-bit value.</param>
    public bool PutBytesRegister(byte[] data)
    {
      // Any length but 4 returns false and changes nothing.
      if (data.Length != 4) return false;
      int off = this.data.Length;
      Array.Resize(ref this.data, off + data.Length);
      Array.Copy(data, 0, this.data, off, data.Length);
      // Count is a ushort, so past 65535 registers it wraps to 0.
      ++Count;
      return true;
    }

    /// <summary>
    /// Insert Bytes array <paramref name="data"/> as a single 32-bit regsiter at zero-based <paramref name="index"/>.
    /// </summary>
    /// <param name="data">32-bit value.</param>
    /// <param name="index">Position index.</param>
    public bool InsertBytesRegister(byte[] data, int index)
    {
      // This overwrites in place, so Count and the length stay the same. The index is checked
      // first, so a bad index throws even for data of the wrong length.
      CheckIndex(index);
      if (data.Length != 4) return false;
      Array.Copy(data, 0, this.data, index * 4, data.Length);
      return true;
    }

    /// <summary>
    /// Puts Bytes array <paramref name="data"/> as a series of separate 32-bit registers from the last one.
    /// </summary>
    /// <param name="data">Bytes array.</param>
    public bool PutBytesRegisters(byte[] data)
    {
      // A partial last register is zero-padded at its end: 6 bytes give 2 registers, the second
      // ending 00 00. The resize leaves the caller's array alone.
      int registersCount = data.Length / 4;
      if (data.Length % 4 > 0)
      {
        ++registersCount;
        Array.Resize(ref data, registersCount * 4);
      }

      bool success = true;
      for (int n = 0; n < registersCount; n++)
      {
        byte[] registerData = new byte[4];
        Array.Copy(data, n * 4, registerData, 0, 4);
        if (!PutBytesRegister(registerData))
        {
          success = false;
        }
      }

      return success;
    }

    /// <summary>
    /// Retrieves bytes array as a single 32-bit register at zero-based <paramref name="index"/>
    /// </summary>
    /// <param name="index">Position index.</param>
    public byte[] GetBytesRegister(int index)
    {
      CheckIndex(index);
      var ret = new byte[4];
      Array.Copy(data, index * 4, ret, 0, 4);
      return ret;
    }

    /// <summary>
    /// Retrieves reversed array as a single 32-bit register at zero-based <paramref name="index"/>
    /// </summary>
    /// <param name="index">Position index.</param>
    public byte[] GetReversedBytesRegister(int index)
    {
      CheckIndex(index);
      var ret = new byte[4];
      Array.Copy(data, index * 4, ret, 0, 4);
      Array.Reverse(ret);
      return ret;
    }

    /// <summary>
    /// Each register is reversed on its own: 01 02 03 04 05 06 07 08 gives 04 03 02 01 08 07 06 05.
    /// </summary>
    public byte[] GetReversedBytesRegisters(int index, int count)
    {
      CheckIndex(index + count - 1);

      var ret = new byte[0];
      for (int n = 0; n < count; n++)
      {
        var register = GetReversedBytesRegister(index + n);
        Array.Resize(ref ret, ret.Length + 4);
        Array.Copy(register, 0, ret, n * 4, 4);
      }

      return ret;
    }

    public bool PutReversedBytesRegister(byte[] data)
    {
      var reversedData = new byte[data.Length];
      Array.Copy(data, 0, reversedData, 0, data.Length);
      Array.Reverse(reversedData);
      return PutBytesRegister(reversedData);
    }

    /// <summary>
    /// This zero-pads at the end, then reverses each 4-byte chunk: a b c d e f is stored as d c b
    /// a, 00 00 f e.
    /// </summary>
    public bool PutReversedBytesRegisters(byte[] data)
    {
      var reversedData = new byte[data.Length];
      Array.Copy(data, 0, reversedData, 0, data.Length);
      int registersCount = reversedData.Length / 4;
      if (reversedData.Length % 4 > 0)
      {
        ++registersCount;
        Array.Resize(ref reversedData, registersCount * 4);
      }

      bool success = true;
      for (int n = 0; n < registersCount; n++)
      {
        byte[] registerData = new byte[4];
        Array.Copy(reversedData, n * 4, registerData, 0, 4);
        Array.Reverse(registerData);
        if (!PutBytesRegister(registerData))
        {
          success = false;
        }
      }

      return success;
    }

    /// <summary>
    /// Returns unsigned 32-bit value from a single 32-bit register at zero-based <paramref name="index"/>.
    /// </summary>
    /// <param name="index">Position index.</param>
    public uint GetUInt32(int index)
    {
      CheckIndex(index);
      byte[] bytes = new byte[4];
      Array.Copy(data, index * 4, bytes, 0, 4);
      // The register holds its most significant byte first, and reversing suits BitConverter on a
      // little-endian host: 00 00 01 02 gives 258.
      Array.Reverse(bytes);
      return BitConverter.ToUInt32(bytes, 0);
    }

    /// <summary>
    /// Returns unsigned 16-bit value from a single 32-bit register at zero-based <paramref name="index"/>.
    /// </summary>
    /// <param name="index">Position index.</param>
    public ushort GetUInt16(int index)
    {
      CheckIndex(index);
      var bytes = new byte[2];
      // Only the low two bytes are read: 12 34 56 78 gives 0x5678.
      Array.Copy(data, index * 4 + 2, bytes, 0, 2);
      Array.Reverse(bytes);
      return BitConverter.ToUInt16(bytes, 0);
    }

    /// <summary>
    /// Returns ASCII string retrieved from a series of byte-reversed 32-bit registers from zero-based <paramref name="index"/>.
    /// </summary>
    /// <param name="index">Zero-based register index.</param>
    /// <param name="length">String length in bytes.</param>
    public string GetAscii(int index, int length)
    {
      CheckIndex(index);
      // This rounds up to whole registers: length 10 reads 3 registers.
      int registerLength = (length + 3) / 4;
      CheckIndex(index + registerLength - 1);
      byte[] fixedBytes = GetReversedBytesRegisters(index, registerLength);
      return ((string)new AsciiCodec(length).FromBytes(fixedBytes, 0)).Trim(charsToTrim);
    }

    public string GetReverseAscii(int index, int length)
    {
      CheckIndex(index);
      int registerLength = (int)Math.Ceiling(((double)length) / 4);
      CheckIndex(index + registerLength - 1);
      byte[] fixedBytes = GetBytesRegisters(index, registerLength);
      var str = (string)new AsciiCodec(length).FromBytes(fixedBytes, 0);
      // The text stops at the first NUL, and anything after it is dropped.
      int index2 = str.IndexOf('\0');
      if (index2 >= 0)
      {
        str = str.Substring(0, index2);
      }

      return str.Trim(charsToTrim);
    }

    public string GetPackedAscii(int index, int length)
    {
      CheckIndex(index);
      // Packed ASCII puts 4 characters in 3 bytes: length 8 gives 6 bytes from 2 registers, and
      // length 10 gives 7, with the fraction dropped.
      int newStringLength = length * 3 / 4;
      int registersCount = newStringLength / 4;
      if ((newStringLength % 4) > 0)
      {
        ++registersCount;
      }

      CheckIndex(index + registersCount - 1);
      byte[] fixedBytes = GetReversedBytesRegisters(index, registersCount);
      Array.Resize(ref fixedBytes, newStringLength);

      return ((string)new PackedAsciiCodec(length).FromBytes(fixedBytes, 0)).Trim(charsToTrim);
    }

    /// <summary>
    /// Returns float value from a single 32-bit register at zero-based <paramref name="index"/>.
    /// </summary>
    /// <param name="index">Position index.</param>
    public float GetFloat(int index)
    {
      CheckIndex(index);
      var bytes = new byte[4];
      Array.Copy(data, index * 4, bytes, 0, bytes.Length);
      Array.Reverse(bytes);
      return BitConverter.ToSingle(bytes, 0);
    }

    /// <summary>
    /// Returns a date from a single 32-bit register at zero-based <paramref name="index"/>.
    /// </summary>
    /// <param name="index">Position index.</param>
    public DateTime GetDate(int index)
    {
      CheckIndex(index);
      // Byte 0 is ignored, and byte 1 counts years after 1900 (range 1900 to 2155). A month or day
      // that DateTime rejects throws ArgumentOutOfRangeException.
      int year = data[index * 4 + 1] + 1900;
      int month = data[index * 4 + 2];
      int day = data[index * 4 + 3];
      return new DateTime(year, month, day);
    }

    /// <summary>
    /// Overwrites the 32-bit register at zero-based <paramref name="index"/> with unsigned 32-bit <paramref name="value"/>.
    /// </summary>
    /// <param name="value">32-bit value.</param>
    /// <param name="index">Position index.</param>
    public bool InsertUInt32(uint value, int index)
    {
      CheckIndex(index);
      byte[] data = BitConverter.GetBytes(value);
      Array.Reverse(data);
      return InsertBytesRegister(data, index);
    }

    /// <summary>
    /// Puts a single 32-bit register <paramref name="value"/> at the end of the data.
    /// </summary>
    /// <param name="value">32-bit value.</param>
    public bool PutUInt32(uint value)
    {
      byte[] data = BitConverter.GetBytes(value);
      Array.Reverse(data);
      return PutBytesRegister(data);
    }

    /// <summary>
    /// Puts unsigned 16-bit <paramref name="value"/> as a single 32-bit register at the end of the data.
    /// </summary>
    /// <param name="value">Register value.</param>
    public bool PutUInt16(ushort value)
    {
      var data = new byte[4];
      data[0] = (byte)0;
      data[1] = (byte)0;
      // 0x1234 is stored as 00 00 12 34, which is how GetUInt16 reads it.
      data[2] = (byte)((value & 0xFF00) >> 8);
      data[3] = (byte)(value & 0xFF);
      return PutBytesRegister(data);
    }

    /// <summary>
    /// Puts ASCII <paramref name="value"/> padded with spaces to <paramref name="length"/> into a series of 32-bit registers.
    /// </summary>
    /// <param name="value">String value.</param>
    /// <param name="length">String length.</param>
    public bool PutAscii(string value, int length)
    {
      // Each register is stored reversed, matching GetAscii. PutReverseAscii and GetReverseAscii
      // keep the stored order.
      string newValue = value.PadRight(length, ' ');
      byte[] data = new AsciiCodec(length).ToBytes(newValue);
      return PutReversedBytesRegisters(data);
    }

    public bool PutReverseAscii(string value, int length)
    {
      string newValue = value.PadRight(length, ' ');
      byte[] data = new AsciiCodec(length).ToBytes(newValue);
      return PutBytesRegisters(data);
    }

    public bool PutPackedAscii(string value, int length)
    {
      var data = new PackedAsciiCodec(length).ToBytes(value.PadRight(length, ' '));
      return PutReversedBytesRegisters(data);
    }

    /// <summary>
    /// Puts <paramref name="value"/> as a single 32-bit register (single precision) at the end of the data.
    /// </summary>
    /// <param name="value">Float value.</param>
    public bool PutFloat(float value)
    {
      // The value is an IEEE single, most significant byte first: 1.0f becomes 3F 80 00 00.
      byte[] data = BitConverter.GetBytes(value);
      Array.Reverse(data);
      return PutBytesRegister(data);
    }

    /// <summary>
    /// Puts <paramref name="value"/> as a date into a single 32-bit register at the end of the data.
    /// </summary>
    /// <param name="value">Date value.</param>
    public bool PutDate(DateTime value)
    {
      byte[] data = new byte[4];
      // A year outside 1900 to 2155 keeps only its low 8 bits.
      data[1] = (byte)(value.Year - 1900);
      data[2] = (byte)(value.Month);
      data[3] = (byte)(value.Day);
      return PutBytesRegister(data);
    }
    #endregion

    public override string ToString()
    {
      var hexData = string.Empty;
      if (data != null)
      {
        for (int n = 0; n < data.Length; n++)
        {
          hexData += data[n].ToString("X2");
          if ((n + 1) % 4 == 0) hexData += " ";
        }
      }

      if (string.IsNullOrEmpty(hexData))
      {
        hexData = "{}";
      }

      return string.Format("Offset={0}; Count={1}; Data={2}", Offset, Count, hexData);
    }

    private byte[] GetBytesRegisters(int index, int count)
    {
      CheckIndex(index + count - 1);
      byte[] ret = new byte[count * 4];
      for (int n = 0; n < count; n++)
      {
        Array.Copy(GetBytesRegister(index + n), 0, ret, n * 4, 4);
      }

      return ret;
    }

    private void CheckIndex(int index)
    {
      // Valid indices run from 0 to Count - 1.
      if (index >= Count || index < 0)
      {
        throw new IndexOutOfRangeException("Register index is out of range");
      }
    }
  }
}
