/*
 * Builds the alert setup page of a tabbed device UI. The constructor adds five child pages in tab
 * order, configures each with device parameter keys, and then selects the first one. The high and
 * low user-defined alert pages get their choices from GetAlertVariableItems, which lists the
 * variables an alert may watch and adds a PV percent-of-range choice only for HART devices. Both
 * user-defined pages share one PaidParameterHelper instance. Each of them gets its own unit
 * handler and its own copy of the variable list.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.FENVANOR
{
    public class AlertSetupViewModel : TabbedDevicePageBase
    {
        public AlertSetupViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_AlertSetup";

            this.Pages.Add(new AlertSetupMeasurementRecoveryViewModelBuilder(this.UipTools, this)
                .DefaultEmptyTankHandling("PM_Sip-AutoConfMeasFunc")
                .MeasurementRecoveryTime("PM_Echo-MeasRecoveryTime")
                .UsedMeasurementRecoveryTime("PM_EchoConfAutoInfo-MeasRecoveryTime")
                .Build());

            // The second argument to EnableSignalQuality spells the name of an R3408DeviceOptions
            // property, IsOptionSignalQualityEnabled, so keep the two in step if either is
            // renamed.
            this.Pages.Add(new AlertSetupSignalQualityViewModelBuilder(this.UipTools, this)
                .EnableSignalQuality("PM_MeasVars-SQM_AlertCtrl", "IsOptionSignalQualityEnabled")
                .MaxSignalQuality(R3408Parameters.MaxSignalQuality)
                .MinSignalQuality(R3408Parameters.MinSignalQuality)
                .SignalQualityDeadband("PM_MeasVars-SQM_AlertDeadband")
                .SignalQualityLimit("PM_MeasVars-SQM_AlertLimit")
                .SignalQualityValue(R3408Parameters.SignalQualityValue)
                .TimeSinceLastReset(R3408Parameters.TimeSinceLastReset)
                .Build());

            // Created once and handed to both user-defined alert builders below, so those two
            // pages share one helper.
            var paidParameterHelper = new PaidParameterHelper();

            this.Pages.Add(new AlertSetupHighUserDefinedViewModelBuilder(this.UipTools, this)
                .AlertVariable("PM_MeasVars-UDA_High_SourceDV", this.GetAlertVariableItems())
                .AlertSettings("PM_MeasVars-UDA_High_Ctrl", "PM_MeasVars-UDA_High_Limit", "PM_MeasVars-UDA_High_Deadband")
                .UnitHandler(DynamicUnitParameterProvider.CreateDynamicUnitHandler(this.UipTools.Device))
                .PaidParameterHelper(paidParameterHelper)
                .Build());

            this.Pages.Add(new AlertSetupLowUserDefinedViewModelBuilder(this.UipTools, this)
                .AlertVariable("PM_MeasVars-UDA_Low_SourceDV", this.GetAlertVariableItems())
                .AlertSettings("PM_MeasVars-UDA_Low_Ctrl", "PM_MeasVars-UDA_Low_Limit", "PM_MeasVars-UDA_Low_Deadband")
                .UnitHandler(DynamicUnitParameterProvider.CreateDynamicUnitHandler(this.UipTools.Device))
                .PaidParameterHelper(paidParameterHelper)
                .Build());

            // Constructed directly, without a builder; the last argument spells the
            // R3408DeviceOptions property name IsOptionPowerAdvisoryEnabled.
            this.Pages.Add(new AlertSetupSupplyVoltageLowViewModel(this.UipTools, this, "CM_MeasCtrl-PowerSupMode", "IsOptionPowerAdvisoryEnabled"));

            // Pages[0] is the measurement recovery page added first, so that tab opens initially;
            // reordering the Add calls changes which tab opens.
            this.CurrentPageInternal = this.Pages[0];
        }
        
        public override string Name => "AlertSetup";

        /// <summary>
        /// Returns a new list on each call, so the high and low pages never share one list. Entry
        /// values are R3408VariableMappingProvider indices, while list order is display order and
        /// differs from numeric order; for example, None (11) comes first.
        /// </summary>
        private List<ParameterValidationEntry<uint>> GetAlertVariableItems()
        {
            var items = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(R3408VariableMappingProvider.IndexNone, "STR_none"),
                new LocalizedEnumeratedParameterEntry(R3408VariableMappingProvider.IndexLevel, "STR_Level"),
                new LocalizedEnumeratedParameterEntry(R3408VariableMappingProvider.IndexDistance, "STR_Ullage"),
                new LocalizedEnumeratedParameterEntry(R3408VariableMappingProvider.IndexVolume, "STR_Volume"),
                new LocalizedEnumeratedParameterEntry(R3408VariableMappingProvider.IndexScaledVariable, "STR_ScaledVariable"),
                new LocalizedEnumeratedParameterEntry(R3408VariableMappingProvider.IndexTemperatureVariable, "STR_ElectronicsTemperature"),
                new LocalizedEnumeratedParameterEntry(R3408VariableMappingProvider.IndexSignalQuality, "STR_SignalQuality"),
                new LocalizedEnumeratedParameterEntry(R3408VariableMappingProvider.IndexLevelRate, "STR_LevelRate"),
                new LocalizedEnumeratedParameterEntry(R3408VariableMappingProvider.IndexSignalStrength, "STR_SignalStrength"),
                new LocalizedEnumeratedParameterEntry(R3408VariableMappingProvider.IndexPercentRangeAuxiliary, "STR_AuxPercentOfRange"),
                new LocalizedEnumeratedParameterEntry(R3408VariableMappingProvider.IndexUserDefinedVariable, "STR_UserDefinedVariable")
            };

            if (this.UipTools.Device.DeviceInformation.Protocol == ProtocolType.HART)
            {
                // This is a list position, not a mapping index. Before the insert, position 9
                // holds the auxiliary percent entry, so the PV percent entry (value 7) lands
                // between signal strength and auxiliary percent, giving HART devices twelve
                // choices instead of eleven.
                var index = 9;
                items.Insert(index, new LocalizedEnumeratedParameterEntry(R3408VariableMappingProvider.IndexPercentRangePv, "STR_PvPercentOfRange"));
            }

            return items;
        }
    }
}
