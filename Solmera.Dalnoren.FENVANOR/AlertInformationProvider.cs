/*
 * Turns numeric alert codes reported by the device into a severity category and into localized
 * header and description texts, and turns an alert summary bit field into one overall category.
 * Bit N of the summary stands for alert code N. The category numbers returned by
 * ProvideAlertCategory (4 failure, 3 maintenance, 2 electronics temperature, 1 warning, 0 none)
 * are the same ones ProvideAlertSummaryStatus returns, so the two must be kept in step when a code
 * is added. The sub-alert methods refine codes 9, 23 and 30 with a detail value. Every text comes
 * from ResourceManager.FindString, and unmatched codes fall back to a text that embeds the number.
 */
namespace Solmera.Dalnoren.FENVANOR
{
	using System.Collections.Generic;
	using Solmera.Dalnoren.UI;

	/// <summary>
	/// Provides the Alert Category, Description, Symptoms and Solution to the conductor
	/// </summary>
	public class AlertInformationProvider : IAlertInformationProvider
	{
		/// <summary>
		/// Returns the category of the Alert based on the occured Alert Code.  
		/// </summary> 
		/// <param name="alertCode">Alert Code</param> 
		public int ProvideAlertCategory(uint alertCode)
		{
			// Codes not listed here, such as 3, 5 or 13, and any code of 32 or more fall to
			// category 0, which is also what ProvideAlertSummaryStatus returns when no known bit
			// is set.
			switch (alertCode)
			{
				// Device Failure
				case 0:		// Electronics 1 Failure
				case 1: 	// Electronics 2 Failure
				case 2: 	// Device Memory Failure
				case 4: 	// Radar Signal Failure
				case 6: 	// Operating System Failure
				case 7: 	// Software Error
				case 9: 	// Configuration Error
				case 12:	// Level Measurement Lost
					// Category 4 is the highest and matches the first mask tested in
					// ProvideAlertSummaryStatus.
					return 4;

				// Electronics Temperature Alert
				case 14: 	// Electronics Temperature Out of Limits
					// Code 14 is the only member of category 2.
					return 2;

				// Warning
				case 15: 	// Supply Voltage Low
				case 16: 	// Low Signal Quality
				case 17: 	// Threshold 1 exceeded
				case 18: 	// Threshold 2 exceeded
				// Code 23 is one of the three codes whose detail value is further resolved by
				// ProvideSubAlertHeader and ProvideSubAlertDescription.
				case 23:	// Bluetooth Alert
				case 25: 	// State Variable Out of Range
				case 26: 	// Device Temperature Out of Limits
				case 30:	// Other Non Critical Alert
					return 1;

				// Maintenance
				case 28: 	// SIS Mode Not Activated
				case 29:	// Simulation Test Active
				case 31:	// Device Not In Service
					// The summary check tests these maintenance bits second, right after the
					// failure bits.
					return 3;

				default:
					return 0;
			}
		}

		/// <summary> 
		/// Returns the alert category of the first active class of alerts in the alert summary.
		/// </summary> 
		/// <param name="alertSummary">Alert summary bits</param> 
		public int ProvideAlertSummaryStatus(uint alertSummary)
		{
			// -1 never reaches the caller, since each branch below assigns a category.
			int overriddenStatus = -1;

			// return the first class of alert that was active
			if ((alertSummary & 0b_1_0010_1101_0111) != 0) // Device Failure
			{
				// The mask holds bits 0, 1, 2, 4, 6, 7, 9 and 12, the same codes
				// ProvideAlertCategory maps to 4; any one of them wins over every other class.
				overriddenStatus = 4;
			}
			else if ((alertSummary & 0b_1011_0000_0000_0000_0000_0000_0000_0000) != 0) // Maintenance
			{ 
				// Mask bits 28, 29 and 31, the maintenance codes; only reached when no failure bit
				// is set.
				overriddenStatus = 3;
			}
			else if ((alertSummary & 0b_0100_0000_0000_0000) != 0) // Electronics Temperature Alert
			{ 
				// Mask bit 14 only. Example: a summary of 0x40004000 sets bits 14 and 30; no
				// failure or maintenance bit matches, so 2 is returned even though bit 30 is also
				// a warning.
				overriddenStatus = 2;
			}
			else if ((alertSummary & 0b_0100_0110_1000_0111_1000_0000_0000_0000) != 0) // Warning
			{ 
				// Mask bits 15, 16, 17, 18, 23, 25, 26 and 30, the warning codes.
				overriddenStatus = 1;
			}
			else
			{
				// Reached when no bit is set, or when only bits outside the four masks are set,
				// such as bit 3 or bit 20.
				overriddenStatus = 0;
			}

			return overriddenStatus;
		}

