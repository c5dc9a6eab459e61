namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// Keys of the string table (<see cref="ResourceManager.FindString"/>) named as constants, for the labels
    /// the pages set in code.
    /// </summary>
    public static class DalnorenStrings
    {
        /// <summary>
        /// "Calculated response time".
        /// </summary>
        public const string STR_CalculatedResponseTime = "STR_CalculatedResponseTime";

        /// <summary>
        /// "Low user defined alert".
        /// </summary>
        public const string STR_LowUserDefinedAlert = "STR_LowUserDefinedAlert";

        /// <summary>
        /// "Measurement recovery".
        /// </summary>
        public const string STR_MeasurementRecovery = "STR_MeasurementRecovery";

        /// <summary>
        /// "Signal quality alert".
        /// </summary>
        public const string STR_SignalQualityAlert = "STR_SignalQualityAlert";

        /// <summary>
        /// "Supply voltage low alert".
        /// </summary>
        public const string STR_SupplyVoltageLowAlert = "STR_SupplyVoltageLowAlert";
    }
}
