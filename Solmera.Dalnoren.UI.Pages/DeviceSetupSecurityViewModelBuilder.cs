using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Builder for the <see cref="DeviceSetupSecurityViewModel"/>.
    /// </summary>
    public class DeviceSetupSecurityViewModelBuilder : PageBuilder<DeviceSetupSecurityViewModel>
    {
        /// <summary>
        /// Tracks the three SIS calls on their own so that Parts gets a single "sisParts" entry,
        /// and it turns true only once Sis, OperationalMode and SafetyMode have all been called.
        /// </summary>
        private readonly Dictionary<string, bool> sisParts;

        /// <summary>
        /// Initializes a new instance of <see cref="DeviceSetupSecurityViewModelBuilder"/> class.
        /// </summary>
        /// <param name="uipTools">The uipTools object created by <see cref="UipAppBase.PerformInit(string, bool)"/> call.</param>
        /// <param name="parentPage">The parent page.</param>
        public DeviceSetupSecurityViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // DeviceOptions and WriteProtection start as false and become true only when their
            // setup method runs. Alarm gets no entry until Alarm is called, and "sisParts" gets
            // none until one of the SIS methods runs.
            this.Parts[nameof(DeviceSetupSecurityViewModelBuilder.DeviceOptions)] = false;
            this.Parts[nameof(DeviceSetupSecurityViewModelBuilder.WriteProtection)] = false;

            // All three keys must be present here, because CheckSisConfiguration reads each one
            // with the indexer and a missing key would throw KeyNotFoundException.
            this.sisParts = new Dictionary<string, bool>
            {
                [nameof(DeviceSetupSecurityViewModelBuilder.Sis)] = false,
                [nameof(DeviceSetupSecurityViewModelBuilder.OperationalMode)] = false,
                [nameof(DeviceSetupSecurityViewModelBuilder.SafetyMode)] = false
            };

            this.Product = new DeviceSetupSecurityViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Sets up the device options UI.
        /// </summary>
        /// <param name="deviceOptions">The device options parameter.</param>
        /// <returns>The builder instance.</returns>
        public DeviceSetupSecurityViewModelBuilder DeviceOptions(string deviceOptions)
        {
            // The parameter is only added to Product.Parameters. No view model property is set for
            // it, unlike the other setup methods.
            this.AddParameter(deviceOptions, ParameterHandling.ReadOnly);

            this.Parts[nameof(DeviceSetupSecurityViewModelBuilder.DeviceOptions)] = true;

            return this;
        }

        /// <summary>
        /// Sets up the Write Protection UI for software and hardware.
        /// </summary>
        /// <param name="writeProtectStatus">The write protect status parameter.</param>
        /// <param name="softwareWriteProtectionOption">The software write protection option id.</param>
        /// <returns>The builder instance.</returns>
        public DeviceSetupSecurityViewModelBuilder WriteProtection(string writeProtectStatus, string softwareWriteProtectionOption)
        {
            // Passes an empty string as the hardware option, so the two-argument form always sets
            // WriteProtectionHWOption to string.Empty.
            return this.WriteProtection(writeProtectStatus, softwareWriteProtectionOption, string.Empty);
        }

        /// <summary>
        /// Sets up the Write Protection UI for software and hardware.
        /// </summary>
        /// <param name="writeProtectStatus">The write protect status parameter.</param>
        /// <param name="softwareWriteProtectionOption">The software write protection option id.</param>
        /// <param name="hardwareWriteProtectionOption">The hardware write protection option id.</param>
        /// <returns>The builder instance.</returns>
        public DeviceSetupSecurityViewModelBuilder WriteProtection(string writeProtectStatus, string softwareWriteProtectionOption, string hardwareWriteProtectionOption)
        {
            // The status is registered as a read-only parameter. The two option ids are only
            // stored on Product.
            this.Product.WriteProtectStatusParameter = this.AddParameter(writeProtectStatus, ParameterHandling.ReadOnly);
            this.Product.WriteProtectionSWOption = softwareWriteProtectionOption;
            this.Product.WriteProtectionHWOption = hardwareWriteProtectionOption;

            this.Parts[nameof(DeviceSetupSecurityViewModelBuilder.WriteProtection)] = true;

            return this;
        }

        /// <summary>
        /// Setups the Alarm UI.
        /// </summary>
        /// <param name="alarmConfig">The alarm config parameter for simple setup.</param>
        /// <param name="highAlarm">The high alarm parameter.</param>
        /// <param name="lowAlarm">The low alarm parameter.</param>
        /// <param name="highSaturation">The high saturation parameter.</param>
        /// <param name="lowSaturation">The low saturation parameter.</param>
        /// <returns>The builder instance.</returns>
        public DeviceSetupSecurityViewModelBuilder Alarm(string alarmConfig, string highAlarm, string lowAlarm, string highSaturation, string lowSaturation)
        {
            this.Product.AlarmConfigParameter = this.AddParameter(alarmConfig, ParameterHandling.ReadOnly);
            this.Product.HighAlarmParameter = this.AddParameter(highAlarm, ParameterHandling.ReadOnly);
            this.Product.LowAlarmParameter = this.AddParameter(lowAlarm, ParameterHandling.ReadOnly);
            this.Product.HighSaturationParameter = this.AddParameter(highSaturation, ParameterHandling.ReadOnly);
            this.Product.LowSaturationParameter = this.AddParameter(lowSaturation, ParameterHandling.ReadOnly);

            AlarmSaturationDataHandler.SetSimpleAlarmModeItemLabels(this.Product.AlarmConfigParameter);

            this.Product.IsConfigEnabledAlarm = true;

            this.Parts[nameof(DeviceSetupSecurityViewModelBuilder.Alarm)] = true;

            return this;
        }

        /// <summary>
        /// Sets up the Sis UI.
        /// </summary>
        /// <param name="operationalMode">The operational mode parameter from device.</param>
        /// <param name="message">The message parameter.</param>
        /// <param name="sisTimestamp">The SIS timestamp parameter.</param>
        /// <param name="sisCounter">The SIS counter parameter.</param>
        /// <returns>The builder instance.</returns>
        public DeviceSetupSecurityViewModelBuilder Sis(string operationalMode, string message, string sisTimestamp, string sisCounter)
        {
            this.Product.OperationalModeDeviceParameter = this.AddParameter(operationalMode, ParameterHandling.ReadOnly);
            // The message parameter is registered but not kept on Product.
            this.AddParameter(message, ParameterHandling.ReadOnly);
            this.Product.SisTimestampParameter = this.AddParameter(sisTimestamp, ParameterHandling.ReadOnly);
            this.Product.SisCounterParameter = this.AddParameter(sisCounter, ParameterHandling.ReadOnly);

            this.sisParts[nameof(DeviceSetupSecurityViewModelBuilder.Sis)] = true;

            // Recomputed after each SIS call, so the three calls can be made in any order. The
            // combined flag turns true on whichever call comes last.
            this.CheckSisConfiguration();

            return this;
        }

        /// <summary>
        /// Sets up the OperationalMode UI.
        /// </summary>
        /// <param name="operationalModeLocal">The local operational mode parameter.</param>
        /// <param name="operationalModeOption">The operational mode option id.</param>
        /// <returns>The builder instance.</returns>
        public DeviceSetupSecurityViewModelBuilder OperationalMode(string operationalModeLocal, string operationalModeOption)
        {
            // Takes the parameter directly from the device and wraps it. It is not added to
            // Product.Parameters, unlike the parameters that go through AddParameter.
            this.Product.OperationalModeParameter = new EnumeratedParameterViewModel(this.Product.UipTools.Device.GetParameter(operationalModeLocal));
            this.Product.OperationalModeOption = operationalModeOption;

            this.sisParts[nameof(DeviceSetupSecurityViewModelBuilder.OperationalMode)] = true;

            this.CheckSisConfiguration();

            return this;
        }

        /// <summary>
        /// Sets up the SafetyMode UI.
        /// </summary>
        /// <param name="safetyModeLocal">The local safety mode parameter.</param>
        /// <param name="safetyModeOption">The operational mode option id.</param>
        /// <param name="sisEnabledOption">The sis enabled option id.</param>
        /// <param name="sisCapableOption">The sis capable option id.</param>
        /// <returns>The builder instance.</returns>
        public DeviceSetupSecurityViewModelBuilder SafetyMode(string safetyModeLocal, string safetyModeOption,
            string sisEnabledOption, string sisCapableOption)
        {
            this.Product.SafetyModeParameter = new EnumeratedParameterViewModel(this.Product.UipTools.Device.GetParameter(safetyModeLocal));
            this.Product.SafetyModeOption = safetyModeOption;
            this.Product.SisEnabledOption = sisEnabledOption;
            this.Product.SisCapableOption = sisCapableOption;

            this.sisParts[nameof(DeviceSetupSecurityViewModelBuilder.SafetyMode)] = true;

            this.CheckSisConfiguration();

            return this;
        }

        /// <summary>
        /// Initializes the <see cref="DeviceSetupSecurityViewModel"/> with the Bluetooth availability parameters from the
        /// device.
        /// </summary>
        /// <param name="bluetoothAvailabilityParameter">The name of the parameter which holds the information on the
        /// availability of the Bluetooth page.</param>
        /// <param name="bluetoothAvailabilityMask">The bit-mask to determine if the Bluetooth page is available. This parameter is
        /// used in conjunction with the <paramref name="bluetoothAvailabilityParameter"/>.</param>
        /// <param name="resetAvailabilityParameter">The name of the parameter which holds the information on the
        /// availability of the SOLMERA Reset option.</param>
        /// <returns>The instance of this builder.</returns>
        public DeviceSetupSecurityViewModelBuilder SetBluetoothAvailabilityParameters(
                string bluetoothAvailabilityParameter,
                uint bluetoothAvailabilityMask,
                string resetAvailabilityParameter)
        {
            // Neither Bluetooth method touches Parts, so calling them is optional for this
            // builder's part tracking.
            this.Product.BluetoothAvailabilityParameter =
                this.AddParameter(bluetoothAvailabilityParameter, ParameterHandling.ReadOnly);
            this.Product.BluetoothAvailabilityMask = bluetoothAvailabilityMask;
            this.Product.ResetAvailabilityParameter =
                this.AddParameter(resetAvailabilityParameter, ParameterHandling.ReadOnly);

            return this;
        }

        /// <summary>
        /// Initializes the <see cref="DeviceSetupSecurityViewModel"/> with the Bluetooth parameters from device.
        /// </summary>
        /// <param name="radioIdParameter">The names of radio ID parameter.</param>
        /// <param name="bluetoothResetsParameter">The names of the resets parameter.</param>
        /// <returns>The instance of this builder.</returns>
        public DeviceSetupSecurityViewModelBuilder SetBluetoothParameters(
            string radioIdParameter,
            string bluetoothResetsParameter)
        {
            this.Product.RadioIdParameter = this.AddParameter(radioIdParameter, ParameterHandling.ReadOnly);
            this.Product.BluetoothResetsParameter = this.AddParameter(bluetoothResetsParameter, ParameterHandling.ReadOnly);

            return this;
        }

        /// <summary>
        /// Adds a parameter to device.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="handling">The read and write handling type of the parameter.</param>
        /// <returns>The view model of the added parameter.</returns>
        private IParameterViewModel AddParameter(string name, ParameterHandling handling)
        {
            // Adds the parameter under its name and then reads it back by that same name, so the
            // returned view model is the one held in Product.Parameters.
            this.Product.Parameters.AddParameter(name, handling);

            return this.Product.Parameters[name];
        }

        private void CheckSisConfiguration()
        {
            // Example: if Sis and SafetyMode have been called but OperationalMode has not, this
            // gives false, and IsConfigEnabledSis stays false until OperationalMode is called.
            this.Parts["sisParts"] = this.sisParts[nameof(DeviceSetupSecurityViewModelBuilder.Sis)] &&
                                     this.sisParts[nameof(DeviceSetupSecurityViewModelBuilder.OperationalMode)] &&
                                     this.sisParts[nameof(DeviceSetupSecurityViewModelBuilder.SafetyMode)];

            // Keeps the view model's SIS flag equal to the combined part flag after every SIS
            // call.
            this.Product.IsConfigEnabledSis = this.Parts["sisParts"];
        }
    }
}
