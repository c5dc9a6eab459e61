/*
 * Maps navigation path strings to factories that build page view models, and resolves a path to a
 * page and to a breadcrumb element. The constructor fills one dictionary with a factory per path
 * and builds no page itself, so UipTools, RootPage and GetSmvInfo are read or called only when
 * GetPage runs a factory. GetPage falls back to an EmptyViewModel for unknown paths and keeps the
 * current page when the new one has the same Name. GetPathElement calls GetPage and then picks a
 * label reference. The alert masks, the status map and one alert-information provider are created
 * once and shared by every factory that uses them, while private helpers build the startup chain
 * and the pages that need longer setup.
 */
using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.GARTAREX.Pages;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.UI.Pages.Settings;
using Solmera.Dalnoren.UI.References.Units;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    public partial class UipNavigation : NavigationBase
    {
        /// <summary>
        /// Keyed by path with the default string comparer, which is ordinal and case-sensitive, so
        /// "Alerts" and "alerts" are different paths. Each value is a factory, not a page: every
        /// lookup in GetPage runs it again and builds a fresh instance.
        /// </summary>
        private readonly Dictionary<string, Func<IPage>> pageMap;
        /// <summary>
        /// A single instance made with the navigation object and handed to the EchoCurve,
        /// DiagActiveAlerts and DiagEchoCurve factories, so those pages share it for the
        /// navigation's whole life. Other providers are created inside each factory call instead.
        /// </summary>
        private readonly IAlertInformationProvider alertInformationProvider;

        /// <summary>
        /// Only registers factories. Dictionary.Add throws ArgumentException on a repeated key, so
        /// registering a path twice fails when the navigation is constructed, not when the path is
        /// first visited.
        /// </summary>
        public UipNavigation()
        {
            this.pageMap = new Dictionary<string, Func<IPage>>();
            this.alertInformationProvider = new AlertInformationProvider();

            {
                // The startup pages are chained through the NavigateAfter strings set in their
                // helpers. StartupRefreshSettings leads to StartupDeviceCheck, then to
                // StartupReadCriticalParameters, then to StartupStatusBar.
                // StartupDeviceHistoryDatabase leads to StartupDeviceSpecific, which ends at
                // Overview\PrimaryVariables. Renaming a key here means the matching NavigateAfter
                // string must change as well.
                this.pageMap.Add("StartupRefreshSettings", () => this.CreateStartupRefreshSettingsPage());
                this.pageMap.Add("StartupDeviceCheck", () => this.CreateStartupDeviceCheckPage());
                this.pageMap.Add("StartupReadCriticalParameters", () => this.CreateStartupReadCriticalParameters());

                this.pageMap.Add("StartupStatusBar", () => this.CreateStartupStatusBar());
                this.pageMap.Add("StartupDeviceHistoryDatabase", () => this.CreateStartupDeviceHistoryDatabase());
                this.pageMap.Add("StartupDeviceSpecific", () => this.CreateStartupDeviceSpecific());
                // These two pages take only the shared tools and root page; they get no parameter
                // names from this class.
                this.pageMap.Add("Settings", () => new SettingsViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("Container", () => new ButtonsContainerViewModel(this.UipTools, this.RootPage));
                // Four masks keyed 1 to 4 whose set bits do not overlap. The same dictionary
                // object is passed to PrimaryVariables, AllVariables, ProofTest,
                // PtConfigureSmartEcho, DiagOverview and DiagEchoCurve. Because the lambdas
                // capture this local, it lives as long as the factories do, even though it is
                // declared inside the constructor block.
                Dictionary<int, uint> alertMap = new Dictionary<int, uint>()
                {
                    { 1, 0x46078000 },
                    { 2, 0x4000 },
                    { 3, 0xB0000000 },
                    { 4, 0x12D7 },
                };

                // Equals the bitwise OR of the four alertMap values: 0x46078000 | 0x4000 |
                // 0xB0000000 | 0x12D7 = 0xF607D2D7. It is always passed next to alertMap, so
                // changing a map value without recomputing this constant the same way leaves the
                // two disagreeing.
                uint alertsCountMask = 0xF607D2D7;
                // Maps two ParameterStatusState values to one status bit each. It is given to
                // PrimaryVariables, AllVariables and DiagOverview through SetStatusMask. The
                // 0x10000000 bit used for Unavailable is also the second value passed to
                // SetSimulationBitValues on the SmartEchoLevelTest page.
                Dictionary<ParameterStatusState, uint> statusMap = new Dictionary<ParameterStatusState, uint>()
                {
                    { ParameterStatusState.Unavailable, 0x10000000 },
                    { ParameterStatusState.Good, 0x10 }
                };

                // Each resolve creates a new builder, calls every Set method with parameter names
                // or provider objects, and ends with Build, which yields the page. A new
                // DeviceControlInformationProvider and a new LabelPercentAuxiliaryConverter are
                // made per build. The chain matches AllVariables below apart from the type
                // argument and the extra constructor argument, so a parameter added here must be
                // added there for the two pages to stay alike.
                this.pageMap.Add("PrimaryVariables", () => new VariablesHartViewModelBuilder<PrimaryVariablesHartViewModel>(this.UipTools, this.RootPage)
                    .SetAlertParameters(alertMap, alertsCountMask, "AlertBitTree-AlertSummary")
                    .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                    .SetAuxiliaryParameters("PM_MeasVars-POR_SourceDV", "CM_DvValues-AuxPercOfRange_Value", "CM_DvValues-AuxPercOfRange_Status")
                    .SetAuxiliaryPercentConverter(new GARTAREX.Converters.LabelPercentAuxiliaryConverter())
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
                    .SetVariableMappingParameters("AoutCtrl-PVAssignment", new R5408HartVariableMappingProvider())
                    .SetVariablesParameters("CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3")
                    .SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
                    .SetUllageRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
                    .SetAnalogOutputParameters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status")
                    .Build());
                // Same chain as PrimaryVariables, built for AllVariablesHartViewModel with the
                // extra "AllVariables" string passed to the builder constructor.
                this.pageMap.Add("AllVariables", () => new VariablesHartViewModelBuilder<AllVariablesHartViewModel>(this.UipTools, this.RootPage, "AllVariables")
                    .SetAlertParameters(alertMap, alertsCountMask, "AlertBitTree-AlertSummary")
                    .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                    .SetAuxiliaryParameters("PM_MeasVars-POR_SourceDV", "CM_DvValues-AuxPercOfRange_Value", "CM_DvValues-AuxPercOfRange_Status")
                    .SetAuxiliaryPercentConverter(new GARTAREX.Converters.LabelPercentAuxiliaryConverter())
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
                    .SetVariableMappingParameters("AoutCtrl-PVAssignment", new R5408HartVariableMappingProvider())
                    .SetVariablesParameters("CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3")
                    .SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
                    .SetUllageRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
                    .SetAnalogOutputParameters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status")
                    .Build());
                this.pageMap.Add("DeviceInformation", () => new DeviceInformationViewModel(this.UipTools, this.RootPage));
                // Names the BoardInfo parameters the revisions page reads: application and boot
                // versions for the McuC and McuP entries, and only an application version for
                // McuA.
                this.pageMap.Add("MoreSoftwareRevisions", () => new MoreSoftwareRevisionsHartViewModelBuilder(this.UipTools, this.RootPage)
                    .TransmitterApplicationRevision("BoardInfo-McuC_FirmwareVersion")
                    .TransmitterBootRevision("BoardInfo-McuC_BootVersion")
                    .SensorModuleApplicationRevision("BoardInfo-McuP_FirmwareVersion")
                    .SensorModuleBootRevision("BoardInfo-McuP_BootVersion")
                    .AnalogOutputApplicationRevision("BoardInfo-McuA_FirmwareVersion")
                    .Build());
                this.pageMap.Add("GuidedSetup", () => new GuidedSetupViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("VerifyLevel", () => new VerifyLevelViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("DeviceSetup", () => new DeviceSetupViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("LevelSetup", () => new LevelSetupViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("ExpertOptions", () => new ExpertOptionsViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("AlertSetup", () => new AlertSetupViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("Alerts", () => new AlertsViewModel(this.UipTools, this.RootPage));
                // Besides the root page, AlertDetails receives a delegate that takes a page and
                // builds an AlertsViewModel with that page in place of RootPage. The Alerts page
                // it yields is therefore tied to whatever page is supplied when the delegate is
                // called, not to the one current when this factory ran.
                this.pageMap.Add("AlertDetails", () => new AlertDetailsViewModel(this.UipTools, this.RootPage, page => new AlertsViewModel(this.UipTools, page)));
                // Uses the shared alertInformationProvider field, whereas the
                // DeviceControlInformationProvider is created fresh on each build.
                this.pageMap.Add("EchoCurve", () => new EchoCurveEagleViewModelBuilder(this.UipTools, this.RootPage)
                    .AlertInformation(this.alertInformationProvider)
                    .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                    .Build());
                // The same options builder also serves DiagCurveOptions below with a different
                // option set. Here Range mixes three range and default-flag names with the three
                // tank reference and offset parameters.
                this.pageMap.Add("EchoCurveOptions", () => new EchoCurveOptionsViewModelBuilder(this.UipTools, this.RootPage)
                    .Range("DistanceRangeFrom", "DistanceRangeTo", "UseDefaultDistanceRange", "PM_Tank-ReferenceHeight", "PM_Tank-ReferenceOffset", "PM_Tank-BottomOffset")
                    .FalseEchoSuppression()
                    .TimelineResolution("EchoCurveTimelineResolution")
                    .Build());
                this.pageMap.Add("EchoCurveExport", () => new EchoCurveEagleExportViewModelBuilder(this.UipTools, this.RootPage)
                    .Tag("CM_HART-Tag")
                    .SerialNumber("CM_Factory-FinalAssemblySerialNo_0")
                    .Build());
                // Registers a method group rather than a lambda. It converts to Func<IPage>
                // because its return type converts to IPage by reference, and it is still invoked
                // anew on every lookup.
                this.pageMap.Add("EchoCurveSuppressedEchoes", this.CreateEchoCurveSuppressedEchoesViewModel);
                // The professional-option name is the same string that GetSmvInfo sets as
                // ProfessionalOptionName. The three CM_SMVLastRun names are also the list given to
                // ScheduleSmartMeterVerification.
                this.pageMap.Add("SmartMeterVerification", () => new SmartMeterVerificationViewModelBuilder(this.UipTools, this.RootPage)
                    .SetSchedulerStatus("CM_SMVLastRun-SchedulerStatus")
                    .SetRecurrenceTime("CM_SMVLastRun-dwRecurrenceTime")
                    .SetTimeUntilNextRun("CM_SMVLastRun-dwTimeToNextAutoRun")
                    .SetProfessionalOption("IsOptionSmartMeterVerificationProfessionalEnabled")
                    .Build());
                // Receives the raw alertMap and alertsCountMask directly through its constructor
                // rather than through a builder.
                this.pageMap.Add("ProofTest", () => new ProofTestAndVerificationViewModel(this.UipTools, this.RootPage, alertMap, alertsCountMask));
                this.pageMap.Add("Maintenance", () => new MaintenanceViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("ConfigurationReport", () => new ConfigurationReportViewModelBuilder(this.UipTools, this.RootPage)
                    .SetTagReportParameters("CM_HART-Tag", new ConfigurationReportCreator(this.UipTools, this.RootPage))
                    .SetVersionParameters("CM_Factory-FinalAssemblySerialNo_0", "DeviceInfo-ApplSWVerNum")
                    .SetHartPollingAddressParameter("CM_DefaultProtected-HartPollAddress")
                    .Build());
                this.pageMap.Add("Simulate", () => new SimulateViewModel(this.UipTools, this.RootPage));
                // The seven Proof Test keys contain spaces and parentheses, so a path must match
                // them exactly. Each factory builds its own mapping provider with
                // SupportedTransmitterModels.GWR, whereas the other pages use the parameterless
                // R5408HartVariableMappingProvider constructor. Registering G before E has no
                // effect on lookup.
                this.pageMap.Add("Proof Test (A)", () => new PtFeatureAViewModel(this.UipTools, this.RootPage, new R5408HartVariableMappingProvider(SupportedTransmitterModels.GWR)));
                this.pageMap.Add("Proof Test (B)", () => new PtFeatureBViewModel(this.UipTools, this.RootPage, new R5408HartVariableMappingProvider(SupportedTransmitterModels.GWR)));
                this.pageMap.Add("Proof Test (C)", () => new PtFeatureCViewModel(this.UipTools, this.RootPage, new R5408HartVariableMappingProvider(SupportedTransmitterModels.GWR)));
                this.pageMap.Add("Proof Test (D)", () => new PtFeatureDViewModel(this.UipTools, this.RootPage, new R5408HartVariableMappingProvider(SupportedTransmitterModels.GWR)));
                this.pageMap.Add("Proof Test (G)", () => new PtFeatureGViewModel(this.UipTools, this.RootPage, new R5408HartVariableMappingProvider(SupportedTransmitterModels.GWR)));
                this.pageMap.Add("Proof Test (E)", () => new PtFeatureEViewModel(this.UipTools, this.RootPage, new R5408HartVariableMappingProvider(SupportedTransmitterModels.GWR)));
                this.pageMap.Add("Proof Test (F)", () => new PtFeatureFViewModel(this.UipTools, this.RootPage, new R5408HartVariableMappingProvider(SupportedTransmitterModels.GWR)));
                // GetSmvInfo runs when this factory runs, so each PtSaveReport page gets its own
                // SmvDeviceInfo and its own unit handler.
                this.pageMap.Add("PtSaveReport", () => new ProofTestSaveReportViewModelBuilder(this.UipTools, this.RootPage, this.GetSmvInfo())
                    .SetContactParameters("PerformedByName", "PTWContactInformation", "ApprovedByName", "PTWLocation")
                    .SetNotes("PTWNotes")
                    .Build());

                // Differs from ConfigureSmartEcho below in two ways. SmartEchoLevel takes three
                // names, starting with a local value, instead of one, and this chain also adds
                // AlertInformation with the shared alertMap, mask and summary parameter.
                this.pageMap.Add("PtConfigureSmartEcho", () => new PtConfigureSmartEchoViewModelBuilder(this.UipTools, this.RootPage)
                    .ReferencePositionAndOffset("PM_Tank-ReferenceHeight", "PM_Tank-ReferenceOffset", "PM_Tank-BottomOffset")
                    .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                    .MountingType("PM_Tank-MountingType")
                    .ProductType("PM_Tank-ProductType")
                    .TankShape("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankBottomShape", "PM_Tank-TankEndShape")
                    .TankDimentions("PM_Tank-TankShapeHeight", "PM_Tank-TankShapeWidth", "PM_Tank-TankShapeLength")
                    .TankShapeDimentions("PM_Tank-TopShapeHeight", "PM_Tank-BottomShapeHeight", "PM_Tank-EndShapeLength")
                    .RangeInfo("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV", "PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
                    .VariableAssignment("AoutCtrl-PVAssignment")
                    .SmartEchoLevel("SmartEchoLevelLocal", "PM_Sip-HLA_RR_Level", "PM_HLA_Info-ReflLevel")
                    .AlertInformation(alertMap, alertsCountMask, "AlertBitTree-AlertSummary")
                    .Build());

                // The type name is written in full so that it resolves to
                // Solmera.Dalnoren.UI.Pages, since both that namespace and GARTAREX.Pages are
                // imported. Both write-protection pages read the same status parameter.
                this.pageMap.Add("WriteProtectionEnable", () => new Solmera.Dalnoren.UI.Pages.WriteProtectionEnableViewModel(this.UipTools, this.RootPage, "Status-WriteProtectStatus"));
                this.pageMap.Add("WriteProtectionDisable", () => new Solmera.Dalnoren.UI.Pages.WriteProtectionDisableViewModel(this.UipTools, this.RootPage, "Status-WriteProtectStatus"));
                // Each entry pairs a name and a number with a value/status parameter pair. The
                // numbers are out of list order and skip 7 and 8. The numbers shared with the
                // SmartEchoLevelTest status map (Level 0, Distance 1, Volume 4, ScaledVariable 6,
                // UserDefinedVariable 9) agree with it, and LevelVerification's
                // distanceAssignmentConstant of 1 matches the Distance entry here.
                this.pageMap.Add(
                    "SimulateVariable", 
                    () => new SimulateVariableViewModel(
                        this.UipTools,
                        this.RootPage,
                        new List<VariableMappingInfo>
                        {
                            new VariableMappingInfo("Level", 0, "CM_DvValues-Level_Value", "CM_DvValues-Level_Status"),
                            new VariableMappingInfo("Distance", 1, "CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status"),
                            new VariableMappingInfo("Volume", 4, "CM_DvValues-Volume_Value", "CM_DvValues-Volume_Status"),
                            new VariableMappingInfo("ScaledVariable", 6, "CM_DvValues-ScaledVariable_Value", "CM_DvValues-ScaledVariable_Status"),
                            new VariableMappingInfo("SignalQuality", 5, "CM_DvValues-SignalQuality_Value", "CM_DvValues-SignalQuality_Status"),
                            new VariableMappingInfo("LevelRate", 2, "CM_DvValues-LevelRate_Value", "CM_DvValues-LevelRate_Status"),
                            new VariableMappingInfo("SignalStrength", 3, "CM_DvValues-SignalStrength_Value", "CM_DvValues-SignalStrength_Status"),
                            new VariableMappingInfo("UserDefinedVariable", 9, "CM_DvValues-UserDefVariable_Value", "CM_DvValues-UserDefVariable_Status")
                        }));

                this.pageMap.Add("UpgradeDevice", () => this.CreateUpgradeDevicePage());
                // The mode page binds to the device's operational-mode parameter, while SisOptions
                // gets the plain "OperationalMode" name.
                this.pageMap.Add("OperationalMode", () => new OperationalModeViewModelBuilder(this.UipTools, this.RootPage)
                    .OperationalMode("PM_SystemInfo-OperationalMode")
                    .SisOptions("OperationalMode")
                    .Build());
                // Enable and disable use identical chains, so the two pages read the same mode,
                // write-protect, scratch-message and SIS timestamp/counter parameters.
                this.pageMap.Add("SafetyModeEnable", () => new SafetyModeEnableViewModelBuilder(this.UipTools, this.RootPage)
                    .DeviceStatus("PM_SystemInfo-OperationalMode", "Status-WriteProtectStatus")
                    .SisMessage("CM_HostData-Scratch_0")
                    .SisStatus("PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter")
                    .Build());
                this.pageMap.Add("SafetyModeDisable", () => new SafetyModeDisableViewModelBuilder(this.UipTools, this.RootPage)
                    .DeviceStatus("PM_SystemInfo-OperationalMode", "Status-WriteProtectStatus")
                    .SisMessage("CM_HostData-Scratch_0")
                    .SisStatus("PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter")
                    .Build());
                // LoopTest and CalibrateAnalogOut get the same three analog-output names.
                this.pageMap.Add("LoopTest", () => new LoopTestViewModelBuilder(this.UipTools, this.RootPage)
                    .AnalogOutputInformation("CM_DvValues-Current_Value", "CM_DvValues-Current_Status", "AoutInfo-AoutStatus")
                    .Build());
                this.pageMap.Add("CalibrateAnalogOut", () => new CalibrateAnalogOutViewModelBuilder(this.UipTools, this.RootPage)
                    .AnalogOutputInformation("CM_DvValues-Current_Value", "CM_DvValues-Current_Status", "AoutInfo-AoutStatus")
                    .Build());
                // Same tank and range setup as PtConfigureSmartEcho, but SmartEchoLevel gets only
                // the device level parameter, and no alert information is set.
                this.pageMap.Add("ConfigureSmartEcho", () => new ConfigureSmartEchoViewModelBuilder(this.UipTools, this.RootPage)
                    .ReferencePositionAndOffset("PM_Tank-ReferenceHeight", "PM_Tank-ReferenceOffset", "PM_Tank-BottomOffset")
                    .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                    .MountingType("PM_Tank-MountingType")
                    .ProductType("PM_Tank-ProductType")
                    .TankShape("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankBottomShape", "PM_Tank-TankEndShape")
                    .TankDimentions("PM_Tank-TankShapeHeight", "PM_Tank-TankShapeWidth", "PM_Tank-TankShapeLength")
                    .TankShapeDimentions("PM_Tank-TopShapeHeight", "PM_Tank-BottomShapeHeight", "PM_Tank-EndShapeLength")
                    .RangeInfo("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV", "PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
                    .VariableAssignment("AoutCtrl-PVAssignment")
                    .SmartEchoLevel("PM_Sip-HLA_RR_Level")
                    .Build());
                // SetVariableAssignmentParameters takes the PV assignment first, then V1 to V3.
                // The named distanceAssignmentConstant of 1 matches the Distance code in the
                // SimulateVariable list and the Ullage key in SmartEchoLevelTest's status map.
                this.pageMap.Add("LevelVerification", () => new LevelVerificationViewModelBuilder(this.UipTools, this.RootPage)
                    .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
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
                    .SetVariableAssignmentParameters(new string[] { "AoutCtrl-PVAssignment", "CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3" }, new R5408HartVariableMappingProvider(), distanceAssignmentConstant: 1)
                    .SetVolumeParameters("CM_DvValues-Volume_Value", "CM_DvValues-Volume_Status")
                    .Build());
                // Several calls here take numbers rather than names. SetEchoStatuses (0x100,
                // 0x200, 0x2000) and SetTooStatuses (0x400, 0x800, 0x1000) give six distinct
                // single bits. SetLevelParameters gets the reflected-level parameter ahead of the
                // usual value/status pair. The mapping dictionary is keyed by uint codes that
                // agree with the numbers in the SimulateVariable list.
                this.pageMap.Add("SmartEchoLevelTest", () => new SmartEchoLevelTestViewModelBuilder(this.UipTools, this.RootPage)
                    .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                    .SetAuxParameters("CM_DvValues-AuxPercOfRange_Value", "CM_DvValues-AuxPercOfRange_Status")
                    .SetBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
                    .SetCurrentParameters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status")
                    .SetDistanceParameters("CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status")
                    .SetDistanceRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
                    .SetHeightParameters("PM_Tank-ReferenceHeight", "PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight")
                    .SetLevelParameters("PM_HLA_Info-ReflLevel", "CM_DvValues-Level_Value", "CM_DvValues-Level_Status")
                    .SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
                    .SetLevelRateParameters("CM_DvValues-LevelRate_Value", "CM_DvValues-LevelRate_Status")
                    .SetEchoStatuses(0x100, 0x200, 0x2000)
                    .SetHlaActiveStatuses(0, 4, 3)
                    .SetHlaInfoParameters("PM_HLA_Info-State", "PM_HLA_Info-Status")
                    .SetHlaStartStopStates(1, 5)
                    .SetPvPercentOfRangeParameters("CM_DvValues-PvPercOfRange_Value", "CM_DvValues-PvPercOfRange_Status")
                    .SetScaledVariableParameters("CM_Display-ScaledVarName", "CM_DvValues-ScaledVariable_Value", "CM_DvValues-ScaledVariable_Status")
                    .SetShapeAndWidthParameters("PM_Tank-TankShape", "PM_Tank-TankShapeWidth")
                    .SetSignalQualityParameters("CM_DvValues-SignalQuality_Value", "CM_DvValues-SignalQuality_Status")
                    .SetSignalStrengthParameters("CM_DvValues-SignalStrength_Value", "CM_DvValues-SignalStrength_Status")
                    .SetTemperatureParameters("CM_DvValues-ElecTemperature_Value", "CM_DvValues-ElecTemperature_Status")
                    .SetTopEndParameters("PM_Tank-TankTopShape", "PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
                    .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
                    .SetMappingParameters(
                        new R5408HartVariableMappingProvider(),
                        new Dictionary<uint, string>
                        {
                            { 0, "CM_DvValues-Level_Status" },
                            { 1, "CM_DvValues-Ullage_Status" },
                            { 4, "CM_DvValues-Volume_Status" },
                            { 6, "CM_DvValues-ScaledVariable_Status" },
                            { 9, "CM_DvValues-UserDefVariable_Status" }
                        },
                        new string[]
                        {
                            "AoutCtrl-PVAssignment",
                            "CM_VarMap-V1",
                            "CM_VarMap-V2",
                            "CM_VarMap-V3"
                        })
                    .SetSimulationBitValues(0x20000000, 0x10000000)
                    .SetTooStatuses(0x400, 0x800, 0x1000)
                    .SetUserVariableParameters("CM_Display-UserVarName", "CM_DvValues-UserDefVariable_Value", "CM_DvValues-UserDefVariable_Status")
                    .SetVolumeParameters("CM_DvValues-Volume_Value", "CM_DvValues-Volume_Status")
                    .Build());
                // Shares the SMV device description with the other verification pages, but each
                // call to GetSmvInfo makes a new one.
                this.pageMap.Add("PerformSmartMeterVerification", () => new Solmera.Dalnoren.UI.Pages.PerformSmartMeterVerificationViewModel(this.UipTools, this.RootPage, this.GetSmvInfo()));
                // These three names are the same ones the SmartMeterVerification builder binds
                // individually.
                this.pageMap.Add(
                    "ScheduleSmartMeterVerification",
                    () => new ScheduleSmartMeterVerificationViewModel(
                        this.UipTools,
                        this.RootPage,
                        new List<string>
                        {
                            "CM_SMVLastRun-SchedulerStatus",
                            "CM_SMVLastRun-dwRecurrenceTime",
                            "CM_SMVLastRun-dwTimeToNextAutoRun"
                        }));
                this.pageMap.Add("ViewLastSmartMeterVerification", () => new ViewLastSmartMeterVerificationViewModel(this.UipTools, this.RootPage, this.GetSmvInfo()));
                this.pageMap.Add("ViewHistorySmartMeterVerification", () => new ViewHistorySmartMeterVerificationViewModel(this.UipTools, this.RootPage, this.GetSmvInfo()));
                // Gets a unit handler directly instead of a full SmvDeviceInfo. Its contact names
                // differ from PtSaveReport's and have no approved-by entry.
                this.pageMap.Add(
                    "SmartMeterVerificationSaveReport",
                    () => new SmartMeterVerificationSaveReportViewModelBuilder(
                        this.UipTools,
                        this.RootPage,
                        DynamicUnitParameterProvider.CreateDynamicUnitHandler(this.UipTools.Device))
                        .SetContactParameters("ContactName", "ContactInformation", "Location")
                        .SetNotes("Notes")
                        .Build());
                this.pageMap.Add("DiagBackupStartupDeviceCheck", () => new DiagBackupStartupDeviceCheckViewModel(this.UipTools, this.RootPage));
                // Of the four diagnostic startup pages, only this one is given a parameter name,
                // the model code.
                this.pageMap.Add("DiagBackupStartupDeviceLoad", () => new DiagBackupStartupDeviceLoadViewModel(this.UipTools, this.RootPage, "CM_Factory-ModelCode_0"));
                this.pageMap.Add("DiagEchoCurveStartupDeviceCheck", () => new DiagEchoCurveStartupDeviceCheckViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("DiagEchoCurveStartupDeviceLoad", () => new DiagEchoCurveStartupDeviceLoadViewModel(this.UipTools, this.RootPage));
                // Argument order here differs from the variables builders: SetAlertParameters
                // takes the summary name first, SetTypeParameters puts product before mounting
                // type, and SetTankBottomParameters puts shape before offset. Chains copied
                // between builders need their arguments reordered to match.
                this.pageMap.Add("DiagOverview", () => new DiagOverviewViewModelHartBuilder(this.UipTools, this.RootPage)
                    .SetTagParameters("CM_HART-Tag", "CM_HART-LongTag")
                    .SetVariableMappingParameters("CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3")
                    .SetCurrentParameters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status")
                    .SetPercentOfRangeParameters("CM_DvValues-PvPercOfRange_Value", "CM_DvValues-PvPercOfRange_Status")
                    .SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
                    .SetDistanceRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
                    .SetStatusMask(statusMap)
                    .SetAlertParameters("AlertBitTree-AlertSummary", alertMap, alertsCountMask)
                    .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                    .SetAuxiliaryParameters("PM_MeasVars-POR_SourceDV", "CM_DvValues-AuxPercOfRange_Value", "CM_DvValues-AuxPercOfRange_Status")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                    .SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status")
                    .SetLevelRateParameters("CM_DvValues-LevelRate_Value", "CM_DvValues-LevelRate_Status")
                    .SetMappingParameters("AoutCtrl-PVAssignment", new R5408HartVariableMappingProvider())
                    .SetPercentAuxiliaryConverter(new GARTAREX.Converters.LabelPercentAuxiliaryConverter())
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
                // A new display mask handler and a new unit handler are created each time this
                // page is resolved.
                this.pageMap.Add("DiagAllParameters", () => new Solmera.Dalnoren.UI.Pages.DiagAllParametersViewModel(this.UipTools, this.RootPage, new R5408DisplayMaskHandler(), DynamicUnitParameterProvider.CreateDynamicUnitHandler(this.UipTools.Device)));
                // Shares the alertInformationProvider field with EchoCurve and DiagEchoCurve.
                this.pageMap.Add("DiagActiveAlerts", () => new DiagActiveAlertsEagleViewModelBuilder(this.UipTools, this.RootPage)
                    .AlertInformation(this.alertInformationProvider)
                    .AlertParameters("AlertBitTree-AlertSummary")
                    .Build());
                // The only page given both the shared provider and the alert map, mask and summary
                // parameter.
                this.pageMap.Add("DiagEchoCurve", () => new DiagEchoCurveEagleViewModelBuilder(this.UipTools, this.RootPage)
                    .AlertInformation(this.alertInformationProvider)
                    .SetAlertParameters(alertMap, alertsCountMask, "AlertBitTree-AlertSummary")
                    .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                    .Build());
                // Reuses the EchoCurveOptions builder with playback and extended-curve options
                // instead of range and suppression.
                this.pageMap.Add("DiagCurveOptions", () => new EchoCurveOptionsViewModelBuilder(this.UipTools, this.RootPage)
                    .TimelineResolution("EchoCurveTimelineResolution")
                    .PlaybackSpeed()
                    .ShowExtendedEchoCurve()
                    .Build());
            }
        }

        /// <summary>
        /// Builds the breadcrumb element for a path from the resolved page, a label reference and
        /// the back flag passed through unchanged.
        /// </summary>
        protected override PathElement GetPathElement(string path, bool isBackAvailable, IPage currentPage)
        {
            // The page is resolved before the switch even for the three section paths. Since none
            // of them is a map key, they get an EmptyViewModel unless the current page has the
            // same name.
            IPage page = this.GetPage(path, currentPage);
            string reference;

            // Example: "Overview" has no map entry, so it yields an EmptyViewModel labelled
            // "STR_Overview". "Alerts" yields an AlertsViewModel whose label comes from the page
            // itself.
            switch (path)
            {
                case "Overview":
                    reference = "STR_Overview";
                    break;
                case "Configure":
                    reference = "STR_Configure";
                    break;
                case "ServiceTools":
                    reference = "STR_ServiceTools";
                    break;
                default:
                    // Every other path takes its label from the page, so the page's Label must be
                    // set for any mapped or fallback page.
                    reference = page.Label.Reference;
                    break;
            }

            return new PathElement(page, reference, isBackAvailable);
        }

        /// <summary>
        /// Resolves a path to a page. It runs the registered factory, or falls back to an empty
        /// page, then decides whether to keep the page already shown.
        /// </summary>
        protected override IPage GetPage(string path, IPage currentPage)
        {
            IPage page;
            // The lookup uses the whole path string, so only paths equal to a key reach their
            // factory.
            if (this.pageMap.TryGetValue(path, out Func<IPage> resolvePage))
            {
                page = resolvePage();
            }
            else
            {
                // Unknown paths, including the section names used by GetPathElement, resolve to a
                // fresh empty page rather than throwing.
                page = new EmptyViewModel(this.UipTools, this.RootPage);
            }

            // Pages are compared by Name, not by reference. A null current page always takes the
            // new one.
            if (currentPage == null || page.Name != currentPage.Name)
            {
                return page;
            }

            // The new page was still built by its factory but is dropped, so the existing instance
            // and its state survive re-navigation to a page of the same name.
            return currentPage;
        }

        /// <summary>
        /// Bundles the option and serial-number parameter names and the model string reference for
        /// the upgrade page.
        /// </summary>
        private IPage CreateUpgradeDevicePage()
        {
            UpgradeDeviceInitInfo initInfo = new UpgradeDeviceInitInfo
            {
                DeviceOptionsParameter = "DeviceInfo-SwFuncActive",
                SerialNumberParameter = "CM_Factory-FinalAssemblySerialNo_0",
                Model = "STR_Pelvato5408"
            };
            return new Solmera.Dalnoren.UI.Pages.UpgradeDeviceViewModel(this.UipTools, this.RootPage, initInfo);
        }

        private IPage CreateStartupRefreshSettingsPage()
        {
            // IsLast is false here, and NavigateAfter moves on to the device check.
            StartupInitInfo initInfo = new StartupInitInfo { IsLast = false, NavigateAfter = "StartupDeviceCheck" };
            return new StartupRefreshSettingsViewModel(this.UipTools, this.RootPage, initInfo);
        }

        private IPage CreateStartupDeviceCheckPage()
        {
            // Carries the protocol, identifier values and version parameter names the device check
            // page receives. The manufacturer and device-type values also appear, combined, in
            // CreateStartupDeviceHistoryDatabase.
            ConfigStartupDeviceCheckInitInfo initInfo = new ConfigStartupDeviceCheckInitInfo
            {
                IsLast = false,
                NavigateAfter = "StartupReadCriticalParameters",
                Protocol = ProtocolType.Hart,
                ManufacturerId = 0x0026,
                DeviceType = 0x007A,
                DeviceRevision = 0x01,
                DefaultIniVersion = Constants.DefaultIniVersion,
                GswVersionParameter = "DeviceInfo-ApplSWVerNum",
                MinimumRequiredGswVersionParameter = "DeviceInfo-ReqInfoFileVerNum",
                RangeUnitParameters = new List<string>
                {
                    "PM_MeasVars-UDA_High_Deadband",
                    "PM_MeasVars-UDA_Low_Deadband"
                }
            };
            // A new init-info object is built for every resolve of this path.
            return new ConfigStartupDeviceCheckViewModel(this.UipTools, this.RootPage, initInfo);
        }

        private IPage CreateStartupReadCriticalParameters()
        {
            // Marked IsLast, like CreateStartupDeviceSpecific, and continues to StartupStatusBar.
            StartupInitInfo initInfo = new StartupInitInfo { IsLast = true, NavigateAfter = "StartupStatusBar" };
            // Names passed as one list to the read page. Most are the same tank, range, assignment
            // and DvValues names bound by the page factories in the constructor, so a parameter
            // newly bound there may also belong here.
            List<string> parameters = new List<string>
            {
                // Units
                "LengthUnit_m",
                "VolumeUnit_m3",
                "VelocityUnit_m/s",
                "TemperatureUnit_C",
                "CM_Unit-LengthUnit",
                "CM_Unit-VolumeUnit",
                "CM_Unit-VelocityUnit",
                "CM_Unit-TemperatureUnit",

                // General
                "PM_Tank-ReferenceHeight",
                "PM_Tank-ReferenceOffset",
                "PM_Tank-BottomOffset",
                "PM_Tank-PipeDiameter",
                "PM_Tank-AntennaType",
                "PM_Tank-MountingType",
                "PM_Tank-ProductType",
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

                // Variable Assignment
                "AoutCtrl-PVAssignment",
                "CM_VarMap-V1",
                "CM_VarMap-V2",
                "CM_VarMap-V3",

                // Variables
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
                "CM_HART-HartVersion",
                "AlertBitTree-AlertSummary",
                "PM_SystemInfo-OperationTime",
                "CM_MeasCtrl-ShortTermWriteInterval",
                "CM_MeasCtrl-LongTermWriteIntervalFactor"
            };
            return new ConfigStartupReadCriticalParametersViewModel(this.UipTools, this.RootPage, initInfo, parameters);
        }

        /// <summary>
        /// Builds the suppressed-echoes page from three parallel ten-slot name lists.
        /// </summary>
        private EchoCurveSuppressedEchoesViewModel CreateEchoCurveSuppressedEchoesViewModel()
        {
            // Fixed-size arrays behind IList, so their length stays at ten.
            IList<string> widthsParameters = new string[10];
            IList<string> distancesParameters = new string[10];
            IList<string> statusParameters = new string[10];
            // Width and distance names use the index from 0 to 9, while status names use 1 to 10.
            // For example, i = 0 gives Width_0, Dist_0 and SuppressedEcho_1.
            for (int i = 0; i < 10; i++)
            {
                widthsParameters[i] = $"PM_Disturb-Disturb.Width_{i}";
                distancesParameters[i] = $"PM_Disturb-Disturb.Dist_{i}";
                statusParameters[i] = $"PM_RegEchoInfo-SuppressedEcho_{i + 1}";
            }

            // The three lists are passed in distance, width, status order, which differs from the
            // order they are filled in.
            return new EchoCurveSuppressedEchoesViewModelBuilder(this.UipTools, this.RootPage)
                .SetSuppressedEchoesTableStatusParameter("SuppressedEchoesTableStatusLocal")
                .SetSuppressedEchoes(distancesParameters, widthsParameters, statusParameters)
                .Build();
        }

        private IPage CreateStartupDeviceHistoryDatabase()
        {
            StartupInitInfo initInfo = new StartupInitInfo { IsLast = false, NavigateAfter = "StartupDeviceSpecific" };
            // DeviceInformation's second value is (0x0026 << 8) | 0x007A = 0x267A, the
            // manufacturer and device-type values from the device check combined. DeviceModel
            // pairs the serial-number parameter with the model code.
            return new ConfigStartupHistoryDatabaseEagleViewModelBuilder(this.UipTools, this.RootPage, initInfo)
                .Tag("CM_HART-Tag")
                .DeviceModel("CM_Factory-FinalAssemblySerialNo_0", "CM_Factory-ModelCode_0")
                .DeviceRevision("DeviceInfo-ApplSWVerNum")
                .OperationTime("PM_SystemInfo-OperationTime")
                .DeviceInformation(0x0026, 0x267A)
                .Build();
        }

        /// <summary>
        /// Returns a new description on each call, including a new unit handler from the device in
        /// UipTools, so callers never share one instance.
        /// </summary>
        private SmvDeviceInfo GetSmvInfo()
        {
            // Most fields are parameter or string-reference names. Only UnitHandler is an object.
            return new SmvDeviceInfo
            {
                DeviceName = "STR_Pelvato5408LevelTransmitter",
                Tags = new List<string> { "CM_HART-Tag", "CM_HART-LongTag" },
                SerialNumber = "CM_Factory-FinalAssemblySerialNo_0",
                ModelCode = "CM_Factory-ModelCode_0",
                ProfessionalOptionName = "IsOptionSmartMeterVerificationProfessionalEnabled",
                UnitHandler = DynamicUnitParameterProvider.CreateDynamicUnitHandler(this.UipTools.Device),

                // SMV specific
                ProofTestTypeParameters = "CM_ProofTest-TestType",
                ProofTestDateParameters = "CM_ProofTest-TestDate",
                ProofTestResultParameters = "CM_ProofTest-Result",
                ProofTestCheckSumParameters = "CM_ProofTest-ChkSum",
                DeviceInfoSerialNumberParameters = "DeviceInfo-SerialNo"
            };
        }

        private IPage CreateStartupDeviceSpecific()
        {
            // NavigateAfter holds a two-part path joined by a backslash (the literal's escaped
            // "\\"), Overview\PrimaryVariables, rather than a single map key.
            StartupInitInfo initInfo = new StartupInitInfo { IsLast = true, NavigateAfter = "Overview\\PrimaryVariables" };
            return new ConfigStartupDeviceSpecificViewModel(this.UipTools, this.RootPage, initInfo, "CM_HART-HartVersion");
        }
    }
}
