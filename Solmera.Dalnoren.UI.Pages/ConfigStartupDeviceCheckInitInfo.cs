using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// What the startup device check page (<see cref="ConfigStartupDeviceCheckViewModel"/>) checks: the identity of
    /// the device the UIP serves, the parameters holding the device's software revision, and the device file
    /// revision to fall back on.
    /// </summary>
    public class ConfigStartupDeviceCheckInitInfo : StartupInitInfo
    {
        /// <summary>
        /// Gets or sets the protocol of the device.
        /// </summary>
        public ProtocolType Protocol { get; set; } = ProtocolType.Invalid;

        /// <summary>
        /// Gets or sets the manufacturer id of the device the UIP serves.
        /// </summary>
        public ushort ManufacturerId { get; set; }

        /// <summary>
        /// Gets or sets the device type of the device the UIP serves.
        /// </summary>
        public ushort DeviceType { get; set; }

        /// <summary>
        /// Gets or sets the device revision of the device the UIP serves.
        /// </summary>
        public byte DeviceRevision { get; set; }

        /// <summary>
        /// Gets or sets the revision of the device files ("1B0") loaded when the UIP has none of the device's
        /// software revision.
        /// </summary>
        public string DefaultIniVersion { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the parameter holding the general software (GSW) revision of the device.
        /// </summary>
        public string GswVersionParameter { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the parameter holding the oldest device file revision the device can be described by.
        /// </summary>
        public string MinimumRequiredGswVersionParameter { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the parameters whose unit follows a range unit (converted by the device's range unit converter).
        /// </summary>
        public List<string> RangeUnitParameters { get; set; } = new List<string>();
    }
}
