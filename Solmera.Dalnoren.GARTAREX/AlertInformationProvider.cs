/*
 * Turns numeric alert codes and a 32-bit summary word into a severity category, an overall status
 * level from 0 to 4, and localized header and description text for alerts and their sub-alerts.
 * Category and status are computed from fixed code sets. Each text method builds a fresh
 * code-to-string table through ResourceManager.FindString on every call. When a code is not in the
 * table, it returns a generic unknown-alert string with the numbers appended. The sub-alert
 * methods have tables only for alert codes 9 and 30, so any other alert code always yields the
 * fallback text.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    public class AlertInformationProvider : IAlertInformationProvider
    {
        /// <summary>
        /// Maps one alert code to an AlertCategory value returned as int. Codes outside the listed
        /// cases, such as 3, 5 or 13, fall to Unknown. The same code sets appear as keys in the
        /// text tables below and as bit positions in ProvideAlertSummaryStatus, so a new code needs
        /// an entry in each place to be handled consistently.
        /// </summary>
        public int ProvideAlertCategory(uint alertCode)
        {
            int category;
            switch (alertCode)
            {
                case 0:
                case 1:
                case 2:
                case 4:
                case 6:
                case 7:
                case 9:
                case 12:
                    category = (int)AlertCategory.Critical;
                    break;
                case 14:
                    category = (int)AlertCategory.Information;
                    break;
                case 15:
                case 16:
                case 17:
                case 18:
                case 25:
                case 26:
                case 30:
                    category = (int)AlertCategory.Warning;
                    break;
                case 28:
                case 29:
                case 31:
                    category = (int)AlertCategory.Important;
                    break;
                default:
                    category = (int)AlertCategory.Unknown;
                    break;
            }

            return category;
        }

        /// <summary>
        /// Reduces the summary word to one status by testing four masks in a fixed order, and the
        /// first mask that matches decides the result. Each mask's set bits are exactly the code
        /// numbers of one category in ProvideAlertCategory: Critical gives 4, Important 3,
        /// Information 2 and Warning 1. A word with none of those bits gives 0.
        /// </summary>
        public int ProvideAlertSummaryStatus(uint alertSummary)
        {
            int status;
            // Covers bits 0, 1, 2, 4, 6, 7, 9 and 12. Example: 0x80000004 has bit 2 set, so the
            // result is 4 even though its bit 31 alone would give 3.
            if ((alertSummary & 0x000012D7u) != 0u)
            {
                status = 4;
            }
            else if ((alertSummary & 0xB0000000u) != 0u)
            {
                // Reached only when no Critical bit is set, and covers bits 28, 29 and 31.
                status = 3;
            }
            else if ((alertSummary & 0x00004000u) != 0u)
            {
                // Bit 14 only, the single Information code, and it ranks above the Warning bits
                // tested next.
                status = 2;
            }
            else if ((alertSummary & 0x46078000u) != 0u)
            {
                // Covers bits 15 to 18, 25, 26 and 30. Example: 0x00010000 (bit 16) misses the
                // three masks above and lands here, giving 1.
                status = 1;
            }
            else
            {
                // Bits outside every mask, such as bit 3 or bit 13, are ignored, so 0x00000008
                // also returns 0.
                status = 0;
            }

            return status;
        }

        /// <summary>
        /// Unlike ProvideAlertDescription, this table also has keys -2 and -1. ProvideAlertCategory
        /// takes a uint and so can never receive these two values.
        /// </summary>
        public string ProvideAlertHeader(int alertCode)
        {
            // The table is rebuilt on every call, so all of its FindString lookups run each time,
            // including for codes other than the one requested.
            var detailedAlertTextData = new Dictionary<int, string>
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
                { 25, ResourceManager.FindString("STR_LinearizedVariableOutOfRange") },
                { 26, ResourceManager.FindString("STR_DielectricConstantEstimationDegraded") },
                { 28, ResourceManager.FindString("STR_SafetyModeNotActivated") },
                { 29, ResourceManager.FindString("STR_SimulationTestActive") },
                { 30, ResourceManager.FindString("STR_OtherNonCriticalAlert") },
                { 31, ResourceManager.FindString("STR_DeviceNotInServiceAlert") }
            };

            string alertText;
            // On a miss, TryGetValue leaves alertText null and the fallback replaces it. Example:
            // code 3 gives the unknown-alert text followed by ": 3".
            if (!detailedAlertTextData.TryGetValue(alertCode, out alertText))
            {
                alertText = ResourceManager.FindString("STR_UnknownAlert") + ": " + alertCode;
            }

            return alertText;
        }

        /// <summary>
        /// Follows the same pattern as ProvideAlertHeader but has no keys -2 and -1, so those two
        /// codes get the unknown-alert fallback here.
        /// </summary>
        public string ProvideAlertDescription(int alertCode)
        {
            var detailedAlertTextData = new Dictionary<int, string>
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
                { 25, ResourceManager.FindString("STR_LinearizedVariableOutOfRangeDescription") },
                { 26, ResourceManager.FindString("STR_DielectricConstantEstimationDegradedDescription") },
                { 28, ResourceManager.FindString("STR_SafetyModeNotActivatedDescription") },
                { 29, ResourceManager.FindString("STR_SimulationTestActiveDescription") },
                { 30, ResourceManager.FindString("STR_OtherNonCriticalAlertDescription") },
                { 31, ResourceManager.FindString("STR_DeviceNotInServiceAlertDescription") }
            };

            string alertText;
            // A miss uses the same unknown-alert text as the header, so for an unmapped code the
            // header and the description are the same string.
            if (!detailedAlertTextData.TryGetValue(alertCode, out alertText))
            {
                alertText = ResourceManager.FindString("STR_UnknownAlert") + ": " + alertCode;
            }

            return alertText;
        }

        /// <summary>
        /// Resolves text for the detail value that comes with an alert. Any alert code other than 9
        /// or 30 skips the switch with the empty start value, which the check below turns into the
        /// fallback.
        /// </summary>
        public string ProvideSubAlertHeader(int alertCode, uint alertDetails)
        {
            var subAlertHeaderText = string.Empty;

            switch (alertCode)
            {
                case 9:
                    // Keys 7, 20 and 27 share one header string. ProvideSubAlertDescription gives
                    // 7 a different text from 20 and 27, so the header alone does not tell them
                    // apart.
                    var data = new Dictionary<int, string>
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
                        { 16, ResourceManager.FindString("STR_FactoryCalibrationError") },
                        { 17, ResourceManager.FindString("STR_AnalogOutSpanConfigurationError") },
                        { 18, ResourceManager.FindString("STR_AnalogOutCalibrationError") },
                        { 19, ResourceManager.FindString("STR_SisMultidropError") },
                        { 20, ResourceManager.FindString("STR_FactoryApprovalError") },
                        { 27, ResourceManager.FindString("STR_FactoryApprovalError") },
                        { 28, ResourceManager.FindString("STR_EngineeringUnitConfigurationError") },
                        { 29, ResourceManager.FindString("STR_BurstModeConfigurationError") },
                        { 30, ResourceManager.FindString("STR_StartCodeConfigurationError") }
                    };

                    // On a miss, TryGetValue sets the variable to null, not back to the empty
                    // start value.
                    data.TryGetValue((int)alertDetails, out subAlertHeaderText);
                    break;
                case 30:
                    var other = new Dictionary<int, string>
                    {
                        { 30, ResourceManager.FindString("STR_DeviceStartupOtherNonCriticalAlert") }
                    };

                    // Alert 30 has a single detail entry, keyed 30, so any other detail value
                    // falls through to the fallback.
                    other.TryGetValue((int)alertDetails, out subAlertHeaderText);
                    break;
            }

            // IsNullOrEmpty covers both the untouched empty start value and the null that
            // TryGetValue writes on a miss.
            if (string.IsNullOrEmpty(subAlertHeaderText))
            {
                // Both numbers are appended with a colon between them. Example: code 9 with detail
                // 2 gives the unknown-sub-alert text followed by ": 9:2".
                subAlertHeaderText = ResourceManager.FindString("STR_UnknownSubAlert") + ": " + alertCode + ":" + alertDetails;
            }

            return subAlertHeaderText;
        }

        /// <summary>
        /// Has the same keys as ProvideSubAlertHeader, so every detail value with a header also has
        /// a description, and a miss produces the same fallback text.
        /// </summary>
        public string ProvideSubAlertDescription(int alertCode, uint alertDetails)
        {
            var subAlertDescriptionText = string.Empty;

            switch (alertCode)
            {
                case 9:
                    // Key 4 is the only entry built with string.Format: its resource text is used
                    // as a composite format, and {0} receives the fixed model label. The Format
                    // call runs each time this table is built, not only when detail 4 is asked
                    // for.
                    var data = new Dictionary<int, string>
                    {
                        { 0, ResourceManager.FindString("STR_VolumeConfigurationErrorDescription") },
                        { 1, ResourceManager.FindString("STR_ScaledVariableConfigurationErrorDescription") },
                        { 3, ResourceManager.FindString("STR_GeometryConfigurationErrorDescription") },
                        { 4, string.Format(ResourceManager.FindString("STR_PrimaryVariableConfigurationErrorDescription"), "Pelvato 5408:SIS") },
                        { 5, ResourceManager.FindString("STR_MeasurementCorrectionConfigurationErrorDescription") },
                        { 6, ResourceManager.FindString("STR_ThresholdConfigurationErrorDescription") },
                        { 7, ResourceManager.FindString("STR_FactoryApprovalSensorErrorDescription") },
                        { 8, ResourceManager.FindString("STR_SisConfigurationErrorDescription") },
                        { 9, ResourceManager.FindString("STR_FunctionNotSupportedDescription") },
                        { 10, ResourceManager.FindString("STR_AntennaTypeConfigurationErrorDescription") },
                        { 12, ResourceManager.FindString("STR_RadarSweepConfigurationErrorDescription") },
                        { 16, ResourceManager.FindString("STR_FactoryCalibrationErrorDescription") },
                        { 17, ResourceManager.FindString("STR_AnalogOutSpanConfigurationErrorDescription") },
                        { 18, ResourceManager.FindString("STR_AnalogOutCalibrationErrorDescription") },
                        { 19, ResourceManager.FindString("STR_SisMultidropErrorDescription") },
                        { 20, ResourceManager.FindString("STR_FactoryApprovalDeviceErrorDescription") },
                        { 27, ResourceManager.FindString("STR_FactoryApprovalDeviceErrorDescription") },
                        { 28, ResourceManager.FindString("STR_EngineeringUnitConfigurationErrorDescription") },
                        { 29, ResourceManager.FindString("STR_BurstModeConfigurationErrorDescription") },
                        { 30, ResourceManager.FindString("STR_StartCodeConfigurationErrorDescription") }
                    };

                    // As in the header method, a miss leaves the variable null and the check below
                    // replaces it.
                    data.TryGetValue((int)alertDetails, out subAlertDescriptionText);
                    break;
                case 30:
                    var other = new Dictionary<int, string>
                    {
                        { 30,  ResourceManager.FindString("STR_DeviceStartupOtherNonCriticalAlertDescription") }
                    };

                    other.TryGetValue((int)alertDetails, out subAlertDescriptionText);
                    break;
            }

            if (string.IsNullOrEmpty(subAlertDescriptionText))
            {
                subAlertDescriptionText = ResourceManager.FindString("STR_UnknownSubAlert") + ": " + alertCode + ":" + alertDetails;
            }

            return subAlertDescriptionText;
        }
    }
}
