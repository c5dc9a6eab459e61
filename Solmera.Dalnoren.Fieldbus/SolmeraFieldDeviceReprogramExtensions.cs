using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
    /// <summary>
    /// The software upgrade's reprogram messages on a Solmera device known by its interface only
    /// (<see cref="ISolmeraFieldDevice"/>): only the Fieldbus device (<see cref="SolmeraFieldbusFieldDevice"/>) sends them.
    /// </summary>
    public static class SolmeraFieldDeviceReprogramExtensions
    {
        /// <summary>
        /// Sends a reprogram message to the device (see <see cref="SolmeraFieldbusFieldDevice.SendReprogramData"/>).
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="subfunctionCode">The step of the upgrade.</param>
        /// <param name="data">The software packet of <see cref="ReprogramSubfunctionCode.PacketWrite"/>, else none.</param>
        /// <returns>True if the device accepted the message; false if it did not, or if it is no Fieldbus device.</returns>
        public static bool SendReprogramData(this ISolmeraFieldDevice device, ReprogramSubfunctionCode subfunctionCode, byte[] data = null)
        {
            // as gives null for a null device too, so that case is logged as "none" and returns
            // false instead of throwing.
            var fieldbusDevice = device as SolmeraFieldbusFieldDevice;
            if (fieldbusDevice == null)
            {
                Logger.Trace(TraceLevel.Error, "Reprogram message {0} sent to a device without reprogram messages ({1}).", subfunctionCode, device == null ? "none" : device.GetType().Name);
                return false;
            }

            // Binds to the instance method, which C# prefers over this extension, so there is no
            // recursion.
            return fieldbusDevice.SendReprogramData(subfunctionCode, data);
        }
    }
}
