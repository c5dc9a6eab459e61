/*
 * Holds string constants that name alert pages, proof test features and service tool entries, on a
 * class derived from UipNavigationPathBase that adds no behaviour. They are const, so the compiler
 * copies their values into each assembly that uses them, and a changed value only takes effect
 * there after that assembly is rebuilt.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
	public class PagesNavigationPath : UipNavigationPathBase
	{
		/// <summary>
		/// Device fault alerts; as with every Alert constant, each value is spelled exactly like
		/// its identifier, so the name and the key string have to be renamed together.
		/// </summary>
		public const string AlertElectronicsFailureTransmitter = "AlertElectronicsFailureTransmitter";
		public const string AlertElectronicsFailureSensorModule = "AlertElectronicsFailureSensorModule";
		public const string AlertDeviceMemoryFailure = "AlertDeviceMemoryFailure";
		public const string AlertRadarSignalFailure = "AlertRadarSignalFailure";
		public const string AlertStartupFailure = "AlertStartupFailure";
		public const string AlertSoftwareError = "AlertSoftwareError";

		/// <summary>
		/// Configuration error alerts: one general key, then one key per area such as volume,
		/// geometry, SIS, antenna, analog out, burst mode and start code.
		/// </summary>
		public const string AlertConfigurationError = "AlertConfigurationError";
		public const string AlertConfigErrorVolume = "AlertConfigErrorVolume";
		public const string AlertConfigErrorGeometry = "AlertConfigErrorGeometry";
		public const string AlertConfigErrorPrimaryVariable = "AlertConfigErrorPrimaryVariable";
		public const string AlertConfigErrorScaledVariable = "AlertConfigErrorScaledVariable";
		public const string AlertConfigErrorMeasurementCorrection = "AlertConfigErrorMeasurementCorrection";
		public const string AlertConfigErrorThreshold = "AlertConfigErrorThreshold";
		public const string AlertConfigErrorFactoryApprovalSensor = "AlertConfigErrorFactoryApprovalSensor";
		public const string AlertConfigErrorSis = "AlertConfigErrorSis";
		public const string AlertConfigErrorSisMultidrop = "AlertConfigErrorSisMultidrop";
		public const string AlertConfigErrorFunctionNotSupported = "AlertConfigErrorFunctionNotSupported";
		public const string AlertConfigErrorAntennaType = "AlertConfigErrorAntennaType";
		public const string AlertConfigErrorAntennaTypeNotConfigured = "AlertConfigErrorAntennaTypeNotConfigured";
		public const string AlertConfigErrorFactoryCalibration = "AlertConfigErrorFactoryCalibration";
		public const string AlertConfigErrorAnalogOutSpan = "AlertConfigErrorAnalogOutSpan";
		public const string AlertConfigErrorAnalogOutCalibration = "AlertConfigErrorAnalogOutCalibration";
		public const string AlertConfigErrorFactoryApprovalDevice = "AlertConfigErrorFactoryApprovalDevice";
		public const string AlertConfigErrorEngineeringUnits = "AlertConfigErrorEngineeringUnits";
		public const string AlertConfigErrorBurstMode = "AlertConfigErrorBurstMode";
		public const string AlertConfigErrorStartCode = "AlertConfigErrorStartCode";
		public const string AlertConfigErrorRadarSweep = "AlertConfigErrorRadarSweep";

		/// <summary>
		/// Alerts for lost measurement, temperature, supply voltage, signal quality and
		/// user-defined high and low limits.
		/// </summary>
		public const string AlertLevelMeasurementLost = "AlertLevelMeasurementLost";
		public const string AlertElectronicsTemperatureOutOfLimits = "AlertElectronicsTemperatureOutOfLimits";
		public const string AlertSupplyVoltageLow = "AlertSupplyVoltageLow";
		public const string AlertLowSignalQuality = "AlertLowSignalQuality";
		public const string AlertHighUserDefined = "AlertHighUserDefined";
		public const string AlertLowUserDefined = "AlertLowUserDefined";

		/// <summary>
		/// Bluetooth alerts: a general key and three specific conditions.
		/// </summary>
		public const string AlertBluetooth = "AlertBluetooth";
		public const string AlertBluetoothFunctionalityLimited = "AlertBluetoothFunctionalityLimited";
		public const string AlertBluetoothElectronicsError = "AlertBluetoothElectronicsError";
		public const string AlertBluetoothFirmwareOutOfDate = "AlertBluetoothFirmwareOutOfDate";

		/// <summary>
		/// Alerts for a range limit, dielectric estimation and safety mode activation.
		/// </summary>
		public const string AlertLinearizedVariableOutOfRange = "AlertLinearizedVariableOutOfRange";
		public const string AlertDielectricConstantEstimationLimited = "AlertDielectricConstantEstimationLimited";
		public const string AlertSafetyModeNotActivated = "AlertSafetyModeNotActivated";

		/// <summary>
		/// Status alerts for simulation, other errors and a device that is not in service.
		/// </summary>
		public const string AlertSimulationTestActive = "AlertSimulationTestActive";
		public const string AlertOtherNonCriticalError = "AlertOtherNonCriticalError";
		public const string AlertOtherErrorDeviceStartup = "AlertOtherErrorDeviceStartup";
		public const string AlertDeviceNotInService = "AlertDeviceNotInService";

		/// <summary>
		/// Unlike the Alert keys, these values are display-style text with spaces and a letter in
		/// parentheses, so each value differs from its identifier and only the value identifies the
		/// feature.
		/// </summary>
		public const string PTWFeatureA = "Proof Test (A)";
		public const string PTWFeatureB = "Proof Test (B)";
		public const string PTWFeatureC = "Proof Test (C)";
		public const string PTWFeatureD = "Proof Test (D)";
		public const string PTWFeatureE = "Proof Test (E)";
		public const string PTWFeatureF = "Proof Test (F)";
		public const string PTWFeatureG = "Proof Test (G)";

		/// <summary>
		/// Service Tools
		/// </summary>
		public const string ServiceToolsVerification = @"ServiceTools\SmartMeterVerification";
		public const string PtConfigureSmartEcho = "PtConfigureSmartEcho";
	}
}
