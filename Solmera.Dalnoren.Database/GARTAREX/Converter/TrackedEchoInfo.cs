/*
 * Holds one tracked echo peak (distance, amplitude and class number) and writes it as three XML
 * attributes. The two doubles are written and parsed with the invariant culture, so the decimal
 * separator does not follow the machine's locale. ReadXml reads the attributes of the current
 * element in any order and ignores unknown names.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

namespace Solmera.Dalnoren.Database.GARTAREX.Converter
{
    /// <summary>
    /// TrackedEchoInfo
    /// </summary>
    [Serializable]
    public class TrackedEchoInfo : IXmlSerializable
    {
        public double Distance { get; set; }
        public double Amplitude { get; set; }
        public UInt32 Class { get; set; }

        public String ToString()
        {
            return String.Format("D:{0},A:{1},C:{2} ", Distance, Amplitude, Class);
        }

        /// <summary>
        /// GetSchema for IXmlSerializable (Not used)
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// ReadXml for IXmlSerializable
        /// </summary>
        public void ReadXml(XmlReader xml)
        {
            // Only an element that has attributes is read and stepped past. In any other case the
            // reader is not moved.
            if (xml.NodeType == XmlNodeType.Element && xml.HasAttributes)
            {
                while (xml.MoveToNextAttribute())
                {
                    switch (xml.Name)
                    {
                        case "Distance":
                            Distance = double.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Amplitude":
                            Amplitude = double.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Class":
                            Class = uint.Parse(xml.Value);
                            break;
                    }
                }
                // MoveToNextAttribute leaves the reader on the last attribute, and Read moves on
                // to the next node after the element.
                xml.Read();
            }
        }

        /// <summary>
        /// WriteXml for IXmlSerializable (Not used)
        /// </summary>
        public void WriteXml(XmlWriter xml)
        {
            xml.WriteAttributeString("Distance", this.Distance.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xml.WriteAttributeString("Amplitude", this.Amplitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xml.WriteAttributeString("Class", this.Class.ToString());
        }
    }
}
