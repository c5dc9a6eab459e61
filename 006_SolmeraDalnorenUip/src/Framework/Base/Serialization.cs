using System;
using System.IO;
using System.Xml.Serialization;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Converts objects to and from XML strings with the <see cref="XmlSerializer"/>.
    /// </summary>
    public static class Serialization
    {
        public static string SerializeToXmlString(object value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Reads the object from the XML string; returns null if the string does not hold one.
        /// </summary>
        public static object DeserializeXmlString(string xml, Type type)
        {
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return new XmlSerializer(type).Deserialize(reader);
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.Trace(ex, "Cannot read {0} from XML.", type.Name);
                return null;
            }
        }
    }
}
