using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Gives the names of a <see cref="ProtocolType"/>: the name that UIP assemblies carry
    /// (Solmera.Dalnoren.&lt;device&gt;.&lt;name&gt;.dll) and the short name of backup files and the status bar.
    /// </summary>
    public static class ProtocolTypeProvider
    {
        /// <summary>
        /// Gets the protocol from its short name or name (as a backup file or the plug-in host gives it).
        /// </summary>
        /// <param name="name">"HART" or "FF", or "Hart" or "Fieldbus"; case is ignored.</param>
        /// <returns>The protocol, or <see cref="ProtocolType.UnSpecified"/>.</returns>
        public static ProtocolType GetProtocolType(string name)
        {
            // Only these two are tried, so Profibus, RNim and FlexLevel can never be returned from
            // here.
            foreach (ProtocolType protocol in new[] { ProtocolType.Hart, ProtocolType.Fieldbus })
            {
                // The name is trimmed and either form matches, so " ff " and "FIELDBUS" both give
                // Fieldbus. A null name matches nothing.
                if (string.Equals(GetShortName(protocol), name?.Trim(), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(GetName(protocol), name?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return protocol;
                }
            }

            // Unknown, empty and null names end here.
            return ProtocolType.UnSpecified;
        }

        /// <summary>
        /// Gets the name of the protocol.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns>"Hart", "Fieldbus", or "Not connected".</returns>
        public static string GetName(ProtocolType protocol)
        {
            switch (protocol)
            {
                case ProtocolType.Hart:
                    return "Hart";
                case ProtocolType.Fieldbus:
                    return "Fieldbus";
                default:
                    // Every other value, Profibus, RNim and FlexLevel included, gives "Not
                    // connected", which GetProtocolType maps back to UnSpecified.
                    return "Not connected";
            }
        }

        /// <summary>
        /// Gets the short name of the protocol.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns>"HART", "FF", or an empty string.</returns>
        public static string GetShortName(ProtocolType protocol)
        {
            switch (protocol)
            {
                case ProtocolType.Hart:
                    return "HART";
                case ProtocolType.Fieldbus:
                    return "FF";
                default:
                    // An empty short name never maps back to a protocol.
                    return string.Empty;
            }
        }
    }
}
