using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Solmera.Dalnoren.Fdi
{
    /// <summary>
    /// Response from FDI server
    /// </summary>
    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://fieldbus.org/2012/fdi/profile/foundation")]
    [XmlRootAttribute("receiveData", Namespace = "http://fieldbus.org/2012/fdi/profile/foundation", IsNullable = false)]
    public partial class FieldbusReceiveData
    {
        private FieldbusResponseCode responseCodeField;

        /// <summary>
        /// Data from DD.
        /// </summary>
        [XmlAttribute("DATA", DataType = "hexBinary")]
        public byte[] Data { get; set; }

        /// <summary>
        /// Response code.
        /// </summary>
        [XmlElementAttribute]
        public FieldbusResponseCode ResponseCode
        {
            get
            {
                return this.responseCodeField;
            }
            set
            {
                this.responseCodeField = value;
            }
        }
    }

    /// <summary>
    /// Response code.
    /// </summary>
    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "http://fieldbus.org/2012/fdi/profile/foundation")]
    public partial class FieldbusResponseCode
    {
        private ushort errorClassField;

        private short additionalCodeField;

        private string additionalDescriptionField;

        /// <summary>
        /// Class of error.
        /// </summary>
        [XmlAttribute("ErrorClass")]
        public ushort ErrorClass
        {
            get
            {
                return this.errorClassField;
            }
            set
            {
                this.errorClassField = value;
            }
        }

        /// <summary>
        /// Additional error code.
        /// </summary>
        [XmlAttribute("AdditionalCode")]
        public short AdditionalCode
        {
            get
            {
                return this.additionalCodeField;
            }
            set
            {
                this.additionalCodeField = value;
            }
        }

        /// <summary>
        /// Error description.
        /// </summary>
        [XmlAttribute("AdditionalDescription")]
        public string AdditionalDescription
        {
            get
            {
                return this.additionalDescriptionField;
            }
            set
            {
                this.additionalDescriptionField = value;
            }
        }
    }

    /// <summary>
    /// Request to FDI server.
    /// </summary>
    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "http://fieldbus.org/2012/fdi/profile/foundation")]
    [XmlRootAttribute("sendData", Namespace = "http://fieldbus.org/2012/fdi/profile/foundation", IsNullable = false)]
    public partial class FieldbusTransferSendData
    {
        private FieldbusOperation operationField;

        private uint odIndexField;

        private uint odSubIndexFile;

        private byte[] dataField;

        /// <summary>
        /// Operation type.
        /// </summary>
        [XmlAttribute("OPERATION")]
        public FieldbusOperation Operation
        {
            get
            {
                return this.operationField;
            }
            set
            {
                this.operationField = value;
            }
        }

        /// <summary>
        /// Index.
        /// </summary>
        [XmlAttribute("OD_INDEX")]
        public uint OdIndex
        {
            get
            {
                return this.odIndexField;
            }
            set
            {
                this.odIndexField = value;
            }
        }

        /// <summary>
        /// Sub-index.
        /// </summary>
        [XmlAttribute("OD_SUB_INDEX")]
        public uint OdSubIndex
        {
            get
            {
                return this.odSubIndexFile;
            }
            set
            {
                this.odSubIndexFile = value;
            }
        }

        /// <summary>
        /// Data.
        /// </summary>
        [XmlAttribute("DATA", DataType = "hexBinary")]
        public byte[] Data
        {
            get
            {
                return this.dataField;
            }
            set
            {
                this.dataField = value;
            }
        }
    }

    /// <summary>
    /// Operation type.
    /// </summary>
    [Serializable]
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlTypeAttribute("OPERATION", Namespace = "http://fieldbus.org/2012/fdi/profile/foundation")]
    public enum FieldbusOperation
    {
        READ,

        WRITE,

        GETOD,
    }
}
