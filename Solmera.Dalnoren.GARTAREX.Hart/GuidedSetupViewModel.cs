/*
 * Builds the guided setup of the GARTAREX HART device as one ordered list of 20 wizard pages. Most
 * pages come from builders that are given device parameter names; some view models are wrapped so
 * the wizard can ask them about validity and moving on. The constructor first registers read-only
 * parameters and a cache of tank parameters, then adds the pages in a fixed order, and last picks
 * the first page to show from the device options. The indices used at the end depend on that
 * order, so adding or moving any of the first four pages changes where the setup starts.
 */
namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System.Collections.Generic;
    using System.Linq;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.GARTAREX.Pages;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Pages;

    /// <summary>
    /// The guided setup of the GARTAREX HART device: safety mode, write protection and operational mode first
    /// (as the device's state needs), then identification, HART variables and units, antenna, tank, volume,
    /// scaled and user defined variables, auxiliary range, environment, loop current, level verification,
    /// safety mode again and the summary.
    /// </summary>
    public class GuidedSetupViewModel : GuidedSetupPageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GuidedSetupViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public GuidedSetupViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // The cast throws InvalidCastException if the device options are of another type. The
            // local is read both now, for the variable unit map, and later by lambdas that capture
            // it.
            R5408DeviceOptions options = (R5408DeviceOptions)this.UipTools.Device.Options;

            // These four are registered on the setup page itself, as read-only, apart from
            // whatever each sub-page registers for itself.
            this.Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Volume-VolCalcMethod", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_ScaledVar-CalcMethod", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_SystemInfo-OperationalMode", ParameterHandling.ReadOnly);

            // One cache for the tank dimensions and types. The four tank shape pages below are
            // handed entries taken from it, where the geometry, volume and later pages are handed
            // parameter names instead.
            var tankParams = new ParameterCache(this.UipTools.Device);
            tankParams.AddParameter("PM_Tank-ReferenceHeight", ParameterHandling.ReadOnly);
            tankParams.AddParameter("PM_Tank-TankShapeHeight", ParameterHandling.ReadOnly);
            tankParams.AddParameter("PM_Tank-TankShapeWidth", ParameterHandling.ReadOnly);
            tankParams.AddParameter("PM_Tank-BottomOffset", ParameterHandling.ReadOnly);
            tankParams.AddParameter("PM_Tank-TopShapeHeight", ParameterHandling.ReadOnly);
            tankParams.AddParameter("PM_Tank-BottomShapeHeight", ParameterHandling.ReadOnly);
            tankParams.AddParameter("PM_Tank-EndShapeLength", ParameterHandling.ReadOnly);
            // The four shape selections get no handling argument, so they take the cache's default
            // handling. Every other entry here is marked read-only.
            tankParams.AddParameter("PM_Tank-TankShape");
            tankParams.AddParameter("PM_Tank-TankBottomShape");
            tankParams.AddParameter("PM_Tank-TankTopShape");
            tankParams.AddParameter("PM_Tank-TankEndShape");
            tankParams.AddParameter("PM_Tank-MountingType", ParameterHandling.ReadOnly);
            tankParams.AddParameter("PM_Tank-ProductType", ParameterHandling.ReadOnly);
            tankParams.AddParameter("PM_Tank-AntennaType", ParameterHandling.ReadOnly);
            tankParams.AddParameter("PM_Tank-AntennaExtensionLength", ParameterHandling.ReadOnly);

            // Safety mode
            this.Pages.Add((IPage)new GsDisableSafetyModeViewModelBuilder(this.UipTools, this, true)
                .DeviceStatus("PM_SystemInfo-OperationalMode", "Status-WriteProtectStatus")
                .SisMessage("CM_HostData-Scratch_0")
                .SisStatus("PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter")
                .SisOptions("IsSafetyModeEnabled")
                .Build());

            // Write protection
            this.Pages.Add((IPage)new GsWriteProtectionHartViewModelBuilder(this.UipTools, this, true)
                .DeviceStatus("Status-WriteProtectStatus")
                .SisOptions("IsSafetyModeEnabled")
                .Build());

            // Operational mode
            this.Pages.Add((IPage)new GsOperationalModeViewModelBuilder(this.UipTools, this, true)
                .OperationalMode("PM_SystemInfo-OperationalMode")
                .SisOptions("OperationalMode", "IsSisEnabled")
                .Build());

            // Identification
            var identificationPage = new IdentificationHartViewModelBuilder(this.UipTools, this)
                .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                .DeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                .DeviceModel("CM_Factory-FinalAssemblySerialNo_0", "CM_Factory-ModelCode_0")
                .Date("CM_HART-Date")
                .Tags("CM_HART-Tag", "CM_HART-LongTag")
                .DeviceName("STR_Pelvato5408LevelTransmitter")
                .Descriptor("CM_HART-Descriptor")
                .Message("CM_HART-Message")
                .PageHeader("STR_EnterTagForDevice")
                .SetMyAssetUrlParameter("CM_Factory-UrlString_0")
                .Build();
            // The identification page is wrapped for the wizard. Its condition is a lambda, so
            // options.IsSisEnabled is read each time the wrapper asks, not once here.
            this.Pages.Add(new WizardPageWrapperViewModel(this.UipTools, this, false, identificationPage, () => options.IsSisEnabled, null));

            // HART variables and units (HART unit codes)
            var lengthUnits = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(45u, "STR_MetersM"),
                new LocalizedEnumeratedParameterEntry(48u, "STR_CentimetersCm"),
                new LocalizedEnumeratedParameterEntry(49u, "STR_MillimetersMm"),
                new LocalizedEnumeratedParameterEntry(44u, "STR_FeetFt"),
                new LocalizedEnumeratedParameterEntry(47u, "STR_InchesIn")
            };

            // Each entry pairs a HART unit code with the resource string shown for it, as in the
            // length list above. Here 32 is shown as degrees Celsius and 33 as degrees Fahrenheit.
            var temperatureUnits = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(32u, "STR_DegreeCelciusDegC"),
                new LocalizedEnumeratedParameterEntry(33u, "STR_DegreeFahrenheitDegF")
            };

            var velocityUnits = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(21u, "STR_MetersPerSecondMS"),
                new LocalizedEnumeratedParameterEntry(120u, "STR_MetersPerHourMH"),
                new LocalizedEnumeratedParameterEntry(20u, "STR_FeetPerSecondFtS"),
                new LocalizedEnumeratedParameterEntry(114u, "STR_InchesPerSecondInS"),
                new LocalizedEnumeratedParameterEntry(115u, "STR_InchesPerMinuteInMin")
            };

            var volumeUnits = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(43u, "STR_CubicMetersM3"),
                new LocalizedEnumeratedParameterEntry(41u, "STR_LitersL"),
                new LocalizedEnumeratedParameterEntry(112u, "STR_CubicFeetFt3"),
                new LocalizedEnumeratedParameterEntry(113u, "STR_CubicInchesIn3"),
                new LocalizedEnumeratedParameterEntry(46u, "STR_BarrelsBbl"),
                new LocalizedEnumeratedParameterEntry(40u, "STR_UsGallonsUsGal"),
                new LocalizedEnumeratedParameterEntry(42u, "STR_ImperialGallonsImpGal"),
                new LocalizedEnumeratedParameterEntry(111u, "STR_CubicYardsYd3")
            };

            // The primary variable assignment and the three mapped variables. The volume page and
            // the scaled variable check reuse this array, so its order and names apply to all
            // three pages.
            var variables = new string[] { "AoutCtrl-PVAssignment", "CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3" };

            // The primary variable may only be level, distance, volume, scaled or user defined.
            // The wider list below adds none (11), diagnostics and the two percent-of-range values
            // (7, 8) for the mapped variables.
            var primaryVariableValues = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(0u, "STR_Level"),
                new LocalizedEnumeratedParameterEntry(1u, "STR_Distance"),
                new LocalizedEnumeratedParameterEntry(4u, "STR_Volume"),
                new LocalizedEnumeratedParameterEntry(6u, "STR_ScaledVariable"),
                new LocalizedEnumeratedParameterEntry(9u, "STR_UserDefinedVariable")
            };

            var variableValues = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(11u, "STR_none"),
                new LocalizedEnumeratedParameterEntry(0u, "STR_Level"),
                new LocalizedEnumeratedParameterEntry(1u, "STR_Distance"),
                new LocalizedEnumeratedParameterEntry(4u, "STR_Volume"),
                new LocalizedEnumeratedParameterEntry(6u, "STR_ScaledVariable"),
                new LocalizedEnumeratedParameterEntry(10u, "STR_ElectronicsTemperature"),
                new LocalizedEnumeratedParameterEntry(5u, "STR_SignalQuality"),
                new LocalizedEnumeratedParameterEntry(2u, "STR_LevelRate"),
                new LocalizedEnumeratedParameterEntry(3u, "STR_SignalStrength"),
                new LocalizedEnumeratedParameterEntry(7u, "STR_PvPercentOfRange"),
                new LocalizedEnumeratedParameterEntry(8u, "STR_AuxPercentOfRange"),
                new LocalizedEnumeratedParameterEntry(9u, "STR_UserDefinedVariable")
            };

            // Maps a variable code from the lists above to its unit: a unit parameter name, null,
            // or a not-supported message. For example, code 6 (scaled variable) maps to
            // "CM_Display-ScaledVarUnit" only when the scaled variable option is on, and to the
            // upgrade message otherwise. Code 5 maps to null when signal quality is enabled. Codes
            // 3, 7, 8 and 11 have no entry.
            var variableUnits = new Dictionary<int, object>
            {
                { 0, "CM_Unit-LengthUnit" },
                { 1, "CM_Unit-LengthUnit" },
                { 2, "CM_Unit-VelocityUnit" },
                { 4, "CM_Unit-VolumeUnit" },
                { 5, options.IsOptionSignalQualityEnabled ? null : new LocalizedString("STR_VariableNotSupportedUpgradeRequired") },
                { 6, options.IsOptionScaledVariableEnabled ? (object)"CM_Display-ScaledVarUnit" : new LocalizedString("STR_VariableNotSupportedUpgradeRequired") },
                { 9, options.IsOptionUserDefinedVariableEnabled ? (object)"CM_Display-UserVarUnit" : new LocalizedString("STR_VariableNotSupportedUpgradeRequired") },
                { 10, "CM_Unit-TemperatureUnit" }
            };

            // Keyed by the variable code as text, unlike the int keys above. Scaled (6) and user
            // defined (9) are false, while 0, 1, 2, 4, 8 and 10 are true. Codes 3, 5, 7 and 11
            // have no entry.
            var variableRangeUnits = new Dictionary<string, bool>
            {
                { "0", true },
                { "1", true },
                { "2", true },
                { "4", true },
                { "6", false },
                { "8", true },
                { "9", false },
                { "10", true }
            };

            // The variable page gets both user unit parameters, which are the same names that
            // entries 6 and 9 of the unit map point to when their options are on.
            this.Pages.Add((IPage)new GsVariablesHartViewModelBuilder(this.UipTools, this, false)
                .SetSoftwareFuncActiveParameter("DeviceInfo-SwFuncActive")
                .SetLengthUnitParameters("CM_Unit-LengthUnit", lengthUnits)
                .SetTemperatureUnitParameters("CM_Unit-TemperatureUnit", temperatureUnits)
                .SetVariableAssignmentParameters(variables, primaryVariableValues, variableValues)
                .SetVariableMaps(variableUnits, variableRangeUnits)
                .SetUserScaledUnits("CM_Display-UserVarUnit", "CM_Display-ScaledVarUnit")
                .SetVelocityUnitParameters("CM_Unit-VelocityUnit", velocityUnits)
                .SetVolumeUnitParameters("CM_Unit-VolumeUnit", volumeUnits)
                .Build());

            // Antenna
            this.Pages.Add(new GsAntennaViewModel(this.UipTools, this, false));

            // Tank
            this.Pages.Add((IPage)new GsTankShapeViewModelBuilder(this.UipTools, this, false)
                .SetAntennaParameters(tankParams["PM_Tank-AntennaType"], tankParams["PM_Tank-AntennaExtensionLength"])
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                .SetTankBottomParameters(tankParams["PM_Tank-BottomOffset"], tankParams["PM_Tank-BottomShapeHeight"], tankParams["PM_Tank-TankBottomShape"])
                .SetTankEndParameters(tankParams["PM_Tank-EndShapeLength"], tankParams["PM_Tank-TankEndShape"])
                .SetTankReferenceHeightParameter(tankParams["PM_Tank-ReferenceHeight"])
                .SetTankShapeParameters(tankParams["PM_Tank-TankShape"], tankParams["PM_Tank-TankShapeHeight"], tankParams["PM_Tank-TankShapeWidth"])
                .SetTankTopParameters(tankParams["PM_Tank-TopShapeHeight"], tankParams["PM_Tank-TankTopShape"])
                .SetTypeParameters(tankParams["PM_Tank-ProductType"], tankParams["PM_Tank-MountingType"])
                .Build());

            // The bottom, top and end shape pages get the same setter calls and cache entries as
            // the tank shape page above. A change to one call usually has to be made in all four.
            this.Pages.Add((IPage)new GsTankBottomShapeViewModelBuilder(this.UipTools, this, true)
                .SetAntennaParameters(tankParams["PM_Tank-AntennaType"], tankParams["PM_Tank-AntennaExtensionLength"])
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                .SetTankBottomParameters(tankParams["PM_Tank-BottomOffset"], tankParams["PM_Tank-BottomShapeHeight"], tankParams["PM_Tank-TankBottomShape"])
                .SetTankEndParameters(tankParams["PM_Tank-EndShapeLength"], tankParams["PM_Tank-TankEndShape"])
                .SetTankReferenceHeightParameter(tankParams["PM_Tank-ReferenceHeight"])
                .SetTankShapeParameters(tankParams["PM_Tank-TankShape"], tankParams["PM_Tank-TankShapeHeight"], tankParams["PM_Tank-TankShapeWidth"])
                .SetTankTopParameters(tankParams["PM_Tank-TopShapeHeight"], tankParams["PM_Tank-TankTopShape"])
                .SetTypeParameters(tankParams["PM_Tank-ProductType"], tankParams["PM_Tank-MountingType"])
                .Build());

            this.Pages.Add((IPage)new GsTankTopShapeViewModelBuilder(this.UipTools, this, true)
                .SetAntennaParameters(tankParams["PM_Tank-AntennaType"], tankParams["PM_Tank-AntennaExtensionLength"])
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                .SetTankBottomParameters(tankParams["PM_Tank-BottomOffset"], tankParams["PM_Tank-BottomShapeHeight"], tankParams["PM_Tank-TankBottomShape"])
                .SetTankEndParameters(tankParams["PM_Tank-EndShapeLength"], tankParams["PM_Tank-TankEndShape"])
                .SetTankReferenceHeightParameter(tankParams["PM_Tank-ReferenceHeight"])
                .SetTankShapeParameters(tankParams["PM_Tank-TankShape"], tankParams["PM_Tank-TankShapeHeight"], tankParams["PM_Tank-TankShapeWidth"])
                .SetTankTopParameters(tankParams["PM_Tank-TopShapeHeight"], tankParams["PM_Tank-TankTopShape"])
                .SetTypeParameters(tankParams["PM_Tank-ProductType"], tankParams["PM_Tank-MountingType"])
                .Build());

            this.Pages.Add((IPage)new GsTankEndShapeViewModelBuilder(this.UipTools, this, true)
                .SetAntennaParameters(tankParams["PM_Tank-AntennaType"], tankParams["PM_Tank-AntennaExtensionLength"])
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                .SetTankBottomParameters(tankParams["PM_Tank-BottomOffset"], tankParams["PM_Tank-BottomShapeHeight"], tankParams["PM_Tank-TankBottomShape"])
                .SetTankEndParameters(tankParams["PM_Tank-EndShapeLength"], tankParams["PM_Tank-TankEndShape"])
                .SetTankReferenceHeightParameter(tankParams["PM_Tank-ReferenceHeight"])
                .SetTankShapeParameters(tankParams["PM_Tank-TankShape"], tankParams["PM_Tank-TankShapeHeight"], tankParams["PM_Tank-TankShapeWidth"])
                .SetTankTopParameters(tankParams["PM_Tank-TopShapeHeight"], tankParams["PM_Tank-TankTopShape"])
                .SetTypeParameters(tankParams["PM_Tank-ProductType"], tankParams["PM_Tank-MountingType"])
                .Build());

            // The geometry page takes names rather than cache entries, and it uses parameters the
            // cache does not hold: reference offset, pipe diameter and tank shape length.
            this.Pages.Add((IPage)new GsGeometryViewModelBuilder(this.UipTools, this, false)
                .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength", "PM_Tank-MountingType")
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                .SetBottomOffset("PM_Tank-BottomOffset")
                .SetEndShapeParameters("PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
                .SetHeightParameters("PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight", "PM_Tank-BottomShapeHeight")
                .SetReferenceParameters("PM_Tank-ReferenceHeight", "PM_Tank-ReferenceOffset")
                .SetShapeParameters("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankBottomShape")
                .SetSizingParameters("PM_Tank-PipeDiameter", "PM_Tank-TankShapeWidth", "PM_Tank-TankShapeLength")
                .Build());

            // Volume
            var strapPoints = new StringPair[50];
            // Strapping points are numbered 1 to 50 in the parameter names but stored from index
            // 0.
            for (int i = 1; i <= 50; i++)
            {
                // For example, i = 1 gives "PM_Volume-StrapPointLevel1" and
                // "PM_Volume-StrapPointVolume1" at strapPoints[0], and i = 50 fills
                // strapPoints[49].
                strapPoints[i - 1] = new StringPair($"PM_Volume-StrapPointLevel{i}", $"PM_Volume-StrapPointVolume{i}");
            }

            // The number of strap points in use is passed as its own parameter beside the fixed
            // table of 50 pairs.
            var volumeViewModel = new GsVolumeHartViewModelBuilder(this.UipTools, this)
                .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength", "PM_Tank-MountingType")
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                .SetHeightParameters("PM_Tank-ReferenceHeight", "PM_Tank-TankShapeHeight", "PM_Tank-BottomShapeHeight")
                .SetLengthParameters("PM_Tank-EndShapeLength", "PM_Tank-TankShapeLength")
                .SetShapeParameters("PM_Tank-TankShape", "PM_Tank-TankBottomShape", "PM_Tank-TankEndShape")
                .SetSizingParameters("PM_Tank-BottomOffset", "PM_Tank-TankShapeWidth")
                .SetStrappingPointParameters("PM_Volume-NofStrapPoints", strapPoints)
                .SetTankTopParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
                .SetVolumeParameters("PM_Volume-VolCalcMethod", "PM_Volume-VolumeOffset", "VolumeTableStatusLocal")
                .SetVariableAssignmentParameters(variables)
                .Build();
            // The wrapper's condition is always true. Validity and whether the wizard may go on
            // are both delegated to the volume view model.
            this.Pages.Add(new WizardPageWrapperViewModel(this.UipTools, this, true, volumeViewModel, () => true, volumeViewModel.CheckValidity)
            {
                CanMoveToNextPageFunction = volumeViewModel.CanMoveToNextPage
            });

            // Scaled variable
            var scaledVariableViewModel = new GsScaledVariableViewModel(this.UipTools, this, p => variables.Any(v => p[v].DisplayValue.Equals("6")), variables);
            // The predicate is true when any of the four variable assignments shows the text "6",
            // which is the code the lists above give the scaled variable. The page is wrapped like
            // the volume page, with its own validity and next-page checks.
            this.Pages.Add(new WizardPageWrapperViewModel(this.UipTools, this, true, scaledVariableViewModel, () => true, scaledVariableViewModel.CheckValidity)
            {
                CanMoveToNextPageFunction = scaledVariableViewModel.CanMoveToNextPage
            });

            // User defined variable
            this.Pages.Add((IPage)new GsUserDefinedVariableHartViewModelBuilder(this.UipTools, this, true)
                .SetPrimaryVariableParameter("AoutCtrl-PVAssignment")
                .SetVariablesParameters("CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3")
                .SetUserDefSourceIreg("PM_MeasVars-UserDef_SourceIreg")
                .SetUserVariableName("CM_Display-UserVarName")
                .SetUserVariableUnit("CM_Display-UserVarUnit")
                .SetUserDefinedVariableIndex("9")
                .Build());

            // Auxiliary range
            var auxiliarySources = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(11u, "STR_none"),
                new LocalizedEnumeratedParameterEntry(0u, "STR_Level"),
                new LocalizedEnumeratedParameterEntry(1u, "STR_Distance"),
                new LocalizedEnumeratedParameterEntry(4u, "STR_Volume"),
                new LocalizedEnumeratedParameterEntry(6u, "STR_ScaledVariable"),
                new LocalizedEnumeratedParameterEntry(10u, "STR_ElectronicsTemperature"),
                new LocalizedEnumeratedParameterEntry(5u, "STR_SignalQuality"),
                new LocalizedEnumeratedParameterEntry(2u, "STR_LevelRate"),
                new LocalizedEnumeratedParameterEntry(3u, "STR_SignalStrength"),
                new LocalizedEnumeratedParameterEntry(9u, "STR_UserDefinedVariable")
            };

            // Index "8" is the code for the auxiliary percent of range in variableValues. The
            // auxiliary sources are that list without 7 and 8, so the auxiliary range cannot take
            // either percent-of-range value as its source.
            this.Pages.Add((IPage)new GsAuxiliaryRangeHartViewModelBuilder(this.UipTools, this, true)
                .AuxiliaryVariable("PM_MeasVars-POR_SourceDV", auxiliarySources)
                .AuxiliaryRanges("PM_MeasVars-POR_ValueAt_0_percent", "PM_MeasVars-POR_ValueAt_100_percent")
                .UnitHandler(DynamicUnitParameterProvider.CreateDynamicUnitHandler(this.UipTools.Device))
                .PaidParameterHelper(new PaidParameterHelper())
                .VariableMapping("AoutCtrl-PVAssignment", "CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3")
                .AuxiliaryIndex("8")
                .Build());

            // Environment
            this.Pages.Add((IPage)new GsEnvironmentViewModelBuilder(this.UipTools, this, true)
                .ReferencePosition("PM_Tank-ReferenceHeight")
                .SetHeightParameters("PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight")
                .SetTankShapeSizeParameters("PM_Tank-TankShapeWidth", "PM_Tank-EndShapeLength")
                .SetBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
                .TankShape("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankEndShape")
                .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
                .Antenna("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                .SetProductTypeOptions("IsOptionLiquidEnabled", "IsOptionSolidEnabled")
                .Build());

            // Loop current
            this.Pages.Add((IPage)new GsAlarmSaturationViewModelBuilder(this.UipTools, this, false)
                .SetAlarmCurrentParameters("AoutCtrl-LowAlarmCurrent", "AoutCtrl-HighAlarmCurrent")
                .SetSaturationCurrentParameters("AoutCtrl-LowSaturationCurrent", "AoutCtrl-HighSaturationCurrent")
                .SetUsedAlarmCurrentParameters("AoutInfo-LowAlarmCurrent", "AoutInfo-HighAlarmCurrent")
                .SetUsedSaturationCurrentParameters("AoutInfo-LowSaturationCurrent", "AoutInfo-HighSaturationCurrent")
                .SetAlarmSaturationType("AoutCtrl-AlarmSaturationConfig")
                .SetAlarmMode("AoutCtrl-AlarmCurrentConfig")
                .Build());

            // Level verification
            var echoParameters = new EchoParameters[5];
            // Five echoes, indexed 0 to 4, with the same parameter names as the Fieldbus
            // verify-level page.
            for (int i = 0; i < 5; i++)
            {
                echoParameters[i] = new EchoParameters($"PM_VerifyLevelInfo-vlEchoID_{i}", $"PM_VerifyLevelInfo-vlEchoLevel_{i}", $"PM_VerifyLevelInfo-vlEchoAmpl_{i}");
            }

            // The status masks 268435456 and 16 equal 0x10000000 and 0x10, the same values the
            // Fieldbus verify-level page passes as its measurement status masks.
            this.Pages.Add((IPage)new GsVerifyLevelHartViewModelBuilder(this.UipTools, this, true)
                .SetEchoParameters(echoParameters)
                .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.GWRTransmitter, new DeviceControlInformationProvider())
                .SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status", "PM_Tank-UserLevelOffset")
                .SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
                .SetPrimaryVariableParameter("AoutCtrl-PVAssignment")
                .SetReferenceHeightParameter("PM_Tank-ReferenceHeight")
                .SetStatusMasks(268435456u, 16u)
                .SetTankBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
                .SetTankEndShapeParameters("PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
                .SetTankShapeParameters("PM_Tank-TankShape", "PM_Tank-TankShapeHeight", "PM_Tank-TankShapeWidth")
                .SetTopShapeParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
                .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
                .SetUllageRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
                .Build());

            // Safety mode again, then the summary
            this.Pages.Add((IPage)new GsEnableSafetyModeViewModelBuilder(this.UipTools, this, true)
                .DeviceStatus("PM_SystemInfo-OperationalMode", "Status-WriteProtectStatus")
                .SisMessage("CM_HostData-Scratch_0")
                .SisStatus("PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter")
                .SisOptions("IsSisEnabled", "OperationalMode")
                .Build());
            // The summary comes last, at index 19.
            this.Pages.Add(new GsSummaryHartViewModel(this.UipTools, this, false));

            // The step counter starts at 1 of 9. Both numbers are set apart from the Pages list,
            // which holds 20 entries.
            this.StepCount = 9;
            this.StepIndex = 1;

            // Start where the device's state lets the setup begin.
            if (!this.UipTools.Device.Options.IsWriteProtectedHardware)
            {
                // Without hardware write protection, the first blocking state wins: safety mode
                // opens page 0, which disables it.
                if (options.IsSafetyModeEnabled)
                {
                    this.CurrentPageInternal = this.Pages[0];
                }
                else if (this.UipTools.Device.Options.IsWriteProtected)
                {
                    // Software write protection, with safety mode off, opens the write protection
                    // page at index 1.
                    this.CurrentPageInternal = this.Pages[1];
                }
                else
                {
                    // With neither one, the setup goes to the operational mode page (index 2) only
                    // when SIS is enabled, and otherwise straight to identification (index 3).
                    this.CurrentPageInternal = options.IsSisEnabled ? this.Pages[2] : this.Pages[3];
                }
            }
            else
            {
                // Under hardware write protection, the safety mode and write protection pages are
                // skipped, and the same SIS choice between index 2 and 3 applies.
                this.CurrentPageInternal = options.IsSisEnabled ? this.Pages[2] : this.Pages[3];
            }
        }
    }
}
