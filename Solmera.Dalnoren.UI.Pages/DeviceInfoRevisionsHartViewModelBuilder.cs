namespace Solmera.Dalnoren.UI.Pages
{
    using Solmera.Dalnoren.Framework;

    /// <summary>
    /// Page builder for the DeviceInfo Hart revisions page.
    /// </summary>
    public class DeviceInfoRevisionsHartViewModelBuilder : PageBuilder<DeviceInfoRevisionsHartViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the DeviceInfoRevisionsHartViewModelBuilder class.
        /// </summary>
        /// <param name="uipTools">UIP ui tools.</param>
        /// <param name="parentPage">Parent page.</param>
        public DeviceInfoRevisionsHartViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // Each part starts unset, and the matching builder method marks it true.
            this.Parts["DeviceRevision"] = false;
            this.Parts["DeviceSoftwareRevision"] = false;
            this.Parts["DeviceHardwareRevision"] = false;
            this.Parts["HartProtocolRevision"] = false;

            // The product is created first so the builder methods can register parameters on it.
            this.Product = new DeviceInfoRevisionsHartViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Sets the Device Revision parameter.
        /// </summary>
        /// <param name="deviceRevision">Device revision parameter name.</param>
        /// <returns>This object.</returns>
        public DeviceInfoRevisionsHartViewModelBuilder DeviceRevision(string deviceRevision)
        {
            // The parameter is registered before it is read back from Parameters under the same
            // name.
            this.Product.Parameters.AddParameter(deviceRevision);
            this.Product.DeviceRevisionParameter = this.Product.Parameters[deviceRevision];

            this.Parts["DeviceRevision"] = true;

            return this;
        }

        /// <summary>
        /// Sets the Device Software Revision parameter.
        /// </summary>
        /// <param name="softwareRevision">Software revision parameter name.</param>
        /// <returns>This object.</returns>
        public DeviceInfoRevisionsHartViewModelBuilder DeviceSoftwareRevision(string softwareRevision)
        {
            this.Product.Parameters.AddParameter(softwareRevision);
            this.Product.DeviceSoftwareRevisionParameter = this.Product.Parameters[softwareRevision];

            this.Parts["DeviceSoftwareRevision"] = true;

            return this;
        }

        /// <summary>
        /// Sets the Device Hardware Revision parameter.
        /// </summary>
        /// <param name="hardwareRevision">Hardware revision parameter name.</param>
        /// <returns>This object.</returns>
        public DeviceInfoRevisionsHartViewModelBuilder DeviceHardwareRevision(string hardwareRevision)
        {
            this.Product.Parameters.AddParameter(hardwareRevision);
            this.Product.DeviceHardwareRevisionParameter = this.Product.Parameters[hardwareRevision];

            this.Parts["DeviceHardwareRevision"] = true;

            return this;
        }

        /// <summary>
        /// Sets the HART Protocol Revision parameter.
        /// </summary>
        /// <param name="protocolRevision">Hart protocol revision parameter name.</param>
        /// <returns>This object.</returns>
        public DeviceInfoRevisionsHartViewModelBuilder HartProtocolRevision(string protocolRevision)
        {
            this.Product.Parameters.AddParameter(protocolRevision);
            this.Product.HartProtocolRevisionParameter = this.Product.Parameters[protocolRevision];

            this.Parts["HartProtocolRevision"] = true;

            return this;
        }

        /// <summary>
        /// Defines the bluetooth availability parameter names.
        /// </summary>
        /// <param name="bluetoothAvailabilityParameter">The bluetooth availability parameter name.</param>
        /// <param name="bluetoothAvailabilityMask">The mask to identify if the device has Bluetooth.</param>
        /// <param name="bluetoothFirmwareVersionParameter">The bluetooth firmware version parameter name.</param>
        /// <returns>This object.</returns>
        public DeviceInfoRevisionsHartViewModelBuilder SetBluetoothParameters(
            string bluetoothAvailabilityParameter,
            uint bluetoothAvailabilityMask,
            string bluetoothFirmwareVersionParameter)
        {
            // The mask is set before the availability parameter is assigned, because that
            // assignment attaches the handler that reads the mask.
            this.Product.BluetoothAvailabilityMask = bluetoothAvailabilityMask;

            // The Bluetooth parameters are not tracked in Parts. They are registered with
            // ParameterHandling.Read, while the revision parameters use AddParameter's default
            // handling.
            this.Product.BluetoothFirmwareVersionParameter = this.AddParameter(bluetoothFirmwareVersionParameter);
            this.Product.BluetoothAvailabilityParameter = this.AddParameter(bluetoothAvailabilityParameter);

            return this;
        }

        /// <summary>
        /// Registers the name with ParameterHandling.Read and returns the accessor stored under
        /// that name.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName)
        {
            this.Product.Parameters.AddParameter(parameterName, ParameterHandling.Read);
            return this.Product.Parameters[parameterName];
        }
    }
}
