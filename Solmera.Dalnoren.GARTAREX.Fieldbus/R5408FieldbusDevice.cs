/*
 * Keeps a field device's write protection and software option flags in step with status values the
 * device reports. The constructor subscribes to option changes, and LoadDeviceInfo attaches
 * handlers to four named parameters only when the device is Available. UnloadDeviceInfo detaches
 * those handlers under the same condition, and Dispose detaches the options subscription. The
 * handlers merge the hardware, fieldbus software and block mode sources into
 * Options.IsWriteProtected, and a notification for that property copies the flag onto every
 * parameter's access.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

using Solmera.Dalnoren.Fieldbus;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    /// <summary>
    /// A represenation of a field device with methods and properties to handle the communication
    /// with the device.
    /// </summary>
    public class R5408FieldbusDevice : FieldDevice
    {
        #region Members

        /// <summary>
        /// Guards against a second Dispose and stops OnBlockModeChanged from acting once the device
        /// is disposed.
        /// </summary>
        private bool disposed;

        #endregion

        /// <summary>
        /// Initializes a new instance of the R5408FieldbusDevice
        /// </summary>
        /// <param name="connection">The IConnection used by the device</param>
        /// <param name="options">The IFieldDeviceOptions</param>
        public R5408FieldbusDevice(IConnection connection, IFieldDeviceOptions options)
            : base(connection, options)
        {
            if (Options != null)
            {
                Options.PropertyChanged += OnDeviceOptionsChanged;
            }
        }
        /// <summary>
        /// Gets called by the device detection after upload from device has passed.
        /// </summary>
        /// <param name="deviceInformation"></param>
        public override void LoadDeviceInfo(FieldDeviceInfo deviceInformation, Assembly deviceFilesAssembly)
        {
            // The base call runs first, and the Available check below reads the device state it
            // leaves behind.
            base.LoadDeviceInfo(deviceInformation, deviceFilesAssembly);

            if (Model.DeviceState == FieldDeviceState.Available)
            {
                // Both mode parameters share one handler because it re-reads both values on every
                // change.
                GetAllParameters()["Status-WriteProtectStatus"].Value.DeviceValueChanged += OnWriteProtectionChanged;
                GetAllParameters()["DeviceInfo-SwFuncActive"].Value.DeviceValueChanged += OnSoftwareOptionsChanged;
                GetAllParameters()["MTB.MODE_BLK.ACTUAL"].Value.DeviceValueChanged += OnBlockModeChanged;
                GetAllParameters()["MTB.MODE_BLK.TARGET"].Value.DeviceValueChanged += OnBlockModeChanged;
            }
        }
        /// <summary>
        /// Called when device data upload cancelled or failed.
        /// </summary>
        public override void UnloadDeviceInfo()
        {
            // Uses the same Available condition as LoadDeviceInfo, so only handlers that were
            // attached get removed, and they are removed before the base call.
            if (Model.DeviceState == FieldDeviceState.Available)
            {
                GetAllParameters()["Status-WriteProtectStatus"].Value.DeviceValueChanged -= OnWriteProtectionChanged;
                GetAllParameters()["DeviceInfo-SwFuncActive"].Value.DeviceValueChanged -= OnSoftwareOptionsChanged;
                GetAllParameters()["MTB.MODE_BLK.ACTUAL"].Value.DeviceValueChanged -= OnBlockModeChanged;
                GetAllParameters()["MTB.MODE_BLK.TARGET"].Value.DeviceValueChanged -= OnBlockModeChanged;
            }

            base.UnloadDeviceInfo();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the R5408FieldbusDevice and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">If true, releases only the resources held by the R5408FieldbusDevice. If false, releases all resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here without touching the options subscription again.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (Options != null)
                {
                    Options.PropertyChanged -= OnDeviceOptionsChanged;
                }
            }
            
            // The flag is set before base.Dispose, so a late block mode event does nothing.
            disposed = true;
            
            base.Dispose(disposing);
        }

        private void OnWriteProtectionChanged(object sender, ParameterValueChangedEventArgs e)
        {
            // A null value is ignored and the previous flags are kept.
            if(e.NewValue != null)
            {
                // Bit 3 (value 8) marks hardware protection and bit 4 (value 16) marks software
                // protection. For example, status 24 sets both flags, and status 8 sets only
                // hardware.
                uint status = (uint)e.NewValue;
                // The fieldbus hardware flag always mirrors the generic hardware flag.
                Options.IsWriteProtectedHardware = (status & 8u) == 8u;
                ((R5408DeviceOptions)Options).IsWriteProtectedFieldbusHardware = Options.IsWriteProtectedHardware;
                ((R5408DeviceOptions)Options).IsWriteProtectedFieldbusSoftware = (status & 16u) == 16u;

                // Recomputes the combined flag after every status update.
                CheckWriteProtection();
            }
        }

        private void OnBlockModeChanged(object sender, ParameterValueChangedEventArgs e)
        {
            // Either mode event reads both ACTUAL and TARGET, and nothing happens unless both
            // values are present.
            if (disposed == false && GetAllParameters()["MTB.MODE_BLK.ACTUAL"].Value.DeviceValue != null && GetAllParameters()["MTB.MODE_BLK.TARGET"].Value.DeviceValue != null)
            {
                uint blockModeActual = (uint)GetAllParameters()["MTB.MODE_BLK.ACTUAL"].Value.DeviceValue;
                uint blockModeTarget = (uint)GetAllParameters()["MTB.MODE_BLK.TARGET"].Value.DeviceValue;

                bool actual = false, target = false;

                // A value not defined in BlockMode leaves its flag false, and only a defined value
                // equal to 8 sets it. For example, ACTUAL 8 makes the block mode protected
                // whatever TARGET holds.
                if (Enum.IsDefined(typeof(BlockMode), blockModeActual))
                {
                    actual = blockModeActual == 8u;
                }
                if (Enum.IsDefined(typeof(BlockMode), blockModeTarget))
                {
                    target = blockModeTarget == 8u;
                }
                

                ((R5408DeviceOptions)Options).IsWriteProtectedFieldbusBlockMode = actual || target;

                CheckWriteProtection();
            }
        }

        private void CheckWriteProtection()
        {
            // Protection is the OR of three sources. The fieldbus hardware flag is not read here
            // because it always equals IsWriteProtectedHardware.
            Options.IsWriteProtected = Options.IsWriteProtectedHardware || ((R5408DeviceOptions)Options).IsWriteProtectedFieldbusSoftware || ((R5408DeviceOptions)Options).IsWriteProtectedFieldbusBlockMode;
        }

        private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to IsWriteProtected and skips the loop when the device has no parameters
            // yet.
            if (e.PropertyName.Equals("IsWriteProtected") && GetAllParameters().Count > 0)
            {
                foreach(IParameter parameter in GetAllParameters().Values)
                {
                    parameter.Access.IsWriteProtected = Options.IsWriteProtected;
                }
            }
        }

        private void OnSoftwareOptionsChanged(object sender, ParameterValueChangedEventArgs e)
        {
            // A null value leaves every option flag unchanged.
            if(e.NewValue != null)
            {
                // Each flag is rewritten on every non-null value, so a cleared bit turns its
                // option off. For example, status 6 enables the liquid and solid options, and
                // status 96 marks SIS as both capable and enabled.
                uint status = (uint)e.NewValue;
                ((R5408DeviceOptions)Options).IsOptionLiquidEnabled = (status & 2u) == 2u;
                ((R5408DeviceOptions)Options).IsOptionSolidEnabled = (status & 4u) == 4u;
                ((R5408DeviceOptions)Options).IsSisCapable = (status & 32u) == 32u;
                ((R5408DeviceOptions)Options).IsSisEnabled = (status & 64u) == 64u;
                ((R5408DeviceOptions)Options).IsOptionCalculateResponseTimeEnabled = (status & 2048u) == 2048u;
                ((R5408DeviceOptions)Options).IsOptionSignalQualityEnabled = (status & 4096u) == 4096u;
                ((R5408DeviceOptions)Options).IsOptionScaledVariableEnabled = (status & 8192u) == 8192u;
                ((R5408DeviceOptions)Options).IsOptionUserDefinedVariableEnabled = (status & 16384u) == 16384u;
                ((R5408DeviceOptions)Options).IsOptionPowerAdvisoryEnabled = (status & 32768u) == 32768u;
                ((R5408DeviceOptions)Options).IsOptionSmartMeterVerificationProfessionalEnabled = (status & 4194304u) == 4194304u;
            }
        }
    }
}
