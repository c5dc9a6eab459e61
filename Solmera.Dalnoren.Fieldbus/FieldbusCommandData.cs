/*
 * Gives fieldbus command data its byte layout. Each numeric getter copies a fixed-width slice of
 * Data at the given offset, reverses it and hands it to BitConverter, so on a little-endian host
 * the buffer is read most-significant byte first. The PutValue and PutAscii methods build bytes in
 * the same reversed order and pass them to PutBytes, so a value written by one reads back through
 * its matching getter. The receive and send subclasses add only error or parameter metadata kept
 * beside the payload, which they put ahead of the base string form.
 */
using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
	/// <summary>
	/// フィールドバス通信用コマンドデータクラスを定義するクラス。
	/// </summary>
	public abstract class FieldbusCommandData : CommandDataBase
	{
		/// <summary>
		/// <see cref="FieldbusCommandData"/> クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="data">コマンドデータを返します。</param>
		public FieldbusCommandData(byte[] data) : base(data) { }

		/// <summary>
		/// Array.Copy throws if offset plus four runs past the end of Data; the reversal works on
		/// the copy, so Data itself keeps its order.
		/// </summary>
		public override float GetFloat(int offset)
		{
			byte[] data = new byte[4];
			Array.Copy(Data, offset, data, 0, 4);
			Array.Reverse(data);
			return BitConverter.ToSingle(data, 0);
		}
		public override string GetAscii(int index, int length)
		{
			byte[] bytes = new byte[length];
			Array.Copy(Data, index, bytes, 0, length);
			// Trim strips the space padding that PutAscii adds, so "AB" written into a 6-byte
			// field reads back as "AB"; leading spaces are removed as well.
			return ((string)(new AsciiCodec(length).FromBytes(bytes, 0))).Trim();
		}
		/// <summary>
		/// Reads four bytes laid out as day, month, year minus 1900 and an ignored fourth byte:
		/// {15, 6, 124, 0} reverses to {0, 124, 6, 15}, giving 15 June 2024.
		/// </summary>
		public override DateTime GetDate(int index)
		{
			byte[] data = new byte[4];
			Array.Copy(Data, index, data, 0, 4);
			Array.Reverse(data);
			int year = data[1] + 1900;
			int month = data[2];
			int day = data[3];
			// A zero or out-of-range month or day makes the DateTime constructor throw
			// ArgumentOutOfRangeException.
			return new DateTime(year, month, day);
		}
		/// <summary>
		/// The 16-bit getters differ only in signedness: bytes {0xFF, 0xFE} give -2 here and 65534
		/// from GetUInt16.
		/// </summary>
		public override short GetInt16(int offset)
		{
			byte[] data = new byte[2];
			Array.Copy(Data, offset, data, 0, 2);
			Array.Reverse(data);
			return BitConverter.ToInt16(data, 0);
		}
		public override ushort GetUInt16(int offset)
		{
			byte[] data = new byte[2];
			Array.Copy(Data, offset, data, 0, 2);
			Array.Reverse(data);
			return BitConverter.ToUInt16(data, 0);
		}
		public override int GetInt32(int offset)
		{
			byte[] data = new byte[4];
			Array.Copy(Data, offset, data, 0, 4);
			Array.Reverse(data);
			return BitConverter.ToInt32(data, 0);
		}
		public override uint GetUInt32(int offset)
		{
			byte[] data = new byte[4];
			Array.Copy(Data, offset, data, 0, 4);
			Array.Reverse(data);
			return BitConverter.ToUInt32(data, 0);
		}

		/// <summary>
		/// Writes the four IEEE 754 bytes of value in the order GetFloat reads them back.
		/// </summary>
		public override void PutValue(float value)
		{
			byte[] data = BitConverter.GetBytes(value);
			Array.Reverse(data);
			PutBytes(data);
		}
		public override void PutValue(uint value)
		{
			byte[] data = BitConverter.GetBytes(value);
			Array.Reverse(data);
			PutBytes(data);
		}
		public override void PutValue(DateTime value)
		{
			// Builds the mirror of GetDate's layout, so after reversal the bytes are day, month,
			// year minus 1900, zero; the byte cast keeps only the low eight bits, so only years
			// 1900 to 2155 read back unchanged.
			byte[] data = new byte[] { 0x00, (byte)(value.Year - 1900), (byte)value.Month, (byte)value.Day };
			Array.Reverse(data);
			PutBytes(data);
		}
		public override void PutAscii(string value, int length)
		{
			// Pads with spaces to length before encoding so the field fills the width GetAscii
			// reads; PadRight does not shorten a value that is already longer than length.
			byte[] data = new AsciiCodec(length).ToBytes(value.PadRight(length, ' '));
			PutBytes(data);
		}
	}

	/// <summary>
	/// フィールドバス通信の受信データを定義するクラス。
	/// </summary>
	public class FieldbusReceiveCommandData : FieldbusCommandData
	{
		/// <summary>
		/// <see cref="FieldbusReceiveCommandData"/> クラスのインスタンスを初期化します。
		/// </summary>
		public FieldbusReceiveCommandData(ushort errorClassification, short errorDetails, string errorDetailsDescription) : this(errorClassification, errorDetails, errorDetailsDescription, new byte[] {}) {
		}
		/// <summary>
		/// <see cref="FieldbusReceiveCommandData"/> クラスのインスタンスを初期化します。
		/// </summary>
		public FieldbusReceiveCommandData(ushort errorClassification, short errorDetails, string errorDetailsDescription, byte[] data) : base(data) {
			ErrorClassification = errorClassification;
			ErrorDetails = errorDetails;
			ErrorDetailsDescription = errorDetailsDescription;
		}
		/// <summary>
		/// エラー分類を取得します。
		/// </summary>
		public ushort ErrorClassification { get; }
		/// <summary>
		/// エラー内容を取得します。
		/// </summary>
		public short ErrorDetails { get; }
		/// <summary>
		/// エラー内容の文字列表現を取得します。
		/// </summary>
		public string ErrorDetailsDescription { get; }

		/// <summary>
		/// 現在のオブジェクトを表す文字列を返します。
		/// </summary>
		public override string ToString() {
			// Joins classification and details with "; " before the base text;
			// ErrorDetailsDescription is not included.
			return ErrorClassification.ToString() + "; " + ErrorDetails.ToString() + "; " + base.ToString();
		}
	}

	/// <summary>
	/// フィールドバス通信の送信データを定義するクラス。
	/// </summary>
	public class FieldbusSendCommandData : FieldbusCommandData
	{
		/// <summary>
		/// <see cref="FieldbusSendCommandData"/> クラスのインスタンスを初期化します。
		/// </summary>
		public FieldbusSendCommandData(FieldbusOperation operationtype, uint parameterIndex, uint parameterSubIndex) : this(operationtype, parameterIndex, parameterSubIndex, new byte[] {}) {
		}
		/// <summary>
		/// <see cref="FieldbusSendCommandData"/> クラスのインスタンスを初期化します。
		/// </summary>
		public FieldbusSendCommandData(FieldbusOperation operationType, uint parameterIndex, uint parameterSubIndex, byte[] data) : base(data) {
			OperationType = operationType;
			ParameterIndex = parameterIndex;
			ParameterSubIndex = parameterSubIndex;
		}
		/// <summary>
		/// 操作内容を取得します。
		/// </summary>
		public FieldbusOperation OperationType { get; }
		/// <summary>
		/// パラメータインデックスをを取得します。
		/// </summary>
		public uint ParameterIndex { get; }
		/// <summary>
		/// パラメータのサブインデックスをを取得します。
		/// </summary>
		public uint ParameterSubIndex { get; }

		/// <summary>
		/// 現在のオブジェクトを表す文字列を返します。
		/// </summary>
		public override string ToString() {
			// Puts the operation name, index and sub-index, each followed by "; ", ahead of the
			// base text.
			return OperationType.ToString() + "; " + ParameterIndex.ToString() + "; " + ParameterSubIndex.ToString() + "; " + base.ToString();
		}
	}
}
