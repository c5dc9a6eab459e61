using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Finds the <see cref="DeviceType"/> of a device from its identity, and gives its names: the name that its UIP
    /// assembly carries (Solmera.Dalnoren.&lt;name&gt;.&lt;protocol&gt;.dll), the short name of backup files and
    /// reports (the model number) and the full name of the status bar.
    /// </summary>
    public static class DeviceTypeProvider
    {
        /// <summary>
        /// HART and Foundation Fieldbus use different Solmera manufacturer codes, so each protocol
        /// is matched against its own code.
        /// </summary>
        private const long SolmeraHartManufacturer = 0x26;
        private const long GartarexHartDeviceType = 0x7A;
        private const long FenvanorHartDeviceType = 0x93;
        /// <summary>
        /// The expanded codes put the manufacturer code in the high byte: (0x26 &lt;&lt; 8) | 0x7A
        /// = 0x267A and (0x26 &lt;&lt; 8) | 0x93 = 0x2693.
        /// </summary>
        private const long GartarexHartExpandedDeviceType = 0x267A;
        private const long FenvanorHartExpandedDeviceType = 0x2693;
        private const long SolmeraFieldbusManufacturer = 0x1151;
        private const long GartarexFieldbusDeviceType = 0x5408;

        /// <summary>
        /// Gets the device type of a device identity (manufacturer and device type codes of the protocol).
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <param name="manufacturer">The manufacturer code.</param>
        /// <param name="deviceType">The device type code (HART: the device's code, or with the manufacturer's before
        /// it as the history database headers hold it).</param>
        /// <returns>The device type, or <see cref="DeviceType.Unspecified"/>.</returns>
        public static DeviceType GetDeviceType(ProtocolType protocol, long manufacturer, long deviceType)
        {
            // Both the plain and the expanded device type code are accepted, so a code read from a
            // device and one from a history database header give the same type.
            if (protocol == ProtocolType.Hart && manufacturer == SolmeraHartManufacturer)
            {
                if (deviceType == GartarexHartDeviceType || deviceType == GartarexHartExpandedDeviceType)
                {
                    return DeviceType.GARTAREX;
                }

                if (deviceType == FenvanorHartDeviceType || deviceType == FenvanorHartExpandedDeviceType)
                {
                    return DeviceType.FENVANOR;
                }
            }

            // Only the GARTAREX has a Fieldbus identity, so a FENVANOR code arriving over Fieldbus
            // gives Unspecified.
            if (protocol == ProtocolType.Fieldbus && manufacturer == SolmeraFieldbusManufacturer && deviceType == GartarexFieldbusDeviceType)
            {
                return DeviceType.GARTAREX;
            }

            return DeviceType.Unspecified;
        }

        /// <summary>
        /// Gets the device type from its short name (as a backup file holds it) or its name.
        /// </summary>
        /// <param name="name">The short name ("5408") or the name ("GARTAREX"); case is ignored.</param>
        /// <returns>The device type, or <see cref="DeviceType.Unspecified"/>.</returns>
        public static DeviceType GetDeviceType(string name)
        {
            // Only the two known types are tried, so any other text, null included, gives
            // Unspecified.
            foreach (DeviceType deviceType in new[] { DeviceType.GARTAREX, DeviceType.FENVANOR })
            {
                // The input is trimmed and compared without case, so " gartarex " and "5408 " both
                // match.
                if (string.Equals(GetShortName(deviceType), name?.Trim(), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(GetName(deviceType), name?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return deviceType;
                }
            }

            return DeviceType.Unspecified;
        }

        /// <summary>
        /// Gets the name of the device type, as its UIP assembly carries it.
        /// </summary>
        /// <param name="deviceType">The device type.</param>
        /// <returns>"GARTAREX", "FENVANOR", or an empty string.</returns>
        public static string GetName(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.GARTAREX:
                    return "GARTAREX";
                case DeviceType.FENVANOR:
                    return "FENVANOR";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the short name of the device type: its model number.
        /// </summary>
        /// <param name="deviceType">The device type.</param>
        /// <returns>"5408", "3408", or an empty string.</returns>
        public static string GetShortName(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.GARTAREX:
                    return "5408";
                case DeviceType.FENVANOR:
                    return "3408";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the full name of the device type: name and model.
        /// </summary>
        /// <param name="deviceType">The device type.</param>
        /// <returns>E.g. "GARTAREX R5408", or an empty string.</returns>
        public static string GetFullName(DeviceType deviceType)
        {
            // For FENVANOR this gives "FENVANOR R3408"; Unspecified gives an empty string rather
            // than " R".
            return deviceType == DeviceType.Unspecified ? string.Empty : GetName(deviceType) + " R" + GetShortName(deviceType);
        }
    }
}
