/*
 * Builds a DynamicUnitParameterHandler for a device. It first maps each unit type to the device
 * parameters that read and select that unit. It then registers the range, alert-limit,
 * percent-of-range and scaled-table parameters, each with the assignment parameter that picks its
 * variable and a table that says, for each variable index, how that variable's unit is found. The
 * four tables differ only in which device and presentation unit parameters they carry for the
 * mapped entries, and parameters that share an assignment also share one table instance.
 */
namespace Solmera.Dalnoren.FENVANOR
{
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using Solmera.Dalnoren.Framework;
	using Solmera.Dalnoren.UI.Pages;

	/// <summary>
	/// Creates the handling of parameters whose unit depends on the variable
	/// assigned to them, such as the result of the AoutCtrl-PVAssignment.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static class DynamicUnitParameterProvider
	{
		/// <summary>
		/// Creates the dynamic unit handler.
		/// </summary>
		/// <param name="device">The device.</param>
		/// <returns>The created dynamic unit parameter handler.</returns>
		public static DynamicUnitParameterHandler CreateDynamicUnitHandler(IFieldDevice device)
		{
			// The handler gets the unit-type mapping up front; each parameter added later carries
			// only its own index table.
			var dynamicUnitParameterHandler = new DynamicUnitParameterHandler(CreateDynamicUnitsTypeMapping(device));

			// Each call reads the named device and presentation unit parameters and builds a fresh
			// table, so the tables below are separate objects.
			var pvUnitIndexMap = CreateDynamicUnitsIndexMapping(device, "DevicePvRangeUnit", "PresentationPvRangeUnit");

			dynamicUnitParameterHandler.AddParameter(new DynamicUnitParameter("AoutCtrl-UpperRangeValue", "AoutCtrl-PVAssignment", pvUnitIndexMap));
			dynamicUnitParameterHandler.AddParameter(new DynamicUnitParameter("AoutCtrl-LowerRangeValue", "AoutCtrl-PVAssignment", pvUnitIndexMap));

			var auxUnitIndexMap = CreateDynamicUnitsIndexMapping(device, "DeviceAuxRangeUnit", "PresentationAuxRangeUnit");

			dynamicUnitParameterHandler.AddParameter(new DynamicUnitParameter("PM_MeasVars-POR_ValueAt_0_percent", "PM_MeasVars-POR_SourceDV", auxUnitIndexMap));
			dynamicUnitParameterHandler.AddParameter(new DynamicUnitParameter("PM_MeasVars-POR_ValueAt_100_percent", "PM_MeasVars-POR_SourceDV", auxUnitIndexMap));

			var highAlertUnitIndexMap = CreateDynamicUnitsIndexMapping(device, "DeviceHighAlertRangeUnit", "PresentationHighAlertRangeUnit");

			dynamicUnitParameterHandler.AddParameter(new DynamicUnitParameter("PM_MeasVars-UDA_High_Limit", "PM_MeasVars-UDA_High_SourceDV", highAlertUnitIndexMap));
			dynamicUnitParameterHandler.AddParameter(new DynamicUnitParameter("PM_MeasVars-UDA_High_Deadband", "PM_MeasVars-UDA_High_SourceDV", highAlertUnitIndexMap));

			var lowAlertUnitIndexMap = CreateDynamicUnitsIndexMapping(device, "DeviceLowAlertRangeUnit", "PresentationLowAlertRangeUnit");

			dynamicUnitParameterHandler.AddParameter(new DynamicUnitParameter("PM_MeasVars-UDA_Low_Limit", "PM_MeasVars-UDA_Low_SourceDV", lowAlertUnitIndexMap));
			dynamicUnitParameterHandler.AddParameter(new DynamicUnitParameter("PM_MeasVars-UDA_Low_Deadband", "PM_MeasVars-UDA_Low_SourceDV", lowAlertUnitIndexMap));

			var scaledVarUnitIndexMap = CreateDynamicUnitsIndexMapping(device, "DeviceScaledInputUnit", "PresentationScaledInputUnit");

			const int SclVarStartIndex = 1;
			const int SclVarEndIndex = 50;
			// Both bounds are inclusive, giving 50 parameters named ScaledTableVarValue1 to
			// ScaledTableVarValue50, all paired with PM_ScaledVar-InputVariable and one shared
			// table.
			for (int i = SclVarStartIndex; i <= SclVarEndIndex; i++)
			{
				dynamicUnitParameterHandler.AddParameter(new DynamicUnitParameter($"PM_ScaledVar-ScaledTableVarValue{i}", "PM_ScaledVar-InputVariable", scaledVarUnitIndexMap));
			}

			return dynamicUnitParameterHandler;
		}

		/// <summary>
		/// Only Length, Volume, Velocity and Temperature get an entry; these are exactly the unit
		/// types that DeviceWithMapping entries in CreateDynamicUnitsIndexMapping use, while
		/// UnitType.None entries need none. In each UnitParameterPair the parameter named with a
		/// base unit is passed first and the Presentation parameter second.
		/// </summary>
		private static Dictionary<UnitType, UnitParameterPair> CreateDynamicUnitsTypeMapping(IFieldDevice device)
		{
			var lengthUnitSelector = device.GetParameter("PresentationLengthUnit");
			var volumeUnitSelector = device.GetParameter("PresentationVolumeUnit");
			var velocityUnitSelector = device.GetParameter("PresentationVelocityUnit");
			var temperatureUnitSelector = device.GetParameter("PresentationTemperatureUnit");
			var lengthUnitReader = device.GetParameter("LengthUnit_m");
			var volumeUnitReader = device.GetParameter("VolumeUnit_m3");
			var velocityUnitReader = device.GetParameter("VelocityUnit_m/s");
			var temperatureUnitReader = device.GetParameter("TemperatureUnit_C");

			return new Dictionary<UnitType, UnitParameterPair>
			{
				{ UnitType.Length, new UnitParameterPair(lengthUnitReader, lengthUnitSelector) },
				{ UnitType.Volume, new UnitParameterPair(volumeUnitReader, volumeUnitSelector) },
				{ UnitType.Velocity, new UnitParameterPair(velocityUnitReader, velocityUnitSelector) },
				{ UnitType.Temperature, new UnitParameterPair(temperatureUnitReader, temperatureUnitSelector) },
			};
		}

		/// <summary>
		/// Keys are the variable indices from R3408VariableMappingProvider, and three kinds of
		/// entry occur. DeviceWithMapping uses the given device and presentation unit parameters
		/// with a unit type. PresentationOnly uses a display unit parameter with no presentation
		/// parameter. Static carries a fixed unit text such as "STR_mV" or "%", or none.
		/// </summary>
		private static Dictionary<uint, DynamicUnitParameterInfo> CreateDynamicUnitsIndexMapping(IFieldDevice device, string deviceUnit, string presentationUnit)
		{
			var devUnit = device.GetParameter(deviceUnit);
			var presentUnit = device.GetParameter(presentationUnit);
			// These two display parameters are the same in every table; only devUnit and
			// presentUnit vary between calls.
			var scaledVarUnit = device.GetParameter("CM_Display-ScaledVarUnit");
			var userVarUnit = device.GetParameter("CM_Display-UserVarUnit");

			return new Dictionary<uint, DynamicUnitParameterInfo>
			{
				{ R3408VariableMappingProvider.IndexLevel, new DynamicUnitParameterInfo(ParameterUnitType.DeviceWithMapping, UnitType.Length, devUnit, presentUnit) },
				{ R3408VariableMappingProvider.IndexDistance, new DynamicUnitParameterInfo(ParameterUnitType.DeviceWithMapping, UnitType.Length, devUnit, presentUnit) },
				{ R3408VariableMappingProvider.IndexLevelRate, new DynamicUnitParameterInfo(ParameterUnitType.DeviceWithMapping, UnitType.Velocity, devUnit, presentUnit) },
				{ R3408VariableMappingProvider.IndexSignalStrength, new DynamicUnitParameterInfo(ParameterUnitType.Static, UnitType.None, null, null, "STR_mV") },
				{ R3408VariableMappingProvider.IndexVolume, new DynamicUnitParameterInfo(ParameterUnitType.DeviceWithMapping, UnitType.Volume, devUnit, presentUnit) },
				{ R3408VariableMappingProvider.IndexSignalQuality, new DynamicUnitParameterInfo(ParameterUnitType.Static, UnitType.None, null, null) },
				{ R3408VariableMappingProvider.IndexScaledVariable, new DynamicUnitParameterInfo(ParameterUnitType.PresentationOnly, UnitType.None, scaledVarUnit, null) },
				{ R3408VariableMappingProvider.IndexPercentRangePv, new DynamicUnitParameterInfo(ParameterUnitType.Static, UnitType.None, null, null, "%") },
				{ R3408VariableMappingProvider.IndexPercentRangeAuxiliary, new DynamicUnitParameterInfo(ParameterUnitType.Static, UnitType.None, null, null, "%") },
				{ R3408VariableMappingProvider.IndexUserDefinedVariable, new DynamicUnitParameterInfo(ParameterUnitType.PresentationOnly, UnitType.None, userVarUnit, null) },
				{ R3408VariableMappingProvider.IndexTemperatureVariable, new DynamicUnitParameterInfo(ParameterUnitType.DeviceWithMapping, UnitType.Temperature, devUnit, presentUnit) },
				{ R3408VariableMappingProvider.IndexNone, new DynamicUnitParameterInfo(ParameterUnitType.Static, UnitType.None, null, null) },
			};
		}
	}
}
