/*
 * Keeps alert log records in Items, keyed by RecordID, and loads, merges and saves them. ReadXml
 * fills a storage from an optional Tag element and an ArrayOfAlertLogRecord list.
 * GetDeserializedData then merges such a freshly read instance into this one, rebuilding each
 * record's wall-clock TimeStamp from its MCU counter and a given origin. WriteXml saves only the
 * records whose MCU timestamps fall inside FileStart..FileEnd. Both the merge and the write leave
 * a count in CountInLastFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Database.GARTAREX.Converter
{
    public class AlertLogStorage : DataLogStorage
    {
        /// <summary>
        /// The parameterless form sets the log type to AlertLog and starts with an empty level
        /// context list.
        /// </summary>
        public AlertLogStorage()
            : base(DataLogType.AlertLog, new SortedList<uint, LevelContext>())
        {
            
        }
        public AlertLogStorage(DataLogType logType, SortedList<uint, LevelContext> contextList)
           : base(logType,contextList)
        {
            
        }

        /// <summary>
        /// Returns the smallest MCU timestamp among the alert records of instance, or 0 when it has
        /// none; for timestamps 500, 120 and 300 the result is 120. A record ID not yet stored is
        /// added. For an ID already stored, the existing object is kept, and it takes the incoming
        /// details only when it lacks them and the incoming record has them.
        /// </summary>
        public uint GetDeserializedData(AlertLogStorage instance, DateTime originTime)
        {
            uint minMcu = uint.MaxValue;
            uint count = 0;
            foreach (var pair in instance.Items)
            {
                DataLogRecord record = pair.Value as AlertLogRecord;
                if (record != null)
                {
                    // The incoming record's TimeStamp is rewritten in place from its MCU counter,
                    // even when an existing record with the same ID is kept instead.
                    record.TimeStamp = TimelineDbManager.GetTimeFromMcuTimestamp(record.McuTimeStamp, originTime);
                    if (!this.Items.ContainsKey(record.RecordID))
                    {
                        this.AddDataLogRecord(record);
                    }
                    else
                    {
                        AlertLogRecord llr = (AlertLogRecord)this.Items[record.RecordID];
                        var alr = record as AlertLogRecord;
                        if ((alr != null) && (llr != null) &&
                           (llr.DetailsAvailable != AlertLogRecord.DetailsAvailability.Available) &&
                           (alr.DetailsAvailable == AlertLogRecord.DetailsAvailability.Available))
                        {
                            llr.RecordType = record.RecordType;
                            llr.AlertDetailedInfo = alr.AlertDetailedInfo;
                            llr.AlertSummary = alr.AlertSummary;
                            llr.InfoSummary = alr.InfoSummary;
                            llr.Level = alr.Level;
                            llr.SignalStrength = alr.SignalStrength;
                            // Echo entries are copied into a new list, so the stored record shares
                            // no TrackedEchoInfo objects with instance.
                            llr.TrackedEcho = new List<TrackedEchoInfo>();
                            foreach (var te in alr.TrackedEcho)
                            {
                                var teCopy = new TrackedEchoInfo()
                                {
                                    Distance = te.Distance,
                                    Amplitude = te.Amplitude,
                                    Class = te.Class
                                };

                                llr.TrackedEcho.Add(teCopy);
                            }

                            llr.InternalTemperature = alr.InternalTemperature;
                            llr.UserDefinedSource1 = alr.UserDefinedSource1;
                            llr.UserDefinedSource2 = alr.UserDefinedSource2;
                            llr.UserDefined1 = alr.UserDefined1;
                            llr.UserDefined2 = alr.UserDefined2;
                            llr.DetailsAvailable = AlertLogRecord.DetailsAvailability.Available;
                        }

                    }
                    if (record.McuTimeStamp < minMcu)
                    {
                        minMcu = record.McuTimeStamp;
                    }
                }
                else
                {
                    // Entries that are not AlertLogRecord are counted here and reported in a
                    // single warning after the loop.
                    count++;
                }
            }

            if(count>0)
            {
                Logger.Trace(Solmera.Dalnoren.Framework.TraceLevel.Warning, "{0} Data Log records were skipped due to incorrect timestamp.",count);
            }

            if(minMcu==uint.MaxValue)
            {
                minMcu = 0;
            }

            // Counts every entry of instance, including the skipped ones.
            this.CountInLastFile = instance.Items.Count();
            return minMcu;
        }

        public override void ReadXml(XmlReader xml)
        {
            // Steps into the wrapper element. The Tag element is optional, but when present it
            // must read AlertLog, or loading stops with an ApplicationException.
            xml.ReadStartElement();
            if (xml.Name == "Tag")
            {
                string s = xml.ReadElementContentAsString();
                if (s != "AlertLog")
                {
                    throw new ApplicationException(string.Format("Incorrect tag detected. Expected 'AlertLog', detected '{0}'.", s));
                }
            }
            if (xml.Name == "ArrayOfAlertLogRecord")
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<AlertLogRecord>));
                List<AlertLogRecord> deserialized = (List<AlertLogRecord>)serializer.Deserialize(xml);
                foreach (AlertLogRecord rec in deserialized)
                {
                    // The indexer overwrites, so a RecordID that repeats in the file, or is
                    // already in Items, ends up holding the last record read.
                    this.Items[rec.RecordID] = rec;
                }
            }
            xml.ReadEndElement();
        }

        

        public override void WriteXml(XmlWriter xml)
        {
            // Reset before writing, so a failed serialization leaves 0 rather than the previous
            // file's count.
            this.CountInLastFile = 0;
            xml.WriteStartElement("Tag");
            xml.WriteString(this.Tag);
            xml.WriteEndElement();
            var l = this.Items.Values.ToList<DataLogRecord>();
            List<AlertLogRecord> saveThese = new List<AlertLogRecord>();
            foreach (var rec in l)
            {
                // Both bounds are inclusive: with FileStart 100 and FileEnd 200, records at 100
                // and 200 are saved and one at 201 is not. Every record in range must be an
                // AlertLogRecord, or the cast throws.
                if (rec.McuTimeStamp >= this.FileStart && rec.McuTimeStamp <= this.FileEnd)
                {
                    saveThese.Add((AlertLogRecord)rec);
                }
                
            }
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<AlertLogRecord>));
            serializer.Serialize(xml, saveThese);
            this.CountInLastFile = saveThese.Count;
        }
    }
}
