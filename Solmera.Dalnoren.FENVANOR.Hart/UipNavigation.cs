/*
 * Maps navigation path strings to factory delegates that build the page view models for one HART
 * device, and turns a path into a page and a breadcrumb element for the navigation base class. The
 * constructor fills the dictionary once. Each delegate runs only when GetPage is asked for its
 * path, so every navigation builds a new view model from the UipTools and RootPage values current
 * at that moment. Many factories feed a builder with device parameter names, and several share the
 * alert map, status map and alert information provider set up in the constructor. Startup pages
 * chain to one another through NavigateAfter strings that match keys in the same dictionary.
 */
using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.FENVANOR.Converters;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.UI.Pages.Settings;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
	public partial class UipNavigation : Solmera.Dalnoren.UI.NavigationBase
	{
		/// <summary>
		/// Path key to page factory. It is filled only by InitializeMap, and keys are compared with
		/// the default case-sensitive string comparer, so a path must match a key exactly. Because
		/// Dictionary.Add throws ArgumentException on a duplicate key, registering the same path
		/// twice makes the constructor fail.
		/// </summary>
		private readonly Dictionary<string, Func<IPage>> pageMap;
		/// <summary>
		/// One provider instance, created in the constructor and shared by the EchoCurve,
		/// DiagActiveAlerts and DiagEchoCurve builders. The lambdas read this field when they run,
		/// not when they are registered.
		/// </summary>
		private readonly IAlertInformationProvider alertInformationProvider;

		public UipNavigation()
		{
			// The dictionary must exist before InitializeMap runs, because InitializeMap adds to
			// it directly.
			pageMap = new Dictionary<string, Func<IPage>>();
			alertInformationProvider = new AlertInformationProvider();
			// Only stores delegates. No page is built here, so UipTools and RootPage need not be
			// ready until the first GetPage call.
			InitializeMap();
		}

		private void InitializeMap()
		{
			// Method groups are stored in the same Func<IPage> form as lambdas. The startup chain
			// runs through NavigateAfter as RefreshSettings, then DeviceCheck, then
			// ReadCriticalParameters, then DeviceSpecific, then StatusBar.
			pageMap.Add("StartupRefreshSettings", CreateStartupRefreshSettingsPage);
			pageMap.Add("StartupDeviceCheck", CreateStartupDeviceCheckPage);
			pageMap.Add("StartupReadCriticalParameters", CreateStartupReadCriticalParameters);
			pageMap.Add("StartupStatusBar", CreateStartupStatusBar);
			pageMap.Add("StartupDeviceHistoryDatabase", CreateStartupDeviceHistoryDatabase);
			pageMap.Add("StartupDeviceSpecific", CreateStartupDeviceSpecific);
			// These lambdas capture this, so UipTools and RootPage are read each time the page is
			// built.
			pageMap.Add("Settings", () => new SettingsViewModel(UipTools, RootPage));
			pageMap.Add("Container", () => new ButtonsContainerViewModel(UipTools, RootPage));
			// Overview, Configure and ServiceTools all resolve to an EmptyViewModel.
			// GetPathElement gives these three paths fixed labels instead of asking the page for
			// one.
			pageMap.Add("Overview", () => new EmptyViewModel(UipTools, RootPage));

			// Keyed 1 to 4. These values, together with alertsCountMask and the
			// "AlertBitTree-AlertSummary" name, are passed unchanged to the PrimaryVariables,
			// AllVariables, ProofTest, DiagOverview and DiagEchoCurve builders. The lambdas
			// capture these locals, so every factory call hands over the same dictionary object.
			var alertMap = new Dictionary<int, uint>
			{
				[1] = 1183285248u,
				[2] = 16384u,
				[3] = 2952790016u,
				[4] = 4823u
			};
			uint alertsCountMask = 4136096471u;
			// Maps two parameter status states to the values passed to SetStatusMask on the
			// PrimaryVariables, AllVariables and DiagOverview builders. States not listed here are
			// simply absent from the map.
			var statusMap = new Dictionary<ParameterStatusState, uint>
			{
				[ParameterStatusState.Simulated] = 268435456u,
				[ParameterStatusState.Good] = 16u
			};

			// The setter chain here repeats the AllVariables chain line by line. Only the view
			// model type and the third constructor argument differ (null here, "AllVariables"
			// there). A parameter name changed in one chain is not picked up by the other.
			pageMap.Add("PrimaryVariables", () =>
				new VariablesHartViewModelBuilder<PrimaryVariablesHartViewModel>(UipTools, RootPage, null)
					.SetAlertParameters(alertMap, alertsCountMask, "AlertBitTree-AlertSummary")
					.SetAntennaParameters("PM_Tank-AntennaType", null)
					.SetDeviceControlInformation(DeviceControlTransmitterHeadType.Large, new DeviceControlInformationProvider())
					.SetAuxiliaryParameters("PM_MeasVars-POR_SourceDV", "CM_DvValues-AuxPercOfRange_Value", "CM_DvValues-AuxPercOfRange_Status")
					.SetAuxiliaryPercentConverter(new LabelPercentAuxiliaryConverter())
					.SetPvRangeParameters("CM_DvValues-PvPercOfRange_Value", "CM_DvValues-PvPercOfRange_Status")
					.SetDistanceParameters("CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status")
					.SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status")
					.SetLevelRateParameters("CM_DvValues-LevelRate_Value", "CM_DvValues-LevelRate_Status")
					.SetReferenceHeightParameter("PM_Tank-ReferenceHeight")
					.SetScaledVariableCalcMethodParameter("PM_ScaledVar-CalcMethod")
					.SetScaledVariableParameters("CM_Display-ScaledVarName", "CM_DvValues-ScaledVariable_Value", "CM_DvValues-ScaledVariable_Status")
					.SetSignalQualityParameters("CM_DvValues-SignalQuality_Value", "CM_DvValues-SignalQuality_Status")
					.SetSignalStrengthParameters("CM_DvValues-SignalStrength_Value", "CM_DvValues-SignalStrength_Status")
					.SetStatusMask(statusMap)
					.SetSurfaceNoiseParameter("PM_LevelMeasInfo-SurfaceSNR")
					.SetTagParameters("CM_HART-Tag", "CM_HART-LongTag")
					.SetTankBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
					.SetTankShapeParameters("PM_Tank-TankShape", "PM_Tank-TankEndShape")
					.SetTankShapeSizeParameters("PM_Tank-TankShapeHeight", "PM_Tank-TankShapeWidth", "PM_Tank-EndShapeLength")
					.SetTankTopParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
					.SetTemperatureParameters("CM_DvValues-ElecTemperature_Value", "CM_DvValues-ElecTemperature_Status")
					.SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
					.SetUserDefinedVariableParameters("CM_Display-UserVarName", "CM_DvValues-UserDefVariable_Value", "CM_DvValues-UserDefVariable_Status")
					.SetVolumeParameters("CM_DvValues-Volume_Value", "CM_DvValues-Volume_Status", "PM_Volume-VolCalcMethod")
					.SetVariableMappingParameters("AoutCtrl-PVAssignment", new R3408HartVariableMappingProvider())
					.SetVariablesParameters("CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3")
					.SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
					.SetUllageRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
					.SetAnalogOutputParameters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status")
					.SetBluetoothConfigParameter("DeviceInfo-DeviceHWConfig", 16384u)
					.SetBluetoothParameters("CM_BLE-ble_radio_status", "CM_BLEComInfo-ble_connection_status")
					.Build());

			// Same configuration as PrimaryVariables, but the builder is given the name
			// "AllVariables" as its third argument instead of null.
			pageMap.Add("AllVariables", () =>
				new VariablesHartViewModelBuilder<AllVariablesHartViewModel>(UipTools, RootPage, "AllVariables")
					.SetAlertParameters(alertMap, alertsCountMask, "AlertBitTree-AlertSummary")
					.SetAntennaParameters("PM_Tank-AntennaType", null)
					.SetDeviceControlInformation(DeviceControlTransmitterHeadType.Large, new DeviceControlInformationProvider())
					.SetAuxiliaryParameters("PM_MeasVars-POR_SourceDV", "CM_DvValues-AuxPercOfRange_Value", "CM_DvValues-AuxPercOfRange_Status")
					.SetAuxiliaryPercentConverter(new LabelPercentAuxiliaryConverter())
					.SetPvRangeParameters("CM_DvValues-PvPercOfRange_Value", "CM_DvValues-PvPercOfRange_Status")
					.SetDistanceParameters("CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status")
					.SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status")
					.SetLevelRateParameters("CM_DvValues-LevelRate_Value", "CM_DvValues-LevelRate_Status")
					.SetReferenceHeightParameter("PM_Tank-ReferenceHeight")
					.SetScaledVariableCalcMethodParameter("PM_ScaledVar-CalcMethod")
					.SetScaledVariableParameters("CM_Display-ScaledVarName", "CM_DvValues-ScaledVariable_Value", "CM_DvValues-ScaledVariable_Status")
					.SetSignalQualityParameters("CM_DvValues-SignalQuality_Value", "CM_DvValues-SignalQuality_Status")
					.SetSignalStrengthParameters("CM_DvValues-SignalStrength_Value", "CM_DvValues-SignalStrength_Status")
					.SetStatusMask(statusMap)
					.SetSurfaceNoiseParameter("PM_LevelMeasInfo-SurfaceSNR")
					.SetTagParameters("CM_HART-Tag", "CM_HART-LongTag")
					.SetTankBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
					.SetTankShapeParameters("PM_Tank-TankShape", "PM_Tank-TankEndShape")
					.SetTankShapeSizeParameters("PM_Tank-TankShapeHeight", "PM_Tank-TankShapeWidth", "PM_Tank-EndShapeLength")
					.SetTankTopParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
					.SetTemperatureParameters("CM_DvValues-ElecTemperature_Value", "CM_DvValues-ElecTemperature_Status")
					.SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
					.SetUserDefinedVariableParameters("CM_Display-UserVarName", "CM_DvValues-UserDefVariable_Value", "CM_DvValues-UserDefVariable_Status")
					.SetVolumeParameters("CM_DvValues-Volume_Value", "CM_DvValues-Volume_Status", "PM_Volume-VolCalcMethod")
					.SetVariableMappingParameters("AoutCtrl-PVAssignment", new R3408HartVariableMappingProvider())
					.SetVariablesParameters("CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3")
					.SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
					.SetUllageRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
					.SetAnalogOutputParameters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status")
					.SetBluetoothConfigParameter("DeviceInfo-DeviceHWConfig", 16384u)
					.SetBluetoothParameters("CM_BLE-ble_radio_status", "CM_BLEComInfo-ble_connection_status")
					.Build());

			pageMap.Add("DeviceInformation", () => new DeviceInformationViewModel(UipTools, RootPage));
			// Each setter names the device parameter that holds one firmware or boot revision. The
			// revision values are read later by the built view model, not here.
			pageMap.Add("MoreSoftwareRevisions", () =>
				new MoreSoftwareRevisionsHartViewModelBuilder(UipTools, RootPage)
					.TransmitterApplicationRevision("BoardInfo-McuC_FirmwareVersion")
					.TransmitterBootRevision("BoardInfo-McuC_BootVersion")
					.SensorModuleApplicationRevision("BoardInfo-McuP_FirmwareVersion")
					.SensorModuleBootRevision("BoardInfo-McuP_BootVersion")
					.AnalogOutputApplicationRevision("BoardInfo-McuA_FirmwareVersion")
					.Build());
			pageMap.Add("Configure", () => new EmptyViewModel(UipTools, RootPage));
			pageMap.Add("GuidedSetup", () => new GuidedSetupViewModel(UipTools, RootPage));
			pageMap.Add("VerifyLevel", () => new VerifyLevelViewModel(UipTools, RootPage));
			pageMap.Add("DeviceSetup", () => new DeviceSetupViewModel(UipTools, RootPage));
			pageMap.Add("LevelSetup", () => new LevelSetupViewModel(UipTools, RootPage));
			pageMap.Add("ExpertOptions", () => new ExpertOptionsViewModel(UipTools, RootPage));
			pageMap.Add("AlertSetup", () => new AlertSetupViewModel(UipTools, RootPage));
			pageMap.Add("ServiceTools", () => new EmptyViewModel(UipTools, RootPage));
			pageMap.Add("Alerts", () => new AlertsViewModel(UipTools, RootPage));
			// Besides RootPage, the details page gets a factory that takes a page and builds an
			// AlertsViewModel whose parent is that page rather than RootPage.
			pageMap.Add("AlertDetails", () => new AlertDetailsViewModel(UipTools, RootPage, page => new AlertsViewModel(UipTools, page)));
			// Uses the shared alertInformationProvider rather than the alert map and mask. The
			// transmitter head type given to SetDeviceControlInformation is Large here.
			pageMap.Add("EchoCurve", () =>
				new EchoCurveEagleViewModelBuilder(UipTools, RootPage)
					.AlertInformation(alertInformationProvider)
					.Antenna("PM_Tank-AntennaType", null)
					.SetDeviceControlInformation(DeviceControlTransmitterHeadType.Large, new DeviceControlInformationProvider())
					.Build());
			// This uses the same builder type as DiagCurveOptions below, but enables a different
			// set of options: range, false echo suppression and timeline resolution, instead of
			// timeline, playback speed and extended curve.
			pageMap.Add("EchoCurveOptions", () =>
				new EchoCurveOptionsViewModelBuilder(UipTools, RootPage)
					.Range("DistanceRangeFrom", "DistanceRangeTo", "UseDefaultDistanceRange", "PM_Tank-ReferenceHeight", "PM_Tank-ReferenceOffset", "PM_Tank-BottomOffset")
					.FalseEchoSuppression()
					.TimelineResolution("EchoCurveTimelineResolution")
					.Build());
			pageMap.Add("EchoCurveExport", () =>
				new EchoCurveEagleExportViewModelBuilder(UipTools, RootPage)
					.Tag("CM_HART-Tag")
					.SerialNumber("CM_Factory-FinalAssemblySerialNo_0")
					.Build());
			// Built by a method because its parameter names are generated in a loop.
			pageMap.Add("EchoCurveSuppressedEchoes", CreateEchoCurveSuppressedEchoesViewModel);
			pageMap.Add("Communications", () => new CommunicationsViewModel(UipTools, RootPage));
			// These three scheduler parameter names are the same ones listed for
			// ScheduleSmartMeterVerification below.
			pageMap.Add("SmartMeterVerification", () =>
				new SmartMeterVerificationViewModelBuilder(UipTools, RootPage)
					.SetSchedulerStatus("CM_SMVLastRun-SchedulerStatus")
					.SetRecurrenceTime("CM_SMVLastRun-dwRecurrenceTime")
					.SetTimeUntilNextRun("CM_SMVLastRun-dwTimeToNextAutoRun")
					.SetProfessionalOption("IsOptionSmartMeterVerificationProfessionalEnabled")
					.Build());
			// Receives the same shared alertMap, alertsCountMask and summary parameter as the
			// variables pages, through a method called AlertInformation.
			pageMap.Add("ProofTest", () =>
				new ProofTestViewModelBuilder(UipTools, RootPage)
					.AlertInformation(alertMap, alertsCountMask, "AlertBitTree-AlertSummary")
					.DeviceOptions("DeviceInfo-SwFuncActive", "IsOptionHighLevelVerificationEnabled")
					.Build());
			pageMap.Add("Maintenance", () => new MaintenanceViewModel(UipTools, RootPage));
			pageMap.Add("ConfigurationReport", () =>
				new ConfigurationReportViewModelBuilder(UipTools, RootPage)
					.SetTagReportParameters("CM_HART-Tag", new ConfigurationReportCreator(UipTools, RootPage))
					.SetVersionParameters("CM_Factory-FinalAssemblySerialNo_0", "DeviceInfo-ApplSWVerNum")
					.SetHartPollingAddressParameter("CM_DefaultProtected-HartPollAddress")
					.Build());
			pageMap.Add("Simulate", () => new SimulateViewModel(UipTools, RootPage));
			// Enable and disable both watch the same write-protect status parameter.
			pageMap.Add("WriteProtectionEnable", () => new WriteProtectionEnableViewModel(UipTools, RootPage, "Status-WriteProtectStatus"));
			pageMap.Add("WriteProtectionDisable", () => new WriteProtectionDisableViewModel(UipTools, RootPage, "Status-WriteProtectStatus"));
			pageMap.Add("UpgradeDevice", CreateUpgradeDevicePage);
			// The operating mode parameter here is the one that SafetyModeEnable and
			// SafetyModeDisable pass as their device status.
			pageMap.Add("OperationalMode", () =>
				new OperationalModeViewModelBuilder(UipTools, RootPage)
					.OperationalMode("PM_SystemInfo-OperationalMode")
					.SisOptions("OperationalMode")
					.Build());
			// Enable and disable are configured with identical setter chains. Only the builder
			// type differs.
			pageMap.Add("SafetyModeEnable", () =>
				new SafetyModeEnableViewModelBuilder(UipTools, RootPage)
					.DeviceStatus("PM_SystemInfo-OperationalMode", "Status-WriteProtectStatus")
					.SisMessage("CM_HostData-Scratch_0")
					.SisStatus("PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter")
					.Build());
			pageMap.Add("SafetyModeDisable", () =>
				new SafetyModeDisableViewModelBuilder(UipTools, RootPage)
					.DeviceStatus("PM_SystemInfo-OperationalMode", "Status-WriteProtectStatus")
					.SisMessage("CM_HostData-Scratch_0")
					.SisStatus("PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter")
					.Build());
			// LoopTest and CalibrateAnalogOut take the same three analog output parameters.
			pageMap.Add("LoopTest", () =>
				new LoopTestViewModelBuilder(UipTools, RootPage)
					.AnalogOutputInformation("CM_DvValues-Current_Value", "CM_DvValues-Current_Status", "AoutInfo-AoutStatus")
					.Build());
			pageMap.Add("CalibrateAnalogOut", () =>
				new CalibrateAnalogOutViewModelBuilder(UipTools, RootPage)
					.AnalogOutputInformation("CM_DvValues-Current_Value", "CM_DvValues-Current_Status", "AoutInfo-AoutStatus")
					.Build());
			// Each entry pairs a label with a numeric code and the value and status parameters of
			// one variable. The codes 0, 1, 4, 6 and 9 are the same keys used in the status
			// dictionary that SmartEchoLevelTest passes to SetMappingParameters.
			pageMap.Add("SimulateVariable", () =>
				new SimulateVariableViewModel(UipTools, RootPage, new List<VariableMappingInfo>
				{
					new VariableMappingInfo("Level", 0u, "CM_DvValues-Level_Value", "CM_DvValues-Level_Status"),
					new VariableMappingInfo("Distance", 1u, "CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status"),
					new VariableMappingInfo("Volume", 4u, "CM_DvValues-Volume_Value", "CM_DvValues-Volume_Status"),
					new VariableMappingInfo("ScaledVariable", 6u, "CM_DvValues-ScaledVariable_Value", "CM_DvValues-ScaledVariable_Status"),
					new VariableMappingInfo("SignalQuality", 5u, "CM_DvValues-SignalQuality_Value", "CM_DvValues-SignalQuality_Status"),
					new VariableMappingInfo("LevelRate", 2u, "CM_DvValues-LevelRate_Value", "CM_DvValues-LevelRate_Status"),
					new VariableMappingInfo("SignalStrength", 3u, "CM_DvValues-SignalStrength_Value", "CM_DvValues-SignalStrength_Status"),
					new VariableMappingInfo("UserDefinedVariable", 9u, "CM_DvValues-UserDefVariable_Value", "CM_DvValues-UserDefVariable_Status")
				}));
			// The builder methods TankDimentions and TankShapeDimentions are spelled this way in
			// the builder API, so they are called exactly as named.
			pageMap.Add("ConfigureSmartEcho", () =>
				new ConfigureSmartEchoViewModelBuilder(UipTools, RootPage)
					.ReferencePositionAndOffset("PM_Tank-ReferenceHeight", "PM_Tank-ReferenceOffset", "PM_Tank-BottomOffset")
					.Antenna("PM_Tank-AntennaType", null)
					.SetDeviceControlInformation(DeviceControlTransmitterHeadType.Large, new DeviceControlInformationProvider())
					.MountingType("PM_Tank-MountingType")
					.ProductType("PM_Tank-ProductType")
					.TankShape("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankBottomShape", "PM_Tank-TankEndShape")
					.TankDimentions("PM_Tank-TankShapeHeight", "PM_Tank-TankShapeWidth", "PM_Tank-TankShapeLength")
					.TankShapeDimentions("PM_Tank-TopShapeHeight", "PM_Tank-BottomShapeHeight", "PM_Tank-EndShapeLength")
					.RangeInfo("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV", "PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
					.VariableAssignment("AoutCtrl-PVAssignment")
					.SmartEchoLevel("PM_Sip-HLA_RR_Level")
					.Build());
			// SetVariableAssignmentParameters receives the PV assignment parameter followed by the
			// V1 to V3 mapping names in one array, plus a mapping provider and the integer 1.
			pageMap.Add("LevelVerification", () =>
				new LevelVerificationViewModelBuilder(UipTools, RootPage)
					.SetAntennaParameters("PM_Tank-AntennaType", null)
					.SetDeviceControlInformation(DeviceControlTransmitterHeadType.Large, new DeviceControlInformationProvider())
					.SetAuxiliaryParameters("CM_DvValues-AuxPercOfRange_Value", "CM_DvValues-AuxPercOfRange_Status")
					.SetBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
					.SetCurrentParameters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status")
					.SetDistanceParameters("CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status")
					.SetDistanceRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
					.SetHeightParameters("PM_Tank-ReferenceHeight", "PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight")
					.SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status")
					.SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
					.SetLevelRateParameters("CM_DvValues-LevelRate_Value", "CM_DvValues-LevelRate_Status")
					.SetPercentOfRangeParameters("CM_DvValues-PvPercOfRange_Value", "CM_DvValues-PvPercOfRange_Status")
					.SetScaledVariableParameters("CM_Display-ScaledVarName", "CM_DvValues-ScaledVariable_Value", "CM_DvValues-ScaledVariable_Status")
					.SetShapeAndWidthParameters("PM_Tank-TankShape", "PM_Tank-TankShapeWidth")
					.SetSignalQualityParameters("CM_DvValues-SignalQuality_Value", "CM_DvValues-SignalQuality_Status")
					.SetSignalStrengthParameters("CM_DvValues-SignalStrength_Value", "CM_DvValues-SignalStrength_Status")
					.SetTemperatureParameters("CM_DvValues-ElecTemperature_Value", "CM_DvValues-ElecTemperature_Status")
					.SetTopEndParameters("PM_Tank-TankTopShape", "PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
					.SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
					.SetUserDefinedVariableParameters("CM_Display-UserVarName", "CM_DvValues-UserDefVariable_Value", "CM_DvValues-UserDefVariable_Status")
					.SetVariableAssignmentParameters(new[] { "AoutCtrl-PVAssignment", "CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3" }, new R3408HartVariableMappingProvider(), 1)
					.SetVolumeParameters("CM_DvValues-Volume_Value", "CM_DvValues-Volume_Status")
					.Build());
			// The uint arguments to SetEchoStatuses, SetHlaActiveStatuses, SetHlaStartStopStates,
			// SetSimulationBitValues and SetTooStatuses are passed straight to the builder. This
			// file never compares or combines them.
			pageMap.Add("SmartEchoLevelTest", () =>
				new SmartEchoLevelTestViewModelBuilder(UipTools, RootPage)
					.SetAntennaParameters("PM_Tank-AntennaType", null)
					.SetDeviceControlInformation(DeviceControlTransmitterHeadType.Large, new DeviceControlInformationProvider())
					.SetAuxParameters("CM_DvValues-AuxPercOfRange_Value", "CM_DvValues-AuxPercOfRange_Status")
					.SetBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
					.SetCurrentParameters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status")
					.SetDistanceParameters("CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status")
					.SetDistanceRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
					.SetHeightParameters("PM_Tank-ReferenceHeight", "PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight")
					.SetLevelParameters("PM_HLA_Info-ReflLevel", "CM_DvValues-Level_Value", "CM_DvValues-Level_Status")
					.SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
					.SetLevelRateParameters("CM_DvValues-LevelRate_Value", "CM_DvValues-LevelRate_Status")
					.SetEchoStatuses(256u, 512u, 8192u)
					.SetHlaActiveStatuses(0u, 4u, 3u)
					.SetHlaInfoParameters("PM_HLA_Info-State", "PM_HLA_Info-Status")
					.SetHlaStartStopStates(1u, 5u)
					.SetPvPercentOfRangeParameters("CM_DvValues-PvPercOfRange_Value", "CM_DvValues-PvPercOfRange_Status")
					.SetScaledVariableParameters("CM_Display-ScaledVarName", "CM_DvValues-ScaledVariable_Value", "CM_DvValues-ScaledVariable_Status")
					.SetShapeAndWidthParameters("PM_Tank-TankShape", "PM_Tank-TankShapeWidth")
					.SetSignalQualityParameters("CM_DvValues-SignalQuality_Value", "CM_DvValues-SignalQuality_Status")
					.SetSignalStrengthParameters("CM_DvValues-SignalStrength_Value", "CM_DvValues-SignalStrength_Status")
					.SetTemperatureParameters("CM_DvValues-ElecTemperature_Value", "CM_DvValues-ElecTemperature_Status")
					.SetTopEndParameters("PM_Tank-TankTopShape", "PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
					.SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
					.SetMappingParameters(
						new R3408HartVariableMappingProvider(),
						new Dictionary<uint, string>
						{
							{ 0u, "CM_DvValues-Level_Status" },
							{ 1u, "CM_DvValues-Ullage_Status" },
							{ 4u, "CM_DvValues-Volume_Status" },
							{ 6u, "CM_DvValues-ScaledVariable_Status" },
							{ 9u, "CM_DvValues-UserDefVariable_Status" }
						},
						new[] { "AoutCtrl-PVAssignment", "CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3" })
					.SetSimulationBitValues(536870912u, 268435456u)
					.SetTooStatuses(1024u, 2048u, 4096u)
					.SetUserVariableParameters("CM_Display-UserVarName", "CM_DvValues-UserDefVariable_Value", "CM_DvValues-UserDefVariable_Status")
					.SetVolumeParameters("CM_DvValues-Volume_Value", "CM_DvValues-Volume_Status")
					.Build());
			// Each of the three SMV pages that take device info calls GetSmvInfo when it is built,
			// so each gets its own SmvDeviceInfo and unit handler.
			pageMap.Add("PerformSmartMeterVerification", () => new PerformSmartMeterVerificationViewModel(UipTools, RootPage, GetSmvInfo()));
			pageMap.Add("ScheduleSmartMeterVerification", () =>
				new ScheduleSmartMeterVerificationViewModel(UipTools, RootPage, new List<string>
				{
					"CM_SMVLastRun-SchedulerStatus",
					"CM_SMVLastRun-dwRecurrenceTime",
					"CM_SMVLastRun-dwTimeToNextAutoRun"
				}));
			pageMap.Add("ViewLastSmartMeterVerification", () => new ViewLastSmartMeterVerificationViewModel(UipTools, RootPage, GetSmvInfo()));
			pageMap.Add("ViewHistorySmartMeterVerification", () => new ViewHistorySmartMeterVerificationViewModel(UipTools, RootPage, GetSmvInfo()));
			// The cast to Solmera.Dalnoren.Framework.UipTools runs when the page is built. If
			// UipTools is some other IUipTools type, the cast throws InvalidCastException at
			// navigation time, not at startup.
			pageMap.Add("SmartMeterVerificationSaveReport", () =>
				new SmartMeterVerificationSaveReportViewModelBuilder(UipTools, RootPage, DynamicUnitParameterProvider.CreateDynamicUnitHandler(((Solmera.Dalnoren.Framework.UipTools)UipTools).Device))
					.SetContactParameters("ContactName", "ContactInformation", "Location")
					.SetNotes("Notes")
					.Build());
			pageMap.Add("DiagBackupStartupDeviceCheck", () => new DiagBackupStartupDeviceCheckViewModel(UipTools, RootPage));
			pageMap.Add("DiagBackupStartupDeviceLoad", () => new DiagBackupStartupDeviceLoadViewModel(UipTools, RootPage, "CM_Factory-ModelCode_0"));
			pageMap.Add("DiagEchoCurveStartupDeviceCheck", () => new DiagEchoCurveStartupDeviceCheckViewModel(UipTools, RootPage));
			pageMap.Add("DiagEchoCurveStartupDeviceLoad", () => new DiagEchoCurveStartupDeviceLoadViewModel(UipTools, RootPage));
			// Unlike the other builders that call SetDeviceControlInformation in this map, this
			// one passes DeviceControlTransmitterHeadType.Small. Its SetTypeParameters and
			// SetTankBottomParameters take their names in a different order from the variables
			// builders.
			pageMap.Add("DiagOverview", () =>
				new DiagOverviewViewModelHartBuilder(UipTools, RootPage)
					.SetTagParameters("CM_HART-Tag", "CM_HART-LongTag")
					.SetVariableMappingParameters("CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3")
					.SetCurrentParameters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status")
					.SetPercentOfRangeParameters("CM_DvValues-PvPercOfRange_Value", "CM_DvValues-PvPercOfRange_Status")
					.SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
					.SetDistanceRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
					.SetStatusMask(statusMap)
					.SetAlertParameters("AlertBitTree-AlertSummary", alertMap, alertsCountMask)
					.SetAntennaParameters("PM_Tank-AntennaType", null)
					.SetAuxiliaryParameters("PM_MeasVars-POR_SourceDV", "CM_DvValues-AuxPercOfRange_Value", "CM_DvValues-AuxPercOfRange_Status")
					.SetDeviceControlInformation(DeviceControlTransmitterHeadType.Small, new DeviceControlInformationProvider())
					.SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status")
					.SetLevelRateParameters("CM_DvValues-LevelRate_Value", "CM_DvValues-LevelRate_Status")
					.SetMappingParameters("AoutCtrl-PVAssignment", new R3408HartVariableMappingProvider())
					.SetPercentAuxiliaryConverter(new LabelPercentAuxiliaryConverter())
					.SetReferenceHeightParameter("PM_Tank-ReferenceHeight")
					.SetScaledVariableParameters("CM_DvValues-ScaledVariable_Value", "CM_DvValues-ScaledVariable_Status", "PM_ScaledVar-CalcMethod")
					.SetSignalQualityParameters("CM_DvValues-SignalQuality_Value", "CM_DvValues-SignalQuality_Status")
					.SetSignalStrengthParameters("CM_DvValues-SignalStrength_Value", "CM_DvValues-SignalStrength_Status")
					.SetSoftwareOptionsParameter("DeviceInfo-SwFuncActive")
					.SetSurfaceParameter("PM_LevelMeasInfo-SurfaceSNR")
					.SetTankBottomParameters("PM_Tank-TankBottomShape", "PM_Tank-BottomOffset", "PM_Tank-BottomShapeHeight")
					.SetTankEndParameters("PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
					.SetTankShapeParameters("PM_Tank-TankShape", "PM_Tank-TankShapeHeight", "PM_Tank-TankShapeWidth")
					.SetTankTopParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
					.SetTemperatureParameters("CM_DvValues-ElecTemperature_Value", "CM_DvValues-ElecTemperature_Status")
					.SetTypeParameters("PM_Tank-ProductType", "PM_Tank-MountingType")
					.SetUllageParameters("CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status")
					.SetUserDefiniteVariableParameters("CM_DvValues-UserDefVariable_Value", "CM_DvValues-UserDefVariable_Status")
					.SetVolumeParameters("CM_DvValues-Volume_Value", "CM_DvValues-Volume_Status", "PM_Volume-VolCalcMethod")
					.Build());
			// Builds a new display mask handler and unit handler on every navigation. The unit
			// handler needs the same concrete UipTools cast as the SMV pages.
			pageMap.Add("DiagAllParameters", () =>
				new DiagAllParametersViewModel(UipTools, RootPage, new R3408DisplayMaskHandler(), DynamicUnitParameterProvider.CreateDynamicUnitHandler(((Solmera.Dalnoren.Framework.UipTools)UipTools).Device)));
			pageMap.Add("DiagActiveAlerts", () =>
				new DiagActiveAlertsEagleViewModelBuilder(UipTools, RootPage)
					.AlertInformation(alertInformationProvider)
					.AlertParameters("AlertBitTree-AlertSummary")
					.Build());
			// Receives both the shared alertInformationProvider and the alertMap and mask set.
			pageMap.Add("DiagEchoCurve", () =>
				new DiagEchoCurveEagleViewModelBuilder(UipTools, RootPage)
					.AlertInformation(alertInformationProvider)
					.SetAlertParameters(alertMap, alertsCountMask, "AlertBitTree-AlertSummary")
					.Antenna("PM_Tank-AntennaType", null)
					.SetDeviceControlInformation(DeviceControlTransmitterHeadType.Large, new DeviceControlInformationProvider())
					.Build());
			// Shares its builder type with EchoCurveOptions but has no range setup, so those range
			// parameters are not part of this page.
			pageMap.Add("DiagCurveOptions", () =>
				new EchoCurveOptionsViewModelBuilder(UipTools, RootPage)
					.TimelineResolution("EchoCurveTimelineResolution")
					.PlaybackSpeed()
					.ShowExtendedEchoCurve()
					.Build());
		}

		/// <summary>
		/// Builds the breadcrumb entry for a path. GetPage runs first, so the page is built, or the
		/// current one reused, even when a fixed label replaces the page's own label.
		/// </summary>
		protected override PathElement GetPathElement(string path, bool isBackAvailable, IPage currentPage)
		{
			var page = GetPage(path, currentPage);

			string label;
			// The three grouping paths map to EmptyViewModel. For these, the label comes from a
			// fixed resource key instead of the page.
			switch (path)
			{
				case "Overview":
					label = "STR_Overview";
					break;

				case "Configure":
					label = "STR_Configure";
					break;

				case "ServiceTools":
					label = "STR_ServiceTools";
					break;

				default:
				{
					// Every other path, including paths missing from the map, uses the page's
					// label reference. An unknown path therefore shows whatever label
					// EmptyViewModel carries.
					label = page.Label.Reference;
					break;
				}
			}

			return new PathElement(page, label, isBackAvailable);
		}

		/// <summary>
		/// Resolves a path by running its factory. The path must equal a whole key, because no
		/// splitting is done here, so a composite path such as "Overview\\PrimaryVariables" finds
		/// no key and yields an EmptyViewModel.
		/// </summary>
		protected override IPage GetPage(string path, IPage currentPage)
		{
			IPage result;
			if (pageMap.TryGetValue(path, out var func))
			{
				result = func();
			}
			else
			{
				// Unknown paths do not throw. They fall back to an empty page under RootPage.
				result = new EmptyViewModel(UipTools, RootPage);
			}

			// If the new page has the same Name as the current one, the new instance is discarded
			// and the existing page is returned, so it keeps its state. For example, asking for
			// "Alerts" while on the Alerts page returns the current page. The factory still ran,
			// so any building work it did is repeated and then thrown away. A null currentPage
			// always returns the new page.
			return currentPage != null && result.Name == currentPage.Name ? currentPage : result;
		}

		/// <summary>
		/// First page of the startup chain. IsLast is false and NavigateAfter names the device
		/// check key registered in InitializeMap.
		/// </summary>
		private IPage CreateStartupRefreshSettingsPage()
		{
			var options = new StartupInitInfo()
			{
				IsLast = false,
				NavigateAfter = "StartupDeviceCheck"
			};
			return new StartupRefreshSettingsViewModel(UipTools, RootPage, options);
		}

		private IPage CreateStartupDeviceCheckPage()
		{
			// The protocol, manufacturer id, device type and revision are given to the check page
			// as fixed values. The two version fields name device parameters that the check page
			// reads, and RangeUnitParameters lists the two deadband parameters.
			var options = new ConfigStartupDeviceCheckInitInfo()
			{
				IsLast = false,
				NavigateAfter = "StartupReadCriticalParameters",
				Protocol = ProtocolType.Hart,
				ManufacturerId = 38,
				DeviceType = 147,
				DeviceRevision = 1,
				DefaultIniVersion = Constants.DefaultIniVersion,
				GswVersionParameter = "DeviceInfo-ApplSWVerNum",
				MinimumRequiredGswVersionParameter = "DeviceInfo-ReqInfoFileVerNum",
				RangeUnitParameters = new List<string>
				{
					"PM_MeasVars-UDA_High_Deadband",
					"PM_MeasVars-UDA_Low_Deadband"
				}
			};
			return new ConfigStartupDeviceCheckViewModel(UipTools, RootPage, options);
		}

		/// <summary>
		/// Supplies the options parameter, the serial number parameter and a model string resource
		/// key for the upgrade page.
		/// </summary>
		private IPage CreateUpgradeDevicePage()
		{
			var options = new UpgradeDeviceInitInfo()
			{
				DeviceOptionsParameter = "DeviceInfo-SwFuncActive",
				SerialNumberParameter = "CM_Factory-FinalAssemblySerialNo_0",
				Model = "STR_Pelvato3408"
			};

			return new UpgradeDeviceViewModel(UipTools, RootPage, options);
		}

		private IPage CreateStartupReadCriticalParameters()
		{
			// IsLast is true here even though NavigateAfter still names the next startup key,
			// "StartupDeviceSpecific". The two settings are independent fields passed to the view
			// model.
			var options = new StartupInitInfo
			{
				IsLast = true,
				NavigateAfter = "StartupDeviceSpecific"
			};

			// The names to read during startup, passed in this order to the view model. The first
			// four are plain unit names; the rest are device parameters. Many of them are the same
			// names given to the page builders in InitializeMap, for example the alert summary,
			// BLE status and range info parameters.
			var parameterList = new List<string>
			{
				"LengthUnit_m",
				"VolumeUnit_m3",
				"VelocityUnit_m/s",
				"TemperatureUnit_C",

				"CM_Unit-LengthUnit",
				"CM_Unit-VolumeUnit",
				"CM_Unit-VelocityUnit",
				"CM_Unit-TemperatureUnit",

				"PM_Tank-ReferenceHeight",
				"PM_Tank-ReferenceOffset",
				"PM_Tank-BottomOffset",
				"PM_Tank-AntennaType",
				"PM_Tank-MountingType",
				"PM_Tank-ProductType",
				"PM_SystemInfo-AntennaTypeSupport",
				"PM_Tank-TankShape",
				"PM_Tank-TankTopShape",
				"PM_Tank-TankBottomShape",
				"PM_Tank-TankEndShape",
				"PM_Tank-TankShapeHeight",
				"PM_Tank-TankShapeWidth",
				"PM_Tank-TankShapeLength",
				"PM_Tank-TopShapeHeight",
				"PM_Tank-BottomShapeHeight",
				"PM_Tank-EndShapeLength",
				"AoutCtrl-LowerRangeValue",
				"AoutCtrl-UpperRangeValue",
				"PM_RangeInfo-LevelAtLRV",
				"PM_RangeInfo-LevelAtURV",
				"PM_RangeInfo-UllageAtLRV",
				"PM_RangeInfo-UllageAtURV",
				"AoutCtrl-PVAssignment",
				"CM_VarMap-V1",
				"CM_VarMap-V2",
				"CM_VarMap-V3",
				"CM_DvValues-Current_Value",
				"CM_DvValues-Current_Status",
				"CM_DvValues-Level_Value",
				"CM_DvValues-Level_Status",
				"CM_DvValues-Ullage_Value",
				"CM_DvValues-Ullage_Status",
				"CM_DvValues-LevelRate_Value",
				"CM_DvValues-LevelRate_Status",
				"CM_DvValues-SignalStrength_Value",
				"CM_DvValues-SignalStrength_Status",
				"CM_DvValues-Volume_Value",
				"CM_DvValues-Volume_Status",
				"PM_Volume-VolCalcMethod",
				"CM_DvValues-SignalQuality_Value",
				"CM_DvValues-SignalQuality_Status",
				"CM_DvValues-ScaledVariable_Value",
				"CM_DvValues-ScaledVariable_Status",
				"CM_Display-ScaledVarUnit",
				"PM_ScaledVar-CalcMethod",
				"CM_DvValues-PvPercOfRange_Value",
				"CM_DvValues-PvPercOfRange_Status",
				"CM_DvValues-AuxPercOfRange_Value",
				"CM_DvValues-AuxPercOfRange_Status",
				"PM_MeasVars-POR_SourceDV",
				"CM_DvValues-UserDefVariable_Value",
				"CM_DvValues-UserDefVariable_Status",
				"CM_Display-UserVarUnit",
				"CM_Display-UserVarName",
				"CM_DvValues-ElecTemperature_Value",
				"CM_DvValues-ElecTemperature_Status",
				"PM_LevelMeasInfo-SurfaceSNR",
				"CM_HART-Tag",
				"CM_HART-LongTag",
				"DeviceInfo-SwFuncActive",
				"DeviceInfo-ApplSWVerNum",
				"Status-WriteProtectStatus",
				"CM_Factory-FinalAssemblySerialNo_0",
				"CM_Factory-ModelCode_0",
				"AlertBitTree-AlertSummary",
				"DeviceInfo-DeviceHWConfig",
				"CM_BLE-ble_radio_status",
				"CM_BLEComInfo-ble_connection_status",
				"PM_SystemInfo-OperationTime",
				"CM_MeasCtrl-ShortTermWriteInterval",
				"CM_MeasCtrl-LongTermWriteIntervalFactor",
			};

			// Options and the name list go together to one view model. The list is built again on
			// each navigation to this key.
			return new ConfigStartupReadCriticalParametersViewModel(UipTools, RootPage, options, parameterList);
		}

		private IPage CreateStartupDeviceHistoryDatabase()
		{
			// NavigateAfter here is a two-part path joined by a single backslash, the C# escape in
			// the literal. GetPage does not split paths, so the resolution of this value is left
			// to the code that follows NavigateAfter.
			var options = new StartupInitInfo
			{
				IsLast = true,
				NavigateAfter = "Overview\\PrimaryVariables"
			};
			// The first number passed to DeviceInformation equals the ManufacturerId given to the
			// startup device check. The builder also receives the tag, serial, model code,
			// software version and operation time parameters.
			return new ConfigStartupHistoryDatabaseEagleViewModelBuilder(UipTools, RootPage, options)
				.Tag("CM_HART-Tag")
				.DeviceModel("CM_Factory-FinalAssemblySerialNo_0", "CM_Factory-ModelCode_0")
				.DeviceRevision("DeviceInfo-ApplSWVerNum")
				.OperationTime("PM_SystemInfo-OperationTime")
				.DeviceInformation(38, 9875)
				.Build();
		}

		/// <summary>
		/// Creates three parallel arrays of 10 parameter names each, kept aligned by index, for the
		/// suppressed echo table.
		/// </summary>
		private EchoCurveSuppressedEchoesViewModel CreateEchoCurveSuppressedEchoesViewModel()
		{
			var widthMask = new string[10];
			var distanceMask = new string[10];
			var suppressedEchoesMask = new string[10];

			// Width and distance names use the index as their suffix (0 to 9), while suppressed
			// echo names use the index plus one (1 to 10). For example, i = 0 gives
			// "PM_Disturb-Disturb.Width_0", "PM_Disturb-Disturb.Dist_0" and
			// "PM_RegEchoInfo-SuppressedEcho_1", and i = 9 gives suffixes 9, 9 and 10.
			for (int i = 0; i < 10; i++)
			{
				widthMask[i] = String.Format("PM_Disturb-Disturb.Width_{0}", i);
				distanceMask[i] = String.Format("PM_Disturb-Disturb.Dist_{0}", i);
				suppressedEchoesMask[i] = String.Format("PM_RegEchoInfo-SuppressedEcho_{0}", (i + 1));
			}

			// The arrays are passed distance first, then width, then suppressed, which differs
			// from the order in which they were declared.
			return new EchoCurveSuppressedEchoesViewModelBuilder(UipTools, RootPage)
				.SetSuppressedEchoesTableStatusParameter("SuppressedEchoesTableStatusLocal")
				.SetSuppressedEchoes(distanceMask, widthMask, suppressedEchoesMask)
				.Build();
		}

		/// <summary>
		/// Returns a new device info object on every call, with its own unit handler. It is shared
		/// only by the three SMV pages that call it, each time they are built.
		/// </summary>
		private SmvDeviceInfo GetSmvInfo()
		{
			// Tags lists both the short and long HART tag parameters. ProfessionalOptionName is
			// the same option string used by the SmartMeterVerification builder.
			return new SmvDeviceInfo
			{
				DeviceName = "STR_Pelvato3408LevelTransmitter",
				Tags = new List<string>
				{
					"CM_HART-Tag",
					"CM_HART-LongTag",
				},
				SerialNumber = "CM_Factory-FinalAssemblySerialNo_0",
				ModelCode = "CM_Factory-ModelCode_0",
				ProfessionalOptionName = "IsOptionSmartMeterVerificationProfessionalEnabled",
				UnitHandler = DynamicUnitParameterProvider.CreateDynamicUnitHandler(((Solmera.Dalnoren.Framework.UipTools)UipTools).Device)
			};
		}

		/// <summary>
		/// Last startup step shown here. IsLast is true, and NavigateAfter points to the status bar
		/// key.
		/// </summary>
		private IPage CreateStartupDeviceSpecific()
		{
			var options = new StartupInitInfo
			{
				IsLast = true,
				NavigateAfter = "StartupStatusBar"
			};
			return new ConfigStartupDeviceSpecificViewModel(UipTools, RootPage, options);
		}
	}
}
