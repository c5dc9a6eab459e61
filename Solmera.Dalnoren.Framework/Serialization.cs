using System;
using System.IO;
using System.IO.Compression;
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
                // Serializes by the runtime type, so members of a derived class are written, and
                // reading back needs that same type. StringWriter is UTF-16, so the XML
                // declaration names utf-16. A null value throws.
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

        /// <summary>
        /// Writes the object to an XML file; returns 'False' if it cannot be written.
        /// </summary>
        public static bool SerializeToXmlFile(object value, string fileName)
        {
            return WriteFile(value, fileName, false);
        }

        /// <summary>
        /// Writes the object to a GZip-compressed XML file; returns 'False' if it cannot be written.
        /// </summary>
        public static bool SerializeToZippedXmlFile(object value, string fileName)
        {
            return WriteFile(value, fileName, true);
        }

        /// <summary>
        /// Reads the object from an XML file; returns null if the file does not hold one.
        /// </summary>
        public static object DeserializeXmlFile(string fileName, Type type)
        {
            try
            {
                using (var stream = File.OpenRead(fileName))
                {
                    return new XmlSerializer(type).Deserialize(stream);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is UnauthorizedAccessException)
            {
                Logger.Trace(ex, "Cannot read {0} from {1}.", type.Name, fileName);
                return null;
            }
        }

        private static bool WriteFile(object value, string fileName, bool zipped)
        {
            try
            {
                // Disposed in reverse order: the GZipStream is closed first, which writes its
                // trailer and closes the file. When not zipped, both variables hold the same
                // stream.
                using (Stream file = File.Create(fileName))
                using (Stream stream = zipped ? new GZipStream(file, CompressionMode.Compress) : file)
                {
                    new XmlSerializer(value.GetType()).Serialize(stream, value);
                }

                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is UnauthorizedAccessException)
            {
                Logger.Trace(ex, "Cannot write {0} to {1}.", value.GetType().Name, fileName);
                return false;
            }
        }
    }
}
