using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// A <see cref="PageBuilder{TViewModel}"/> that will build a <see cref="DeviceSetupUnitsViewModel"/>.
    /// </summary>
    public sealed class DeviceSetupUnitsViewModelBuilder : PageBuilder<DeviceSetupUnitsViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSetupUnitsViewModelBuilder"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP's UI Tools instance.</param>
        /// <param name="parentPage">The parent of this page.</param>
        public DeviceSetupUnitsViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // All four unit parts start as false and become true only when their setter finishes.
            this.Parts[nameof(this.SetLengthUnits)] = false;
            this.Parts[nameof(this.SetVolumeUnits)] = false;
            this.Parts[nameof(this.SetTemperatureUnits)] = false;
            this.Parts[nameof(this.SetVelocityUnits)] = false;

            this.Product = new DeviceSetupUnitsViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Sets the length units up.
        /// </summary>
        /// <param name="lengthUnitsParameterName">Name of the parameter.</param>
        /// <param name="listOfUnits">List of linear units.</param>
        /// <returns>The instance of this builder.</returns>
        public DeviceSetupUnitsViewModelBuilder SetLengthUnits(
                string lengthUnitsParameterName,
                List<ParameterValidationEntry<uint>> listOfUnits)
        {
            // Uses the AddParameter overload without a handling argument, unlike the security
            // builder, which passes ReadOnly.
            this.Product.Parameters.AddParameter(lengthUnitsParameterName);
            // The next line casts ValidationInfo to ValueWithItemsParameterValidation<uint>. A
            // parameter with any other validation type throws InvalidCastException, and a null
            // ValidationInfo throws NullReferenceException when Items is set.
            this.Product.LengthUnitsParameter = this.Product.Parameters[lengthUnitsParameterName];
            ((ValueWithItemsParameterValidation<uint>)this.Product.LengthUnitsParameter.ValidationInfo).Items = listOfUnits;

            // This is reached only if the cast and assignment succeed, so a failed setup leaves
            // the part false.
            this.Parts[nameof(this.SetLengthUnits)] = true;

            return this;
        }

        /// <summary>
        /// Sets the volume units up.
        /// </summary>
        /// <param name="volumeUnitsParameterName">Name of the parameter.</param>
        /// <param name="listOfUnits">List of volume units.</param>
        /// <returns>The instance of this builder.</returns>
        public DeviceSetupUnitsViewModelBuilder SetVolumeUnits(
                string volumeUnitsParameterName,
                List<ParameterValidationEntry<uint>> listOfUnits)
        {
            // Same steps as SetLengthUnits. The volume parameter must also carry
            // ValueWithItemsParameterValidation<uint>.
            this.Product.Parameters.AddParameter(volumeUnitsParameterName);
            this.Product.VolumeUnitsParameter = this.Product.Parameters[volumeUnitsParameterName];
            ((ValueWithItemsParameterValidation<uint>)this.Product.VolumeUnitsParameter.ValidationInfo).Items = listOfUnits;

            this.Parts[nameof(this.SetVolumeUnits)] = true;

            return this;
        }

        /// <summary>
        /// Sets the temperature units up.
        /// </summary>
        /// <param name="temperatureUnitsParameterName">Name of the parameter.</param>
        /// <param name="listOfUnits">The list of temperature units.</param>
        /// <returns>The instance of this builder.</returns>
        public DeviceSetupUnitsViewModelBuilder SetTemperatureUnits(
                string temperatureUnitsParameterName,
                List<ParameterValidationEntry<uint>> listOfUnits)
        {
            // Same steps as SetLengthUnits. The temperature parameter must also carry
            // ValueWithItemsParameterValidation<uint>.
            this.Product.Parameters.AddParameter(temperatureUnitsParameterName);
            this.Product.TemperatureUnitsParameter = this.Product.Parameters[temperatureUnitsParameterName];
            ((ValueWithItemsParameterValidation<uint>)this.Product.TemperatureUnitsParameter.ValidationInfo).Items = listOfUnits;

            this.Parts[nameof(this.SetTemperatureUnits)] = true;

            return this;
        }

        /// <summary>
        /// Sets the velocity units up.
        /// </summary>
        /// <param name="velocityUnitsParameterName">Name of the parameter.</param>
        /// <param name="listOfUnits">The list of velocity units.</param>
        /// <returns>The instance of this builder.</returns>
        public DeviceSetupUnitsViewModelBuilder SetVelocityUnits(
                string velocityUnitsParameterName,
                List<ParameterValidationEntry<uint>> listOfUnits)
        {
            // Same steps as SetLengthUnits. The velocity parameter must also carry
            // ValueWithItemsParameterValidation<uint>.
            this.Product.Parameters.AddParameter(velocityUnitsParameterName);
            this.Product.VelocityUnitsParameter = this.Product.Parameters[velocityUnitsParameterName];
            ((ValueWithItemsParameterValidation<uint>)this.Product.VelocityUnitsParameter.ValidationInfo).Items = listOfUnits;

            this.Parts[nameof(this.SetVelocityUnits)] = true;

            return this;
        }
    }
}
