/*
 * A central catalogue of string keys that name device parameters, grouped by topic, so other
 * classes can index a ParameterCache or configure page builders with a named constant instead of a
 * literal. Most process variables come as a Value and Status pair.
 * R3408VariableMappingProvider.SetVariableData binds both halves of a pair to one variable slot,
 * and AlertSetupViewModel hands the signal quality keys to its page builder. Because each value is
 * public const, it is compiled into the code that uses it, so changing a key means rebuilding
 * every assembly that references it.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.FENVANOR
{
    /// <summary>
    /// Holds only public const strings, read as R3408Parameters.Name; the class has no state.
    /// </summary>
    public class R3408Parameters
    {
        //// --- Status Group ---

        // Device Information

        public const string TagHart = "CM_HART-Tag";
        public const string LongTag = "CM_HART-LongTag";
        /// <summary>
        /// The _0 ending of the two factory keys is part of the key text itself and must be kept
        /// wherever the key is used.
        /// </summary>
        public const string SerialNumber = "CM_Factory-FinalAssemblySerialNo_0";
        public const string ModelCode = "CM_Factory-ModelCode_0";
        public const string Descriptor = "CM_HART-Descriptor";
        public const string Message = "CM_HART-Message";
        public const string Date = "CM_HART-Date";
        public const string DeviceOptions = "DeviceInfo-SwFuncActive";
        public const string WriteProtectStatus = "Status-WriteProtectStatus";

        // Software / Hardware Revisions

        public const string DeviceRevisionHart = "CM_HartInfo-Cmd0DeviceRevision";
        /// <summary>
        /// The software revision keys come from the DeviceInfo family, while the HART revision keys
        /// come from the HartInfo and HART families, so these are distinct parameters.
        /// </summary>
        public const string DeviceSoftwareRevision = "DeviceInfo-ApplSWVerNum";
        public const string MinimumRequiredDeviceSoftwareRevision = "DeviceInfo-ReqInfoFileVerNum";
        public const string DeviceHardwareRevisionHart = "CM_HartInfo-Cmd0HardwareRevision";
        public const string HartProtocolRevision = "CM_HART-HartVersion";

        /// <summary>
        /// The sensor module and the transmitter each have an application key and a boot revision
        /// key; the analog output has only an application key here.
        /// </summary>
        public const string SensorModuleApplicationRevision = "BoardInfo-McuP_FirmwareVersion";
        public const string SensorModuleBootRevision = "BoardInfo-McuP_BootVersion";

        public const string TransmitterApplicationRevision = "BoardInfo-McuC_FirmwareVersion";
        public const string TransmitterBootRevision = "BoardInfo-McuC_BootVersion";

        public const string AnalogOutputApplicationRevision = "BoardInfo-McuA_FirmwareVersion";

        // Process Variables

        public const string LoopCurrentValue = "CM_DvValues-Current_Value";
        /// <summary>
        /// Each process variable below pairs a _Value key with a _Status key of the same stem.
        /// SetVariableData binds both halves of a pair to one slot, so adding a variable needs both
        /// constants.
        /// </summary>
        public const string LoopCurrentStatus = "CM_DvValues-Current_Status";

        public const string LevelValue = "CM_DvValues-Level_Value";
        public const string LevelStatus = "CM_DvValues-Level_Status";

        /// <summary>
        /// Named Distance but holding the Ullage keys; SetVariableData binds this pair for
        /// IndexDistance, which the alert variable list labels STR_Ullage.
        /// </summary>
        public const string DistanceValue = "CM_DvValues-Ullage_Value";
        public const string DistanceStatus = "CM_DvValues-Ullage_Status";

        public const string LevelRateValue = "CM_DvValues-LevelRate_Value";
        public const string LevelRateStatus = "CM_DvValues-LevelRate_Status";

        public const string SignalStrengthValue = "CM_DvValues-SignalStrength_Value";
        public const string SignalStrengthStatus = "CM_DvValues-SignalStrength_Status";

        public const string VolumeValue = "CM_DvValues-Volume_Value";
        public const string VolumeStatus = "CM_DvValues-Volume_Status";

        /// <summary>
        /// SignalQualityValue is used twice: paired with its status in SetVariableData, and on its
        /// own as the value key given to the alert setup signal quality page.
        /// </summary>
        public const string SignalQualityValue = "CM_DvValues-SignalQuality_Value";
        public const string SignalQualityStatus = "CM_DvValues-SignalQuality_Status";

        public const string ScaledVariableValue = "CM_DvValues-ScaledVariable_Value";
        public const string ScaledVariableStatus = "CM_DvValues-ScaledVariable_Status";

        /// <summary>
        /// Bound for IndexPercentRangePv, the choice that the alert variable list adds only for
        /// HART devices.
        /// </summary>
        public const string PvPercentOfRangeValue = "CM_DvValues-PvPercOfRange_Value";
        public const string PvPercentOfRangeStatus = "CM_DvValues-PvPercOfRange_Status";

        public const string AuxiliaryPercentOfRangeValue = "CM_DvValues-AuxPercOfRange_Value";
        public const string AuxiliaryPercentOfRangeStatus = "CM_DvValues-AuxPercOfRange_Status";

        /// <summary>
        /// Also serves as the fallback pair: SetVariableData binds it for IndexNone and for any
        /// unknown index, with the slot disabled.
        /// </summary>
        public const string UserDefinedVariableValue = "CM_DvValues-UserDefVariable_Value";
        public const string UserDefinedVariableStatus = "CM_DvValues-UserDefVariable_Status";

        public const string ElectronicsTemperatureValue = "CM_DvValues-ElecTemperature_Value";
        public const string ElectronicsTemperatureStatus = "CM_DvValues-ElecTemperature_Status";

        /// <summary>
        /// A lone value key with no status partner, taken from the level measurement info family
        /// instead of CM_DvValues.
        /// </summary>
        public const string SurfaceNoiseRatioValue = "PM_LevelMeasInfo-SurfaceSNR";

        // Variables

        public const string PrimaryVariable = "AoutCtrl-PVAssignment";
        /// <summary>
        /// Only the primary variable assignment comes from the analog output control family; the
        /// second to fourth come from the variable map keys V1 to V3.
        /// </summary>
        public const string SecondaryVariable = "CM_VarMap-V1";
        public const string ThirdVariable = "CM_VarMap-V2";
        public const string FourthVariable = "CM_VarMap-V3";

        public const string LowerRangeValue = "AoutCtrl-LowerRangeValue";
        public const string UpperRangeValue = "AoutCtrl-UpperRangeValue";

        /// <summary>
        /// Level and distance readings at the lower and upper range values, kept as four keys
        /// beside the two range value keys above.
        /// </summary>
        public const string LowerRangeValueLevel = "PM_RangeInfo-LevelAtLRV";
        public const string UpperRangeValueLevel = "PM_RangeInfo-LevelAtURV";
        public const string LowerRangeValueDistance = "PM_RangeInfo-UllageAtLRV";
        public const string UpperRangeValueDistance = "PM_RangeInfo-UllageAtURV";

        // Scaled / User Defined Variable

        public const string ScaledVariableName = "CM_Display-ScaledVarName";
        public const string ScaledVariableUnit = "CM_Display-ScaledVarUnit";
        public const string ScaledVariableSource = "PM_ScaledVar-InputVariable";
        public const string ScaledVariableCalculationMethod = "PM_ScaledVar-CalcMethod";

        public const string UserDefinedVariableName = "CM_Display-UserVarName";
        public const string UserDefinedVariableUnit = "CM_Display-UserVarUnit";
        /// <summary>
        /// The user-defined variable has a source key but, unlike the scaled variable, no
        /// calculation method key here.
        /// </summary>
        public const string UserDefinedVariableSource = "PM_MeasVars-UserDef_SourceIreg";

        // Tank

        public const string AntennaType = "PM_Tank-AntennaType";
        public const string TankConnectionLength = "PM_Tank-UserAnt_TCL";
        public const string AntennaGain = "PM_Tank-UserAnt_AntennaGain";
        public const string NearzoneThreshold = "PM_Tank-UserAnt_ThreshAtFlange";
        public const string NearzoneRange = "PM_Tank-UserAnt_ThreshRange";
        public const string UpperNullZone = "PM_Tank-HoldOffDist";
        /// <summary>
        /// Holds the UsedHoldOffDist key, separate from the configured HoldOffDist key;
        /// AlertSetupViewModel pairs a configured and a used measurement recovery time key the same
        /// way.
        /// </summary>
        public const string UzedUpperNullZone = "PM_LevelMeasInfo-UsedHoldOffDist";
        public const string ReferenceHeight = "PM_Tank-ReferenceHeight";
        public const string ReferenceOffset = "PM_Tank-ReferenceOffset";
        public const string BottomOffset = "PM_Tank-BottomOffset";
        public const string TankHeight = "PM_Tank-TankShapeHeight";
        public const string TankWidth = "PM_Tank-TankShapeWidth";
        public const string TankLength = "PM_Tank-TankShapeLength";
        public const string TopHeight = "PM_Tank-TopShapeHeight";
        public const string BottomHeight = "PM_Tank-BottomShapeHeight";
        public const string EndLength = "PM_Tank-EndShapeLength";
        public const string TankShape = "PM_Tank-TankShape";
        public const string TankTopShape = "PM_Tank-TankTopShape";
        public const string TankBottomShape = "PM_Tank-TankBottomShape";
        public const string TankEndShape = "PM_Tank-TankEndShape";
        public const string MountingType = "PM_Tank-MountingType";
        public const string ProductType = "PM_Tank-ProductType";
        public const string MaximumLevelRate = "PM_Tank-MaxLevelRate";
        public const string ProducDielectricRange = "PM_Tank-ProductDielecRange";
        public const string CalibrationOffset = "PM_Tank-UserLevelOffset";

        // Diagnostic

        public const string AlertSummary = "AlertBitTree-AlertSummary";
        public const string OperationTime = "PM_SystemInfo-OperationTime";
        public const string ShortLogInterval = "CM_MeasCtrl-ShortTermWriteInterval";
        public const string LongLogScaling = "CM_MeasCtrl-LongTermWriteIntervalFactor";

        // Echo Quality (Signal Quality)
        public const string MinSignalQuality = "PM_LevelMeasInfo-MinSignalQuality";
        /// <summary>
        /// These three keys, together with SignalQualityValue, are handed to the alert setup signal
        /// quality page builder.
        /// </summary>
        public const string MaxSignalQuality = "PM_LevelMeasInfo-MaxSignalQuality";
        public const string TimeSinceLastReset = "PM_LevelMeasInfo-TimeSinceLastSigQReset";

        // Bluetooth Radio Id
        public const string BluetoothRadioId = "CM_BLEComInfo-ble_radio_uid_0";
        /// <summary>
        /// Sits with the Bluetooth keys but uses the DeviceInfo family, like DeviceOptions.
        /// </summary>
        public const string DeviceHwConfig = "DeviceInfo-DeviceHWConfig";
        public const string BluetoothWirelessHost = "CM_BLEComInfo-ble_wireless_host";

        // Bluetooth involved parameters
        public const string BluetoothSecurityResets = "CM_BLEComInfo-ble_num_security_resets";
        /// <summary>
        /// The radio status key comes from CM_BLE, unlike the CM_BLEComInfo keys around it.
        /// </summary>
        public const string BluetoothRadioStatus = "CM_BLE-ble_radio_status";

    }
}
