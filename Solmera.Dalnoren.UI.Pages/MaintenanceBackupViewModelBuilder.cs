namespace Solmera.Dalnoren.UI.Pages
{
    using Solmera.Dalnoren.Framework;

    /// <summary>
    /// Builder class for creating a view-model for the backup tab of the maintenance page.
    /// </summary>
    public class MaintenanceBackupViewModelBuilder : PageBuilder<MaintenanceBackupViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceBackupViewModelBuilder"/> class.
        /// </summary>
        /// <param name="uipTools">Convenience class that combines the most common tools to access device, framework and settings.</param>
        /// <param name="parentPage">Reference to parent page.</param>
        /// <param name="deviceTypeShortName">The short name of the device type, as the backup files name it.</param>
        public MaintenanceBackupViewModelBuilder(UipUiTools uipTools, IPage parentPage, string deviceTypeShortName)
        {
            // The product is created first so that the step methods can add their parameters to
            // its parameter set.
            this.Product = new MaintenanceBackupViewModel(uipTools, parentPage, deviceTypeShortName);

            // Both unit steps are mandatory: Build throws InvalidOperationException until both
            // SetLengthVolumeUnits and SetVelocityTemperatureUnits have been called.
            this.Parts["SetLengthVolumeUnits"] = false;
            this.Parts["SetVelocityTemperatureUnits"] = false;
        }

        /// <summary>
        /// Sets the length and volume unit parameters of the device.
        /// </summary>
        /// <param name="lengthUnitParameter">The length unit parameter name.</param>
        /// <param name="volumeUnitParameter">The volume unit parameter name.</param>
        /// <returns>Builder instance.</returns>
        public MaintenanceBackupViewModelBuilder SetLengthVolumeUnits(string lengthUnitParameter, string volumeUnitParameter)
        {
            // Both unit parameters are only read from the device, never written by this page.
            this.Product.LengthUnitParameter = this.Product.Parameters.AddParameter(lengthUnitParameter, ParameterHandling.Read);
            this.Product.VolumeUnitParameter = this.Product.Parameters.AddParameter(volumeUnitParameter, ParameterHandling.Read);
            // The part is marked done only after both parameters were added, so if AddParameter
            // throws, Build still reports the step as missing.
            this.Parts["SetLengthVolumeUnits"] = true;
            return this;
        }

        /// <summary>
        /// Sets the velocity and temperature unit parameters of the device.
        /// </summary>
        /// <param name="velocityUnitParameter">The velocity unit parameter name.</param>
        /// <param name="temperatureUnitParameter">The temperature unit parameter name.</param>
        /// <returns>Builder instance.</returns>
        public MaintenanceBackupViewModelBuilder SetVelocityTemperatureUnits(string velocityUnitParameter, string temperatureUnitParameter)
        {
            this.Product.VelocityUnitParameter = this.Product.Parameters.AddParameter(velocityUnitParameter, ParameterHandling.Read);
            this.Product.TemperatureUnitParameter = this.Product.Parameters.AddParameter(temperatureUnitParameter, ParameterHandling.Read);
            this.Parts["SetVelocityTemperatureUnits"] = true;
            return this;
        }
    }
}