		/// <summary>
		/// Returns the header text of the device alert code.
		/// </summary>
		/// <param name="alertCode">Alert Code</param>
		public string ProvideAlertHeader(int alertCode)
		{
			string value;

			// A new dictionary is built on every call, and FindString runs for all of its entries,
			// not just the one matched, so each result uses the strings FindString returns at call
			// time. Keys -2 and -1 are not device alert codes, which is why the parameter is int.
			if (!new Dictionary<int, string>
			{
				{ -2, ResourceManager.FindString("STR_NoActiveAlerts") },
				{ -1, ResourceManager.FindString("STR_Downloading") },
				{ 0, ResourceManager.FindString("STR_ElectronicsFailureTransmitter") },
				{ 1, ResourceManager.FindString("STR_ElectronicsFailureSensorModule") },
				{ 2, ResourceManager.FindString("STR_DeviceMemoryFailure") },
				{ 4, ResourceManager.FindString("STR_RadarSignalFailure") },
				{ 6, ResourceManager.FindString("STR_StartupFailure") },
				{ 7, ResourceManager.FindString("STR_SoftwareError") },
				{ 9, ResourceManager.FindString("STR_ConfigurationError") },
				{ 12, ResourceManager.FindString("STR_LevelMeasurementLost") },
				{ 14, ResourceManager.FindString("STR_ElectronicsTemperatureOutofLimits") },
				{ 15, ResourceManager.FindString("STR_SupplyVoltageLow") },
				{ 16, ResourceManager.FindString("STR_LowSignalQuality") },
				{ 17, ResourceManager.FindString("STR_HighUserDefinedAlert") },
				{ 18, ResourceManager.FindString("STR_LowUserDefinedAlert") },
				{ 23, ResourceManager.FindString("STR_BluetoothAlert") },
				{ 25, ResourceManager.FindString("STR_LinearizedVariableOutOfRange") },
				{ 26, ResourceManager.FindString("STR_DielectricConstantEstimationDegraded") },
				{ 28, ResourceManager.FindString("STR_SafetyModeNotActivated") },
				{ 29, ResourceManager.FindString("STR_SimulationTestActive") },
				{ 30, ResourceManager.FindString("STR_OtherNonCriticalAlert") },
				{ 31, ResourceManager.FindString("STR_DeviceNotInServiceAlert") },
			}.TryGetValue(alertCode, out value))
			{
				// Example: code 3 has no entry, so the result is the unknown-alert text followed
				// by ": 3".
				value = ResourceManager.FindString("STR_UnknownAlert") + ": " + alertCode.ToString();
			}

			return value;
		}

		/// <summary>
		/// Returns the description for each alert received from device.
		/// </summary>
		/// <param name="alertCode">Alert Code</param>
		public string ProvideAlertDescription(int alertCode)
		{
			string value;

			// Same keys as ProvideAlertHeader except -2 and -1, so those two produce the
			// unknown-alert text here.
			if (!new Dictionary<int, string>
			{
				{ 0, ResourceManager.FindString("STR_ElectronicsFailureTransmitterDescription") },
				{ 1, ResourceManager.FindString("STR_ElectronicsFailureSensorModuleDescription") },
				{ 2, ResourceManager.FindString("STR_DeviceMemoryFailureDescription") },
				{ 4, ResourceManager.FindString("STR_RadarSignalFailureDescription") },
				{ 6, ResourceManager.FindString("STR_StartupFailureDescription") },
				{ 7, ResourceManager.FindString("STR_SoftwareErrorDescription") },
				{ 9, ResourceManager.FindString("STR_ConfigurationErrorDescription") },
				{ 12, ResourceManager.FindString("STR_LevelMeasurementLostDescription") },
				{ 14, ResourceManager.FindString("STR_ElectronicsTemperatureOutofLimitsDescription") },
				{ 15, ResourceManager.FindString("STR_SupplyVoltageLowDescription") },
				{ 16, ResourceManager.FindString("STR_LowSignalQualityDescription") },
				{ 17, ResourceManager.FindString("STR_HighUserDefinedAlertDescription") },
				{ 18, ResourceManager.FindString("STR_LowUserDefinedAlertDescription") },
				{ 23, ResourceManager.FindString("STR_BluetoothAlertDescription") },
				{ 25, ResourceManager.FindString("STR_LinearizedVariableOutOfRangeDescription") },
				{ 26, ResourceManager.FindString("STR_DielectricConstantEstimationDegradedDescription") },
				{ 28, ResourceManager.FindString("STR_SafetyModeNotActivatedDescription") },
				{ 29, ResourceManager.FindString("STR_SimulationTestActiveDescription") },
				{ 30, ResourceManager.FindString("STR_OtherNonCriticalAlertDescription") },
				{ 31, ResourceManager.FindString("STR_DeviceNotInServiceAlertDescription") },
			}.TryGetValue(alertCode, out value))
			{
				value = ResourceManager.FindString("STR_UnknownAlert") + ": " + alertCode.ToString();
			}

			return value;
		}

