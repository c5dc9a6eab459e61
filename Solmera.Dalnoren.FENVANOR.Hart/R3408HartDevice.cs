namespace Solmera.Dalnoren.FENVANOR.Hart
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using Solmera.Dalnoren.Framework;

    /// <summary>
    /// Hart Mass Flow Device class.
    /// </summary>
    /// <remarks>
    /// This device class defines the interface to the Hart Mass Flow Device. The Hart Mass Flow
    /// Device is defined by the Device Type Manager (DTM). This DTM object provides the necessary
    /// methods to perform identification verification, load and initialize the parameter list,
    /// and provide configuration guidance.
    /// </remarks>
    public class R3408HartDevice : FieldDevice
    {
        #region Fields

        private bool disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="R3408HartDevice"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="options">The options.</param>
        public R3408HartDevice(IConnection connection, IFieldDeviceOptions options)
            : base(connection, options)
        {
            // Options may be null, so the handler is attached only when it exists. Dispose
            // detaches it under the same check.
            if (this.Options != null)
            {
                this.Options.PropertyChanged += new PropertyChangedEventHandler(this.OnDeviceOptionsChanged);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the target device information.
        /// </summary>
        /// <param name="deviceInformation">The target device information.</param>
        /// <param name="deviceFilesAssembly">The device files assembly.</param>
        /// <remarks>
        /// This function is called once, when connection to the target device is established. An
        /// <see cref="IFieldDeviceModel"/> object is needed to define all the parameters and methods
        /// associated with the target device. This method will look at the target device using
        /// several mechanisms and attempt to determine what type of device is connected. Once one of
        /// these mechanisms resolves the device type, then it instantiates the IFieldDeviceModel
        /// object calling the device specific "Initialize" method. If the device type cannot be
        /// established then no port of the DTM can be opened.
        /// </remarks>
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1643:DestructorSummaryDocumentationMustBeginWithStandardText", Justification = "Needed for event handling")]
        public override void LoadDeviceInfo(FieldDeviceInfo deviceInformation, Assembly deviceFilesAssembly)
        {
            base.LoadDeviceInfo(deviceInformation, deviceFilesAssembly);

            // Value-change handlers are attached only when the model is online. UnloadDeviceInfo
            // detaches them under the same condition, so both places must keep the same parameter
            // keys and handlers.
            if (this.Model.DeviceState == FieldDeviceState.Online)
            {
                this.GetAllParameters()["Status-WriteProtectStatus"].Value.DeviceValueChanged += new EventHandler<ParameterValueChangedEventArgs>(this.OnWriteProtectionChanged);
                this.GetAllParameters()["PM_SystemInfo-OperationalMode"].Value.DeviceValueChanged += new EventHandler<ParameterValueChangedEventArgs>(this.OnOperationalModeChanged);
                this.GetAllParameters()["DeviceInfo-SwFuncActive"].Value.DeviceValueChanged += new EventHandler<ParameterValueChangedEventArgs>(this.OnSoftwareOptionsChanged);
            }
        }

        /// <summary>
        /// Unload the device information.
        /// </summary>
        /// <remarks>
        /// The model, parameters and commands are all cleared leaving no target information. This
        /// method is called when the connection is terminated.
        /// </remarks>
        public override void UnloadDeviceInfo()
        {
            // Handlers are detached before the base call clears the parameters, while the three
            // keyed parameters can still be looked up. A new delegate removes the earlier one
            // because delegates compare equal by target and method.
            if (this.Model.DeviceState == FieldDeviceState.Online)
            {
                this.GetAllParameters()["Status-WriteProtectStatus"].Value.DeviceValueChanged -= new EventHandler<ParameterValueChangedEventArgs>(this.OnWriteProtectionChanged);
                this.GetAllParameters()["PM_SystemInfo-OperationalMode"].Value.DeviceValueChanged -= new EventHandler<ParameterValueChangedEventArgs>(this.OnOperationalModeChanged);
                this.GetAllParameters()["DeviceInfo-SwFuncActive"].Value.DeviceValueChanged -= new EventHandler<ParameterValueChangedEventArgs>(this.OnSoftwareOptionsChanged);
            }

            base.UnloadDeviceInfo();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the options handler is removed and the base
            // is disposed only once.
            if (this.disposed)
            {
                return;
            }

            // Detaching from Options is managed cleanup, so it is skipped when called from a
            // finalizer.
            if (disposing && (this.Options != null))
            {
                this.Options.PropertyChanged -= new PropertyChangedEventHandler(this.OnDeviceOptionsChanged);
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        private void OnWriteProtectionChanged(object sender, ParameterValueChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                // Unboxing needs a boxed uint exactly. A boxed value of any other numeric type
                // throws InvalidCastException.
                uint value = (uint)e.NewValue;

                // Each flag is one bit of the status word. For example, 10 (binary 1010) sets
                // IsWriteProtected and IsWriteProtectedHardware and clears the password, software
                // and safety-mode flags.
                this.Options.IsWriteProtected = (value & 2u) == 2u;
                this.Options.IsWriteProtectedWithPassword = (value & 4u) == 4u;
                this.Options.IsWriteProtectedHardware = (value & 8u) == 8u;
                this.Options.IsWriteProtectedSoftware = (value & 64u) == 64u;
                ((R3408DeviceOptions)this.Options).IsSafetyModeEnabled = (value & 65536u) == 65536u;
            }
        }

        private void OnOperationalModeChanged(object sender, ParameterValueChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                uint value = (uint)e.NewValue;
                ((R3408DeviceOptions)this.Options).OperationalMode = value;
            }
        }

        private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of IsWriteProtected is copied into the access rights of every loaded
            // parameter. With no parameters loaded, nothing is done.
            if (e.PropertyName.Equals("IsWriteProtected") && (this.GetAllParameters().Count > 0))
            {
                foreach (IParameter value in this.GetAllParameters().Values)
                {
                    value.Access.IsWriteProtected = this.Options.IsWriteProtected;
                }
            }
        }

        private void OnSoftwareOptionsChanged(object sender, ParameterValueChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                // IsSisCapable is set to true on every non-null update, whatever the bits are.
                // Each other option is read from its own bit. For example, 6 enables the liquid
                // and solid options only.
                uint value = (uint)e.NewValue;

                ((R3408DeviceOptions)this.Options).IsOptionLiquidEnabled = (value & 2u) == 2u;
                ((R3408DeviceOptions)this.Options).IsOptionSolidEnabled = (value & 4u) == 4u;
                ((R3408DeviceOptions)this.Options).IsSisCapable = true;
                ((R3408DeviceOptions)this.Options).IsSisEnabled = (value & 64u) == 64u;
                ((R3408DeviceOptions)this.Options).IsOptionCalculateResponseTimeEnabled = (value & 2048u) == 2048u;
                ((R3408DeviceOptions)this.Options).IsOptionSignalQualityEnabled = (value & 4096u) == 4096u;
                ((R3408DeviceOptions)this.Options).IsOptionScaledVariableEnabled = (value & 8192u) == 8192u;
                ((R3408DeviceOptions)this.Options).IsOptionUserDefinedVariableEnabled = (value & 16384u) == 16384u;
                ((R3408DeviceOptions)this.Options).IsOptionPowerAdvisoryEnabled = (value & 32768u) == 32768u;
                ((R3408DeviceOptions)this.Options).IsOptionHighLevelVerificationEnabled = (value & 524288u) == 524288u;
                ((R3408DeviceOptions)this.Options).IsOptionSmartMeterVerificationProfessionalEnabled = (value & 4194304u) == 4194304u;
            }
        }

        #endregion
    }
}
