namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// The process seal the device picture (<see cref="DeviceControl" />) draws between transmitter head and antenna.
    /// </summary>
    public enum DeviceControlSealType
    {
        /// <summary>
        /// No process seal drawn.
        /// </summary>
        NotRequired = 0,

        /// <summary>
        /// Seal with extension.
        /// </summary>
        EPDExtension,

        /// <summary>
        /// Seal for the operating conditions.
        /// </summary>
        EPDOperatingConditions,

        /// <summary>
        /// Flange seal for the operating conditions.
        /// </summary>
        FlangedOperatingConditions,

        /// <summary>
        /// Threaded seal fastened by torque.
        /// </summary>
        Torque,
    }
}
