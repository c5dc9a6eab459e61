// Simulated HART device of the stand-in FDI host, for tests and the example host (not the vendor's code).

namespace Fdi.Host
{
    /// <summary>
    /// The identity the simulated device reports with HART command 0.
    /// </summary>
    public class HartIdentity
    {
        /// <summary>
        /// Gets or sets the manufacturer identification code.
        /// </summary>
        public ushort ManufacturerId { get; set; }

        /// <summary>
        /// Gets or sets the (expanded) device type code.
        /// </summary>
        public ushort DeviceType { get; set; }

        /// <summary>
        /// Gets or sets the HART universal revision (7 by default; 5 and 6 give the shorter command 0 reply).
        /// </summary>
        public byte UniversalRevision { get; set; } = 7;

        /// <summary>
        /// Gets or sets the device revision.
        /// </summary>
        public byte DeviceRevision { get; set; }

        /// <summary>
        /// Gets or sets the software revision.
        /// </summary>
        public byte SoftwareRevision { get; set; }

        /// <summary>
        /// Gets or sets the hardware revision (5 bits).
        /// </summary>
        public byte HardwareRevision { get; set; }

        /// <summary>
        /// Gets or sets the device identification number (24 bits).
        /// </summary>
        public uint DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the configuration change counter.
        /// </summary>
        public ushort ConfigurationChangeCounter { get; set; }
    }
}
