/*
 * Stores live echo curve records as a data log storage and reads and writes their XML form.
 * ReadXml expects an optional Tag element, then an optional ArrayOfDataLogRecord. It puts each
 * deserialized record into Items keyed by RecordID, so a later record with the same ID replaces an
 * earlier one. WriteXml writes the Tag, then only the records whose MCU timestamp lies between
 * FileStart and FileEnd, and leaves their number in CountInLastFile. The Trend list is kept apart
 * from Items and can only be set from inside the assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Solmera.Dalnoren.Database.GARTAREX.Converter
{
    /// <summary>
    /// LiveEchoLogStorage
    /// </summary>
    public class LiveEchoLogStorage : DataLogStorage
    {
        /// <summary>
        /// Float Echo Live record
        /// </summary>
        private List<EchoCurveRecord> liveEchoList;

        /// <summary>
        /// Live echo curve records
        /// </summary>
        public List<EchoCurveRecord> Trend
        {
            get
            {
                return liveEchoList;
            }
            internal set
            {
                liveEchoList = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public LiveEchoLogStorage()
        {
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logType"></param>
        public LiveEchoLogStorage(DataLogType logType, SortedList<uint, LevelContext> contextList)
            : base(logType, contextList)
        {
        }

        #region IXmlSerializable

        /// <summary>
        /// ReadXml for IXmlSerializable
        /// </summary>
        public override void ReadXml(XmlReader xml)
        {
            // Moves past the storage's own start element, so the name checks below look at its
            // first child.
            xml.ReadStartElement();

            //////////////////////////////////////////////////////////////////////////
            // DataLogStorage Tag
            if (xml.Name == "Tag")
            {
                var tag = xml.ReadElementContentAsString();
            }

            //////////////////////////////////////////////////////////////////////////
            // DataLogStorage DataLog
            if (xml.Name == "ArrayOfDataLogRecord")
            {
                var items = new XmlSerializer(typeof(List<DataLogRecord>));
                var unpk = (List<DataLogRecord>)items.Deserialize(xml);  // deserialize all items
                foreach (var u in unpk)
                {
                    // Add to dictionary, accessed by log item ID (offset within log)
                    Items[u.RecordID] = u;
                }
            }

            // The end element must come right after the two optional children in that order. Any
            // other child leaves the reader off the end element, and ReadEndElement throws
            // XmlException.
            xml.ReadEndElement();
        }

        /// <summary>
        /// WriteXml for IXmlSerializable
        /// </summary>
        public override void WriteXml(XmlWriter xml)
        {
            // Reset before writing, so an exception during serialization leaves 0 rather than the
            // previous file's count.
            CountInLastFile = 0;

            // Write tag info.
            xml.WriteStartElement("Tag");
            xml.WriteString(Tag);
            xml.WriteEndElement();

            //////////////////////////////////////////////////////////////////////////
            // DataLogStorage DataLog
            var list = new List<DataLogRecord>();
            List<DataLogRecord> snapshot;
            // Items is copied under StorageLock, so the filtering and serialization below work on
            // a fixed snapshot and hold the lock only for the copy.
            lock (StorageLock)
            {
                snapshot = Items.Values.ToList();
            }

            foreach (var u in snapshot)
            {
                // Both bounds are inclusive: with FileStart 100 and FileEnd 200, records stamped
                // 100 and 200 are written and one stamped 201 is not.
                if (u.McuTimeStamp >= FileStart && u.McuTimeStamp <= FileEnd)
                {
                    list.Add(u);
                }
            }

            var items = new XmlSerializer(typeof(List<DataLogRecord>));
            items.Serialize(xml, list);
            CountInLastFile = list.Count;
        }

        #endregion
    }
}
