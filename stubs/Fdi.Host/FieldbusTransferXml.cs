// Stand-in FDI host for tests and the example host (not the vendor's code).
// Reads the Foundation Fieldbus "sendData" request and writes the "receiveData" reply with the element, attribute and
// namespace names of the XmlSerializer classes FieldbusTransferSendData / FieldbusReceiveData of Solmera.Dalnoren.Fdi
// (that assembly is not referenced):
//   <sendData xmlns="http://fieldbus.org/2012/fdi/profile/foundation" OPERATION="READ|WRITE|GETOD" OD_INDEX="uint"
//             OD_SUB_INDEX="uint" DATA="hexBinary" />
//   <receiveData xmlns="..." DATA="hexBinary"><ResponseCode ErrorClass="ushort" AdditionalCode="short"
//             AdditionalDescription="string" /></receiveData>   (ResponseCode only when the request failed)

using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Fdi.Host
{
    /// <summary>
    /// Reads and writes the XML of Foundation Fieldbus direct access transfers.
    /// </summary>
    internal static class FieldbusTransferXml
    {
        /// <summary>
        /// The namespace of the Foundation Fieldbus FDI profile.
        /// </summary>
        public const string Namespace = "http://fieldbus.org/2012/fdi/profile/foundation";

        /// <summary>
        /// Reads a Fieldbus request.
        /// </summary>
        /// <param name="root">The root element of the request; must be sendData of the Fieldbus profile namespace.</param>
        /// <param name="operation">The operation: READ, WRITE or GETOD.</param>
        /// <param name="index">The object dictionary index.</param>
        /// <param name="subIndex">The object dictionary sub-index.</param>
        /// <returns>The data to write (empty if the request has none).</returns>
        public static byte[] ReadSendData(XmlElement root, out string operation, out uint index, out uint subIndex)
        {
            if (root.LocalName != "sendData" || root.NamespaceURI != Namespace)
            {
                throw new FormatException("Expected a Fieldbus sendData element, found " + root.Name + ".");
            }

            operation = root.GetAttribute("OPERATION");
            index = XmlConvert.ToUInt32(root.GetAttribute("OD_INDEX"));
            subIndex = XmlConvert.ToUInt32(root.GetAttribute("OD_SUB_INDEX"));

            return HartTransferXml.FromHex(root.GetAttribute("DATA"));
        }

        /// <summary>
        /// Writes a Fieldbus reply.
        /// </summary>
        /// <param name="data">The data read (empty for a write or a failed request).</param>
        /// <param name="errorClass">The error class; 0 when the request succeeded.</param>
        /// <param name="additionalCode">The additional error code.</param>
        /// <returns>The receiveData XML.</returns>
        public static string WriteReceiveData(byte[] data, ushort errorClass, short additionalCode)
        {
            var text = new StringBuilder();
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true };

            using (XmlWriter writer = XmlWriter.Create(text, settings))
            {
                writer.WriteStartElement("receiveData", Namespace);
                writer.WriteAttributeString("DATA", HartTransferXml.ToHex(data));
                if (errorClass != 0)
                {
                    writer.WriteStartElement("ResponseCode", Namespace);
                    writer.WriteAttributeString("ErrorClass", errorClass.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("AdditionalCode", additionalCode.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("AdditionalDescription", "Request refused by the simulated device.");
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            return text.ToString();
        }
    }
}
