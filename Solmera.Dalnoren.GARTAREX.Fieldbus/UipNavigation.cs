/*
 * Builds the device's page view models on demand from path names by filling a dictionary of
 * factory delegates in the constructor, which the GetPage and GetPathElement overrides then read.
 * GetPage looks a name up and runs its factory every time, falling back to an EmptyViewModel for
 * names that are not registered, and keeps the current page when the new one has the same Name.
 * The factories read UipTools and RootPage only when they run, not when they are registered, and
 * several of them share one alert provider and the alert and status maps built in the constructor.
 * The startup pages are chained by name through the NavigateAfter values set in the private Create
 * methods, ending at the Overview\PrimaryVariables path.
 */
using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.GARTAREX.Converters;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.UI.Pages.Settings;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    public partial class UipNavigation : NavigationBase
    {
        #region Fields

        /// <summary>
        /// Maps each path name to a delegate that builds a new page. The dictionary is created
        /// without a comparer, so lookups use the default ordinal, case-sensitive string equality,
        /// and "primaryvariables" would not find "PrimaryVariables".
        /// </summary>
        private readonly Dictionary<string, Func<IPage>> pageMap;
        /// <summary>
        /// Created once in the constructor and passed to the EchoCurve, DiagActiveAlerts and
        /// DiagEchoCurve builders, so every page those three factories build gets this same
        /// provider instance.
        /// </summary>
        private readonly IAlertInformationProvider alertInformationProvider;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Registers every page factory by name. Dictionary.Add throws ArgumentException on a key
        /// that is already present, so each name must appear only once or the constructor fails.
        /// Nothing is built here: each lambda reads this.UipTools and this.RootPage only when
        /// GetPage runs it.
        /// </summary>
        public UipNavigation()
        {
            this.pageMap = new Dictionary<string, Func<IPage>>();
            this.alertInformationProvider = new AlertInformationProvider();

            {
                // The startup pages use private Create methods, because each needs an init object
                // that names the page to open after it.
                this.pageMap.Add("StartupRefreshSettings", this.CreateStartupRefreshSettingsPage);
                this.pageMap.Add("StartupDeviceCheck", this.CreateStartupDeviceCheckPage);
                this.pageMap.Add("StartupReadCriticalParameters", this.CreateStartupReadCriticalParameters);
                this.pageMap.Add("StartupStatusBar", this.CreateStartupStatusBar);
                this.pageMap.Add("StartupDeviceHistoryDatabase", this.CreateStartupDeviceHistoryDatabase);
                this.pageMap.Add("StartupDeviceSpecific", this.CreateStartupDeviceSpecific);
                // Settings and Container take only the tools and root page, like most of the
                // simple entries below.
                this.pageMap.Add("Settings", () => new SettingsViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("Container", () => new ButtonsContainerViewModel(this.UipTools, this.RootPage));

                // Keys 1 to 4 are each paired with a uint value. This map, together with
                // alertsCountMask, is captured by the PrimaryVariables, AllVariables, DiagOverview
                // and DiagEchoCurve factories, and all of them receive these same instances.
                Dictionary<int, uint> alertMap = new Dictionary<int, uint>
                {
                    { 1, 1174896640 },
                    { 2, 16384 },
                    { 3, 2952790016 },
                    { 4, 4823 },
                };
                // Passed next to alertMap in each SetAlertParameters call below. It is a local
                // variable captured by the lambdas, so it stays reachable after the constructor
                // returns.
                uint alertsCountMask = 4127707863;

                // Pairs two ParameterStatusState members with uint values. Only the two variables
                // builders receive it, through SetStatusMask.
                Dictionary<ParameterStatusState, uint> statusMap = new Dictionary<ParameterStatusState, uint>
                {
                    { ParameterStatusState.Poor, 268435456 },
                    { ParameterStatusState.Fair, 16 },
                };

                // The fluent chain runs anew on every lookup, so each visit builds a fresh builder
                // and a fresh DeviceControlInformationProvider, LabelPercentAuxiliaryConverter and
                // mapping provider. Each Set call only stores parameter names or helpers, and
                // Build produces the page. The AllVariables entry below makes the same calls and
                // differs only in the view model type argument, the path name and the label
                // reference.
                this.pageMap.Add("PrimaryVariables", () => new VariablesFieldbusViewModelBuilder<PrimaryVariablesFieldbusViewModel>(this.UipTools, this.RootPage, "PrimaryVariables")
                    .SetAlertParameters(alertMap, alertsCountMask, "AlertBitTree-AlertSummary")
                    .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.Fieldbus, new DeviceControlInformationProvider())
                    .SetAuxiliaryParameters("PM_MeasVars-POR_SourceDV", "CM_DvValues-AuxPercOfRange_Value", "CM_DvValues-AuxPercOfRange_Status")
                    .SetAuxiliaryPercentConverter(new LabelPercentAuxiliaryConverter())
                    .SetBlockModeParameters("RB.MODE_BLK.ACTUAL", "MTB.MODE_BLK.ACTUAL", "RTB.MODE_BLK.ACTUAL")
                    .SetDistanceParameters("CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status")
                    .SetLabelReference("STR_PrimaryVariables")
                    .SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status")
                    .SetLevelRateParameters("CM_DvValues-LevelRate_Value", "CM_DvValues-LevelRate_Status")
                    .SetReferenceHeightParameter("PM_Tank-ReferenceHeight")
                    .SetScaledVariableCalcMethodParameter("PM_ScaledVar-CalcMethod")
                    .SetScaledVariableParameters("CM_Display-ScaledVarName", "CM_DvValues-ScaledVariable_Value", "CM_DvValues-ScaledVariable_Status")
                    .SetSignalQualityParameters("CM_DvValues-SignalQuality_Value", "CM_DvValues-SignalQuality_Status")
                    .SetSignalStrengthParameters("CM_DvValues-SignalStrength_Value", "CM_DvValues-SignalStrength_Status")
                    .SetStatusMask(statusMap)
                    .SetSurfaceNoiseParameter("PM_LevelMeasInfo-SurfaceSNR")
                    .SetTagParameter("RB.PD_TAG")
                    .SetTankBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
                    .SetTankShapeParameters("PM_Tank-TankShape", "PM_Tank-TankEndShape")
                    .SetTankShapeSizeParameters("PM_Tank-TankShapeHeight", "PM_Tank-TankShapeWidth", "PM_Tank-EndShapeLength")
                    .SetTankTopParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
                    .SetTemperatureParameters("CM_DvValues-ElecTemperature_Value", "CM_DvValues-ElecTemperature_Status")
                    .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
                    .SetUserDefinedVariableParameters("CM_Display-UserVarName", "CM_DvValues-UserDefVariable_Value", "CM_DvValues-UserDefVariable_Status")
                    .SetVariableAssignmentParameters("CM_HostData-Scratch_49", new R5408FieldbusVariableMappingProvider(7))
                    .SetVolumeParameters("CM_DvValues-Volume_Value", "CM_DvValues-Volume_Status", "PM_Volume-VolCalcMethod")
                    .Build());

                // Keep this chain in step with PrimaryVariables when adding a parameter. The two
                // pages get identical parameter names and differ only in their generic type, their
                // name and their label.
                this.pageMap.Add("AllVariables", () => new VariablesFieldbusViewModelBuilder<AllVariablesFieldbusViewModel>(this.UipTools, this.RootPage, "AllVariables")
                    .SetAlertParameters(alertMap, alertsCountMask, "AlertBitTree-AlertSummary")
                    .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.Fieldbus, new DeviceControlInformationProvider())
                    .SetAuxiliaryParameters("PM_MeasVars-POR_SourceDV", "CM_DvValues-AuxPercOfRange_Value", "CM_DvValues-AuxPercOfRange_Status")
                    .SetAuxiliaryPercentConverter(new LabelPercentAuxiliaryConverter())
                    .SetBlockModeParameters("RB.MODE_BLK.ACTUAL", "MTB.MODE_BLK.ACTUAL", "RTB.MODE_BLK.ACTUAL")
                    .SetDistanceParameters("CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status")
                    .SetLabelReference("STR_AllVariables")
                    .SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status")
                    .SetLevelRateParameters("CM_DvValues-LevelRate_Value", "CM_DvValues-LevelRate_Status")
                    .SetReferenceHeightParameter("PM_Tank-ReferenceHeight")
                    .SetScaledVariableCalcMethodParameter("PM_ScaledVar-CalcMethod")
                    .SetScaledVariableParameters("CM_Display-ScaledVarName", "CM_DvValues-ScaledVariable_Value", "CM_DvValues-ScaledVariable_Status")
                    .SetSignalQualityParameters("CM_DvValues-SignalQuality_Value", "CM_DvValues-SignalQuality_Status")
                    .SetSignalStrengthParameters("CM_DvValues-SignalStrength_Value", "CM_DvValues-SignalStrength_Status")
                    .SetStatusMask(statusMap)
                    .SetSurfaceNoiseParameter("PM_LevelMeasInfo-SurfaceSNR")
                    .SetTagParameter("RB.PD_TAG")
                    .SetTankBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
                    .SetTankShapeParameters("PM_Tank-TankShape", "PM_Tank-TankEndShape")
                    .SetTankShapeSizeParameters("PM_Tank-TankShapeHeight", "PM_Tank-TankShapeWidth", "PM_Tank-EndShapeLength")
                    .SetTankTopParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
                    .SetTemperatureParameters("CM_DvValues-ElecTemperature_Value", "CM_DvValues-ElecTemperature_Status")
                    .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
                    .SetUserDefinedVariableParameters("CM_Display-UserVarName", "CM_DvValues-UserDefVariable_Value", "CM_DvValues-UserDefVariable_Status")
                    .SetVariableAssignmentParameters("CM_HostData-Scratch_49", new R5408FieldbusVariableMappingProvider(7))
                    .SetVolumeParameters("CM_DvValues-Volume_Value", "CM_DvValues-Volume_Status", "PM_Volume-VolCalcMethod")
                    .Build());

                // DeviceInformation takes only the tools and root page.
                this.pageMap.Add("DeviceInformation", () => new DeviceInformationViewModel(this.UipTools, this.RootPage));

                // Each call names the parameter that holds one board's revision. There are five
                // parameters in all: application and boot revisions for two boards and an
                // application revision for a third.
                this.pageMap.Add("MoreSoftwareRevisions", () => new MoreSoftwareRevisionsFieldbusViewModelBuilder(this.UipTools, this.RootPage)
                    .TransmitterApplicationRevision("BoardInfo-McuC_FirmwareVersion")
                    .TransmitterBootRevision("BoardInfo-McuC_BootVersion")
                    .SensorModuleApplicationRevision("BoardInfo-McuP_FirmwareVersion")
                    .SensorModuleBootRevision("BoardInfo-McuP_BootVersion")
                    .FieldbusOutputBoardApplicationRevision("BoardInfo-McuH_FirmwareVersion")
                    .Build());

                // The pages the container ("Container\<page>") shows
                this.pageMap.Add("General", () => new DeviceSetupGeneralViewModel(this.UipTools, this.RootPage));
                // The third argument is passed as false here, and this is the only factory in this
                // class that passes it.
                this.pageMap.Add("Antenna", () => new GsAntennaViewModel(this.UipTools, this.RootPage, false));
                // Write protection is read from one status parameter plus two named flags, and the
                // device options come from the same parameter the upgrade page uses.
                this.pageMap.Add("Security", () => new DeviceSetupSecurityViewModelBuilder(this.UipTools, this.RootPage)
                    .DeviceOptions("DeviceInfo-SwFuncActive")
                    .WriteProtection("Status-WriteProtectStatus", "IsWriteProtectedFieldbusSoftware", "IsWriteProtectedHardware")
                    .Build());
                // The Revisions and Upgrade pages take only the tools and root page.
                this.pageMap.Add("Revisions", () => new DeviceInfoRevisionsViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("Upgrade", () => new DeviceInfoUpgradeViewModel(this.UipTools, this.RootPage));

                // The configuration and alert pages from here to Alerts are built with the tools
                // and root page only.
                this.pageMap.Add("GuidedSetup", () => new GuidedSetupViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("VerifyLevel", () => new VerifyLevelViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("DeviceSetup", () => new DeviceSetupViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("LevelSetup", () => new LevelSetupViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("ExpertOptions", () => new ExpertOptionsViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("AlertSetup", () => new AlertSetupViewModel(this.UipTools, this.RootPage));
                this.pageMap.Add("Alerts", () => new AlertsViewModel(this.UipTools, this.RootPage));
                // The last argument is a delegate that AlertDetails can call with any page. It
                // builds an AlertsViewModel rooted at that page instead of at RootPage.
                this.pageMap.Add("AlertDetails", () => new AlertDetailsViewModel(this.UipTools, this.RootPage, page => new AlertsViewModel(this.UipTools, page)));
                // This page shares alertInformationProvider with DiagActiveAlerts and
                // DiagEchoCurve, and it gets a new DeviceControlInformationProvider each time it
                // is built.
                this.pageMap.Add("EchoCurve", () => new EchoCurveEagleViewModelBuilder(this.UipTools, this.RootPage)
                    .AlertInformation(this.alertInformationProvider)
                    .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.Fieldbus, new DeviceControlInformationProvider())
                    .Build());

                // Range takes the two range bounds, the flag for the default range and three tank
                // dimension parameters. DiagCurveOptions below uses the same builder with a
                // different set of options.
                this.pageMap.Add("EchoCurveOptions", () => new EchoCurveOptionsViewModelBuilder(this.UipTools, this.RootPage)
                    .Range("DistanceRangeFrom", "DistanceRangeTo", "UseDefaultDistanceRange", "PM_Tank-ReferenceHeight", "PM_Tank-ReferenceOffset", "PM_Tank-BottomOffset")
                    .FalseEchoSuppression()
                    .TimelineResolution("EchoCurveTimelineResolution")
                    .Build());

                // The export page reads the tag and serial number parameters that the report and
                // verification pages also use.
                this.pageMap.Add("EchoCurveExport", () => new EchoCurveEagleExportViewModelBuilder(this.UipTools, this.RootPage)
                    .Tag("RB.PD_TAG")
                    .SerialNumber("CM_Factory-FinalAssemblySerialNo_0")
                    .Build());

                // The method group is stored as the delegate, so the suppressed echo parameter
                // names are rebuilt on each lookup.
                this.pageMap.Add("EchoCurveSuppressedEchoes", this.CreateEchoCurveSuppressedEchoesViewModel);

                // The three scheduler parameter names match the list given to
                // ScheduleSmartMeterVerification below.
                this.pageMap.Add("SmartMeterVerification", () => new SmartMeterVerificationViewModelBuilder(this.UipTools, this.RootPage)
                    .SetSchedulerStatus("CM_SMVLastRun-SchedulerStatus")
                    .SetRecurrenceTime("CM_SMVLastRun-dwRecurrenceTime")
                    .SetTimeUntilNextRun("CM_SMVLastRun-dwTimeToNextAutoRun")
                    .SetProfessionalOption("IsOptionSmartMeterVerificationProfessionalEnabled")
                    .Build());

                // Maintenance takes only the tools and root page.
                this.pageMap.Add("Maintenance", () => new MaintenanceViewModel(this.UipTools, this.RootPage));
                // A new ConfigurationReportCreator is made with the same tools and root page each
                // time the page is built.
                this.pageMap.Add("ConfigurationReport", () => new ConfigurationReportViewModelBuilder(this.UipTools, this.RootPage)
                    .SetTagReportParameters("RB.PD_TAG", new ConfigurationReportCreator(this.UipTools, this.RootPage))
                    .SetVersionParameters("CM_Factory-FinalAssemblySerialNo_0", "DeviceInfo-ApplSWVerNum")
                    .Build());
                // Simulate takes only the tools and root page.
                this.pageMap.Add("Simulate", () => new SimulateViewModel(this.UipTools, this.RootPage));

                // Each entry pairs a display name and an integer with a value parameter and a
                // status parameter. The integers are not in list order (0, 1, 4, 6, 5, 2, 3, 9),
                // so reordering the entries does not change the integer attached to a variable.
                this.pageMap.Add("SimulateVariable", () => new SimulateVariableViewModel(this.UipTools, this.RootPage, new List<VariableMappingInfo>
                {
                    new VariableMappingInfo("Level", 0, "CM_DvValues-Level_Value", "CM_DvValues-Level_Status"),
                    new VariableMappingInfo("Distance", 1, "CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status"),
                    new VariableMappingInfo("Volume", 4, "CM_DvValues-Volume_Value", "CM_DvValues-Volume_Status"),
                    new VariableMappingInfo("ScaledVariable", 6, "CM_DvValues-ScaledVariable_Value", "CM_DvValues-ScaledVariable_Status"),
                    new VariableMappingInfo("SignalQuality", 5, "CM_DvValues-SignalQuality_Value", "CM_DvValues-SignalQuality_Status"),
                    new VariableMappingInfo("LevelRate", 2, "CM_DvValues-LevelRate_Value", "CM_DvValues-LevelRate_Status"),
                    new VariableMappingInfo("SignalStrength", 3, "CM_DvValues-SignalStrength_Value", "CM_DvValues-SignalStrength_Status"),
                    new VariableMappingInfo("UserDefinedVariable", 9, "CM_DvValues-UserDefVariable_Value", "CM_DvValues-UserDefVariable_Status"),
                }));

                // CreateUpgradeDevicePage builds a new init object on each lookup.
                this.pageMap.Add("UpgradeDevice", this.CreateUpgradeDevicePage);
                // GetSmvInfo runs each time this factory runs. This page and the two view pages
                // below each receive their own SmvDeviceInfo with its own unit handler.
                this.pageMap.Add("PerformSmartMeterVerification", () => new PerformSmartMeterVerificationViewModel(this.UipTools, this.RootPage, this.GetSmvInfo()));

                // These are the same three scheduler parameter names that the
                // SmartMeterVerification builder receives one at a time.
                this.pageMap.Add("ScheduleSmartMeterVerification", () => new ScheduleSmartMeterVerificationViewModel(this.UipTools, this.RootPage, new List<string>
                {
                    "CM_SMVLastRun-SchedulerStatus",
                    "CM_SMVLastRun-dwRecurrenceTime",
                    "CM_SMVLastRun-dwTimeToNextAutoRun",
                }));

                // The View pages take the same device information as
                // PerformSmartMeterVerification.
                this.pageMap.Add("ViewLastSmartMeterVerification", () => new ViewLastSmartMeterVerificationViewModel(this.UipTools, this.RootPage, this.GetSmvInfo()));
                // The history page is built the same way as the last-run page.
                this.pageMap.Add("ViewHistorySmartMeterVerification", () => new ViewHistorySmartMeterVerificationViewModel(this.UipTools, this.RootPage, this.GetSmvInfo()));

                // The unit handler is created from UipTools.Device when the factory runs, not when
                // it is registered.
                this.pageMap.Add("SmartMeterVerificationSaveReport", () => new SmartMeterVerificationSaveReportViewModelBuilder(this.UipTools, this.RootPage, DynamicUnitParameterProvider.CreateDynamicUnitHandler(UipTools.Device))
                .SetContactParameters("ContactName", "ContactInformation", "Location")
                .SetNotes("Notes")
                .Build());

                // The backup and echo curve diagnostic startup checks take only the tools and root
                // page.
                this.pageMap.Add("DiagBackupStartupDeviceCheck", () => new DiagBackupStartupDeviceCheckViewModel(this.UipTools, this.RootPage));
                // The load page is given the model code parameter name, which
                // CreateStartupReadCriticalParameters also lists.
                this.pageMap.Add("DiagBackupStartupDeviceLoad", () => new DiagBackupStartupDeviceLoadViewModel(this.UipTools, this.RootPage, "CM_Factory-ModelCode_0"));
                // This and the next entry are the echo curve counterparts of the two backup
                // startup pages.
                this.pageMap.Add("DiagEchoCurveStartupDeviceCheck", () => new DiagEchoCurveStartupDeviceCheckViewModel(this.UipTools, this.RootPage));
                // Built with the tools and root page only.
                this.pageMap.Add("DiagEchoCurveStartupDeviceLoad", () => new DiagEchoCurveStartupDeviceLoadViewModel(this.UipTools, this.RootPage));
                // This builder's methods take their arguments in a different order from
                // VariablesFieldbusViewModelBuilder. SetAlertParameters takes the summary
                // parameter first, SetTypeParameters takes product before mounting, and
                // SetTankBottomParameters takes shape before offset, so copy parameter lists
                // between the two chains with care.
                this.pageMap.Add("DiagOverview", () => new DiagOverviewViewModelFieldbusBuilder(this.UipTools, this.RootPage).SetTagParameter("RB.PD_TAG")

                    .SetAlertParameters("AlertBitTree-AlertSummary", alertMap, alertsCountMask)
                    .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")

                    .SetAuxiliaryParameters("PM_MeasVars-POR_SourceDV", "CM_DvValues-AuxPercOfRange_Value", "CM_DvValues-AuxPercOfRange_Status")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.Fieldbus, new DeviceControlInformationProvider())
                    .SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status")
                    .SetLevelRateParameters("CM_DvValues-LevelRate_Value", "CM_DvValues-LevelRate_Status")
                    .SetMappingParameters("CM_HostData-Scratch_49", new R5408FieldbusVariableMappingProvider(7))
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
                // A new display mask handler and a new unit handler are created for each page
                // built.
                this.pageMap.Add("DiagAllParameters", () => new Solmera.Dalnoren.UI.Pages.DiagAllParametersViewModel(this.UipTools, this.RootPage, new R5408DisplayMaskHandler(), DynamicUnitParameterProvider.CreateDynamicUnitHandler(this.UipTools.Device)));
                // This page shares the class-wide alertInformationProvider and reads the same
                // alert summary parameter as the overview pages.
                this.pageMap.Add("DiagActiveAlerts", () => new DiagActiveAlertsEagleViewModelBuilder(this.UipTools, this.RootPage)
                    .AlertInformation(this.alertInformationProvider)
                    .AlertParameters("AlertBitTree-AlertSummary")
                    .Build());
                // This builder receives both the shared provider and the alert map and mask from
                // the constructor.
                this.pageMap.Add("DiagEchoCurve", () => new DiagEchoCurveEagleViewModelBuilder(this.UipTools, this.RootPage)
                    .AlertInformation(this.alertInformationProvider)
                    .SetAlertParameters(alertMap, alertsCountMask, "AlertBitTree-AlertSummary")
                    .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.Fieldbus, new DeviceControlInformationProvider())
                    .Build());
                // This entry uses the same builder as EchoCurveOptions but asks for playback speed
                // and the extended curve instead of the range and false echo suppression.
                this.pageMap.Add("DiagCurveOptions", () => new EchoCurveOptionsViewModelBuilder(this.UipTools, this.RootPage)
                    .TimelineResolution("EchoCurveTimelineResolution")
                    .PlaybackSpeed()
                    .ShowExtendedEchoCurve()
                    .Build());
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// GetPage runs before the switch, so a page is built for every path, including the three
        /// names whose labels are fixed.
        /// </summary>
        protected override PathElement GetPathElement(string path, bool isBackAvailable, IPage currentPage)
        {
            IPage page = this.GetPage(path, currentPage);

            // Three top-level names take a fixed string reference. Every other name uses the
            // reference from the resolved page's Label, so such a page must have a Label.
            string label;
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
                    // For a registered name such as "AllVariables" this yields the reference the
                    // page carries, for example the "STR_AllVariables" reference given to its
                    // builder.
                    label = page.Label.Reference;
                    break;
            }

            return new PathElement(
                page,
                label,
                isBackAvailable);
        }

        /// <summary>
        /// The page is resolved in two steps: build a candidate from the map, then decide whether
        /// it replaces currentPage.
        /// </summary>
        protected override IPage GetPage(string path, IPage currentPage)
        {
            IPage page;
            {
                // TryGetValue avoids an exception for unknown names. On a hit, the stored delegate
                // runs and builds a fresh page.
                if (this.pageMap.TryGetValue(path, out Func<IPage> createPage))
                {
                    page = createPage();
                }
                else
                {
                    // An unregistered or misspelled name, such as "Alert" for "Alerts", does not
                    // throw. It produces an EmptyViewModel instead.
                    page = new EmptyViewModel(this.UipTools, this.RootPage);
                }
            }

            // A new page is returned when there is no current page or when the names differ. When
            // a lookup of "Alerts" builds a page whose Name equals the current page's Name, the
            // current page is kept and the freshly built one is dropped, even though its factory
            // has already run.
            if (currentPage == null || page.Name != currentPage.Name)
            {
                return page;
            }

            return currentPage;
        }

        /// <summary>
        /// Builds three parallel lists of parameter names, one entry per suppressed echo, and hands
        /// them to the builder together with a status parameter.
        /// </summary>
        private EchoCurveSuppressedEchoesViewModel CreateEchoCurveSuppressedEchoesViewModel()
        {
            // Sets the length of all three lists. Changing it changes how many distance, width and
            // echo names are generated.
            const int SuppressedEchoCount = 10;

            // Each list wraps a fixed-size array, so entries can be assigned by index but not
            // added. The arrays start with null entries, and the loop fills every slot.
            IList<string> distParameterNames = new string[SuppressedEchoCount];
            IList<string> widthParameterNames = new string[SuppressedEchoCount];
            IList<string> suppressedEchoParameterNames = new string[SuppressedEchoCount];
            // The distance and width names use the zero-based index, while the echo name uses
            // index plus one. For i = 0 the loop gives Dist_0, Width_0 and SuppressedEcho_1, and
            // for i = 9 it gives Dist_9, Width_9 and SuppressedEcho_10.
            for (int i = 0; i < SuppressedEchoCount; i++)
            {
                widthParameterNames[i] = $"PM_Disturb-Disturb.Width_{i}";
                distParameterNames[i] = $"PM_Disturb-Disturb.Dist_{i}";
                suppressedEchoParameterNames[i] = $"PM_RegEchoInfo-SuppressedEcho_{i + 1}";
            }
            {
                return new EchoCurveSuppressedEchoesViewModelBuilder(this.UipTools, this.RootPage)
                    .SetSuppressedEchoesTableStatusParameter("SuppressedEchoesTableStatusLocal")
                    .SetSuppressedEchoes(distParameterNames, widthParameterNames, suppressedEchoParameterNames)
                    .Build();
            }
        }

        /// <summary>
        /// Gives the upgrade page the device options and serial number parameter names plus a model
        /// string reference.
        /// </summary>
        private IPage CreateUpgradeDevicePage()
        {
            UpgradeDeviceInitInfo initInfo = new UpgradeDeviceInitInfo
            {
                DeviceOptionsParameter = "DeviceInfo-SwFuncActive",
                SerialNumberParameter = "CM_Factory-FinalAssemblySerialNo_0",
                Model = "STR_Pelvato5408",
            };

            return new Solmera.Dalnoren.UI.Pages.UpgradeDeviceViewModel(this.UipTools, this.RootPage, initInfo);
        }

        /// <summary>
        /// First step of the startup chain. IsLast is false, and NavigateAfter names
        /// StartupDeviceCheck, which is a key in pageMap.
        /// </summary>
        private IPage CreateStartupRefreshSettingsPage()
        {
            var initInfo = new StartupInitInfo()
            {
                IsLast = false,
                NavigateAfter = "StartupDeviceCheck",
            };

            return new StartupRefreshSettingsViewModel(this.UipTools, this.RootPage, initInfo);
        }

        /// <summary>
        /// Passes the protocol and identity values the device check compares against. The
        /// ManufacturerId and DeviceType here match the two values given to DeviceInformation in
        /// CreateStartupDeviceHistoryDatabase, so change them together.
        /// </summary>
        private IPage CreateStartupDeviceCheckPage()
        {
            var initInfo = new ConfigStartupDeviceCheckInitInfo()
            {
                IsLast = false,
                NavigateAfter = "StartupReadCriticalParameters",
                Protocol = ProtocolType.Foundation,
                ManufacturerId = 0x1151,
                DeviceType = 0x5408,
                DeviceRevision = 0x01,
                DefaultIniVersion = Constants.DefaultIniVersion,
                GswVersionParameter = "DeviceInfo-ApplSWVerNum",
                MinimumRequiredGswVersionParameter = "DeviceInfo-ReqInfoFileVerNum",
                RangeUnitParameters = new List<string> { "PM_MeasVars-UDA_High_Deadband", "PM_MeasVars-UDA_Low_Deadband" },
            };

            // NavigateAfter leads to StartupReadCriticalParameters, the next key in the chain.
            return new ConfigStartupDeviceCheckViewModel(this.UipTools, this.RootPage, initInfo);
        }

        /// <summary>
        /// This step sets IsLast to true and NavigateAfter to StartupStatusBar.
        /// </summary>
        private IPage CreateStartupReadCriticalParameters()
        {
            var initInfo = new StartupInitInfo()
            {
                IsLast = true,
                NavigateAfter = "StartupStatusBar",
            };

            // Lists the parameter names passed to the read page: unit parameters, tank and
            // measured-value parameters, diagnostic values, and the mode targets and actuals of
            // three blocks. Many of these names are the ones the page builders in the constructor
            // read, such as the level, ullage and volume value and status pairs.
            var parameterNames = new List<string>
            {
                // Caches the units of measure
                "LengthUnit_m",
                "VolumeUnit_m3",
                "VelocityUnit_m/s",
                "TemperatureUnit_C",

                "MTB.LENGTH_UNITS",
                "MTB.VOLUME_UNITS",
                "MTB.VELOCITY_UNITS",
                "MTB.TEMPERATURE_UNITS",

                // Critical parameters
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
                "CM_HostData-Scratch_49",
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
                "CM_DvValues-AuxPercOfRange_Value",
                "CM_DvValues-AuxPercOfRange_Status",
                "PM_MeasVars-POR_SourceDV",
                "CM_DvValues-UserDefVariable_Value",
                "CM_DvValues-UserDefVariable_Status",

                // Diagnostics parameters
                "CM_Display-UserVarUnit",
                "CM_Display-UserVarName",
                "CM_DvValues-ElecTemperature_Value",
                "CM_DvValues-ElecTemperature_Status",
                "PM_LevelMeasInfo-SurfaceSNR",
                "RB.PD_TAG",
                "RB.FEATURE_SEL",
                "RB.WRITE_LOCK",
                "DeviceInfo-SwFuncActive",
                "DeviceInfo-ApplSWVerNum",
                "Status-WriteProtectStatus",
                "CM_Factory-FinalAssemblySerialNo_0",
                "CM_Factory-ModelCode_0",
                "AlertBitTree-AlertSummary",
                "PM_SystemInfo-OperationTime",
                "CM_MeasCtrl-ShortTermWriteInterval",
                "CM_MeasCtrl-LongTermWriteIntervalFactor",

                // Resource Block
                "RB.MODE_BLK.TARGET",
                "RB.MODE_BLK.ACTUAL",

                "MTB.MODE_BLK.TARGET",
                "MTB.MODE_BLK.ACTUAL",

                "RTB.MODE_BLK.TARGET",
                "RTB.MODE_BLK.ACTUAL",
            };

            // The list is built anew on each call, so changes made to it by one page do not reach
            // the next page built.
            return new ConfigStartupReadCriticalParametersViewModel(this.UipTools, this.RootPage, initInfo, parameterNames);
        }

        /// <summary>
        /// Sets IsLast to false and NavigateAfter to StartupDeviceSpecific, the final startup step.
        /// </summary>
        private IPage CreateStartupDeviceHistoryDatabase()
        {
            var initInfo = new StartupInitInfo
            {
                IsLast = false,
                NavigateAfter = "StartupDeviceSpecific",
            };

            // The builder gets the tag, model, revision and operating-time parameter names, and
            // the same two identity values used by the device check.
            return new ConfigStartupHistoryDatabaseEagleViewModelBuilder(this.UipTools, this.RootPage, initInfo)
                .Tag("RB.PD_TAG")
                .DeviceModel("CM_Factory-FinalAssemblySerialNo_0", "CM_Factory-ModelCode_0")
                .DeviceRevision("DeviceInfo-ApplSWVerNum")
                .OperationTime("PM_SystemInfo-OperationTime")
                .DeviceInformation(0x1151, 0x5408).Build();
        }

        /// <summary>
        /// Returns a new object on every call. The unit handler is created from UipTools.Device at
        /// call time, so UipTools must be available when a verification page is built.
        /// </summary>
        private SmvDeviceInfo GetSmvInfo()
        {
            return new SmvDeviceInfo
            {
                DeviceName = "STR_Pelvato5408LevelTransmitter",
                Tags = new List<string> { "RB.PD_TAG" },
                SerialNumber = "CM_Factory-FinalAssemblySerialNo_0",
                ModelCode = "CM_Factory-ModelCode_0",
                ProfessionalOptionName = "IsOptionSmartMeterVerificationProfessionalEnabled",
                UnitHandler = DynamicUnitParameterProvider.CreateDynamicUnitHandler(UipTools.Device)
            };
        }

        /// <summary>
        /// Final startup step. IsLast is true, and NavigateAfter leaves the startup chain for a
        /// two-part path.
        /// </summary>
        private IPage CreateStartupDeviceSpecific()
        {
            // The escaped literal holds one backslash joining two names. Overview gets a fixed
            // label in GetPathElement, and PrimaryVariables is a key in pageMap.
            var initInfo = new StartupInitInfo()
            {
                IsLast = true,
                NavigateAfter = "Overview\\PrimaryVariables",
            };

            // The page is given the parameter name that holds the application software version,
            // which the device check also reads.
            return new ConfigStartupDeviceSpecificViewModel(this.UipTools, this.RootPage, initInfo, "DeviceInfo-ApplSWVerNum");
        }

        #endregion Methods
    }
}
