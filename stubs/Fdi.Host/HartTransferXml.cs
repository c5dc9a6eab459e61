// Stand-in FDI host for tests and the example host (not the vendor's code).
// Reads the HART "sendData" request and writes the "receiveData" reply with the element, attribute and namespace
// names of the XmlSerializer classes HartTransferSendData / HartTransferResultData of Solmera.Dalnoren.Fdi (that
// assembly is not referenced):
//   <sendData xmlns="http://HCF/2012/FDI/PROFILE/HART" COMMAND="uint" REQUEST="hexBinary" />
//   <receiveData xmlns="http://HCF/2012/FDI/PROFILE/HART" COMMAND="uint" REPLY="hexBinary" />

using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Fdi.Host
{
    /// <summary>
    /// Reads and writes the XML of HART direct access transfers.
    /// </summary>
    internal static class HartTransferXml
    {
        /// <summary>
        /// The namespace of the HART FDI profile.
        /// </summary>
        public const string Namespace = "http://HCF/2012/FDI/PROFILE/HART";

        /// <summary>
        /// Reads a HART request.
        /// </summary>
        /// <param name="root">The root element of the request; must be sendData of the HART profile namespace.</param>
        /// <param name="command">The HART command number.</param>
        /// <returns>The request data bytes (empty if the request has none).</returns>
        public static byte[] ReadSendData(XmlElement root, out uint command)
        {
            if (root.LocalName != "sendData" || root.NamespaceURI != Namespace)
            {
                throw new FormatException("Expected a HART sendData element, found " + root.Name + ".");
            }

            command = XmlConvert.ToUInt32(root.GetAttribute("COMMAND"));

            return FromHex(root.GetAttribute("REQUEST"));
        }

        /// <summary>
        /// Writes a HART reply.
        /// </summary>
        /// <param name="command">The HART command number.</param>
        /// <param name="reply">The reply bytes: response code, device status, data.</param>
        /// <returns>The receiveData XML.</returns>
        public static string WriteReceiveData(uint command, byte[] reply)
        {
            var text = new StringBuilder();
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true };

            using (XmlWriter writer = XmlWriter.Create(text, settings))
            {
                writer.WriteStartElement("receiveData", Namespace);
                writer.WriteAttributeString("COMMAND", command.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("REPLY", ToHex(reply));
                writer.WriteEndElement();
            }

            return text.ToString();
        }

        /// <summary>
        /// Reads a hexBinary attribute value.
        /// </summary>
        /// <param name="hex">The hex digits (null or empty: no bytes).</param>
        /// <returns>The bytes.</returns>
        internal static byte[] FromHex(string hex)
        {
            hex = (hex ?? string.Empty).Trim();
            if (hex.Length % 2 != 0)
            {
                throw new FormatException("hexBinary value of odd length.");
            }

            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return bytes;
        }

        /// <summary>
        /// Writes bytes as a hexBinary attribute value.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns>The hex digits.</returns>
        internal static string ToHex(byte[] bytes)
        {
            var hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                hex.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }

            return hex.ToString();
        }
    }
}
