using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
	/// <summary>
	/// フィールドバスによるデータ送信要求情報を定義するクラス。
	/// </summary>
	public class FieldbusDataRequest : SendDataRequest
	{
		/// <summary>
		/// <see cref="FieldbusDataRequest"/> クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="commandData">送信データ本体。</param>
		public FieldbusDataRequest(FieldbusSendCommandData commandData) : this(commandData, DateTime.Now) { }

		/// <summary>
		/// <see cref="FieldbusDataRequest"/> クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="commandData">送信データ本体。</param>
		/// <param name="info">送信命令に付加する任意の情報。</param>
		public FieldbusDataRequest(FieldbusSendCommandData commandData, Dictionary<string, object> info) : this(commandData, DateTime.Now, info) { }

		/// <summary>
		/// <see cref="FieldbusDataRequest"/> クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="commandData">送信データ本体。</param>
		/// <param name="timestamp">命令の送信日時。</param>
		public FieldbusDataRequest(FieldbusSendCommandData commandData, DateTime timestamp) : base(timestamp) {
			// Constructors without a timestamp pass DateTime.Now, which is local time.
			CommandData = commandData;
		}

		/// <summary>
		/// <see cref="FieldbusDataRequest"/> クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="commandData">送信データ本体。</param>
		/// <param name="timestamp">命令の送信日時。</param>
		/// <param name="info">送信命令に付加する任意の情報。</param>
		public FieldbusDataRequest(FieldbusSendCommandData commandData, DateTime timestamp, Dictionary<string, object> info) : base(timestamp, info) {
			CommandData = commandData;
		}

		/// <summary>
		/// 送信データ本体を取得します。
		/// </summary>
		public FieldbusSendCommandData CommandData { get; }

		/// <summary>
		/// Gets the information attached to the request under <paramref name="key"/>.
		/// </summary>
		/// <typeparam name="T">The type of the information.</typeparam>
		/// <param name="key">The key of the information.</param>
		/// <param name="value">The information; default if there is none of type <typeparamref name="T"/>.</param>
		/// <returns>true if the request holds information of type <typeparamref name="T"/> under the key.</returns>
		public bool TryGetInfo<T>(string key, out T value)
		{
			// Returns false when no info is attached, the key is missing, or the stored value is
			// null or not a T. In those cases value is set to default.
			if (Info != null && Info.TryGetValue(key, out object item) && item is T typed)
			{
				value = typed;
				return true;
			}

			value = default(T);
			return false;
		}
	}
}
