namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// Gives the device picture's antenna and seal from the device's factory configured antenna type (each UIP has one).
    /// </summary>
    public interface IDeviceControlInformationProvider
    {
        /// <summary>
        /// Gives the antenna the device picture draws.
        /// </summary>
        /// <param name="antennaType">The factory configured antenna type (display value of the device parameter).</param>
        /// <param name="antennaExtensionLength">The antenna extension length (converted value), or null.</param>
        /// <returns>The antenna.</returns>
        DeviceControlAntennaType ProvideAntennaType(string antennaType, object antennaExtensionLength);

        /// <summary>
        /// Gives the process seal the device picture draws.
        /// </summary>
        /// <param name="antennaType">The factory configured antenna type (display value of the device parameter).</param>
        /// <param name="antennaExtensionLength">The antenna extension length (converted value), or null.</param>
        /// <returns>The seal.</returns>
        DeviceControlSealType ProvideSealType(string antennaType, object antennaExtensionLength);
    }
}
