namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline;
    using Solmera.Dalnoren.UI.Pages;

    /// <summary>
    /// The alerts page of the GARTAREX (R5408) device: the active alerts and the alert log of
    /// <see cref="AlertsEagleViewModel"/>, each shown by the page of its alert code.
    /// </summary>
    public class AlertsViewModel : AlertsEagleViewModel
    {
        /// <summary>
        /// The device's alert headers, descriptions and categories.
        /// </summary>
        private readonly IAlertInformationProvider informationProvider = new AlertInformationProvider();

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertsViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public AlertsViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Alerts";
        }

        /// <summary>
        /// Gets the page that shows an alert: the page of its alert code (the bit of the alert summary), for the
        /// alerts whose pages differ between HART and Fieldbus the page of the device's protocol.
        /// </summary>
        /// <param name="record">The alert.</param>
        /// <returns>The alert page.</returns>
        protected override AlertPageBase GetAlertViewModel(AlertRecord record)
        {
            // Read once. Only codes 2, 7 and 29 depend on it, and a protocol other than HART or
            // Fieldbus gives those codes the unknown-alert page.
            ProtocolType protocol = this.UipTools.Device.DeviceInformation.Protocol;
            // The code is the bit number in the alert summary. Codes without a case here (3, 5, 8,
            // 10, 11, 13, 19 to 24, 27 and anything above 31) also get the unknown-alert page.
            // Every page shares the one information provider, so headers, descriptions and
            // categories come from a single source.
            switch (record.AlertCode)
            {
                case 0:
                    return new AlertElectronicsFailureTransmitterViewModel(this.UipTools, this, record, this.informationProvider);
                case 1:
                    return new AlertElectronicsFailureSensorModuleViewModel(this.UipTools, this, record, this.informationProvider);
                case 2:
                    switch (protocol)
                    {
                        case ProtocolType.Hart:
                            return new AlertDeviceMemoryFailureHartViewModel(this.UipTools, this, record, this.informationProvider);
                        case ProtocolType.Fieldbus:
                            return new AlertDeviceMemoryFailureFieldbusViewModel(this.UipTools, this, record, this.informationProvider);
                        default:
                            return new AlertUnknownViewModel(this.UipTools, this, record, this.informationProvider);
                    }

                case 4:
                    return new AlertRadarSignalFailureViewModel(this.UipTools, this, record, this.informationProvider);
                case 6:
                    return new AlertStartupFailureViewModel(this.UipTools, this, record, this.informationProvider);
                case 7:
                    switch (protocol)
                    {
                        case ProtocolType.Hart:
                            return new AlertSoftwareErrorHartViewModel(this.UipTools, this, record, this.informationProvider);
                        case ProtocolType.Fieldbus:
                            return new AlertSoftwareErrorFieldbusViewModel(this.UipTools, this, record, this.informationProvider);
                        default:
                            return new AlertUnknownViewModel(this.UipTools, this, record, this.informationProvider);
                    }

                case 9:
                    return new AlertConfigurationErrorViewModel(this.UipTools, this, record, this.informationProvider);
                case 12:
                    return new AlertLevelMeasurementLostViewModel(this.UipTools, this, record, this.informationProvider);
                case 14:
                    return new AlertElectronicsTemperatureOutOfLimitsViewModel(this.UipTools, this, record, this.informationProvider);
                case 15:
                    return new AlertSupplyVoltageLowViewModel(this.UipTools, this, record, this.informationProvider);
                case 16:
                    return new AlertLowSignalQualityViewModel(this.UipTools, this, record, this.informationProvider);
                case 17:
                    return new AlertHighUserDefinedViewModel(this.UipTools, this, record, this.informationProvider);
                case 18:
                    return new AlertLowUserDefinedViewModel(this.UipTools, this, record, this.informationProvider);
                case 25:
                    return new AlertLinearizedVariableOutOfRangeViewModel(this.UipTools, this, record, this.informationProvider);
                case 26:
                    return new AlertDielectricConstantEstimationDegradedViewModel(this.UipTools, this, record, this.informationProvider);
                case 28:
                    return new AlertSafetyModeNotActivatedViewModel(this.UipTools, this, record, this.informationProvider);
                case 29:
                    switch (protocol)
                    {
                        case ProtocolType.Hart:
                            return new AlertSimulationTestActiveHartViewModel(this.UipTools, this, record, this.informationProvider);
                        case ProtocolType.Fieldbus:
                            return new AlertSimulationTestActiveFieldbusViewModel(this.UipTools, this, record, this.informationProvider);
                        default:
                            return new AlertUnknownViewModel(this.UipTools, this, record, this.informationProvider);
                    }

                case 30:
                    return new AlertOtherNonCriticalErrorViewModel(this.UipTools, this, record, this.informationProvider);
                case 31:
                    return new AlertDeviceNotInServiceViewModel(this.UipTools, this, record, this.informationProvider);

                // -1 and -2: the downloading and the no-active-alerts records.
                default:
                    // Every path returns a new page, so a record without a dedicated page still
                    // gets one and the method never returns null.
                    return new AlertUnknownViewModel(this.UipTools, this, record, this.informationProvider);
            }
        }

        /// <summary>
        /// Gets the category of an alert from the device's alert information.
        /// </summary>
        /// <param name="alertCode">The alert bit number.</param>
        /// <returns>The category (<see cref="AlertCategories"/>).</returns>
        protected override int ProvideAlertCategory(uint alertCode)
        {
            // Taken from the same provider the alert pages use, so the category shown in the list
            // matches the one on the page.
            return this.informationProvider.ProvideAlertCategory(alertCode);
        }
    }
}
