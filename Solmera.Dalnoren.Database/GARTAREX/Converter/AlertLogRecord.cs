/*
 * Represents one alert entry of a data log and converts it to and from XML. ReadXml and WriteXml
 * share one layout: the record's scalar values as attributes of the AlertLogRecord element, then a
 * UserDefined child with four attributes, then the tracked echo list as ArrayOfTrackedEchoInfo.
 * DetailsAvailable records whether the detail fields have been filled. It starts as NotRead, and
 * AlertLogStorage.GetDeserializedData uses it to decide when a stored record may take its details
 * from a newer copy. ToString gives a compact one-line dump built on the base record's text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Database.GARTAREX.Converter
{
    /// <summary>
    /// Adds alert code, change direction, detail code, format, signal strength and details state to
    /// the values it inherits from DataLogRecord. InfoSummary, AlertSummary, Level,
    /// InternalTemperature, the user-defined values and TrackedEcho are not declared here, so they
    /// come from the base type.
    /// </summary>
    public class AlertLogRecord : DataLogRecord
    {
        /// <summary>
        /// WriteXml stores these numeric values and ReadXml casts them back, so renumbering a
        /// member changes the meaning of existing files.
        /// </summary>
        public enum DetailsAvailability
        {
            NotRead = 0,
            Available = 1,
            NotAvailable = 2
        };

        //=====================================================================
        // Object constructor
        //=====================================================================
        public AlertLogRecord()
        {
            // Both constructors start at NotRead, so a new record is not treated as holding
            // details until ReadXml or a merge in AlertLogStorage sets Available.
            this.DetailsAvailable = DetailsAvailability.NotRead;
        }

        public AlertLogRecord(uint recordID) :
            base(recordID)
        {
            this.DetailsAvailable = DetailsAvailability.NotRead;
        }

        //=====================================================================
        // Object properties
        //=====================================================================
        /// <summary>
        /// Code of the alert.
        /// </summary>
        public uint AlertCode { get; internal set; }

        /// <summary>
        /// This field indicates if alert is set or cleared.
        /// </summary>
        public uint AlertChangeDirection { get; internal set; }

        /// <summary>
        /// Enables easy to use Boolean operator for detecting if the Alert Set 
        /// was detected here or in the MCU.
        /// </summary>
        public bool IsAlertWasSetHere
        {
            // Only the value 1 counts as set here; 0 and every other code read as false.
            get { return this.AlertChangeDirection == 1; }
        }


        /// <summary>
        /// Defines what alert condition caused the Alert Record to be logged.
        /// This information is added to the Log Record for your PC application
        /// to decide what exactly did happen when Alert was set or cleared.
        /// </summary>
        public uint AlertDetailedInfo { get; internal set; }

        /// <summary>
        /// Alert Record format recognition.
        /// </summary>
        public uint AlertLogDataFormat { get; internal set; }

        /// <summary>
        /// Signal strength in percents.
        /// </summary>
        public double SignalStrength { get; internal set; }

        /// <summary>
        /// Indication if alert details are available.
        /// </summary>
        public DetailsAvailability DetailsAvailable { get; internal set; }

        //---------------------------------------------------------------------
        // This method returns information about the Alert Log Record as 
        // a string.
        //---------------------------------------------------------------------
        public string ToString()
        {
            // Starts from the base record's text and appends each alert field as a two-letter tag,
            // a colon and the value, followed by a space. For example, AlertCode 17 adds "AC:17 ",
            // and DetailsAvailable prints its enum name, as in "DA:Available ".
            string temp = base.ToString();
            StringBuilder sb = new StringBuilder(temp);
            sb.AppendFormat("AC:{0} ", AlertCode);
            sb.AppendFormat("AA:{0} ", AlertChangeDirection);
            sb.AppendFormat("DI:{0} ", AlertDetailedInfo);
            sb.AppendFormat("IS:{0} ", InfoSummary);
            sb.AppendFormat("DF:{0} ", AlertLogDataFormat);
            sb.AppendFormat("SS:{0} ", SignalStrength);
            sb.AppendFormat("DA:{0} ", DetailsAvailable);
            return sb.ToString();
        }

        /// <summary>
        /// Fills the record from a reader positioned on an AlertLogRecord start element. With any
        /// other element name, or an element without attributes, nothing is read and the reader is
        /// not moved.
        /// </summary>
        public override void ReadXml(XmlReader xml)
        {
            if ((xml.Name == "AlertLogRecord")&&(xml.HasAttributes))
            {
                // Attributes are matched by name, so their order does not matter and unknown names
                // are ignored. A malformed number makes Parse throw, and the fields read before it
                // stay set. Doubles and the timestamp use the invariant culture, so a decimal
                // point parses the same on any machine.
                while (xml.MoveToNextAttribute())
                {
                    switch (xml.Name)
                    {
                        case "RecordID":
                            this.RecordID = uint.Parse(xml.Value);
                            break;
                        case "RecordType":
                            this.RecordType = uint.Parse(xml.Value);
                            break;
                        case "TimeStamp":
                            this.TimeStamp = DateTime.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "TimeStampMcu":
                            this.McuTimeStamp = uint.Parse(xml.Value);
                            break;
                        case "AlertCode":
                            this.AlertCode = uint.Parse(xml.Value);
                            break;
                        case "AlertChangeDir":
                            this.AlertChangeDirection = uint.Parse(xml.Value);
                            break;
                        case "AlertDetails":
                            this.AlertDetailedInfo = uint.Parse(xml.Value);
                            break;
                        case "AlertSummary":
                            this.AlertSummary = uint.Parse(xml.Value);
                            break;
                        case "InfoSummary":
                            this.InfoSummary = uint.Parse(xml.Value);
                            break;
                        case "Level":
                            this.Level = double.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "SignalStrength":
                            this.SignalStrength = double.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "IntTemperature":
                            this.InternalTemperature = double.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "DetailsAvailable":
                            // The number is cast without a range check, so a value such as 5 is
                            // kept as an undefined enum value rather than rejected.
                            this.DetailsAvailable = (DetailsAvailability)uint.Parse(xml.Value);
                            break;
                    }
                   
                }
                // Read moves off the attributes to the first node inside the element. UserDefined
                // is only recognised if it is that very node, which matches the order WriteXml
                // produces.
                if (xml.Read() && (xml.Name == "UserDefined"))
                {
                    while (xml.MoveToNextAttribute())
                    {
                        switch (xml.Name)
                        {
                            case "Source1":
                                this.UserDefinedSource1 = ushort.Parse(xml.Value);
                                break;
                            case "Value1":
                                this.UserDefined1 = uint.Parse(xml.Value);
                                break;
                            case "Source2":
                                this.UserDefinedSource2 = ushort.Parse(xml.Value);
                                break;
                            case "Value2":
                                this.UserDefined2 = uint.Parse(xml.Value);
                                break;
                        }
                    }
                }
                // The second Read moves past UserDefined, which WriteXml writes as an empty
                // element, to the echo list; the serializer then consumes the whole list element.
                if (xml.Read() && (xml.Name == "ArrayOfTrackedEchoInfo"))
                {
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<TrackedEchoInfo>));
                    this.TrackedEcho = (List<TrackedEchoInfo>)serializer.Deserialize(xml);
                }
                // Consumes the closing AlertLogRecord tag so the caller's reader continues after
                // this record.
                xml.ReadEndElement();
            }
        }
      

        /// <summary>
        /// Attributes come first because an XmlWriter cannot add attributes to the current element
        /// once a child element has started. The attribute names and their order mirror ReadXml.
        /// </summary>
        public override void WriteXml(XmlWriter xml)
        {
            xml.WriteAttributeString("RecordID", this.RecordID.ToString());
            xml.WriteAttributeString("RecordType", this.RecordType.ToString());
            // The invariant general format keeps whole seconds only, so fractions of a second are
            // lost on a round trip through ReadXml.
            xml.WriteAttributeString("TimeStamp", this.TimeStamp.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xml.WriteAttributeString("TimeStampMcu", this.McuTimeStamp.ToString());
            xml.WriteAttributeString("AlertCode", this.AlertCode.ToString());
            xml.WriteAttributeString("AlertChangeDir", this.AlertChangeDirection.ToString());
            xml.WriteAttributeString("AlertDetails", this.AlertDetailedInfo.ToString());
            xml.WriteAttributeString("AlertSummary", this.AlertSummary.ToString());
            xml.WriteAttributeString("InfoSummary", this.InfoSummary.ToString());
            xml.WriteAttributeString("Level", this.Level.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xml.WriteAttributeString("SignalStrength", this.SignalStrength.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xml.WriteAttributeString("IntTemperature", this.InternalTemperature.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Stored as a number rather than a name, to match the cast in ReadXml.
            xml.WriteAttributeString("DetailsAvailable", ((uint)this.DetailsAvailable).ToString());
            xml.WriteStartElement("UserDefined");
            xml.WriteAttributeString("Source1", this.UserDefinedSource1.ToString());
            xml.WriteAttributeString("Value1", this.UserDefined1.ToString());
            xml.WriteAttributeString("Source2", this.UserDefinedSource2.ToString());
            xml.WriteAttributeString("Value2", this.UserDefined2.ToString());
            xml.WriteEndElement();
            // XmlSerializer names a List<TrackedEchoInfo> root ArrayOfTrackedEchoInfo, which is
            // the name ReadXml looks for.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<TrackedEchoInfo>));
            serializer.Serialize(xml, this.TrackedEcho);

        }
    }
}
