/*
 * Holds a device's option flags and operational mode as properties, each setter going through the
 * base class Set helper with the property name as a string. The backing fields give the starting
 * state: the liquid, solid and high-level verification options begin enabled, every other flag
 * begins disabled, and the mode begins at zero. AlertSetupViewModel refers to two of these
 * properties by name string, so those names also act as keys.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR
{
    public class R3408DeviceOptions : FieldDeviceOptionsBase
    {
        /// <summary>
        /// The setters do not check each other, so IsSisEnabled can be true while IsSisCapable is
        /// false.
        /// </summary>
        private bool isSisCapable = false;

        private bool isSisEnabled = false;

        private bool isSafetyModeEnabled = false;

        /// <summary>
        /// A raw unsigned mode number starting at zero; the class gives its values no names and
        /// accepts any uint.
        /// </summary>
        private uint operationalMode = 0;

        /// <summary>
        /// One of three flags that start true, so a new instance reports liquid, solid and
        /// high-level verification as available until a setter changes them.
        /// </summary>
        private bool isOptionLiquidEnabled = true;

        private bool isOptionSolidEnabled = true;
        
        private bool isOptionScaledVariableEnabled = false;
        
        private bool isOptionCalculateResponseTimeEnabled = false;
        
        private bool isOptionSignalQualityEnabled = false;

        private bool isOptionPowerAdvisoryEnabled = false;

        private bool isOptionUserDefinedVariableEnabled = false;

        private bool isOptionHighLevelVerificationEnabled = true;

        private bool isOptionSmartMeterVerificationProfessionalEnabled = false;

        /// <summary>
        /// The two write-protect flags are independent of each other and both start false.
        /// </summary>
        private bool isWriteProtectedFieldbusSoftware = false;

        private bool isWriteProtectedFieldbusBlockMode = false;

        public bool IsSisCapable
        {
            get { return this.isSisCapable; }
            // Each setter passes its own property name as a string literal, together with the
            // backing field by reference. The compiler does not check that literal, so it must be
            // edited together with the property name.
            set { this.Set("IsSisCapable", ref this.isSisCapable, value); }
        }

        public bool IsSisEnabled
        {
            get { return this.isSisEnabled; }
            set { this.Set("IsSisEnabled", ref this.isSisEnabled, value); }
        }

        public bool IsSafetyModeEnabled
        {
            get { return this.isSafetyModeEnabled; }
            set { this.Set("IsSafetyModeEnabled", ref this.isSafetyModeEnabled, value); }
        }

        public uint OperationalMode
        {
            get { return this.operationalMode; }
            set { this.Set("OperationalMode", ref this.operationalMode, value); }
        }

        public bool IsOptionLiquidEnabled
        {
            get { return this.isOptionLiquidEnabled; }
            set { this.Set("IsOptionLiquidEnabled", ref this.isOptionLiquidEnabled, value); }
        }

        public bool IsOptionSolidEnabled
        {
            get { return this.isOptionSolidEnabled; }
            set { this.Set("IsOptionSolidEnabled", ref this.isOptionSolidEnabled, value); }
        }
        
        public bool IsOptionScaledVariableEnabled
        {
            get { return this.isOptionScaledVariableEnabled; }
            set { this.Set("IsOptionScaledVariableEnabled", ref this.isOptionScaledVariableEnabled, value); }
        }

        public bool IsOptionCalculateResponseTimeEnabled
        {
            get { return this.isOptionCalculateResponseTimeEnabled; }
            set { this.Set("IsOptionCalculateResponseTimeEnabled", ref this.isOptionCalculateResponseTimeEnabled, value); }
        }

        /// <summary>
        /// AlertSetupViewModel passes the literal "IsOptionSignalQualityEnabled" to its signal
        /// quality builder, so renaming this property breaks that link without a compile error.
        /// </summary>
        public bool IsOptionSignalQualityEnabled
        {
            get { return this.isOptionSignalQualityEnabled; }
            set { this.Set("IsOptionSignalQualityEnabled", ref this.isOptionSignalQualityEnabled, value); }
        }

        /// <summary>
        /// Also named by string in AlertSetupViewModel, in the supply voltage page constructor.
        /// </summary>
        public bool IsOptionPowerAdvisoryEnabled
        {
            get { return this.isOptionPowerAdvisoryEnabled; }
            set { this.Set("IsOptionPowerAdvisoryEnabled", ref this.isOptionPowerAdvisoryEnabled, value); }
        }

        public bool IsOptionUserDefinedVariableEnabled
        {
            get { return this.isOptionUserDefinedVariableEnabled; }
            set { this.Set("IsOptionUserDefinedVariableEnabled", ref this.isOptionUserDefinedVariableEnabled, value); }
        }

        public bool IsOptionHighLevelVerificationEnabled
        {
            get { return this.isOptionHighLevelVerificationEnabled; }
            set { this.Set("IsOptionHighLevelVerificationEnabled", ref this.isOptionHighLevelVerificationEnabled, value); }
        }

        public bool IsOptionSmartMeterVerificationProfessionalEnabled
        {
            get { return this.isOptionSmartMeterVerificationProfessionalEnabled; }
            set { this.Set("IsOptionSmartMeterVerificationProfessionalEnabled", ref this.isOptionSmartMeterVerificationProfessionalEnabled, value); }
        }

        public bool IsWriteProtectedFieldbusSoftware
        {
            get { return this.isWriteProtectedFieldbusSoftware; }
            set { this.Set("IsWriteProtectedFieldbusSoftware", ref this.isWriteProtectedFieldbusSoftware, value); }
        }

        public bool IsWriteProtectedFieldbusBlockMode
        {
            get { return this.isWriteProtectedFieldbusBlockMode; }
            set { this.Set("IsWriteProtectedFieldbusBlockMode", ref this.isWriteProtectedFieldbusBlockMode, value); }
        }
    }
}
