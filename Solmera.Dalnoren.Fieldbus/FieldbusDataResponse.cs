using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
	/// <summary>
	/// フィールドバスによるデータ送信応答情報を定義するクラス。
	/// </summary>
	public class FieldbusDataResponse : SendDataResponse
	{
		/// <summary>
		/// <see cref="FieldbusDataResponse"/> クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="commandData">受信データ本体。</param>
		/// <param name="status">応答のステータス。</param>
		public FieldbusDataResponse(FieldbusReceiveCommandData commandData, AsyncStatus status) : this(commandData, status, DateTime.Now) { }

		/// <summary>
		/// <see cref="FieldbusDataResponse"/> クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="commandData">受信データ本体。</param>
		/// <param name="status">応答のステータス。</param>
		/// <param name="timestamp">応答の受信日時。</param>
		public FieldbusDataResponse(FieldbusReceiveCommandData commandData, AsyncStatus status, DateTime timestamp) : base(status, timestamp) {
			// Stored as passed with no null check, so CommandData is null if the caller passes
			// null; status and timestamp go to the base, and the shorter overload stamps local
			// DateTime.Now.
			CommandData = commandData;
		}

		/// <summary>
		/// 受信データ本体を取得します。
		/// </summary>
		public FieldbusReceiveCommandData CommandData { get; }
	}
}
