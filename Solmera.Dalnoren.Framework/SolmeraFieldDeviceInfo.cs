using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Represents SOLMERA device Information.
    /// </summary>
    public class SolmeraFieldDeviceInfo : FieldDeviceInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SolmeraFieldDeviceInfo" /> class.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <param name="manufacturerId">The manufacturer identifier.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="deviceRevision">The device revision.</param>
        /// <param name="gswRevision">The gsw revision.</param>
        /// <param name="uipVersion">Device UIP file version.</param>
        public SolmeraFieldDeviceInfo(ProtocolType protocol, ushort manufacturerId, ushort deviceType, byte deviceRevision, string gswRevision, string uipVersion)
            : base(protocol, manufacturerId, deviceType, deviceRevision, uipVersion)
        {
            // Only the GSW revision is checked here; the other arguments go to FieldDeviceInfo
            // without a check in this class. An empty string is accepted. The property is
            // get-only, so the revision is fixed once the object is built.
            this.GswRevision = gswRevision ?? throw new ArgumentNullException("gswRevision");
        }

        /// <summary>
        /// Gets the GSW revision.
        /// </summary>
        public override string GswRevision { get; }
    }
}
