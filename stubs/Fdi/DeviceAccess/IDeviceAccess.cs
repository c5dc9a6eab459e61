// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: 003_Fdi .../Source/Fdi/FdiConnectionBase.cs, FdiHartConnection.cs, FdiFieldbusConnection.cs;
// 004_FdiUI .../Fdi.UI/UserInterfaceBase.cs; 008 .../PluginAdapter.cs.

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
