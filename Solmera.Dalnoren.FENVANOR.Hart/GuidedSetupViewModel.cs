/*
 * Builds the ordered list of pages for a guided setup wizard for a level-measuring device, then
 * picks the page the wizard opens on from the device's current protection state. The constructor
 * registers a few parameters on the base page's cache and fills a separate tank cache whose
 * entries are shared by the four tank-shape pages. It prepares enumeration tables and
 * parameter-name arrays, then appends each page through a builder or, for identification, volume
 * and scaled variable, through a wrapper that takes delegates for availability, validity and
 * moving on. The start-page choice indexes the first four pages added, so their order is a fixed
 * rule. IsSisEnabled reads the SIS option fresh on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// Wizard whose whole page list and start position are set up in the constructor; the only
    /// other member is the SIS option accessor at the end.
    /// </summary>
    public class GuidedSetupViewModel : GuidedSetupPageBase
    {
        /// <summary>
        /// The parent page and tool set are handed to the base class and then passed to every
        /// builder and wrapper as UipTools and this, so every page works against the same device.
        /// </summary>
        public GuidedSetupViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            // These four go into the base page's own Parameters cache, not the tank cache below;
            // all are registered with HANDLE_ERROR.
            Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.HANDLE_ERROR);
            Parameters.AddParameter("PM_Volume-VolCalcMethod", ParameterHandling.HANDLE_ERROR);
            Parameters.AddParameter("PM_ScaledVar-CalcMethod", ParameterHandling.HANDLE_ERROR);
            Parameters.AddParameter("PM_SystemInfo-OperationalMode", ParameterHandling.HANDLE_ERROR);

            // A separate cache bound to the same device. Only the four tank-shape builders below
            // receive entries from it through its string indexer; later builders get plain
            // parameter names instead.
            var tankParameters = new ParameterCache(UipTools.Device);
            // Every key read later through tankParameters[...] must be registered here, and the
            // spelling must match exactly, because the indexer looks entries up by these same
            // strings.
            tankParameters.AddParameter("PM_Tank-ReferenceHeight", ParameterHandling.HANDLE_ERROR);
            tankParameters.AddParameter("PM_Tank-TankShapeHeight", ParameterHandling.HANDLE_ERROR);
            tankParameters.AddParameter("PM_Tank-TankShapeWidth", ParameterHandling.HANDLE_ERROR);
            tankParameters.AddParameter("PM_Tank-BottomOffset", ParameterHandling.HANDLE_ERROR);
            tankParameters.AddParameter("PM_Tank-TopShapeHeight", ParameterHandling.HANDLE_ERROR);
            tankParameters.AddParameter("PM_Tank-BottomShapeHeight", ParameterHandling.HANDLE_ERROR);
            tankParameters.AddParameter("PM_Tank-EndShapeLength", ParameterHandling.HANDLE_ERROR);
            // The four shape selectors use the AddParameter overload without a handling argument,
            // unlike the numeric tank values around them.
            tankParameters.AddParameter("PM_Tank-TankShape");
            tankParameters.AddParameter("PM_Tank-TankBottomShape");
            tankParameters.AddParameter("PM_Tank-TankTopShape");
            tankParameters.AddParameter("PM_Tank-TankEndShape");
            tankParameters.AddParameter("PM_Tank-MountingType", ParameterHandling.HANDLE_ERROR);
            tankParameters.AddParameter("PM_Tank-ProductType", ParameterHandling.HANDLE_ERROR);
            tankParameters.AddParameter("PM_Tank-AntennaType", ParameterHandling.HANDLE_ERROR);
            // Safety mode
            Pages.Add((IPage)new GsDisableSafetyModeViewModelBuilder(UipTools, this, true)
                .DeviceStatus(
                    "PM_SystemInfo-OperationalMode",
                    "Status-WriteProtectStatus")
                .SisMessage("CM_HostData-Scratch_0")
                .SisStatus(
                    "PM_SystemInfo-SISModeTimeStamp",
                    "PM_SystemInfo-SISModeCounter")
                .SisOptions(
                    "IsSafetyModeEnabled")
                .Build());

            // Write-protection
            Pages.Add((IPage)new GsWriteProtectionHartViewModelBuilder(UipTools, this, true)
                .DeviceStatus("Status-WriteProtectStatus")
                .SisOptions("IsSafetyModeEnabled")
                .Build());

            // Operational Mode
            Pages.Add((IPage)new GsOperationalModeViewModelBuilder(UipTools, this, true)
                .OperationalMode("PM_SystemInfo-OperationalMode")
                .SisOptions("OperationalMode", "IsSisEnabled")
                .Build());

            // The identification page is built but not added directly; the wrapper below adds it
            // and gives it a condition.
            var identificationPage = new IdentificationHartViewModelBuilder(UipTools, this)
                .Antenna("PM_Tank-AntennaType", null)
                .DeviceControlInformation(DeviceControlTransmitterHeadType.NonMagneticTransmitterHead, new DeviceControlInformationProvider())
                .DeviceModel("CM_Factory-FinalAssemblySerialNo_0", "CM_Factory-ModelCode_0")
                .Date("CM_HART-Date")
                .Tags("CM_HART-Tag", "CM_HART-LongTag")
                .DeviceName("STR_Pelvato3408LevelTransmitter")
                .Descriptor("CM_HART-Descriptor")
                .Message("CM_HART-Message")
                .PageHeader("STR_EnterTagForDevice")
                .SetBluetoothParameters("DeviceInfo-DeviceHWConfig", 16384u, "CM_BLEComInfo-ble_radio_uid_0")
                .SetMyAssetUrlParameter("CM_Factory-UrlString_0")
                .Build();

            // The lambda re-reads IsSisEnabled from the device options each time the wrapper calls
            // it, so it follows later option changes. No validity delegate is given, unlike the
            // volume and scaled-variable wrappers. The direct cast throws InvalidCastException if
            // Options is not an R3408DeviceOptions.
            Pages.Add(new WizardPageWrapperViewModel(UipTools, this, false, identificationPage,
                () => ((R3408DeviceOptions)UipTools.Device.Options).IsSisEnabled, null));


            // Each entry pairs a numeric device code with a string key; the same pattern is used
            // in every table below. Here 45, 48, 49, 44 and 47 are the length codes offered for
            // CM_Unit-LengthUnit.
            var parResultTableType = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(45u, "STR_MetersM"),
                new LocalizedEnumeratedParameterEntry(48u, "STR_CentimetersCm"),
                new LocalizedEnumeratedParameterEntry(49u, "STR_MillimetersMm"),
                new LocalizedEnumeratedParameterEntry(44u, "STR_FeetFt"),
                new LocalizedEnumeratedParameterEntry(47u, "STR_InchesIn")
            };

            // Only two codes, 32 and 33, are offered for CM_Unit-TemperatureUnit.
            var parResultTableTemperature = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(32u, "STR_DegreeCelciusDegC"),
                new LocalizedEnumeratedParameterEntry(33u, "STR_DegreeFahrenheitDegF")
            };

            // The primary-variable assignment followed by the three variable-map slots. The same
            // four names are repeated inline for the volume, user-defined-variable and
            // auxiliary-range pages, so a rename has to reach all of those places.
            var variables = new string[] { "AoutCtrl-PVAssignment", "CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3" };

            // The five codes allowed for the primary variable: 0, 1, 4, 6 and 9. These are a
            // subset of parVariables below, which is the list offered for the other slots.
            var variableValues = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(0u, "STR_Level"),
                new LocalizedEnumeratedParameterEntry(1u, "STR_Ullage"),
                new LocalizedEnumeratedParameterEntry(4u, "STR_Volume"),
                new LocalizedEnumeratedParameterEntry(6u, "STR_ScaledVariable"),
                new LocalizedEnumeratedParameterEntry(9u, "STR_UserDefinedVariable")
            };

            // The full choice list for the variable slots, with 11 as the none entry. Codes 0, 4,
            // 6 and 9 here are the same numbers the measurement-range page is given as its length,
            // volume, scaled and user-defined mappings, and 9 matches the user-defined index "9",
            // so changing a code means changing those calls too.
            var parVariables = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(11u, "STR_none"),
                new LocalizedEnumeratedParameterEntry(0u, "STR_Level"),
                new LocalizedEnumeratedParameterEntry(1u, "STR_Ullage"),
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

            // Maps a variable code to either a unit parameter name, null, or a localized
            // not-supported message. Codes 5, 6 and 9 depend on licence options that are read
            // once, here, while the constructor runs. For example, with the scaled-variable option
            // off, key 6 holds a LocalizedString rather than "CM_Display-ScaledVarUnit", and it
            // stays that way for the life of this wizard even if the option changes later.
            var variableMaps = new Dictionary<int, object>
            {
                { 0, "CM_Unit-LengthUnit" },
                { 1, "CM_Unit-LengthUnit" },
                { 2, "CM_Unit-VelocityUnit" },
                { 4, "CM_Unit-VolumeUnit" },
                { 5, ((R3408DeviceOptions)UipTools.Device.Options).IsOptionSignalQualityEnabled ? null : new LocalizedString("STR_VariableNotSupportedUpgradeRequired")},
                { 6, ((R3408DeviceOptions)UipTools.Device.Options).IsOptionScaledVariableEnabled ? (object)"CM_Display-ScaledVarUnit" : new LocalizedString("STR_VariableNotSupportedUpgradeRequired")},
                { 9, ((R3408DeviceOptions)UipTools.Device.Options).IsOptionUserDefinedVariableEnabled ? (object)"CM_Display-UserVarUnit" : new LocalizedString("STR_VariableNotSupportedUpgradeRequired")},
                { 10, "CM_Unit-TemperatureUnit" }
            };
            // Keyed by the string form of the codes rather than by int. It has "8", which
            // variableMaps lacks, and no "5". Codes 6 and 9 are false and the rest true. The two
            // maps are passed together to SetVariableMaps.
            var variableMaps2 = new Dictionary<string, bool>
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
            // Velocity codes for CM_Unit-VelocityUnit, the same unit parameter that variableMaps
            // gives for code 2.
            var parResultTableVelocity = new List<ParameterValidationEntry<uint>>()
            {
                new LocalizedEnumeratedParameterEntry(21u, "STR_MetersPerSecondMS"),
                new LocalizedEnumeratedParameterEntry(120u, "STR_MetersPerHourMH"),
                new LocalizedEnumeratedParameterEntry(20u, "STR_FeetPerSecondFtS"),
                new LocalizedEnumeratedParameterEntry(114u, "STR_InchesPerSecondInS"),
                new LocalizedEnumeratedParameterEntry(115u, "STR_InchesPerMinuteInMin")
            };

            // Eight volume codes for CM_Unit-VolumeUnit, the unit parameter that variableMaps
            // gives for code 4.
            var parResultTableVolume = new List<ParameterValidationEntry<uint>>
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
            // Review HART Prompts
            Pages.Add((IPage)new GsVariablesHartViewModelBuilder(UipTools, this, false)
                .SetSoftwareFuncActiveParameter("DeviceInfo-SwFuncActive")
                .SetLengthUnitParameters("CM_Unit-LengthUnit", parResultTableType)
                .SetTemperatureUnitParameters("CM_Unit-TemperatureUnit", parResultTableTemperature)
                .SetVariableAssignmentParameters(variables, variableValues, parVariables)
                .SetVariableMaps(variableMaps, variableMaps2)
                .SetUserScaledUnits("CM_Display-UserVarUnit", "CM_Display-ScaledVarUnit")
                .SetVelocityUnitParameters("CM_Unit-VelocityUnit", parResultTableVelocity)
                .SetVolumeUnitParameters("CM_Unit-VolumeUnit", parResultTableVolume)
                .Build());


            // Antenna selection
            Pages.Add(new GsAntennaViewModel(UipTools, this, false));

            //// Tank setup parameters
            Pages.Add((IPage)new GsTankShapeViewModelBuilder(UipTools, this, false)
                .SetAntennaParameters(tankParameters["PM_Tank-AntennaType"], null)
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.NonMagneticTransmitterHead, new DeviceControlInformationProvider())
                .SetTankBottomParameters(
                    tankParameters["PM_Tank-BottomOffset"],
                    tankParameters["PM_Tank-BottomShapeHeight"],
                    tankParameters["PM_Tank-TankBottomShape"])
                .SetTankEndParameters(tankParameters["PM_Tank-EndShapeLength"], tankParameters["PM_Tank-TankEndShape"])
                .SetTankReferenceHeightParameter(tankParameters["PM_Tank-ReferenceHeight"])
                .SetTankShapeParameters(
                    tankParameters["PM_Tank-TankShape"],
                    tankParameters["PM_Tank-TankShapeHeight"],
                    tankParameters["PM_Tank-TankShapeWidth"])
                .SetTankTopParameters(tankParameters["PM_Tank-TopShapeHeight"], tankParameters["PM_Tank-TankTopShape"])
                .SetTypeParameters(tankParameters["PM_Tank-ProductType"], tankParameters["PM_Tank-MountingType"])
                .Build());

            // The bottom, top and end shape pages get the same setter chain as the tank shape page
            // above and the same entry objects from tankParameters, so all four work on shared
            // parameter instances. Unlike the tank shape page, these three pass true as their
            // third argument.
            Pages.Add((IPage)new GsTankBottomShapeViewModelBuilder(UipTools, this, true)
                .SetAntennaParameters(tankParameters["PM_Tank-AntennaType"], null)
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.NonMagneticTransmitterHead, new DeviceControlInformationProvider())
                .SetTankBottomParameters(
                    tankParameters["PM_Tank-BottomOffset"],
                    tankParameters["PM_Tank-BottomShapeHeight"],
                    tankParameters["PM_Tank-TankBottomShape"])
                .SetTankEndParameters(tankParameters["PM_Tank-EndShapeLength"], tankParameters["PM_Tank-TankEndShape"])
                .SetTankReferenceHeightParameter(tankParameters["PM_Tank-ReferenceHeight"])
                .SetTankShapeParameters(
                    tankParameters["PM_Tank-TankShape"],
                    tankParameters["PM_Tank-TankShapeHeight"],
                    tankParameters["PM_Tank-TankShapeWidth"])
                .SetTankTopParameters(tankParameters["PM_Tank-TopShapeHeight"], tankParameters["PM_Tank-TankTopShape"])
                .SetTypeParameters(tankParameters["PM_Tank-ProductType"], tankParameters["PM_Tank-MountingType"])
                .Build());

            // The same entries again. A change to one of these four chains should normally be
            // copied to the other three to keep them in step.
            Pages.Add((IPage)new GsTankTopShapeViewModelBuilder(UipTools, this, true)
                .SetAntennaParameters(tankParameters["PM_Tank-AntennaType"], null)
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.NonMagneticTransmitterHead, new DeviceControlInformationProvider())
                .SetTankBottomParameters(
                    tankParameters["PM_Tank-BottomOffset"],
                    tankParameters["PM_Tank-BottomShapeHeight"],
                    tankParameters["PM_Tank-TankBottomShape"])
                .SetTankEndParameters(tankParameters["PM_Tank-EndShapeLength"], tankParameters["PM_Tank-TankEndShape"])
                .SetTankReferenceHeightParameter(tankParameters["PM_Tank-ReferenceHeight"])
                .SetTankShapeParameters(
                    tankParameters["PM_Tank-TankShape"],
                    tankParameters["PM_Tank-TankShapeHeight"],
                    tankParameters["PM_Tank-TankShapeWidth"])
                .SetTankTopParameters(tankParameters["PM_Tank-TopShapeHeight"], tankParameters["PM_Tank-TankTopShape"])
                .SetTypeParameters(tankParameters["PM_Tank-ProductType"], tankParameters["PM_Tank-MountingType"])
                .Build());

            // This is the last page that takes parameter entries rather than names; from here on
            // builders get string names.
            Pages.Add((IPage)new GsTankEndShapeViewModelBuilder(UipTools, this, true)
                .SetAntennaParameters(tankParameters["PM_Tank-AntennaType"], null)
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.NonMagneticTransmitterHead, new DeviceControlInformationProvider())
                .SetTankBottomParameters(
                    tankParameters["PM_Tank-BottomOffset"],
                    tankParameters["PM_Tank-BottomShapeHeight"],
                    tankParameters["PM_Tank-TankBottomShape"])
                .SetTankEndParameters(tankParameters["PM_Tank-EndShapeLength"], tankParameters["PM_Tank-TankEndShape"])
                .SetTankReferenceHeightParameter(tankParameters["PM_Tank-ReferenceHeight"])
                .SetTankShapeParameters(
                    tankParameters["PM_Tank-TankShape"],
                    tankParameters["PM_Tank-TankShapeHeight"],
                    tankParameters["PM_Tank-TankShapeWidth"])
                .SetTankTopParameters(tankParameters["PM_Tank-TopShapeHeight"], tankParameters["PM_Tank-TankTopShape"])
                .SetTypeParameters(tankParameters["PM_Tank-ProductType"], tankParameters["PM_Tank-MountingType"])
                .Build());

            // Gets names instead of cache entries. It also names PM_Tank-ReferenceOffset and
            // PM_Tank-TankShapeLength, which are not in tankParameters, and passes null as the
            // first sizing argument.
            Pages.Add((IPage)new GsGeometryViewModelBuilder(UipTools, this, false)
                .SetAntennaParameters("PM_Tank-AntennaType", null, "PM_Tank-MountingType")
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.NonMagneticTransmitterHead, new DeviceControlInformationProvider())
                .SetBottomOffset("PM_Tank-BottomOffset")
                .SetEndShapeParameters("PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
                .SetHeightParameters("PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight", "PM_Tank-BottomShapeHeight")
                .SetReferenceParameters("PM_Tank-ReferenceHeight", "PM_Tank-ReferenceOffset")
                .SetShapeParameters("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankBottomShape")
                .SetSizingParameters(null, "PM_Tank-TankShapeWidth", "PM_Tank-TankShapeLength")
                .Build());

            // Volume setup page
            const int nBulkTable = 50;
            // Fifty level/volume name pairs for the strapping table. The names are numbered from 1
            // but the array is indexed from 0.
            var volBulkTable = new StringPair[nBulkTable];
            // The loop runs i = 1..50 inclusive, so every slot 0..49 is filled and none stays
            // null.
            for (var i = 1; i <= nBulkTable; ++i)
            {
                // Worked case: i = 1 stores ("PM_Volume-StrapPointLevel1",
                // "PM_Volume-StrapPointVolume1") in slot 0; i = 50 stores the names ending in 50
                // in slot 49.
                volBulkTable[i - 1] = new StringPair(string.Format("PM_Volume-StrapPointLevel{0}", i),
                    string.Format("PM_Volume-StrapPointVolume{0}", i));
            }

            // Kept in a variable because its CheckValidity and CanMoveToNextPage methods are
            // handed to the wrapper below. It receives the strapping name array and the
            // number-of-points parameter name together.
            var volumeVm = new GsVolumeHartViewModelBuilder(UipTools, this)
                .SetAntennaParameters("PM_Tank-AntennaType", null, "PM_Tank-MountingType")
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.NonMagneticTransmitterHead, new DeviceControlInformationProvider())
                .SetHeightParameters("PM_Tank-ReferenceHeight", "PM_Tank-TankShapeHeight", "PM_Tank-BottomShapeHeight")
                .SetLengthParameters("PM_Tank-EndShapeLength", "PM_Tank-TankShapeLength")
                .SetShapeParameters("PM_Tank-TankShape", "PM_Tank-TankBottomShape", "PM_Tank-TankEndShape")
                .SetSizingParameters("PM_Tank-BottomOffset", "PM_Tank-TankShapeWidth")
                .SetStrappingPointParameters("PM_Volume-NofStrapPoints", volBulkTable)
                .SetTankTopParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
                .SetVolumeParameters("PM_Volume-VolCalcMethod", "PM_Volume-VolumeOffset", "VolumeTableStatusLocal") // local parameter from VolumePage
                .SetVariableAssignmentParameters(new[] { "AoutCtrl-PVAssignment", "CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3" })
                .Build();
            // The availability delegate is a constant true, where the identification wrapper
            // supplies the SIS check. Validity is delegated to the volume view model.
            // CanMoveToNextPageFunction is set in the object initializer, so it is assigned right
            // after the wrapper's constructor runs. Both method groups are bound to this volumeVm
            // instance.
            Pages.Add(new WizardPageWrapperViewModel(UipTools, this, true, volumeVm, () => true, volumeVm.CheckValidity)
                {
                    CanMoveToNextPageFunction = volumeVm.CanMoveToNextPage
                });

            // Scaled Variable
            var scVariableVm = new GsScaledVariableViewModel(UipTools, this);
            // Same wrapping pattern as the volume page: always available, with validity and
            // forward navigation delegated to the scaled-variable view model built just above.
            Pages.Add(new WizardPageWrapperViewModel(UipTools, this, true, scVariableVm, () => true, scVariableVm.CheckValidity) 
                    { CanMoveToNextPageFunction = scVariableVm.CanMoveToNextPage });

            // User defined variable page
            Pages.Add((IPage)new GsUserDefinedVariableHartViewModelBuilder(UipTools, this, true)
                .SetPrimaryVariableParameter("AoutCtrl-PVAssignment")
                .SetVariablesParameters("CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3")
                .SetUserDefSourceIreg("PM_MeasVars-UserDef_SourceIreg")
                .SetUserVariableName("CM_Display-UserVarName")
                .SetUserVariableUnit("CM_Display-UserVarUnit")
                .SetUserDefinedVariableIndex("9")
                .Build());
            // Measurement Range
            Pages.Add((IPage)new GsMeasurementRangeViewModelBuilder(UipTools, this, false)
                .Antenna("PM_Tank-AntennaType", null)
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.NonMagneticTransmitterHead, new DeviceControlInformationProvider())
                .LengthMapping(0u, 1u)
                .LengthUnits("LengthUnit_m", "PresentationLengthUnit")
                .PrimaryVariableRangeUnits("DevicePvRangeUnit", "PresentationPvRangeUnit")
                .ReferencePositionAndOffset("PM_Tank-ReferenceHeight", "PM_Tank-ReferenceOffset")
                .ScaledVariableMapping(6u)
                .SetBottomParameters(
                    "PM_Tank-BottomOffset",
                    "PM_Tank-TankBottomShape",
                    "PM_Tank-BottomShapeHeight")
                .SetHeightParameters("PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight")
                .SetLevelSensorLimitParameters("CM_DvLimits-Level_MinLimit", "CM_DvLimits-Level_MaxLimit")
                .SetScaledVariableSensorLimitParameters("CM_DvLimits-ScaledVariable_MinLimit", "CM_DvLimits-ScaledVariable_MaxLimit")
                .SetTankShapeSizeParameters("PM_Tank-TankShapeWidth", "PM_Tank-EndShapeLength")
                .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
                .SetUllageSensorLimitParameters("CM_DvLimits-Ullage_MinLimit", "CM_DvLimits-Ullage_MaxLimit")
                .SetUserDefinedVariableSensorLimitParameters("CM_DvLimits-UserDefVariable_MinLimit", "CM_DvLimits-UserDefVariable_MaxLimit")
                .SetUserScaledUnits("CM_Display-UserVarUnit", "CM_Display-ScaledVarUnit")
                .SetVolumeSensorLimitParameters("CM_DvLimits-Volume_MinLimit", "CM_DvLimits-Volume_MaxLimit")
                .TankShape("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankEndShape")
                .UserDefinedVariableMapping(9u)
                .VariableAssignment("AoutCtrl-PVAssignment")
                .VolumeMapping(4u)
                .VolumeUnits("VolumeUnit_m3", "PresentationVolumeUnit")
                .SetRangeValueParameters("AoutCtrl-LowerRangeValue", "AoutCtrl-UpperRangeValue")
                .Build());

            // Auxiliary range
            var resultParAuxSourceTable = new List<ParameterValidationEntry<uint>>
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
                new LocalizedEnumeratedParameterEntry(9u, "STR_UserDefinedVariable")
            };

            // The auxiliary source table matches parVariables except that it has no entry for code
            // 8, and code 1 uses STR_Distance where parVariables uses STR_Ullage. AuxiliaryIndex
            // is given as the string "8", the same code that variableMaps2 lists as "8". A fresh
            // dynamic unit handler and PaidParameterHelper are created for this page alone.
            Pages.Add((IPage)new GsAuxiliaryRangeHartViewModelBuilder(UipTools, this, true)
                .AuxiliaryVariable("PM_MeasVars-POR_SourceDV", resultParAuxSourceTable)
                .AuxiliaryRanges("PM_MeasVars-POR_ValueAt_0_percent", "PM_MeasVars-POR_ValueAt_100_percent")
                .UnitHandler(DynamicUnitParameterProvider.CreateDynamicUnitHandler(UipTools.Device))
                .PaidParameterHelper(new PaidParameterHelper())
                .VariableMapping("AoutCtrl-PVAssignment", 
                    "CM_VarMap-V1", "CM_VarMap-V2", "CM_VarMap-V3")
                .AuxiliaryIndex("8")
                .Build());

            // Environment
            Pages.Add((IPage)new GsEnvironmentViewModelBuilder(UipTools, this, true)
                .ReferencePosition("PM_Tank-ReferenceHeight")
                .SetHeightParameters("PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight")
                .SetTankShapeSizeParameters("PM_Tank-TankShapeWidth", "PM_Tank-EndShapeLength")
                .SetBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
                .TankShape("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankEndShape")
                .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
                .Antenna("PM_Tank-AntennaType", null)
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.NonMagneticTransmitterHead, new DeviceControlInformationProvider())
                .SetProductTypeOptions("IsOptionLiquidEnabled", "IsOptionSolidEnabled")
                .Build());

            // Loop Current
            Pages.Add((IPage)new GsAlarmSaturationViewModelBuilder(UipTools, this, false)
                .SetAlarmCurrentParameters("AoutCtrl-LowAlarmCurrent", "AoutCtrl-HighAlarmCurrent")
                .SetSaturationCurrentParameters("AoutCtrl-LowSaturationCurrent", "AoutCtrl-HighSaturationCurrent")
                .SetUsedAlarmCurrentParameters("AoutInfo-LowAlarmCurrent", "AoutInfo-HighAlarmCurrent")
                .SetUsedSaturationCurrentParameters("AoutInfo-LowSaturationCurrent", "AoutInfo-HighSaturationCurrent")
                .SetAlarmSaturationType("AoutCtrl-AlarmSaturationConfig")
                .SetAlarmMode("AoutCtrl-AlarmCurrentConfig")
                .Build());

            // Level Verification 
            var echoParameters = new EchoParameters[5];
            // Five echo slots, indexed 0..4. The array length and the loop bound are the same
            // literal 5 and must stay equal, or a slot is left null or the loop runs out of range.
            for (var echoIdx = 0; echoIdx < 5; ++echoIdx)
            {
                // Unlike the strapping names, these suffixes start at 0. For example, echoIdx = 0
                // gives "PM_VerifyLevelInfo-vlEchoID_0", "PM_VerifyLevelInfo-vlEchoLevel_0" and
                // "PM_VerifyLevelInfo-vlEchoAmpl_0".
                echoParameters[echoIdx] = new EchoParameters(
                    "PM_VerifyLevelInfo-vlEchoID_" + echoIdx,
                    "PM_VerifyLevelInfo-vlEchoLevel_" + echoIdx,
                    "PM_VerifyLevelInfo-vlEchoAmpl_" + echoIdx);
            }

            // The two status masks are single bits: 268435456 is 0x10000000 (bit 28) and 16 is
            // 0x10 (bit 4). The level and ullage range names give this page the values at the
            // lower and upper range values.
            Pages.Add((IPage)new GsVerifyLevelHartViewModelBuilder(UipTools, this, true)
                .SetEchoParameters(echoParameters)
                .SetAntennaParameters("PM_Tank-AntennaType", null)
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.NonMagneticTransmitterHead, new DeviceControlInformationProvider())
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

            // Review
            Pages.Add((IPage)new GsEnableSafetyModeViewModelBuilder(UipTools, this, true)
                .DeviceStatus("PM_SystemInfo-OperationalMode", "Status-WriteProtectStatus")
                .SisMessage("CM_HostData-Scratch_0")
                .SisStatus("PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter")
                .SisOptions("IsSisEnabled", "OperationalMode")
                .Build());

            // The summary page is appended last, after the enable-safety-mode page.
            Pages.Add(new GsSummaryHartViewModel(UipTools, this, false));           

            // Set correct "starting position" depending on the current state of the device
            StepCount = 9;
            // Both step counters are fixed values and are set the same way whichever start page
            // the branches below pick.
            StepIndex = 1;
            // Picks the start page from the first four pages added. Their indices hold only while
            // safety mode, write protection, operational mode and the identification wrapper are
            // added first, in that order. Hardware write protection is checked first; when it is
            // set, the safety-mode and software write-protection checks are skipped.
            if (!UipTools.Device.Options.IsWriteProtectedHardware)
            {
                // The cast throws InvalidCastException if the device options are some other type;
                // the same cast is repeated in every option read in this file.
                if (!((R3408DeviceOptions)UipTools.Device.Options).IsSafetyModeEnabled)
                {
                    // Reached only with hardware protection off and safety mode off. Software
                    // write protection then sends the wizard to the write-protection page before
                    // any SIS check.
                    if (!UipTools.Device.Options.IsWriteProtected)
                    {
                        // Worked case: no protection, safety mode off, SIS on leads to Pages[2];
                        // with SIS off it leads to Pages[3].
                        if (!((R3408DeviceOptions)UipTools.Device.Options).IsSisEnabled)
                        {
                            // Pages[3] is the wrapper around the identification page, not the
                            // identification view model itself.
                            CurrentPageInternal = Pages[3]; // Go to identification
                        }
                        else
                        {
                            CurrentPageInternal = Pages[2]; // Go to operational mode
                        }
                    }
                    else
                    {
                        CurrentPageInternal = Pages[1]; // Go to write protection
                    }
                }
                else
                {
                    // Safety mode takes precedence over software write protection and SIS, but
                    // only when hardware write protection is off.
                    CurrentPageInternal = Pages[0]; // Go to disable safety mode
                }
            }
            else //Write-protection hardware
            {
                // With hardware protection on, only the SIS option decides, so an enabled safety
                // mode or software lock does not lead to Pages[0] or Pages[1].
                if (!((R3408DeviceOptions)UipTools.Device.Options).IsSisEnabled)
                {
                    CurrentPageInternal = Pages[3]; // Go to identification
                }
                else
                {
                    CurrentPageInternal = Pages[2]; // Go to operational mode
                }
            }
        }

        // Used in a parameter's ValidityRule, without it, the ValidityRule will not be evaluted
        bool IsSisEnabled()
        {
            // Reads the option at call time rather than caching it, so each evaluation sees the
            // device's current SIS state. It uses the same cast as the constructor and throws
            // InvalidCastException on other option types.
            return ((R3408DeviceOptions)UipTools.Device.Options).IsSisEnabled;
        }
    }
}
