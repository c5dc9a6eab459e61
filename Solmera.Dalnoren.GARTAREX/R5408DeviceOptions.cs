using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Option and state flags of the R5408 device. Each setter passes its property name to Set as a
    /// literal, so renaming a property means changing that literal as well.
    /// </summary>
    public class R5408DeviceOptions : FieldDeviceOptionsBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="R5408DeviceOptions"/> class.
        /// </summary>
        public R5408DeviceOptions()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SIS capable.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is SIS capable; otherwise, <c>false</c>.
        /// </value>
        public bool IsSisCapable
        {
            get
            {
                return isSisCapable;
            }
            set
            {
                Set("IsSisCapable", ref isSisCapable, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SIS enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is SIS enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsSisEnabled
        {
            get
            {
                return isSisEnabled;
            }
            set
            {
                Set("IsSisEnabled", ref isSisEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is safety mode enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is safety mode enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsSafetyModeEnabled
        {
            get
            {
                return isSafetyModeEnabled;
            }
            set
            {
                Set("IsSafetyModeEnabled", ref isSafetyModeEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets the operational mode.
        /// </summary>
        /// <value>
        /// The operational mode.
        /// </value>
        public uint OperationalMode
        {
            // The backing field has no initializer, so the mode is 0 until it is set.
            get
            {
				return operationalMode;
            }
            set
            {
                Set("OperationalMode", ref operationalMode, value);
            }
        }

        /// <summary>
        /// Liquid, solid and high-level verification start as true; every other flag in this class
        /// starts as false until it is set.
        /// </summary>
        private bool isOptionLiquidEnabled = true;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is option liquid enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is option liquid enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsOptionLiquidEnabled
        {
            get
            {
                return isOptionLiquidEnabled;
            }
            set
            {
                Set("IsOptionLiquidEnabled", ref isOptionLiquidEnabled, value);
            }
        }

        private bool isOptionSolidEnabled = true;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is option solid enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is option solid enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsOptionSolidEnabled
        {
            get
            {
                return isOptionSolidEnabled;
            }
            set
            {
                Set("IsOptionSolidEnabled", ref isOptionSolidEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is option scaled variable enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is option scaled variable enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsOptionScaledVariableEnabled
        {
            // PaidParameterHelper reads this flag when the selected variable's display value is
            // "6".
            get
            {
                return isOptionScaledVariableEnabled;
            }
            set
            {
                Set("IsOptionScaledVariableEnabled", ref isOptionScaledVariableEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is option calculate response time enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is option calculate response time enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsOptionCalculateResponseTimeEnabled
        {
            get
            {
                return isOptionCalculateResponseTimeEnabled;
            }
            set
            {
                Set("IsOptionCalculateResponseTimeEnabled", ref isOptionCalculateResponseTimeEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is option signal quality enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is option signal quality enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsOptionSignalQualityEnabled
        {
            // PaidParameterHelper reads this flag when the selected variable's display value is
            // "5".
            get
            {
                return isOptionSignalQualityEnabled;
            }
            set
            {
                Set("IsOptionSignalQualityEnabled", ref isOptionSignalQualityEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is option user defined variable enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is option user defined variable enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsOptionUserDefinedVariableEnabled
        {
            // PaidParameterHelper reads this flag when the selected variable's display value is
            // "9".
            get
            {
                return isOptionUserDefinedVariableEnabled;
            }
            set
            {
                Set("IsOptionUserDefinedVariableEnabled", ref isOptionUserDefinedVariableEnabled, value);
            }
        }

        /// <summary>
        /// No initializer, so power advisory starts as false. PaidParameterHelper does not read
        /// this flag.
        /// </summary>
        private bool isOptionPowerAdvisoryEnabled;

        /// <summary>
        /// Gets or sets a value indicating whether the paid option power advisory (supply voltage alert) is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the option power advisory is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsOptionPowerAdvisoryEnabled
        {
            get
            {
                return isOptionPowerAdvisoryEnabled;
            }
            set
            {
                Set("IsOptionPowerAdvisoryEnabled", ref isOptionPowerAdvisoryEnabled, value);
            }
        }

        /// <summary>
        /// Starts as false; PaidParameterHelper does not read this flag.
        /// </summary>
        private bool isOptionSmartMeterVerificationProfessionalEnabled;

        /// <summary>
        /// Gets or sets a value indicating whether the paid option Smart Meter Verification professional is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the option Smart Meter Verification professional is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsOptionSmartMeterVerificationProfessionalEnabled
        {
            get
            {
                return isOptionSmartMeterVerificationProfessionalEnabled;
            }
            set
            {
                Set("IsOptionSmartMeterVerificationProfessionalEnabled", ref isOptionSmartMeterVerificationProfessionalEnabled, value);
            }
        }

        /// <summary>
        /// Defaults to true like the liquid and solid options.
        /// </summary>
        private bool isOptionHighLevelVerificationEnabled = true;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is option high level verification enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is option high level verification enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsOptionHighLevelVerificationEnabled
        {
            get
            {
                return isOptionHighLevelVerificationEnabled;
            }
            set
            {
                Set("IsOptionHighLevelVerificationEnabled", ref isOptionHighLevelVerificationEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is write protected fieldbus software is active.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is write protected fieldbus software active; otherwise, <c>false</c>.
        /// </value>
        public bool IsWriteProtectedFieldbusSoftware
        {
            // The three write-protection flags are independent: no setter in this class changes
            // another flag.
            get
            {
                return isWriteProtectedFieldbusSoftware;
            }
            set
            {
                Set("IsWriteProtectedFieldbusSoftware", ref isWriteProtectedFieldbusSoftware, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is write protected fieldbus hardware is active.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsWriteProtectedFieldbusHardware
        {
            get
            {
                return isWriteProtectedFieldbusHardware;
            }
            set
            {
                Set("IsWriteProtectedFieldbusHardware", ref isWriteProtectedFieldbusHardware, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is write protected fieldbus block mode is active.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is write protected fieldbus block mode active; otherwise, <c>false</c>.
        /// </value>
        public bool IsWriteProtectedFieldbusBlockMode
        {
            get
            {
                return isWriteProtectedFieldbusBlockMode;
            }
            set
            {
                Set("IsWriteProtectedFieldbusBlockMode", ref isWriteProtectedFieldbusBlockMode, value);
            }
        }

        #region Private Device Options Properties

        /// <summary>
        /// Backing fields without initializers, so each starts at false or 0 until its property is
        /// set.
        /// </summary>
        private bool isSisCapable;
        private bool isSisEnabled;
        private bool isSafetyModeEnabled;
        private uint operationalMode;
        private bool isOptionScaledVariableEnabled;
        private bool isOptionCalculateResponseTimeEnabled;
        private bool isOptionSignalQualityEnabled;
        private bool isOptionUserDefinedVariableEnabled;
        private bool isWriteProtectedFieldbusSoftware;
        private bool isWriteProtectedFieldbusHardware;
        private bool isWriteProtectedFieldbusBlockMode;

        #endregion
    }
}
