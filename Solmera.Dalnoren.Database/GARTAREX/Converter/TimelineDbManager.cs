/*
 * Loads a timeline database from XML into lists keyed by MCU timestamp and into log storages.
 * Level contexts and ATC records go into sorted lists, and the alert log and the short and long
 * term data logs go into storages. ReadXml takes the children in a fixed order: Header,
 * ArrayOfLevelContext, ArrayOfAtcRecord, AlertLogStorage, then up to two DataLogStorage elements.
 * Each step runs only if its element is the next node. GetTimeFromMcuTimestamp turns an MCU
 * timestamp into real time at 200 ms per tick.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Solmera.Dalnoren.Database.GARTAREX.Converter
{
    /// <summary>
    /// TimelineDbManager
    /// </summary>
    public class TimelineDbManager : IXmlSerializable
    {
        /// <summary>
        /// MCU Time Stamp Resolution
        /// </summary>
        const uint McuTimestampResolution = 200;

        /// <summary>
        /// Fields
        /// </summary>
        SortedList<uint, LevelContext> contextList;
        /// <summary>
        /// Keyed by MCU timestamp. ReadXml assigns through the indexer, so a record with a
        /// timestamp already present replaces the older one.
        /// </summary>
        SortedList<uint, AtcRecord> atcRecordsList;
        DataLogStorage liveEchoLog;
        /// <summary>
        /// These logs are null until ReadXml assigns them. ReadXml leaves a log unchanged when its
        /// element is absent or deserializes to null.
        /// </summary>
        DataLogStorage shortDataLog;
        DataLogStorage longDataLog;
        AlertLogStorage alertLog;

        /// <summary>
        /// Short Term Log
        /// </summary>
        public DataLogStorage ShortLog
        {
            get
            {
                return shortDataLog;
            }
        }

        /// <summary>
        /// Long Term Log
        /// </summary>
        public DataLogStorage LongLog
        {
            get
            {
                return longDataLog;
            }
        }

        /// <summary>
        /// Alert List (Ordered)
        /// </summary>
        public AlertLogStorage AlertLog
        {
            get
            {
                return alertLog;
            }
        }

        /// <summary>
        /// Echo storage
        /// </summary>
        public DataLogStorage LiveEchoLog
        {
            get
            {
                return liveEchoLog;
            }
        }

        /// <summary>
        /// Context List
        /// </summary>
        public SortedList<uint, LevelContext> ContextList
        {
            get
            {
                return contextList;
            }
        }

        /// <summary>
        /// ATC Records List
        /// </summary>
        public SortedList<uint, AtcRecord> AtcRecordsList
        {
            get
            {
                return atcRecordsList;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TimelineDbManager()
        {
            // Both lists are created here and never replaced, so ContextList and AtcRecordsList
            // are never null. The logs start null.
            contextList = new SortedList<uint, LevelContext>();
            atcRecordsList = new SortedList<uint, AtcRecord>();
            liveEchoLog = null;
        }

        /// <summary>
        /// GetTimeFromMcuTimestamp
        /// </summary>
        public static DateTime GetTimeFromMcuTimestamp(uint mcuTimestamp, DateTime originTime)
        {
            // DateTime.MaxValue marks an unknown origin and is returned unchanged. Otherwise each
            // tick adds 200 ms, e.g. timestamp 50 adds 10 seconds to the origin. Multiplying in
            // double avoids the uint wraparound that mcuTimestamp * 200 would hit above about 21.4
            // million ticks.
            return originTime != DateTime.MaxValue
                ? originTime.AddMilliseconds(mcuTimestamp * (double)McuTimestampResolution)
                : originTime;
        }

        #region IXmlSerializable

        /// <summary>
        /// GetSchema for IXmlSerializable (Not used)
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// ReadXml for IXmlSerializable
        /// </summary>
        public void ReadXml(System.Xml.XmlReader xml)
        {
            // Moves past the wrapping element, so the name checks below see its first child.
            xml.ReadStartElement();

            //////////////////////////////////////////////////////////////////////////
            // TimelineDbManager Header
            if (xml.Name == "Header")
            {
                // Deserializing moves the reader past the Header element, so the next check sees
                // the element that follows it.
                var head = new XmlSerializer(typeof(Header));
                var header = (Header)head.Deserialize(xml);
            }

            //////////////////////////////////////////////////////////////////////////
            // TimelineDbManager ContextList
            if (xml.Name == "ArrayOfLevelContext")
            {
                var list = new XmlSerializer(typeof(List<LevelContext>));
                var cont = (List<LevelContext>)list.Deserialize(xml);
                foreach (var c in cont)
                {
                    // The context's timestamp is cast to uint for the key. A later context with
                    // the same timestamp replaces the earlier one.
                    contextList[(uint)c.McuTimestamp] = c;
                }
            }

            //////////////////////////////////////////////////////////////////////////
            // TimelineDbManager AtcRecords
            if (xml.Name == "ArrayOfAtcRecord")
            {
                var list = new XmlSerializer(typeof(List<AtcRecord>));
                var atcs = (List<AtcRecord>)list.Deserialize(xml);
                foreach (var a in atcs)
                {
                    atcRecordsList[a.McuTimestamp] = a;
                }
            }

            //////////////////////////////////////////////////////////////////////////
            // TimelineDbManager Alert
            if (xml.Name == "AlertLogStorage")
            {
                var list = new XmlSerializer(typeof(AlertLogStorage));
                var alert = (AlertLogStorage)list.Deserialize(xml);
                // A null result keeps the alert log already held.
                if (alert != null)
                {
                    alertLog = alert;
                }
            }

            //////////////////////////////////////////////////////////////////////////
            // TimelineDbManager ShortTermLogTrend
            if (xml.Name == "DataLogStorage")
            {
                // Both data log checks test the same element name, so only order tells them apart.
                // The first DataLogStorage becomes the short term log, and a second one directly
                // after it becomes the long term log.
                var trend = new XmlSerializer(typeof(DataLogStorage));
                var log = (DataLogStorage)trend.Deserialize(xml);
                if (log != null)
                {
                    shortDataLog = log;
                }
            }

            //////////////////////////////////////////////////////////////////////////
            // TimelineDbManager LongTermLogTrend
            if (xml.Name == "DataLogStorage")
            {
                var trend = new XmlSerializer(typeof(DataLogStorage));
                var log = (DataLogStorage)trend.Deserialize(xml);
                if (log != null)
                {
                    longDataLog = log;
                }
            }

            // Closes the wrapping element. A child with an unknown name or in another order is
            // still unread here, so ReadEndElement throws XmlException.
            xml.ReadEndElement();
        }

        /// <summary>
        /// WriteXml for IXmlSerializable (Not used)
        /// </summary>
        public void WriteXml(XmlWriter xml)
        {
        }

        #endregion
    }
}
