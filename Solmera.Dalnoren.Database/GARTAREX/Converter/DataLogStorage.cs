/*
 * Keeps the records of one short-term or long-term data log in a dictionary sorted by record ID,
 * along with header values reported by the device. UpdateHeader stores the device count, last ID,
 * derived first ID and interval. AddDataLogRecord, GetDeserializedData and LoadFromXmlFile merge
 * records in, and HasStartTime and UpdateStartTime relate the held IDs to the device range.
 * SetSaveFileRange sets an inclusive MCU timestamp window that WriteXml applies when the save
 * methods write a Tag element and the record list, which ReadXml reads back. StorageLock is taken
 * for adds, header updates, the write snapshot and the frame searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Logger = Solmera.Dalnoren.Framework.Logger;
using TraceLevel = Solmera.Dalnoren.Framework.TraceLevel;

namespace Solmera.Dalnoren.Database.GARTAREX.Converter
{
	[Serializable]
	public class DataLogStorage : IXmlSerializable
	{

		//*****************************************************************
		// DataLogStorage functions
		//*****************************************************************
		public DataLogStorage()
		{
			// XmlSerializer needs this constructor. The log starts short-term with scaling 1, and
			// ReadXml may change the type from the Tag element.
			dataLogType = DataLogType.ShortTerm;
			dataLog = new SortedDictionary<uint, DataLogRecord>();
			dataLogIntervalScaling = (uint)(dataLogType == DataLogType.LongTerm ? IntervalScaleFactor : 1);
		}

		/// <summary>
		/// Long-term logs start with scaling 15, short-term logs with 1.
		/// </summary>
		public DataLogStorage(DataLogType logType, SortedList<uint, LevelContext> contextList)
		{
			if (contextList == null)
			{
				throw new ArgumentNullException("contextList");
			}

			ContextList = contextList;
			dataLogType = logType;
			dataLog = new SortedDictionary<uint, DataLogRecord>();
			dataLogIntervalScaling = (uint)(logType == DataLogType.LongTerm ? IntervalScaleFactor : 1);

		}

		public List<TrendRecord> Trend
		{
			get { return trendList; }
			internal set { trendList = value; }
		}

		public DateTime StartTime
		{
			get { return dataLogStartTime; }
			internal set { dataLogStartTime = value; }
		}

		public UInt32 Interval
		{
			get { return dataLogInterval; }
		}

		public UInt32 IntervalScaling
		{
			get { return dataLogIntervalScaling; }
		}

		public UInt32 CountInDevice
		{
			get { return dataLogNumItemsInDevice; }
		}

		public int CountInUip
		{
			get { return dataLog.Count; }
		}

		public SortedDictionary<UInt32, DataLogRecord> Items
		{
			get { return dataLog; }
		}

		public SortedList<UInt32, LevelContext> ContextList { get; internal set; }

		//************ Data Log IDs **********
		public UInt32 LastRecordIdInUip
		{
			// Returns the highest held ID, or 0 when the log is empty.
			get
			{
				UInt32 last = 0;
				if (dataLog.Keys.Count > 0)
				{
					last = dataLog.Keys.Max();
				}

				return last;
			}
		}

		public UInt32 LastRecordIdInDevice
		{
			get { return lastRecordIdInDevice; }
		}

		public UInt32 FirstRecordIdInUip
		{
			get
			{
				UInt32 last = 0;
				if (dataLog.Keys.Count > 0)
				{
					last = dataLog.Keys.Min();
				}

				return last;
			}
		}

		//************ Data Log Records **********
		public DataLogType LogType
		{
			get { return dataLogType; }
		}

		public string Tag
		{
			get { return dataLogType.ToString(); }
		}

		public DataLogRecord First
		{
			get
			{
				if (dataLog.Count == 0)
				{
					return null;
				}

				return dataLog.First().Value;
			}
		}

		public DataLogRecord Last
		{
			get
			{
				if (dataLog.Count == 0)
				{
					return null;
				}

				return dataLog.Last().Value;
			}
		}

		//************ Save file interval **********
		public uint FileStart
		{
			get { return fileStartMcuTimestamp; }
		}

		public uint FileEnd
		{
			get { return fileEndMcuTimestamp; }
		}

		public int CountInLastFile
		{
			get { return countInLastFile; }
			internal set { countInLastFile = value; }
		}

		public object SaveFileLock { get { return saveFileLock; } }

		public bool HasStartTime
		{
			// True when the first device ID derived by UpdateHeader is held.
			get { return Items.Keys.Contains(firstRecordIdInDevice); }
		}

		protected object StorageLock { get { return storageLock; } }

		/// <summary>
		/// True when the first n device IDs, capped at the device count, are all held; an n of 0
		/// gives true.
		/// </summary>
		public bool HasStartTimeDeep(uint n)
		{
			bool result = true;
			n = Math.Min(n, CountInDevice);
			for (uint id = 0; id < n; id++)
			{
				result &= Items.Keys.Contains((uint)(firstRecordIdInDevice + id));
			}
			return result;
		}

		public void AddDataLogRecord(DataLogRecord record)
		{
			lock (StorageLock)
			{
				dataLog[record.RecordID] = record;
			}
		}

		/// <summary>
		/// The record is 35 16-bit registers, so the frame is 35 registers, or 36 on an odd
		/// address, which is 70 or 72 bytes through GetFrameSizeBytes.
		/// </summary>
		public byte GetFrameSizeReg16(bool isOddAddress)
		{
			// if the data frame crosses the multiple of record ID boundary, add an additional recordr
			return isOddAddress ? (byte)(dataLogRecordSizeReg16 + 1) : dataLogRecordSizeReg16;
		}

		public byte GetFrameSizeBytes(bool isOddAddress)
		{
			return (byte)(2 * GetFrameSizeReg16(isOddAddress));
		}

		public void UpdateHeader(UInt32 numItems, UInt32 lastID, UInt32 lastMcuTimestamp,
			UInt32 interval, UInt32 scaling, DateTime originTime)
		{
			lock (StorageLock)
			{
				dataLogNumItemsInDevice = numItems;
				lastRecordIdInDevice = lastID;
				// Device IDs are contiguous up to lastID, so 100 items ending at 500 start at 401;
				// with no items the first ID is 0.
				firstRecordIdInDevice = (uint)(numItems > 0 ? lastID - numItems + 1 : 0);
				lastRecordMcuTimestampInDevice = lastMcuTimestamp;

				this.originTime = originTime;
				dataLogInterval = interval;
				// Short-term logs ignore the scaling the device reports.
				dataLogIntervalScaling = dataLogType == DataLogType.ShortTerm ? 1 : scaling;
			}
		}

		/// <summary>
		/// Walks down from the first device ID over any older held IDs and takes the timestamp of
		/// the oldest one. The indexer throws KeyNotFoundException when neither the first device ID
		/// nor the ID just below it is held.
		/// </summary>
		public void UpdateStartTime()
		{
			uint i = firstRecordIdInDevice;
			while (Items.Keys.Contains(i - 1))
			{
				i--;
			}

			StartTime = Items[i].TimeStamp;
		}

		/// <summary>
		/// Re-stamps each loaded record from its MCU timestamp and the given origin, then merges
		/// it, so a duplicate ID replaces the held record. Returns the smallest MCU timestamp, or 0
		/// when instance is empty.
		/// </summary>
		public UInt32 GetDeserializedData(DataLogStorage instance, DateTime originTime)
		{
			UInt32 minMcuTimestamp = UInt32.MaxValue;
			UInt32 records = 0;

			foreach (DataLogRecord record in instance.Items.Values)
			{
				record.TimeStamp = TimelineDbManager.GetTimeFromMcuTimestamp(record.McuTimeStamp, originTime);

				AddDataLogRecord(record);
				minMcuTimestamp = record.McuTimeStamp < minMcuTimestamp ? record.McuTimeStamp : minMcuTimestamp;
			}

			if (records > 0)
			{
				Logger.Trace(TraceLevel.Warning,
					"{0} Data Log records were skipped due to incorrect timestamp.", records);
			}

			if (minMcuTimestamp == UInt32.MaxValue)
			{
				minMcuTimestamp = 0;
			}

			countInLastFile = instance.Items.Count(); // these records come from a Data Log File (not from device)
			return minMcuTimestamp;
		}

		public void SetSaveFileRange(uint start, uint end)
		{
			fileStartMcuTimestamp = start;
			fileEndMcuTimestamp = end;
		}

		/// <summary>
		/// Two zeros mean "use the stored range", so an explicit 0..0 query cannot be made; both
		/// bounds are inclusive.
		/// </summary>
		public uint GetNumRecordsToSave(uint start = 0, uint end = 0)
		{
			if (start == 0 && end == 0)
			{
				start = fileStartMcuTimestamp;
				end = fileEndMcuTimestamp;
			}

			uint count = 0;
			foreach (DataLogRecord record in dataLog.Values)
			{
				if (record.McuTimeStamp >= start && record.McuTimeStamp <= end)
				{
					count++;
				}
			}

			return count;
		}

		public void SaveToZipXmlFile(string fileName, uint countDelta)
		{
			lock (SaveFileLock)
			{
				// Saves only when the held count exceeds totalSaveCount + countDelta; for example,
				// 0 and 10 need at least 11 records. A failure is logged, not thrown.
				if (Items.Count > 0 && Items.Count > totalSaveCount + countDelta)
				{
					if (!Framework.Serialization.SerializeToZippedXmlFile(this, fileName))
					{
						Logger.Trace(TraceLevel.Error, "Error on save {0} data log to file {1}", Tag, fileName);
					}
				}
			}
		}

		public void SaveToXmlFile(string fileName, uint countDelta)
		{
			lock (SaveFileLock)
			{
				if (Items.Count > 0 && Items.Count > totalSaveCount + countDelta)
				{
					if (!Framework.Serialization.SerializeToXmlFile(this, fileName))
					{
						Logger.Trace(TraceLevel.Error, "Error on save {0} data log to file {1}", Tag, fileName);
					}
				}
			}
		}

		/// <summary>
		/// Merges only the records of the deserialized storage; its Tag and header are not taken,
		/// and any exception is logged.
		/// </summary>
		public void LoadFromXmlFile(string fileName)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(List<DataLogRecord>));

				DataLogStorage instance = Framework.Serialization.DeserializeXmlFile(fileName, typeof(DataLogStorage)) as DataLogStorage;
				if (instance != null)
				{
					foreach (DataLogRecord record in instance.Items.Values)
					{
						AddDataLogRecord(record);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Trace(ex, "Error save {0} data log to file {1}", Tag, fileName);
			}
		}

		//*****************************************************************
		// IXmlSerializable Members
		//*****************************************************************

		public XmlSchema GetSchema()
		{
			return null;
		}

		public virtual void ReadXml(XmlReader xml)
		{
			// ReadStartElement consumes the wrapper element. Tag is optional but must come before
			// the record list, and Enum.Parse throws on an unknown tag.
			xml.ReadStartElement();
			if (xml.Name == "Tag")
			{
				string tag = xml.ReadElementContentAsString();
				dataLogType = (DataLogType)Enum.Parse(typeof(DataLogType), tag);
			}

			if (xml.Name == "ArrayOfDataLogRecord")
			{
				XmlSerializer serializer = new XmlSerializer(typeof(List<DataLogRecord>));
				List<DataLogRecord> records = (List<DataLogRecord>)serializer.Deserialize(xml);
				foreach (DataLogRecord record in records)
				{
					dataLog[record.RecordID] = record;
				}
			}

			xml.ReadEndElement();
		}

		public virtual void WriteXml(XmlWriter xml)
		{
			// Reset first so a failed write leaves 0; it is set to the written count at the end.
			countInLastFile = 0;
			xml.WriteStartElement("Tag");
			xml.WriteString(Tag);
			xml.WriteEndElement();

			var records = new List<DataLogRecord>();
			List<DataLogRecord> snapshot;
			// The copy is taken under StorageLock so serialization runs without holding the lock.
			lock (StorageLock)
			{
				snapshot = dataLog.Values.ToList();
			}
			foreach (DataLogRecord dataLogRecord in snapshot)
			{
				// The window is inclusive, and the default 0..UInt32.MaxValue keeps every record.
				if (dataLogRecord.McuTimeStamp >= fileStartMcuTimestamp
				    && dataLogRecord.McuTimeStamp <= fileEndMcuTimestamp)
				{
					records.Add(dataLogRecord);
				}
			}

			XmlSerializer serializer = new XmlSerializer(typeof(List<DataLogRecord>));
			serializer.Serialize(xml, records);
			countInLastFile = records.Count;
		}

		//*********************PRIVATE HELPERS*******************************
		private bool FindFrameAroundCursorBackward(DateTime cursorTime, out uint start, out uint  end, ref uint interval)
		{
			// Walks down from the newest record: start becomes the newest record older than
			// cursorTime and end the held record after it, while interval gets the seconds between
			// the last consecutive IDs seen. Returns false when the cursor is past the newest
			// record or before StartTime, and the log must not be empty. Example: IDs 10, 11, 12
			// at 0, 120, 240 s with a cursor at 130 s give start 11, end 12, interval 120.
			UInt32 lastId = LastRecordIdInUip;
			start = end = 0;
			if (dataLog[lastId].TimeStamp < cursorTime || StartTime > cursorTime)
			{
				return false;
			}

			lock (StorageLock)
			{
				IEnumerable<DataLogRecord> backwardLog = dataLog.Values.OrderByDescending(r => r.RecordID);
				foreach (var record in backwardLog)
				{
					if ((lastId - record.RecordID) == 1)
					{
						interval = (uint)(dataLog[lastId].TimeStamp - record.TimeStamp).TotalSeconds;
					}

					if (record.TimeStamp < cursorTime)
					{
						start = record.RecordID;
						end = lastId;
						return true;
					}
					lastId = record.RecordID;
				}

				// No held record is older than the cursor, so the frame runs from the first device
				// ID up to the oldest held one.
				start = firstRecordIdInDevice;
				end = lastId;
			}

			return true;
		}

		private bool FindFrameAroundCursorForward(DateTime cursorTime, out uint start, out uint end, ref uint interval)
		{
			// Mirrors the backward search, walking up from the oldest record: end becomes the
			// oldest record newer than cursorTime and start the held record before it. This search
			// has no StartTime check.
			UInt32 firstId = FirstRecordIdInUip;
			start = end = 0;
			if (dataLog[firstId].TimeStamp > cursorTime)
			{
				return false;
			}

			lock (StorageLock)
			{
				IEnumerable<DataLogRecord> backwardLog = dataLog.Values.OrderBy(r => r.RecordID);
				foreach (var record in backwardLog)
				{
					if ((record.RecordID - firstId) == 1)
					{
						interval = (uint)(record.TimeStamp - dataLog[firstId].TimeStamp).TotalSeconds;
					}

					if (record.TimeStamp > cursorTime)
					{
						start = firstId;
						end = record.RecordID;
						return true;
					}
					firstId = record.RecordID;
				}

				// No held record is newer than the cursor, so the frame runs from the newest held
				// ID to the last device ID.
				start = firstId;
				end = lastRecordIdInDevice;
			}

			return true;
		}

		/// <summary>
		/// Starting after end, finds the first ID missing from the log, then sets end to the next
		/// held ID after it, or to the last device ID if there is none. Returns false when there is
		/// no gap or when a held record newer than endTime comes first. Example: with 10, 11 and 14
		/// held, last device ID 20 and end 11, the result is start 12, end 14.
		/// </summary>
		private bool FindNextEmptyFrameAfterCursor(ref uint start, ref uint end, DateTime endTime)
		{
			start = end;
			for (uint id = end + 1; id <= lastRecordIdInDevice; id++)
			{
				if (dataLog.Keys.Contains(id))
				{
					if (dataLog[id].TimeStamp > endTime)
					{
						return false;
					}
				}
				else
				{
					start = id;
					break;
				}
			}

			if (start == end)
			{
				return false;
			}

			end = start;
			for (uint id = start + 1; id <= lastRecordIdInDevice; id++)
			{
				if (dataLog.Keys.Contains(id))
				{
					end = id;
					break;
				}
			}

			if (end == start)
			{
				end = lastRecordIdInDevice;
			}
			return true;
		}

		//*************** CLASS VARIABLES *************

		private readonly SortedDictionary<uint, DataLogRecord> dataLog;
		private DataLogType dataLogType;

		List<TrendRecord> trendList;
		private object storageLock = new object();
		private object saveFileLock = new object();

		/// <summary>
		/// Scaling for long-term logs until UpdateHeader supplies the device value.
		/// </summary>
		private const int IntervalScaleFactor = 15;
		/// <summary>
		/// The same 70-byte record size that DataLogRecord.Parse reads.
		/// </summary>
		private const byte dataLogRecordSize = 70;
		private readonly byte dataLogRecordSizeReg16 = (byte)(dataLogRecordSize / 2);

		// device header
		private UInt32 dataLogInterval = 120;
		private UInt32 dataLogIntervalScaling = 1;
		UInt32 dataLogNumItemsInDevice;
		UInt32 firstRecordIdInDevice;
		UInt32 lastRecordIdInDevice;
		UInt32 lastRecordMcuTimestampInDevice;

		// saved data frame
		UInt32 totalSaveCount;
		/// <summary>
		/// Set by GetDeserializedData to the number of records loaded, and by WriteXml to the
		/// number written.
		/// </summary>
		int countInLastFile;

		// time
		// t0 - dateTime at mcu time 0
		// dataLogStartTime - dateTime of the logStartTime
		DateTime originTime = DateTime.MaxValue;

		// These parameters are updated in DataLogStorage
		private DateTime dataLogStartTime = DateTime.MaxValue;

		// save data file info
		UInt32 fileStartMcuTimestamp;
		/// <summary>
		/// Defaults to the maximum so the whole log is in range until SetSaveFileRange narrows it.
		/// </summary>
		UInt32 fileEndMcuTimestamp = UInt32.MaxValue;
	}
}
