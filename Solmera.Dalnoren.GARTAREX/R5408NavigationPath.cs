using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Navigation path for device specific pages.
    /// Note: These paths are static paths.
    /// </summary>
    public class R5408NavigationPath : UipNavigationPathBase
    {
        /// <summary>
        /// Configuration.
        /// </summary>
        public const string ConfigStartupDeviceConvert = "StartupDeviceConvert";
        /// <summary>
        /// Alert for electronics failure transmitter.
        /// </summary>
        public const string AlertElectronicsFailureTransmitter = "AlertElectronicsFailureTransmitter";
        /// <summary>
        /// Alert for electronics failure sensor module.
        /// </summary>
        public const string AlertElectronicsFailureSensorModule = "AlertElectronicsFailureSensorModule";
        /// <summary>
        /// Alert for device memory failure.
        /// </summary>
        public const string AlertDeviceMemoryFailure = "AlertDeviceMemoryFailure";
        /// <summary>
        /// Alert for radar signal failure.
        /// </summary>
        public const string AlertRadarSignalFailure = "AlertRadarSignalFailure";
        /// <summary>
        /// Alert for startup failure.
        /// </summary>
        public const string AlertStartupFailure = "AlertStartupFailure";
        /// <summary>
        /// Alert for software error.
        /// </summary>
        public const string AlertSoftwareError = "AlertSoftwareError";
        /// <summary>
        /// Alert for configuration error.
        /// </summary>
        public const string AlertConfigurationError = "AlertConfigurationError";
        /// <summary>
        /// Alert for configuration error volume.
        /// </summary>
        public const string AlertConfigErrorVolume = "AlertConfigErrorVolume";
        /// <summary>
        /// Alert for configuration error geometry.
        /// </summary>
        public const string AlertConfigErrorGeometry = "AlertConfigErrorGeometry";
        /// <summary>
        /// Alert for configuration error primary variable.
        /// </summary>
        public const string AlertConfigErrorPrimaryVariable = "AlertConfigErrorPrimaryVariable";
        /// <summary>
        /// Alert for configuration error scaled variable.
        /// </summary>
        public const string AlertConfigErrorScaledVariable = "AlertConfigErrorScaledVariable";
        /// <summary>
        /// Alert for configuration error measurement correction.
        /// </summary>
        public const string AlertConfigErrorMeasurementCorrection = "AlertConfigErrorMeasurementCorrection";
        /// <summary>
        /// Alert for configuration error threshold.
        /// </summary>
        public const string AlertConfigErrorThreshold = "AlertConfigErrorThreshold";
        /// <summary>
        /// Alert for configuration error factory approval sensor.
        /// </summary>
        public const string AlertConfigErrorFactoryApprovalSensor = "AlertConfigErrorFactoryApprovalSensor";
        /// <summary>
        /// Alert for configuration error SIS.
        /// </summary>
        public const string AlertConfigErrorSis = "AlertConfigErrorSis";
        /// <summary>
		/// Alert for configuration error SIS multidrop.
		/// </summary>
		public const string AlertConfigErrorSisMultidrop = "AlertConfigErrorSisMultidrop";
        /// <summary>
        /// Alert for configuration error function not supported.
        /// </summary>
        public const string AlertConfigErrorFunctionNotSupported = "AlertConfigErrorFunctionNotSupported";
        /// <summary>
        /// Alert for configuration error antenna type.
        /// </summary>
        public const string AlertConfigErrorAntennaType = "AlertConfigErrorAntennaType";
        /// <summary>
        /// Alert for configuration error factory calibration.
        /// </summary>
        public const string AlertConfigErrorFactoryCalibration = "AlertConfigErrorFactoryCalibration";
        /// <summary>
        /// Alert for configuration error analog out span.
        /// </summary>
        public const string AlertConfigErrorAnalogOutSpan = "AlertConfigErrorAnalogOutSpan";
        /// <summary>
        /// Alert for configuration error analog out calibration.
        /// </summary>
        public const string AlertConfigErrorAnalogOutCalibration = "AlertConfigErrorAnalogOutCalibration";
        /// <summary>
        /// Alert for configuration error factory approval device.
        /// </summary>
        public const string AlertConfigErrorFactoryApprovalDevice = "AlertConfigErrorFactoryApprovalDevice";
        /// <summary>
        /// Alert for configuration error engineering units.
        /// </summary>
        public const string AlertConfigErrorEngineeringUnits = "AlertConfigErrorEngineeringUnits";
        /// <summary>
        /// Alert for configuration error burst mode.
        /// </summary>
        public const string AlertConfigErrorBurstMode = "AlertConfigErrorBurstMode";
        /// <summary>
        /// Alert for configuration error start code.
        /// </summary>
        public const string AlertConfigErrorStartCode = "AlertConfigErrorStartCode";
        /// <summary>
        /// Alert for level measurement lost.
        /// </summary>
        public const string AlertLevelMeasurementLost = "AlertLevelMeasurementLost";
        /// <summary>
        /// Alert for electronics temperature out of limits.
        /// </summary>
        public const string AlertElectronicsTemperatureOutOfLimits = "AlertElectronicsTemperatureOutOfLimits";
        /// <summary>
        /// Alert for supply voltage low.
        /// </summary>
        public const string AlertSupplyVoltageLow = "AlertSupplyVoltageLow";
        /// <summary>
        /// Alert for low signal quality.
        /// </summary>
        public const string AlertLowSignalQuality = "AlertLowSignalQuality";
        /// <summary>
        /// Alert for high user defined.
        /// </summary>
        public const string AlertHighUserDefined = "AlertHighUserDefined";
        /// <summary>
        /// Alert for low user defined.
        /// </summary>
        public const string AlertLowUserDefined = "AlertLowUserDefined";
        /// <summary>
        /// Alert for linearized variable out of range.
        /// </summary>
        public const string AlertLinearizedVariableOutOfRange = "AlertLinearizedVariableOutOfRange";
        /// <summary>
        /// Alert for dielectric constant estimation limited.
        /// </summary>
        public const string AlertDielectricConstantEstimationLimited = "AlertDielectricConstantEstimationLimited";
        /// <summary>
        /// Alert for safety mode not activated.
        /// </summary>
        public const string AlertSafetyModeNotActivated = "AlertSafetyModeNotActivated";
        /// <summary>
        /// Alert for simulation/test active.
        /// </summary>
        public const string AlertSimulationTestActive = "AlertSimulationTestActive";
        /// <summary>
        /// Alert for other non-critical error.
        /// </summary>
        public const string AlertOtherNonCriticalError = "AlertOtherNonCriticalError";
        /// <summary>
        /// Alert for other error device start up.
        /// </summary>
        public const string AlertOtherErrorDeviceStartup = "AlertOtherErrorDeviceStartup";
        /// <summary>
        /// Alert for device not in service.
        /// </summary>
        public const string AlertDeviceNotInService = "AlertDeviceNotInService";
    }
}
