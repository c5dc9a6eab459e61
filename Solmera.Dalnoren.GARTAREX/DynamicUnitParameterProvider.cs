/*
 * Builds a DynamicUnitParameterHandler for one device from parameters looked up by name through
 * IFieldDevice.GetParameter. It first builds a single type mapping that pairs a fixed-unit
 * parameter with a presentation-unit parameter for each of four unit kinds, and passes it to the
 * handler's constructor. It then registers value parameters in groups. Each value parameter is
 * paired with a second parameter name and an index mapping built from that group's own device and
 * presentation unit parameter names.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX
{
    public static class DynamicUnitParameterProvider
    {
        /// <summary>
        /// Each index mapping is shared by every parameter in its group. For example, the upper and
        /// lower range values both use pvIndexMapping and so are bound to the same
        /// DevicePvRangeUnit and PresentationPvRangeUnit parameters.
        /// </summary>
        public static DynamicUnitParameterHandler CreateDynamicUnitHandler(IFieldDevice device)
        {
            var unitTypeMapping = CreateDynamicUnitsTypeMapping(device);
            var dynamicUnitHandler = new DynamicUnitParameterHandler(unitTypeMapping);

            var pvIndexMapping = CreateDynamicUnitsIndexMapping(device, "DevicePvRangeUnit", "PresentationPvRangeUnit");
            dynamicUnitHandler.AddParameter(new DynamicUnitParameter("AoutCtrl-UpperRangeValue", "AoutCtrl-PVAssignment", pvIndexMapping));
            dynamicUnitHandler.AddParameter(new DynamicUnitParameter("AoutCtrl-LowerRangeValue", "AoutCtrl-PVAssignment", pvIndexMapping));

            var auxIndexMapping = CreateDynamicUnitsIndexMapping(device, "DeviceAuxRangeUnit", "PresentationAuxRangeUnit");
            dynamicUnitHandler.AddParameter(new DynamicUnitParameter("PM_MeasVars-POR_ValueAt_0_percent", "PM_MeasVars-POR_SourceDV", auxIndexMapping));
            dynamicUnitHandler.AddParameter(new DynamicUnitParameter("PM_MeasVars-POR_ValueAt_100_percent", "PM_MeasVars-POR_SourceDV", auxIndexMapping));

            var uudHighIndexMapping = CreateDynamicUnitsIndexMapping(device, "DeviceHighAlertRangeUnit", "PresentationHighAlertRangeUnit");
            dynamicUnitHandler.AddParameter(new DynamicUnitParameter("PM_MeasVars-UDA_High_Limit", "PM_MeasVars-UDA_High_SourceDV", uudHighIndexMapping));
            dynamicUnitHandler.AddParameter(new DynamicUnitParameter("PM_MeasVars-UDA_High_Deadband", "PM_MeasVars-UDA_High_SourceDV", uudHighIndexMapping));

            var uudLowIndexMapping = CreateDynamicUnitsIndexMapping(device, "DeviceLowAlertRangeUnit", "PresentationLowAlertRangeUnit");
            dynamicUnitHandler.AddParameter(new DynamicUnitParameter("PM_MeasVars-UDA_Low_Limit", "PM_MeasVars-UDA_Low_SourceDV", uudLowIndexMapping));
            dynamicUnitHandler.AddParameter(new DynamicUnitParameter("PM_MeasVars-UDA_Low_Deadband", "PM_MeasVars-UDA_Low_SourceDV", uudLowIndexMapping));

            var scaledInputIndexMapping = CreateDynamicUnitsIndexMapping(device, "DeviceScaledInputUnit", "PresentationScaledInputUnit");
            // Registers 50 table entries, ScaledTableVarValue1 through ScaledTableVarValue50
            // inclusive, all paired with PM_ScaledVar-InputVariable and one shared mapping. A
            // different table size needs this bound changed.
            for (var i = 1; i <= 50; i++)
            {
                dynamicUnitHandler.AddParameter(new DynamicUnitParameter($"PM_ScaledVar-ScaledTableVarValue{i}", "PM_ScaledVar-InputVariable", scaledInputIndexMapping));
            }

            return dynamicUnitHandler;
        }

        /// <summary>
        /// For Length, Volume, Velocity and Temperature, pairs the parameter named after a fixed
        /// unit, such as LengthUnit_m, with the matching Presentation parameter, in that order.
        /// Other UnitType values, including Unknown, get no entry.
        /// </summary>
        private static Dictionary<UnitType, UnitParameterPair> CreateDynamicUnitsTypeMapping(IFieldDevice device)
        {
            var deviceLengthUnit = device.GetParameter("PresentationLengthUnit");
            var deviceVolumeUnit = device.GetParameter("PresentationVolumeUnit");
            var deviceVelocityUnit = device.GetParameter("PresentationVelocityUnit");
            var deviceTemperatureUnit = device.GetParameter("PresentationTemperatureUnit");

            var dalnorenLengthUnit = device.GetParameter("LengthUnit_m");
            var dalnorenVolumeUnit = device.GetParameter("VolumeUnit_m3");
            var dalnorenVelocityUnit = device.GetParameter("VelocityUnit_m/s");
            var dalnorenTemperatureUnit = device.GetParameter("TemperatureUnit_C");

            return new Dictionary<UnitType, UnitParameterPair>
            {
                { UnitType.Length, new UnitParameterPair(dalnorenLengthUnit, deviceLengthUnit) },
                { UnitType.Volume, new UnitParameterPair(dalnorenVolumeUnit, deviceVolumeUnit) },
                { UnitType.Velocity, new UnitParameterPair(dalnorenVelocityUnit, deviceVelocityUnit) },
                { UnitType.Temperature, new UnitParameterPair(dalnorenTemperatureUnit, deviceTemperatureUnit) }
            };
        }

        /// <summary>
        /// Maps each variable index constant from R5408VariableMappingProvider to how its unit is
        /// found. The length, velocity, volume and temperature entries all use the same two
        /// parameters passed in by name and differ only in UnitType. Signal strength and the two
        /// percent indexes carry embedded texts, STR_mV and %. The scaled and user variables take a
        /// static unit parameter with no presentation parameter. Signal quality and IndexNone carry
        /// neither parameters nor text.
        /// </summary>
        private static Dictionary<uint, DynamicUnitParameterInfo> CreateDynamicUnitsIndexMapping(IFieldDevice device, string deviceUnit, string presentationUnit)
        {
            var deviceUnitsParameter = device.GetParameter(deviceUnit);
            var presentationUnitsParameter = device.GetParameter(presentationUnit);
            // These two lookups do not depend on the arguments, so all five mappings built by
            // CreateDynamicUnitHandler hold the same scaled and user unit parameters.
            var scaledVarUnit = device.GetParameter("CM_Display-ScaledVarUnit");
            var userVarUnit = device.GetParameter("CM_Display-UserVarUnit");

            return new Dictionary<uint, DynamicUnitParameterInfo>
            {
                { R5408VariableMappingProvider.IndexLevel, new DynamicUnitParameterInfo(ParameterUnitType.DynamicIndexedUnit, UnitType.Length, deviceUnitsParameter, presentationUnitsParameter) },
                { R5408VariableMappingProvider.IndexDistance, new DynamicUnitParameterInfo(ParameterUnitType.DynamicIndexedUnit, UnitType.Length, deviceUnitsParameter, presentationUnitsParameter) },
                { R5408VariableMappingProvider.IndexLevelRate, new DynamicUnitParameterInfo(ParameterUnitType.DynamicIndexedUnit, UnitType.Velocity, deviceUnitsParameter, presentationUnitsParameter) },
                { R5408VariableMappingProvider.IndexSignalStrength, new DynamicUnitParameterInfo(ParameterUnitType.EmbeddedString, UnitType.Unknown, null, null, "STR_mV") },
                { R5408VariableMappingProvider.IndexVolume, new DynamicUnitParameterInfo(ParameterUnitType.DynamicIndexedUnit, UnitType.Volume, deviceUnitsParameter, presentationUnitsParameter) },
                { R5408VariableMappingProvider.IndexSignalQuality, new DynamicUnitParameterInfo(ParameterUnitType.EmbeddedString, UnitType.Unknown, null, null) },
                { R5408VariableMappingProvider.IndexScaledVariable, new DynamicUnitParameterInfo(ParameterUnitType.StaticIndexedUnit, UnitType.Unknown, scaledVarUnit, null) },
                { R5408VariableMappingProvider.IndexPercentRangePv, new DynamicUnitParameterInfo(ParameterUnitType.EmbeddedString, UnitType.Unknown, null, null, "%") },
                { R5408VariableMappingProvider.IndexPercentRangeAuxiliary, new DynamicUnitParameterInfo(ParameterUnitType.EmbeddedString, UnitType.Unknown, null, null, "%") },
                { R5408VariableMappingProvider.IndexUserDefinedVariable, new DynamicUnitParameterInfo(ParameterUnitType.StaticIndexedUnit, UnitType.Unknown, userVarUnit, null) },
                { R5408VariableMappingProvider.IndexTemperatureVariable, new DynamicUnitParameterInfo(ParameterUnitType.DynamicIndexedUnit, UnitType.Temperature, deviceUnitsParameter, presentationUnitsParameter) },
                { R5408VariableMappingProvider.IndexNone, new DynamicUnitParameterInfo(ParameterUnitType.EmbeddedString, UnitType.Unknown, null, null) }
            };
        }
    }
}
