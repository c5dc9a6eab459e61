/*
 * Keeps the device's R5408DeviceOptions in step with three device parameters, and passes write
 * protection from the options to every parameter. The constructor subscribes to the options'
 * PropertyChanged. LoadDeviceInfo, only when the device is online, subscribes to value changes of
 * the write-protect status, operational mode and software function parameters, and each handler
 * turns the new value into option flags. When the options report an IsWriteProtected change, the
 * access of all loaded parameters follows it. UnloadDeviceInfo removes the three parameter
 * handlers before the base unload, and Dispose removes the options handler.
 */
namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using Solmera.Dalnoren.Framework;

    /// <summary>
    /// The GARTAREX HART device: keeps the device's <see cref="R5408DeviceOptions"/> in step with the device (write
    /// protection, safety mode, operational mode and the software options it reads).
    /// </summary>
    public class R5408HartDevice : FieldDevice
    {
        #region Fields

        /// <summary>
        /// Set by the first Dispose call, so a second call returns before it touches the options or
        /// the base again.
        /// </summary>
        private bool disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="R5408HartDevice"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="options">The options.</param>
        public R5408HartDevice(IConnection connection, IFieldDeviceOptions options)
            : base(connection, options)
        {
            // Options can be null, and then no write protection is passed on to the parameters.
            if (this.Options != null)
            {
                this.Options.PropertyChanged += this.OnDeviceOptionsChanged;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the device information and follows the parameters the options come from.
        /// </summary>
        /// <param name="deviceInformation">The target device information.</param>
        /// <param name="deviceFilesAssembly">The device files assembly.</param>
        public override void LoadDeviceInfo(FieldDeviceInfo deviceInformation, Assembly deviceFilesAssembly)
        {
            // The base load runs first because the parameters indexed below come from it.
            base.LoadDeviceInfo(deviceInformation, deviceFilesAssembly);

            // Offline there are no device value changes to follow, so no handlers are attached.
            if (this.Model.DeviceState == FieldDeviceState.Online)
            {
                this.GetAllParameters()["Status-WriteProtectStatus"].Value.DeviceValueChanged += this.OnWriteProtectionChanged;
                this.GetAllParameters()["PM_SystemInfo-OperationalMode"].Value.DeviceValueChanged += this.OnOperationalModeChanged;
                this.GetAllParameters()["DeviceInfo-SwFuncActive"].Value.DeviceValueChanged += this.OnSoftwareOptionsChanged;
            }
        }

        /// <summary>
        /// Unloads the device information.
        /// </summary>
        public override void UnloadDeviceInfo()
        {
            // Mirrors the online check in LoadDeviceInfo. The handlers come off while the
            // parameters are still loaded, before the base unload runs.
            if (this.Model.DeviceState == FieldDeviceState.Online)
            {
                this.GetAllParameters()["Status-WriteProtectStatus"].Value.DeviceValueChanged -= this.OnWriteProtectionChanged;
                this.GetAllParameters()["PM_SystemInfo-OperationalMode"].Value.DeviceValueChanged -= this.OnOperationalModeChanged;
                this.GetAllParameters()["DeviceInfo-SwFuncActive"].Value.DeviceValueChanged -= this.OnSoftwareOptionsChanged;
            }

            base.UnloadDeviceInfo();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls do nothing.
            if (this.disposed)
            {
                return;
            }

            // The options handler is removed only on an explicit dispose, not from a finalizer.
            if (disposing && (this.Options != null))
            {
                this.Options.PropertyChanged -= this.OnDeviceOptionsChanged;
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Decodes the write-protect status bit field into the option flags. A null value leaves
        /// the options unchanged.
        /// </summary>
        private void OnWriteProtectionChanged(object sender, ParameterValueChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                // This unboxing only works if the new value is a boxed uint, otherwise it throws
                // InvalidCastException.
                uint value = (uint)e.NewValue;

                // Each mask tests one bit. For a value of 10 (2 + 8), IsWriteProtected and
                // IsWriteProtectedHardware become true, and the password, software and safety mode
                // flags become false.
                this.Options.IsWriteProtected = (value & 2u) == 2u;
                this.Options.IsWriteProtectedWithPassword = (value & 4u) == 4u;
                this.Options.IsWriteProtectedHardware = (value & 8u) == 8u;
                this.Options.IsWriteProtectedSoftware = (value & 64u) == 64u;
                ((R5408DeviceOptions)this.Options).IsSafetyModeEnabled = (value & 65536u) == 65536u;
            }
        }

        /// <summary>
        /// Stores the raw operational mode. Options must be an R5408DeviceOptions and the value a
        /// boxed uint, or the cast throws.
        /// </summary>
        private void OnOperationalModeChanged(object sender, ParameterValueChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ((R5408DeviceOptions)this.Options).OperationalMode = (uint)e.NewValue;
            }
        }

        /// <summary>
        /// Copies the options' write protection into the access of every loaded parameter. All
        /// other property names are ignored.
        /// </summary>
        private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // The count check skips the loop when no parameters are loaded yet.
            if (e.PropertyName.Equals("IsWriteProtected") && (this.GetAllParameters().Count > 0))
            {
                foreach (IParameter value in this.GetAllParameters().Values)
                {
                    value.Access.IsWriteProtected = this.Options.IsWriteProtected;
                }
            }
        }

        /// <summary>
        /// Decodes the software function bit field into the option flags that the pages read.
        /// </summary>
        private void OnSoftwareOptionsChanged(object sender, ParameterValueChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                // Every flag is rewritten on each change, so a bit that clears turns its option
                // off again.
                uint value = (uint)e.NewValue;
                var options = (R5408DeviceOptions)this.Options;

                // For example, a value of 8198 (2 + 4 + 8192) enables the liquid, solid and scaled
                // variable options and disables all the others.
                options.IsOptionLiquidEnabled = (value & 2u) == 2u;
                options.IsOptionSolidEnabled = (value & 4u) == 4u;
                options.IsSisCapable = (value & 32u) == 32u;
                options.IsSisEnabled = (value & 64u) == 64u;
                options.IsOptionCalculateResponseTimeEnabled = (value & 2048u) == 2048u;
                options.IsOptionSignalQualityEnabled = (value & 4096u) == 4096u;
                options.IsOptionScaledVariableEnabled = (value & 8192u) == 8192u;
                options.IsOptionUserDefinedVariableEnabled = (value & 16384u) == 16384u;
                options.IsOptionPowerAdvisoryEnabled = (value & 32768u) == 32768u;
                options.IsOptionHighLevelVerificationEnabled = (value & 524288u) == 524288u;
                options.IsOptionSmartMeterVerificationProfessionalEnabled = (value & 4194304u) == 4194304u;
            }
        }

        #endregion
    }
}