		/// <summary>
		/// Returns the object of the Alert Information for the sub alert code.  
		/// </summary> 
		/// <param name="alertCode">Alert Code</param>
		/// <param name="alertDetails">Alert Details</param>
		public string ProvideSubAlertHeader(int alertCode, uint alertDetails)
		{
			// Starting from string.Empty covers alert codes other than 9, 23 and 30, which have no
			// case in the switch. A failed TryGetValue instead sets value to null, and the check
			// after the switch treats both alike.
			string value = string.Empty;

			switch (alertCode)
			{
				case 9: // Configuration Error
					// Details 7, 20 and 27 share one header text, while ProvideSubAlertDescription
					// tells 7 apart from 20 and 27. Details 2, 11, 14, 15 and 21 to 26 have no
					// entry.
					new Dictionary<int, string>
					{
						{ 0, ResourceManager.FindString("STR_VolumeConfigurationError") },
						{ 1, ResourceManager.FindString("STR_ScaledVariableConfigurationError") },
						{ 3, ResourceManager.FindString("STR_GeometryConfigurationError") },
						{ 4, ResourceManager.FindString("STR_PrimaryVariableConfigurationError") },
						{ 5, ResourceManager.FindString("STR_MeasurementCorrectionConfigurationError") },
						{ 6, ResourceManager.FindString("STR_ThresholdConfigurationError") },
						{ 7, ResourceManager.FindString("STR_FactoryApprovalError") },
						{ 8, ResourceManager.FindString("STR_SisConfigurationError") },
						{ 9, ResourceManager.FindString("STR_FunctionNotSupported") },
						{ 10, ResourceManager.FindString("STR_AntennaTypeConfigurationError") },
						{ 12, ResourceManager.FindString("STR_RadarSweepConfigurationError") },
						{ 13, ResourceManager.FindString("STR_AntennaTypeNotConfigured") },
						{ 16, ResourceManager.FindString("STR_FactoryCalibrationError") },
						{ 17, ResourceManager.FindString("STR_AnalogOutSpanConfigurationError") },
						{ 18, ResourceManager.FindString("STR_AnalogOutCalibrationError") },
						{ 19, ResourceManager.FindString("STR_SisMultidropError") },
						{ 20, ResourceManager.FindString("STR_FactoryApprovalError") },
						{ 27, ResourceManager.FindString("STR_FactoryApprovalError") },
						{ 28, ResourceManager.FindString("STR_EngineeringUnitConfigurationError") },
						{ 29, ResourceManager.FindString("STR_BurstModeConfigurationError") },
						{ 30, ResourceManager.FindString("STR_StartCodeConfigurationError") },
					}.TryGetValue((int)alertDetails, out value);
					break;
				case 23: // Bluetooth Alert
					// Only details 0 to 2 are known for code 23.
					new Dictionary<int, string>
					{
						{ 0, ResourceManager.FindString("STR_BluetoothFunctionalityLimitedAlert") },
						{ 1, ResourceManager.FindString("STR_BluetoothElectronicsErrorAlert") },
						{ 2, ResourceManager.FindString("STR_BluetoothFirmwareOutOfDateAlert") },
					}.TryGetValue((int)alertDetails, out value);
					break;
				case 30: // Other Non Critical Alert
					// The only known detail for code 30 is the value 30 itself.
					new Dictionary<int, string>
					{
						{ 30, ResourceManager.FindString("STR_DeviceStartupOtherNonCriticalAlert") },
					}.TryGetValue((int)alertDetails, out value);
					break;
			}

			// Example: code 9 with detail 11 misses the table, so the result is the
			// unknown-sub-alert text followed by ": 9:11".
			if (string.IsNullOrEmpty(value))
			{
				value = ResourceManager.FindString("STR_UnknownSubAlert") + ": " + alertCode.ToString() + ":" + alertDetails.ToString();
			}

			return value;
		}

