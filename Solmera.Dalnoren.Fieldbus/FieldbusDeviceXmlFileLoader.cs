using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
	/// <summary>
	/// 伝送パラメータ
	/// </summary>
	public class BlockParameterInfo
	{
		/// <summary>
		/// <see cref="BlockParameterInfo"/> クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="name">伝送パラメータ名称。</param>
		/// <param name="index">パラメータインデックス。</param>
		/// <param name="subIndex">パラメータのサブインデックス。</param>
		public BlockParameterInfo(string name, uint index, uint subIndex)
		{
			Name = name;
			Index = index;
			SubIndex = subIndex;
		}

		/// <summary>
		/// 伝送パラメータ名称を取得します。
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// パラメータインデックスを取得します。
		/// </summary>
		public uint Index { get; }

		/// <summary>
		/// パラメータのサブインデックスを取得します。
		/// </summary>
		public uint SubIndex { get; }
	}

	/// <summary>
	/// フィールドバス通信の XML ファイルローダを定義するクラス。
	/// </summary>
	public class FieldbusDeviceXmlFileLoader : DeviceXmlFileLoaderBase
	{
		/// <summary>
		/// 指定された XML ファイルを読み込みことで、オブジェクトの状態を初期化します。
		/// </summary>
		/// <param name="stream">XML データが格納された、読み込むファイルのストリーム。</param>
		/// <param name="device">XML ファイルを該当させるデバイスインスタンス。</param>
		/// <returns>オブジェクトのインスタンスを正常に初期化できれば true、できなければ false。</returns>
		public override bool LoadInfo(StreamReader stream, IFieldDeviceLoad device)
		{
			// Only Parameters, Relations and BlockParameters elements are handled; other elements
			// are read past. Malformed XML surfaces as an exception, since this method itself
			// always returns true.
			using (XmlReader reader = XmlReader.Create(stream))
			{
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						if (reader.Name == "Parameters")
						{
							LoadParameters(reader.ReadSubtree(), device);
						}
						else if (reader.Name == "Relations")
						{
							LoadRelations(reader.ReadSubtree(), device);
						}
						else if (reader.Name == "BlockParameters")
						{
							LoadBlockParameters(reader.ReadSubtree(), device);
						}
					}
				}
			}
			return true;
		}


		/// <summary>
		/// 指定された XML ファイルを読み込みことで、オブジェクトの状態を初期化します。
		/// </summary>
		/// <param name="xml">伝送パラメータ情報リスト。</param>
		/// <param name="device">XML ファイルを該当させるデバイスインスタンス。</param>
		protected void LoadBlockParameters(XmlReader xml, IFieldDeviceLoad device)
		{
			FieldbusFieldDevice fieldDevice = device as FieldbusFieldDevice;
			// A device whose data service reads its model (FieldbusDeviceDataService) finds the block parameters there.
			FieldDeviceModel model = (device as FieldDeviceBase)?.Model ?? device as FieldDeviceModel;
			// When the device is neither kind, its BlockParameters subtree is not read here.
			if (fieldDevice != null || model != null)
			{
				List<BlockParameterInfo> infos = null;
				XDocument rootDocument = XDocument.Load(xml);
				if (rootDocument != null)
				{
					// Entry elements count at any depth. Each needs name, index and subIndex; a
					// missing attribute, or a value that is not a non-negative 32-bit integer,
					// throws and aborts loading.
					infos = (from o in rootDocument.Descendants("Entry")
							 select new BlockParameterInfo(o.Attribute("name").Value, uint.Parse(o.Attribute("index").Value), uint.Parse(o.Attribute("subIndex").Value))).ToList();
				}
				// Entries are appended, so loading twice without clearing duplicates them.
				fieldDevice?.BlockParametersInfo.AddRange(infos);
				if (model != null)
				{
					// An existing protocol model is reused so its entries are kept; only otherwise
					// is a new one attached.
					var fieldbusModel = model.ProtocolSpecificModel as FieldbusFieldDeviceModel ?? new FieldbusFieldDeviceModel();
					fieldbusModel.BlockParametersInfo.AddRange(infos);
					model.ProtocolSpecificModel = fieldbusModel;
				}
			}
		}
	}
}
