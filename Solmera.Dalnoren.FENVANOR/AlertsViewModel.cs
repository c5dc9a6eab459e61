/*
 * Picks the view model page that shows one alert history record, based on the record's alert code.
 * For codes 2, 29 and 7 it also branches on the connected device's protocol. Every page it builds
 * gets the shared tools, this page as its parent, the record and a provider created fresh for that
 * call. Codes that are not listed, and protocols other than HART and FOUNDATION Fieldbus, fall
 * back to the unknown-alert page.
 */
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Chart;
using HistoryTimeline = Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.FENVANOR
{
    public class AlertsViewModel : AlertsEagleViewModel
    {
        public AlertsViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Alerts";
        }

        /// <summary>
        /// Always returns a page, never null. Any record whose code does not match a case is still
        /// shown through AlertUnknownViewModel.
        /// </summary>
        protected override AlertPageBase GetAlertViewModel(HistoryTimeline.AlertRecord record)
        {
            // A new provider is created on each call, so pages built by separate calls do not
            // share one instance.
            IAlertInformationProvider informationProvider = new AlertInformationProvider();

            switch (record.AlertCode)
            {
                // The HART and Fieldbus cases for codes 2, 29 and 7 differ only in the
                // protocol-specific page they build. Any other protocol value drops to the unknown
                // page rather than to a generic page for that code.
                case 2:
                    switch (UipTools.Device.DeviceInformation.Protocol)
                    {
                        case ProtocolType.HART:
                            return new AlertDeviceMemoryFailureHartViewModel(UipTools, this, record, informationProvider);
                        case ProtocolType.FOUNDATION_FIELDBUS:
                            return new AlertDeviceMemoryFailureFieldbusViewModel(UipTools, this, record, informationProvider);
                        default:
                            return new AlertUnknownViewModel(UipTools, this, record, informationProvider);
                    }

                case 29:
                    switch (UipTools.Device.DeviceInformation.Protocol)
                    {
                        case ProtocolType.HART:
                            return new AlertSimulationTestActiveHartViewModel(UipTools, this, record, informationProvider);
                        case ProtocolType.FOUNDATION_FIELDBUS:
                            return new AlertSimulationTestActiveFieldbusViewModel(UipTools, this, record, informationProvider);
                        default:
                            return new AlertUnknownViewModel(UipTools, this, record, informationProvider);
                    }

                case 7:
                    switch (UipTools.Device.DeviceInformation.Protocol)
                    {
                        case ProtocolType.HART:
                            return new AlertSoftwareErrorHartViewModel(UipTools, this, record, informationProvider);
                        case ProtocolType.FOUNDATION_FIELDBUS:
                            return new AlertSoftwareErrorFieldbusViewModel(UipTools, this, record, informationProvider);
                        default:
                            return new AlertUnknownViewModel(UipTools, this, record, informationProvider);
                    }

                case 0:
                    // SecondActionReference is set in an object initializer, so it is assigned
                    // after the constructor runs and overrides whatever the constructor left
                    // there. Code 1 below uses a different reference string.
                    return new AlertElectronicsFailureTransmitterViewModel(UipTools, this, record, informationProvider) { SecondActionReference = "STR_ActionReplaceTransmitterElectronics" };
                case 1:
                    return new AlertElectronicsFailureSensorModuleViewModel(UipTools, this, record, informationProvider) { SecondActionReference = "STR_ActionReplaceTransmitterElectronicsDevice" };
                case 12:
                    return new AlertLevelMeasurementLostViewModel(UipTools, this, record, informationProvider);
                case 4:
                    return new AlertRadarSignalFailureViewModel(UipTools, this, record, informationProvider);
                case 23:
                    return new AlertBluetoothViewModel(UipTools, this, record, informationProvider);
                case 14:
                    return new AlertElectronicsTemperatureOutOfLimitsViewModel(UipTools, this, record, informationProvider);
                case 17:
                    return new AlertHighUserDefinedViewModel(UipTools, this, record, informationProvider);
                case 18:
                    return new AlertLowUserDefinedViewModel(UipTools, this, record, informationProvider);
                case 6:
                    return new AlertStartupFailureViewModel(UipTools, this, record, informationProvider);
                case 28:
                    return new AlertSafetyModeNotActivatedViewModel(UipTools, this, record, informationProvider);
                case 9:
                    return new AlertConfigurationErrorViewModel(UipTools, this, record, informationProvider);
                case 15:
                    return new ConfigurableAlertSupplyVoltageLowViewModel(UipTools, this, record, informationProvider);
                case 30:
                    return new AlertOtherNonCriticalErrorViewModel(UipTools, this, record, informationProvider);
                case 16:
                    return new AlertLowSignalQualityViewModel(UipTools, this, record, informationProvider);
                case 26:
                    return new AlertDielectricConstantEstimationDegradedViewModel(UipTools, this, record, informationProvider);
                case 31:
                    return new AlertDeviceNotInServiceViewModel(UipTools, this, record, informationProvider);
                case 25:
                    return new AlertLinearizedVariableOutOfRangeViewModel(UipTools, this, record, informationProvider);
                // The labels -1 and -2 sit on the default branch, so they change nothing. They
                // only make these two codes' handling explicit, and removing them leaves the
                // result the same.
                case -1:
                case -2:
                default:
                    return new AlertUnknownViewModel(UipTools, this, record, informationProvider);
            }
        }
    }
}
