using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Solmera.Dalnoren.Fdi
{
    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.1")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    [XmlRootAttribute("Network", Namespace = "http://HCF/2012/FDI/PROFILE/HART", IsNullable = false)]
    public partial class Network
    {
        /// <summary>
        /// Gets or sets the connection point.
        /// </summary>
        [XmlElement("ConnectionPoint")]
        public ConnectionPoint[] ConnectionPoint
        {
            get;
            set;
        }
    }

    [Serializable]
    [XmlIncludeAttribute(typeof(AddressTypeTDMA))]
    [XmlIncludeAttribute(typeof(AddressTypeIP))]
    [XmlIncludeAttribute(typeof(AddressTypeTP))]
    [GeneratedCode("xsd", "4.0.30319.1")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    public partial class LongAddress
    {
        public string DevAddr { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.1")]
    [XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART", IncludeInSchema = false)]
    public enum IpAddressType
    {
        IPv4Address,

        IPv6Address,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.1")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    public partial class ConnectionPoint
    {
        /// <summary>
        /// Gets or sets the identification.
        /// </summary>
        public Identification Identification { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        public Address Address { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.1")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    public partial class AddressTypeTDMA : LongAddress
    {

        public ushort NetworkID { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.1")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    public partial class AddressTypeIP : LongAddress
    {

        [XmlElementAttribute("IPv4Address", typeof(string))]
        [XmlElementAttribute("IPv6Address", typeof(string))]
        [XmlChoiceIdentifierAttribute("Type")]
        public string Value { get; set; }

        [XmlIgnoreAttribute()]
        public IpAddressType Type { get; set; }

        public ushort IPPort { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.1")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    public partial class AddressTypeTP : LongAddress
    {
        public byte DevPollAddr { get; set; }

        [XmlIgnoreAttribute()]
        public Boolean DevPollAddrSpecified { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.1")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    public partial class Address
    {
        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        [XmlElement("AddressIP", typeof(AddressTypeIP))]
        [XmlElement("AddressTDMA", typeof(AddressTypeTDMA))]
        [XmlElement("AddressTP", typeof(AddressTypeTP))]
        public LongAddress Value { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.1")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    public partial class Identification
    {
        public Identification()
        {
            RevCounter = 0;
        }

        /// <summary>
        /// Gets or sets the manufacturer identifier.
        /// </summary>
        [XmlAttribute(AttributeName = "MANUFACTURER_ID")]
        public UInt16 ManufacturerId { get; set; }

        /// <summary>
        /// Gets or sets the type of the device.
        /// </summary>
        [XmlAttribute(AttributeName = "DEVICE_TYPE")]
        public UInt16 DeviceType { get; set; }

        /// <summary>
        /// Gets or sets the universal revision.
        /// </summary>
        [XmlAttribute(AttributeName = "UNIVERSAL_REVISION")]
        public Byte UniversalRevision { get; set; }

        /// <summary>
        /// Gets or sets the device revision.
        /// </summary>
        [XmlAttribute(AttributeName = "DEVICE_REVISION")]
        public Byte DeviceRevision { get; set; }

        /// <summary>
        /// Gets or sets the serial no.
        /// </summary>
        [XmlAttribute(AttributeName = "SERIAL_NUMBER")]
        public UInt32 SerialNo { get; set; }

        /// <summary>
        /// Gets or sets the hardware revision.
        /// </summary>
        [XmlAttribute(AttributeName = "HARDWARE_REVISION")]
        public Byte HardwareRevision { get; set; }

        /// <summary>
        /// Gets or sets the software revision.
        /// </summary>
        [XmlAttribute(AttributeName = "SOFTWARE_REVISION")]
        public Byte SoftwareRevision { get; set; }

        /// <summary>
        /// Gets or sets the rev counter.
        /// </summary>
        [XmlAttribute(AttributeName = "REV_COUNTER")]
        [DefaultValue(typeof(UInt16), "0")]
        public UInt16 RevCounter { get; set; }

        /// <summary>
        /// Gets or sets the 'Tag' of the device.
        /// </summary>
        [XmlAttribute(AttributeName = "TAG")]
        public string Tag { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.1")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    [XmlRootAttribute("sendData", Namespace = "http://HCF/2012/FDI/PROFILE/HART", IsNullable = false)]
    public partial class HartTransferSendData
    {
        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        [XmlAttribute(AttributeName = "COMMAND")]
        public UInt32 Command { get; set; }

        /// <summary>
        /// Gets or sets the request data.
        /// </summary>
        [XmlAttribute(AttributeName = "REQUEST", DataType = "hexBinary")]
        public Byte[] Request { get; set; }
    }

    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.1")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    [XmlRootAttribute("receiveData", Namespace = "http://HCF/2012/FDI/PROFILE/HART", IsNullable = false)]
    public partial class HartTransferResultData
    {
        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        [XmlAttribute(AttributeName = "COMMAND")]
        public UInt32 Command { get; set; }

        /// <summary>
        /// Gets or sets the reply.
        /// </summary>
        [XmlAttribute(DataType = "hexBinary", AttributeName = "REPLY")]
        public Byte[] Reply { get; set; }
    }
}
