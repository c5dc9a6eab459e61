namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Identifies a device type and revision.
    /// </summary>
    public class FieldDeviceInfo
    {
        /// <summary>
        /// No argument is checked; uipVersion is stored as given, null included.
        /// </summary>
        public FieldDeviceInfo(ProtocolType protocol, ushort manufacturerId, ushort deviceType, byte deviceRevision, string uipVersion)
        {
            this.Protocol = protocol;
            this.ManufacturerId = manufacturerId;
            this.DeviceType = deviceType;
            this.DeviceRevision = deviceRevision;
            this.UipVersion = uipVersion;
        }

        public ProtocolType Protocol { get; }

        public ushort ManufacturerId { get; }

        public ushort DeviceType { get; }

        public byte DeviceRevision { get; }

        /// <summary>
        /// Gets the version of the UIP's device files.
        /// </summary>
        public string UipVersion { get; }

        /// <summary>
        /// Gets the general software (GSW) revision of the device, whose device files the UIP loads; a
        /// <see cref="SolmeraFieldDeviceInfo"/> carries it, this base knows none (empty).
        /// </summary>
        public virtual string GswRevision
        {
            get { return string.Empty; }
        }

        public override string ToString()
        {
            // X2 pads each number to at least two hex digits, and wider values keep all their
            // digits: manufacturer 0x11, type 0x2A, revision 3 give "<Protocol> 112A_03", while
            // type 0x1234 gives "<Protocol> 111234_03".
            return string.Format("{0} {1:X2}{2:X2}_{3:X2}", this.Protocol, this.ManufacturerId, this.DeviceType, this.DeviceRevision);
        }
    }
}