		/// <summary>
		/// Returns the object of the Alert Information for the sub alert code.  
		/// </summary> 
		/// <param name="alertCode">Alert Code</param>
		/// <param name="alertDetails">Alert Details</param>
		public string ProvideSubAlertDescription(int alertCode, uint alertDetails)
		{
			string value = string.Empty;

			switch (alertCode)
			{
				case 9: // Configuration Error
					// Keys match the header table. Entry 4 passes a fixed label into string.Format
					// together with the resource text, and detail 7 gets a sensor text while 20
					// and 27 get a device text.
					new Dictionary<int, string>
					{
						{ 0, ResourceManager.FindString("STR_VolumeConfigurationErrorDescription") },
						{ 1, ResourceManager.FindString("STR_ScaledVariableConfigurationErrorDescription") },
						{ 3, ResourceManager.FindString("STR_GeometryConfigurationErrorDescription") },
						{ 4, string.Format(ResourceManager.FindString("STR_PrimaryVariableConfigurationErrorDescription"), "Pelvato 3408:SIS") },
						{ 5, ResourceManager.FindString("STR_MeasurementCorrectionConfigurationErrorDescription") },
						{ 6, ResourceManager.FindString("STR_ThresholdConfigurationErrorDescription") },
						{ 7, ResourceManager.FindString("STR_FactoryApprovalSensorErrorDescription") },
						{ 8, ResourceManager.FindString("STR_SisConfigurationErrorDescription") },
						{ 9, ResourceManager.FindString("STR_FunctionNotSupportedDescription") },
						{ 10, ResourceManager.FindString("STR_AntennaTypeConfigurationErrorDescription") },
						{ 12, ResourceManager.FindString("STR_RadarSweepConfigurationErrorDescription") },
						{ 13, ResourceManager.FindString("STR_AntennaTypeNotConfiguredDescription") },
						{ 16, ResourceManager.FindString("STR_FactoryCalibrationErrorDescription") },
						{ 17, ResourceManager.FindString("STR_AnalogOutSpanConfigurationErrorDescription") },
						{ 18, ResourceManager.FindString("STR_AnalogOutCalibrationErrorDescription") },
						{ 19, ResourceManager.FindString("STR_SisMultidropErrorDescription") },
						{ 20, ResourceManager.FindString("STR_FactoryApprovalDeviceErrorDescription") },
						{ 27, ResourceManager.FindString("STR_FactoryApprovalDeviceErrorDescription") },
						{ 28, ResourceManager.FindString("STR_EngineeringUnitConfigurationErrorDescription") },
						{ 29, ResourceManager.FindString("STR_BurstModeConfigurationErrorDescription") },
						{ 30, ResourceManager.FindString("STR_StartCodeConfigurationErrorDescription") },
					}.TryGetValue((int)alertDetails, out value);
					break;
				case 23: // Bluetooth Alert
					new Dictionary<int, string>
					{
						{ 0, ResourceManager.FindString("STR_BluetoothFunctionalityLimitedAlertDescription") },
						{ 1, ResourceManager.FindString("STR_BluetoothElectronicsErrorAlertDescription") },
						{ 2, ResourceManager.FindString("STR_BluetoothFirmwareOutOfDateAlertDescription") },
					}.TryGetValue((int)alertDetails, out value);
					break;
				case 30: // Other Non Critical Alert
					new Dictionary<int, string>
					{
						{ 30, ResourceManager.FindString("STR_DeviceStartupOtherNonCriticalAlertDescription") },
					}.TryGetValue((int)alertDetails, out value);
					break;
			}

			// Same fallback as ProvideSubAlertHeader, with both numbers in the text.
			if (string.IsNullOrEmpty(value))
			{
				value = ResourceManager.FindString("STR_UnknownSubAlert") + ": " + alertCode.ToString() + ":" + alertDetails.ToString();
			}

			return value;
		}
	}
}
