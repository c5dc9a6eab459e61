/*
 * Holds ATC measurements: AtcPoint is one distance and amplitude pair, and AtcRecord is an MCU
 * timestamp, a length and a list of points. Both implement IXmlSerializable by hand. A point is
 * written as two attributes, and a record as McuTimestamp and Len elements followed by an
 * ArrayOfAtcPoint list; each ReadXml expects that exact layout back. Record equality looks at Len
 * and the first Len points only and ignores the timestamp, so the same measurement read from two
 * log files compares equal.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Database.GARTAREX.Converter
{
    [Serializable]
    public class AtcPoint : System.Xml.Serialization.IXmlSerializable
    {
        public double Distance { get; set; }
        public double Amplitude { get; set; }

        /// <summary>
        /// Builds string with measured ATC data.
        /// </summary>
        /// <returns>String to be displayed.</returns>
        public string ToString()
        {
            return string.Format("D:{0},A:{1} ", Distance, Amplitude);
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads attributes only when the reader is on an element that has them, using the
        /// invariant culture. Read then moves past the element, which WriteXml leaves empty. In any
        /// other case the reader is not advanced and both values stay at their defaults.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader xml)
        {
            
            if (xml.NodeType == XmlNodeType.Element && xml.HasAttributes)
            {
                while (xml.MoveToNextAttribute())
                {
                    switch (xml.Name)
                    {
                        case "Distance":
                            this.Distance = double.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Amplitude":
                            this.Amplitude = double.Parse(xml.Value, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                    }
                }
                xml.Read();
            }
        }

        public void WriteXml(System.Xml.XmlWriter xml)
        {
            xml.WriteAttributeString("Distance", Distance.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xml.WriteAttributeString("Amplitude", Amplitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    [Serializable]
    public class AtcRecord : System.Xml.Serialization.IXmlSerializable
    {
        /// <summary>
        /// Both constructors start with Len 0 and an empty point list, so Points is not null after
        /// construction.
        /// </summary>
        public AtcRecord()
        {
            this.McuTimestamp = 0;
            this.Len = 0;
            this.Points = new List<AtcPoint>();
        }

        public AtcRecord(uint mcuTimestamp)
        {
            this.McuTimestamp = mcuTimestamp;
            this.Len = 0;
            this.Points = new List<AtcPoint>();
        }

        public uint McuTimestamp { get; set; }
        public uint Len { get; set; }
        public List<AtcPoint> Points { get; set; }

        /// <summary>
        /// Builds string with MCU timestamp, length and points.
        /// </summary>
        /// <returns>String to be displayed.</returns>
        public string ToString()
        {
            return string.Format("<{0}> (L:{1},P:{2}) ", McuTimestamp, Len, Points);
        }

        /// <summary>
        /// Compares two records considering all their points.
        /// Useful i.e. for comparison of same (identical) record in different log files.
        /// </summary>
        /// <param name="ar">The record to be compared.</param>
        /// <returns>True if objects are same.</returns>
        public bool Equals(AtcRecord ar)
        {
            if (ar == null)
            {
                return false;
            }
            // Len, not Points.Count, decides how many points are compared, so both lists must hold
            // at least Len points. With Len 0 on both sides, any two records are equal.
            bool sameCtx = (this.Len == ar.Len);
            for (int i = 0; i < this.Len; i++)
            {
                // CompareTo is used instead of ==, so two NaN values count as equal here.
                sameCtx = sameCtx && ((this.Points[i].Distance.CompareTo(ar.Points[i].Distance) == 0) && (this.Points[i].Amplitude.CompareTo(ar.Points[i].Amplitude) == 0));
            }
            return sameCtx;
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }


            // An object that is not an AtcRecord becomes null through the as cast and compares
            // unequal.
            return Equals((obj as AtcRecord));
        }
        public override int GetHashCode()
        {
            // Combines Len with every point by XOR, so the same points in a different order give
            // the same hash.
            int hash = this.Len.GetHashCode();
            foreach (AtcPoint ap in Points)
            {
                hash ^= ap.Distance.GetHashCode() ^ ap.Amplitude.GetHashCode();
            }
            return hash;
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader xml)
        {
            // The two scalar elements are read by position, not by name, so McuTimestamp must come
            // before Len, exactly as WriteXml writes them. A non-numeric value makes uint.Parse
            // throw.
            xml.ReadStartElement();
            McuTimestamp = uint.Parse(xml.ReadElementContentAsString());
            Len = uint.Parse(xml.ReadElementContentAsString());
            // The list is read only when the next element is ArrayOfAtcPoint; otherwise Points
            // keeps the list set by the constructor.
            if (xml.Name == "ArrayOfAtcPoint")
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<AtcPoint>));
                this.Points = (List<AtcPoint>)serializer.Deserialize(xml);
            }
            // Consumes the record's end tag so the reader continues after this record.
            xml.ReadEndElement();

        }

        public void WriteXml(System.Xml.XmlWriter xml)
        {
            // ReadXml depends on this element order.
            xml.WriteElementString("McuTimestamp", McuTimestamp.ToString());
            
            xml.WriteElementString("Len", Len.ToString());
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<AtcPoint>));
            serializer.Serialize(xml, Points);
            
        }
    }

}
