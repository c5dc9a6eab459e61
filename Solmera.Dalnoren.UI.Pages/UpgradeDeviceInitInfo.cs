namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Upgrade device init info wrapper class.
    /// </summary>
    public class UpgradeDeviceInitInfo
    {
        /// <summary>
        /// Gets or sets the device serial number paramater.
        /// </summary>
        public string SerialNumberParameter { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the device model.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets the device software options parameter.
        /// </summary>
        public string DeviceOptionsParameter { get; set; } = string.Empty;
    }
}
