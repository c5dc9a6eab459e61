/*
 * Holds the identifying header of a device log file and prints it as one line of labelled fields.
 * The constructor fills device type and protocol with fixed defaults and the other text fields
 * with a placeholder. The class has a public parameterless constructor and settable public
 * properties, so XmlSerializer can fill it, as TimelineDbManager.ReadXml does.
 */
using System;
using System.Text;

namespace Solmera.Dalnoren.Database.GARTAREX.Converter
{
    /// <summary>
    /// Header
    /// </summary>
    [Serializable]
    public class Header
    {
        /// <summary>
        /// Properites
        /// </summary>
        public string Tag { get; set; }
        public string DeviceType { get; set; }
        public string Protocol { get; set; }
        public string Version { get; set; }
        public string SerialNumber { get; set; }
        public string ModelCode { get; set; }
        public uint McuTimestamp { get; set; }
        public uint FileFormat { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Header()
        {
            // The placeholder marks text fields that deserialization did not set. McuTimestamp is
            // not assigned here and stays 0.
            string na = "<not read>";

            Tag = na;
            DeviceType = "5408";
            Version = na;
            Protocol = "HART";
            SerialNumber = na;
            ModelCode = na;
            FileFormat = 0;
        }

        /// <summary>
        /// ToString
        /// </summary>
        public string ToString()
        {
            // This method has no override keyword, so it hides object.ToString and is only used
            // when the call is made on a Header-typed reference.
            var iss = new StringBuilder();

            iss.AppendFormat("Tag:{0}, ", Tag);
            iss.AppendFormat("Type:{0} {1}, ", DeviceType, Protocol);
            iss.AppendFormat("ver:{0}, ", Version);
            iss.AppendFormat("SN:{0}, ", SerialNumber);
            iss.AppendFormat("MC:{0}; ", ModelCode);
            iss.AppendFormat("TS:<{0}>; ", McuTimestamp);
            iss.AppendFormat("format:{0}. ", FileFormat);

            return iss.ToString();
        }
    }
}
