/*
 * Holds one device data log record and converts it between three forms. Parse decodes a fixed
 * 70-byte raw record. It first swaps each byte pair with Reverse2Bytes, then reads fields at fixed
 * offsets through the GetUInt32, GetUInt16 and GetInt16 helpers. ReadXml and WriteXml map the same
 * values to and from XML attributes and child elements. SerializeEchoCurve packs the echo curve
 * into one byte per bin. Amplitudes are linear in memory and stored as a logarithmic byte a that
 * stands for 10^(a/50).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Solmera.Dalnoren.Framework;
using System.Text;
using System.Linq;

namespace Solmera.Dalnoren.Database.GARTAREX.Converter
{
	[Serializable]
	public class DataLogRecord : IXmlSerializable
	{
		/// <summary>
		/// XmlSerializer calls this constructor before ReadXml. TrackedEcho stays null here until
		/// ReadXml or Parse assigns a list.
		/// </summary>
		public DataLogRecord()
		{
			Level = double.NaN;
			InternalTemperature = double.NaN;
			LoopVoltage = double.NaN;
		}

		/// <summary>
		/// With a known ID, Parse later rejects a buffer that holds a different ID.
		/// </summary>
		public DataLogRecord(uint recordId)
		{
			RecordID = recordId;
			Level = double.NaN;
			InternalTemperature = double.NaN;
			LoopVoltage = double.NaN;
			TrackedEcho = new List<TrackedEchoInfo>();
		}

		/// <summary>
		/// Copies the level, echoes and MCU timestamp. The echo list is shared with the alert
		/// record, not copied, and RecordID stays 0. A null argument sets nothing, which leaves
		/// Level at 0 rather than NaN and TrackedEcho null.
		/// </summary>
		public DataLogRecord(AlertLogRecord record)
		{
			if (record != null)
			{
				Level = record.Level;
				InternalTemperature = double.NaN;
				LoopVoltage = double.NaN;
				TrackedEcho = record.TrackedEcho;
				McuTimeStamp = record.McuTimeStamp;
			}
		}

		public uint RecordType { get; internal set; }

		public uint RecordID { get; internal set; }

		public uint McuTimeStamp { get; internal set; }

		public DateTime TimeStamp { get; internal set; }

		public uint AlertSummary { get; internal set; }

		public uint InfoSummary { get; internal set; }

		public double Level { get; internal set; }

		public double InternalTemperature { get; internal set; }

		public double LoopVoltage { get; internal set; }

		public List<TrackedEchoInfo> TrackedEcho
		{
			get { return trackedEcho; }
			internal set { trackedEcho = value; }
		}

		public uint UserDefinedSource1 { get; internal set; }

		public uint UserDefinedSource2 { get; internal set; }

		public uint UserDefined1 { get; internal set; }

		public uint UserDefined2 { get; internal set; }

		public double[] Amplitudes { get; set; }

		public double[] Distances { get; set; }

		public bool IsSelected { get { return isSelected; } set { isSelected = value; } }

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Consumes nothing unless the reader is on a DataLogRecord element that has attributes.
		/// Children are read in the fixed order WriteXml writes them: UserDefined, the tracked echo
		/// list, an optional EchoCurve, then the end tag.
		/// </summary>
		public virtual void ReadXml(XmlReader xml)
		{
			if (xml.Name == "DataLogRecord" && xml.HasAttributes)
			{
				while (xml.MoveToNextAttribute())
				{
					string xmlAttr = xml.Name;
					switch (xmlAttr)
					{
						case "RecordID":
							RecordID = UInt32.Parse(xml.Value);
							break;
						case "RecordType":
							RecordType = UInt32.Parse(xml.Value);
							break;
						case "TimeStamp":
							TimeStamp = DateTime.Parse(xml.Value,
								System.Globalization.CultureInfo.InvariantCulture);
							break;
						case "TimeStampMcu":
							McuTimeStamp = UInt32.Parse(xml.Value);
							break;
						case "AlertSummary":
							AlertSummary = UInt32.Parse(xml.Value);
							break;
						case "Level":
							Level = double.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture);
							break;
						case "IntTemperature":
							InternalTemperature = double.Parse(xml.Value,
								System.Globalization.CultureInfo.InvariantCulture);
							break;
						case "LoopVoltage":
							LoopVoltage = double.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture);
							break;
					}
				}

				// Read steps from the last attribute to the next node, which WriteXml makes the
				// UserDefined element.
				if (xml.Read() && xml.Name == "UserDefined")
				{
					while (xml.MoveToNextAttribute())
					{
						switch (xml.Name)
						{
							case "Source1":
								UserDefinedSource1 = UInt16.Parse(xml.Value);
								break;
							case "Value1":
								UserDefined1 = UInt32.Parse(xml.Value);
								break;
							case "Source2":
								UserDefinedSource2 = UInt16.Parse(xml.Value);
								break;
							case "Value2":
								UserDefined2 = UInt32.Parse(xml.Value);
								break;
						}
					}
				}

				// Deserialize consumes the whole list element, leaving the reader on the next
				// node, which is EchoCurve when one was written.
				if (xml.Read() && xml.Name == "ArrayOfTrackedEchoInfo")
				{
					XmlSerializer serializer = new XmlSerializer(typeof(List<TrackedEchoInfo>));
					TrackedEcho = (List<TrackedEchoInfo>)serializer.Deserialize(xml);
				}

				int len = 0;
				double start = 0.0;
				double step = 0.01;
				double[] amplitudes = new double[0];
				double[] distances = new double[0];

				// Each MoveToNextAttribute advances one attribute, so Length, Start, Step and
				// Amplitudes are recognized only in that order. A missing attribute misaligns
				// every later check.
				if (xml.Name == "EchoCurve")
				{
					if (xml.MoveToNextAttribute() && xml.Name == "Length")
					{
						len = Int32.Parse(xml.Value);
					}

					if (xml.MoveToNextAttribute() && xml.Name == "Start")
					{
						start = Double.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture);
					}

					if (xml.MoveToNextAttribute() && xml.Name == "Step")
					{
						step = Double.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture);
						// The reader is moved past EchoCurve and the record's end tag so the
						// caller stays in step, and Amplitudes and Distances remain unset.
						if (step <= 0)
						{
							Logger.Trace(TraceLevel.Warning,
								"Incorrect step of Distances array in record {0} ({1}). Record skipped.", RecordID,
								step);
							xml.Read();
							xml.ReadEndElement();
							return;
						}
					}

					if (xml.MoveToNextAttribute() && xml.Name == "Amplitudes")
					{
						// Each point takes two hex characters, and the smaller count wins; for
						// example, Length 5 with an 8-character string gives 4 points.
						int actualLen = xml.Value.Length / 2;
						if (len != actualLen)
						{
							Logger.Trace(TraceLevel.Warning,
								"Incorrect length of Amplitudes array in record {0} ({1} vs expected {2}).", RecordID,
								actualLen, len);
							len = actualLen < len ? actualLen : len;
						}

						System.Array.Resize(ref amplitudes, len);
						System.Array.Resize(ref distances, len);
						for (int i = 0; i < len; i++)
						{
							if ((i * 2 + 1) < xml.Value.Length)
							{
								string s1 = System.Convert.ToString(xml.Value[i * 2]);
								string s2 = System.Convert.ToString(xml.Value[i * 2 + 1]);
								string s = s1 + s2;
								// Hex "64" is 100 and gives 10^(100/50) = 100; point i lies at
								// start + i*step.
								byte a = byte.Parse(s, System.Globalization.NumberStyles.HexNumber);
								amplitudes[i] = Math.Pow(10.0, a / 50.0);
								distances[i] = start + i * step;
							}
						}
					}

					xml.Read();
				}

				// An empty curve leaves Amplitudes and Distances null on a new record, and
				// WriteXml treats null as no curve.
				if (amplitudes.Length > 0)
				{
					Amplitudes = amplitudes;
					Distances = distances;
				}

				xml.ReadEndElement();
			}
		}

		/// <summary>
		/// Writes into the element the serializer has already opened, in the order ReadXml expects.
		/// </summary>
		public virtual void WriteXml(XmlWriter xml)
		{
			xml.WriteAttributeString("RecordID", RecordID.ToString());
			xml.WriteAttributeString("RecordType", RecordType.ToString());
			xml.WriteAttributeString("TimeStamp", TimeStamp.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xml.WriteAttributeString("TimeStampMcu", McuTimeStamp.ToString());
			xml.WriteAttributeString("AlertSummary", AlertSummary.ToString());
			xml.WriteAttributeString("Level", Level.ToString(CultureInfo.InvariantCulture));
			xml.WriteAttributeString("IntTemperature", InternalTemperature.ToString(CultureInfo.InvariantCulture));
			xml.WriteAttributeString("LoopVoltage", LoopVoltage.ToString(CultureInfo.InvariantCulture));

			xml.WriteStartElement("UserDefined");
			xml.WriteAttributeString("Source1", UserDefinedSource1.ToString());
			xml.WriteAttributeString("Value1", UserDefined1.ToString());
			xml.WriteAttributeString("Source2", UserDefinedSource2.ToString());
			xml.WriteAttributeString("Value2", UserDefined2.ToString());
			xml.WriteEndElement();
			XmlSerializer serializer = new XmlSerializer(typeof(List<TrackedEchoInfo>));
			serializer.Serialize(xml, TrackedEcho);

			// Step is derived from the first two distances, so a curve with fewer than two points
			// is not written.
			if ((Amplitudes == null) || (Distances == null) || Distances.Length < 2)
			{
				return;
			}

			xml.WriteStartElement("EchoCurve");
			xml.WriteAttributeString("Length", Amplitudes.Length.ToString(System.Globalization.CultureInfo.InvariantCulture));

			// Only the first distance and the first gap are written, so ReadXml rebuilds the
			// distances evenly spaced even if they were not.
			double startDist = Distances[0];
			double step = Distances[1] - Distances[0];
			xml.WriteAttributeString("Start", startDist.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xml.WriteAttributeString("Step", step.ToString(System.Globalization.CultureInfo.InvariantCulture));

			StringBuilder valueStr = new StringBuilder();
			for (int i = 0; i < Amplitudes.Length; i++)
			{
				// 50*log10 inverts the read decoding; the result is clamped to 0..255 and rounded
				// by Convert.ToByte. Amplitude 100 writes "64", and amplitudes between 0 and 1
				// write "00".
				double amp = 50 * Math.Log10(Amplitudes[i]);
				amp = amp > 255 ? 255 : amp;
				amp = amp < 0 ? 0 : amp;
				byte b = Convert.ToByte(amp);
				valueStr.Append(b.ToString("X2"));
			}

			xml.WriteAttributeString("Amplitudes", valueStr.ToString());
			xml.WriteEndElement();
		}

		/// <summary>
		/// Uses the same byte encoding as WriteXml, taking bin spacing and first distance from the
		/// first two Distances, with a fixed factor of 1.0 and offset of 0.0. It needs Amplitudes
		/// and at least two Distances.
		/// </summary>
		public byte[] SerializeEchoCurve(out int length, out double binToDist, out double zeroDist,
			out double scFactor, out double scOffset)
		{
			length = Amplitudes.Length;
			binToDist = Distances[1] - Distances[0];
			zeroDist = Distances[0];
			scFactor = 1.0;
			scOffset = 0.0;
			byte[] data = new byte[length];
			for (int i = 0; i < Amplitudes.Length; i++)
			{
				double amp = 50 * Math.Log10(Amplitudes[i]);
				amp = amp > 255 ? 255 : amp;
				amp = amp < 0 ? 0 : amp;
				data[i] = Convert.ToByte(amp);
			}

			return data;
		}

		public override string ToString()
		{
			StringBuilder strBuilder = new StringBuilder();
			strBuilder.AppendFormat("ID:{0} ", RecordID);
			strBuilder.AppendFormat("RT:{0} ", RecordType);
			strBuilder.AppendFormat("TS:{0:G},", TimeStamp);
			strBuilder.AppendFormat("[{0}] ", McuTimeStamp);
			strBuilder.AppendFormat("AS:{0} ", AlertSummary);
			strBuilder.AppendFormat("Lvl:{0} ", Level);
			strBuilder.AppendFormat("InT:{0} ", InternalTemperature);
			strBuilder.AppendFormat("Vlt:{0} ", LoopVoltage);
			strBuilder.AppendFormat("Pks[{0}] ", TrackedEcho.Count);
			return strBuilder.ToString();
		}

		/// <summary>
		/// Get Data Log Record from raw data buffer
		/// </summary>
		/// <param name="buffer">Data buffer with record to parse</param>
		/// <param name="offset">Offset of the Data Log record in the buffer</param>
		/// <param name="originTime">Origin time - goes with Data Log file date</param>
		/// <param name="recordID">record ID - set by a method any way</param>
		public bool Parse(byte[] buffer, uint offset, DateTime originTime, out uint recordID)
		{
			// Returns false when fewer than 70 bytes remain after offset. Any exception while
			// decoding is logged and also gives false, possibly after some fields were already
			// set.
			uint size = DataLogRecordSize;

			recordID = 0;
			if (buffer.Length - offset < size)
			{
				return false;
			}

			try
			{
				// Field layout after the swap: ID at 0, type at 4, MCU timestamp at 5, alert
				// summary at 9, level at 13, ten 4-byte echo slots from 15, temperature at 55,
				// loop voltage at 57, and user-defined values at 58, 60, 62 and 66.
				byte[] data = Reverse2Bytes(buffer, offset, size);
				recordID = GetUInt32(data, 0);
				// RecordID is not assigned here; only the recordID output receives the parsed ID.
				if (RecordID > 0 && RecordID != recordID)
				{
					return false;
				}

				RecordType = data[4];
				McuTimeStamp = GetUInt32(data, 5);
				TimeStamp = TimelineDbManager.GetTimeFromMcuTimestamp(McuTimeStamp, originTime);
				AlertSummary = GetUInt32(data, 9);
				Int16 val = GetInt16(data, 13);
				// Level is stored in hundredths, so a raw 1234 gives 12.34.
				Level = (double)val / 100;

				List<TrackedEchoInfo> tracks = new List<TrackedEchoInfo>();
				TrackedEchoInfo track;

				for (uint i = 0; i < MaxTrackInBuffer; i++)
				{
					track = new TrackedEchoInfo();

					val = GetInt16(data, i * 4 + 15);
					Byte amp = data[15 + i * 4 + 2];
					// Each slot holds a signed distance in hundredths, an amplitude byte and a
					// class byte. A slot with zero distance and zero amplitude counts as empty and
					// is skipped.
					if (val != 0 || amp != 0)
					{
						track.Distance = (double)val / 100;
						track.Amplitude = Math.Pow(10, amp / 50d);
						track.Class = data[15 + i * 4 + 3];
						tracks.Add(track);
					}
				}

				TrackedEcho = tracks;

				val = GetInt16(data, 55);
				// A raw temperature of 1250 gives 25.0, and a raw loop voltage of 100 gives 20.0.
				InternalTemperature = val / 50.0;
				LoopVoltage = data[57] / 5.0;
				UserDefinedSource1 = GetUInt16(data, 58);
				UserDefinedSource2 = GetUInt16(data, 60);
				UserDefined1 = GetUInt32(data, 62);
				UserDefined2 = GetUInt32(data, 66);
			}
			catch (Exception ex)
			{
				Logger.Trace(ex, "Error on parse Data Log record {0}.", RecordID);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Bytes B0 B1 B2 B3 become B1 B0 B3 B2. The check needs size rounded up to an even count
		/// past offset, so offset 10 with size 70 needs 80 bytes.
		/// </summary>
		public byte[] Reverse2Bytes(byte[] buffer, uint offset, uint size)
		{
			uint arraySize = ((size / 2) + size % 2) * 2 + offset;
			if (buffer.Length < arraySize)
			{
				throw new IndexOutOfRangeException("Buffer length is not enough or offset/size is out of range");
			}

			byte[] data = new byte[size];
			for (uint i = 0; i < size; i += 2)
			{
				data[i] = buffer[(int)(offset + i) + 1];
				data[i + 1] = buffer[offset + i];
			}

			if (size % 2 > 0)
			{
				data[size] = buffer[(int)(offset + size) + 1];
			}

			return data;
		}

		/// <summary>
		/// BitConverter reads in the machine's byte order; fewer than four bytes left at offset
		/// throws IndexOutOfRangeException.
		/// </summary>
		private uint GetUInt32(byte[] buffer, uint offset)
		{
			if (offset > buffer.Length - 4)
			{
				throw new IndexOutOfRangeException("Offset is out of range");
			}

			byte[] data = new byte[4];
			data[0] = buffer[offset];
			data[1] = buffer[offset + 1];
			data[2] = buffer[offset + 2];
			data[3] = buffer[offset + 3];
			return BitConverter.ToUInt32(data, 0);
		}

		private UInt16 GetUInt16(byte[] buffer, uint offset)
		{
			if (offset > buffer.Length - 2)
			{
				throw new IndexOutOfRangeException("Offset is out of range");
			}

			byte[] data = new byte[2];
			data[0] = buffer[offset];
			data[1] = buffer[offset + 1];
			return BitConverter.ToUInt16(data, 0);
		}

		private Int16 GetInt16(byte[] buffer, uint offset)
		{
			if (offset > buffer.Length - 2)
			{
				throw new IndexOutOfRangeException("Offset is out of range");
			}

			byte[] data = new byte[2];
			data[0] = buffer[offset];
			data[1] = buffer[offset + 1];
			return BitConverter.ToInt16(data, 0);
		}

		/// <summary>
		/// Matches dataLogRecordSize in DataLogStorage, which derives its frame sizes from it.
		/// </summary>
		private const uint DataLogRecordSize = 70;
		private const uint MaxTrackInBuffer = 10;

		private bool isSelected;
		private List<TrackedEchoInfo> trackedEcho;
	}
}
