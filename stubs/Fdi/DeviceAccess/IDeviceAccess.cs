// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: FdiConnectionBase, FdiHartConnection, FdiFieldbusConnection; UserInterfaceBase; PluginAdapter.

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Access to a device that the FDI host hands to a UIP.
    /// </summary>
    public interface IDeviceAccess
    {
        /// <summary>
        /// Gets a value indicating whether the device can be reached online.
        /// </summary>
        bool OnlineAccessAvailable { get; }

        /// <summary>
        /// Gets the locking service of the host.
        /// </summary>
        IAccessControl AccessControl { get; }

        /// <summary>
        /// Gets the direct (communication) access service of the host.
        /// </summary>
        IDirectAccess DirectAccess { get; }
    }
}
