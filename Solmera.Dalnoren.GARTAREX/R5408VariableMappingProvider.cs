using System;
using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.UI.Controls.Chart;
using Solmera.Dalnoren.UI.Controls.Tank;
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Handles mapping of device data.
    /// Primary purpose is to avoid compromising anything stored in database.
    /// </summary>
    public abstract class R5408VariableMappingProvider : VariableMappingProvider
    {
        #region Map
        /// <summary>
        /// Level
        /// </summary>
        public const uint MapLevel = 0x00000001;
        /// <summary>
        /// Level as string
        /// </summary>
        public const string MapLevelString = "0x00000001";

        /// <summary>
        /// Distance
        /// </summary>
        public const uint MapDistance = 0x00000002;
        /// <summary>
        /// Distance as string
        /// </summary>
        public const string MapDistanceString = "0x00000002";

        /// <summary>
        /// Level Rate
        /// </summary>
        public const uint MapLevelRate = 0x00000004;
        /// <summary>
        /// Level Rate as string
        /// </summary>
        public const string MapLevelRateString = "0x00000004";

        /// <summary>
        /// Signal Strength
        /// </summary>
        public const uint MapSignalStrength = 0x00000008;
        /// <summary>
        /// Signal Strength as string
        /// </summary>
        public const string MapSignalStrengthString = "0x00000008";

        /// <summary>
        /// Volume
        /// </summary>
        public const uint MapVolume = 0x00000010;
        /// <summary>
        /// Volume as string
        /// </summary>
        public const string MapVolumeString = "0x00000010";

        /// <summary>
        /// Internal Temperature
        /// </summary>
        public const uint MapInternalTemperature = 0x00000020;
        /// <summary>
        /// Internal Temperature as string
        /// </summary>
        public const string MapInternalTemperatureString = "0x00000020";

        /// <summary>
        /// Signal Quality
        /// </summary>
        public const uint MapSignalQuality = 0x00000040;
        /// <summary>
        /// Signal Quality as string
        /// </summary>
        public const string MapSignalQualityString = "0x00000040";

        /// <summary>
        /// Scaled variable
        /// </summary>
        public const uint MapScaledVariable = 0x00000080;
        /// <summary>
        /// Scaled variable as string
        /// </summary>
        public const string MapScaledVariableString = "0x00000080";

        /// <summary>
        /// Percent Range PV
        /// </summary>
        public const uint MapPercentRangePv = 0x00000100;
        /// <summary>
        /// Percent Range PV as string
        /// </summary>
        public const string MapPercentRangePvString = "0x00000100";

        /// <summary>
        /// Percent Range Auxiliary
        /// </summary>
        public const uint MapPercentRangeAuxiliary = 0x00000200;
        /// <summary>
        /// Percent Range Auxiliary as string
        /// </summary>
        public const string MapPercentRangeAuxiliaryString = "0x00000200";

        /// <summary>
        /// User defined variable
        /// </summary>
        public const uint MapUserDefinedVariable = 0x00000400;
        /// <summary>
        /// User defined variable as string
        /// </summary>
        public const string MapUserDefinedVariableString = "0x00000400";
        #endregion

        #region Index
        /// <summary>
        /// Level
        /// </summary>
        public const uint IndexLevel = 0;
        /// <summary>
        /// Level as string
        /// </summary>
        public const string IndexLevelString = "0";

        /// <summary>
        /// Distance
        /// </summary>
        public const uint IndexDistance = 1;
        /// <summary>
        /// Distance as string
        /// </summary>
        public const string IndexDistanceString = "1";

        /// <summary>
        /// Level Rate
        /// </summary>
        public const uint IndexLevelRate = 2;
        /// <summary>
        /// Level Rate as string
        /// </summary>
        public const string IndexLevelRateString = "2";

        /// <summary>
        /// Signal Strength
        /// </summary>
        public const uint IndexSignalStrength = 3;
        /// <summary>
        /// Signal Strength as string
        /// </summary>
        public const string IndexSignalStrengthString = "3";

        /// <summary>
        /// Volume
        /// </summary>
        public const uint IndexVolume = 4;
        /// <summary>
        /// Volume as string
        /// </summary>
        public const string IndexVolumeString = "4";

        /// <summary>
        /// Signal quality
        /// </summary>
        public const uint IndexSignalQuality = 5;
        /// <summary>
        /// Signal quality as string
        /// </summary>
        public const string IndexSignalQualityString = "5";

        /// <summary>
        /// Scaled variable
        /// </summary>
        public const uint IndexScaledVariable = 6;
        /// <summary>
        /// Scaled variable as string
        /// </summary>
        public const string IndexScaledVariableString = "6";

        /// <summary>
        /// Percent range PV
        /// </summary>
        public const uint IndexPercentRangePv = 7;
        /// <summary>
        /// Percent range PV as string
        /// </summary>
        public const string IndexPercentRangePvString = "7";

        /// <summary>
        /// Percent range auxiliary
        /// </summary>
        public const uint IndexPercentRangeAuxiliary = 8;
        /// <summary>
        /// Percent range auxiliary as string
        /// </summary>
        public const string IndexPercentRangeAuxiliaryString = "8";

        /// <summary>
        /// User defined variable
        /// </summary>
        public const uint IndexUserDefinedVariable = 9;
        /// <summary>
        /// User defined variable as string
        /// </summary>
        public const string IndexUserDefinedVariableString = "9";

        /// <summary>
        /// Temperature variable
        /// </summary>
        public const uint IndexTemperatureVariable = 10;
        /// <summary>
        /// Temperature variable as string
        /// </summary>
        public const string IndexTemperatureVariableString = "10";

        /// <summary>
        /// None
        /// </summary>
        public const uint IndexNone = 11;
        /// <summary>
        /// None as string
        /// </summary>
        public const string IndexNoneString = "11";
        #endregion

        #region Constructor

        public R5408VariableMappingProvider()
        {
        }

        public R5408VariableMappingProvider(int count)
            : base(count)
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Updates the variable data using the supplied device data.
        /// </summary>
        /// <param name="parameters">Parameters to use for update.</param>
        public abstract override void UpdateVariableData(ParameterCache parameters);
        #endregion

        #region Protected Methods
        /// <summary>
        /// Populate the variable data at the specified index using the variable index.
        /// </summary>
        /// <param name="index">Variable to set.</param>
        /// <param name="varTypeIndex">Type of data to use for this variable.</param>
        /// <param name="parameters">Parameter list.</param>
        protected void SetVariableData(int index, uint varTypeIndex, ParameterCache parameters)
        {
            // Stays true for every recognised index. Only the default case clears it.
            bool isEnabled = true;
            // The percent-range and user-defined cases set no mapping type, so they keep
            // Undefined.
            VariableMappingType mapType = VariableMappingType.Undefined;

            #region Switch statement for varTypeIndex
            // varTypeIndex takes the Index constants (0 to 11), not the Map bit flags. Values from
            // the two sets are not interchangeable. MapLevel (1) would select IndexDistance, and
            // MapVolume (0x10 = 16) falls into the default case and disables the variable.
            switch (varTypeIndex)
            {
                case IndexLevel:
                    // Keys must match the ParameterCache names exactly. Each case assigns a value
                    // and status pair, so the variable's value and status always come from the
                    // same measurement.
                    Variables[index].ValueParameter = parameters["CM_DvValues-Level_Value"];
                    Variables[index].StatusParameter = parameters["CM_DvValues-Level_Status"];
                    mapType = VariableMappingType.VolumeDisplay;
                    break;

                // Distance is read from the Ullage parameters. No parameter named Distance is
                // used.
                case IndexDistance:
                    Variables[index].ValueParameter = parameters["CM_DvValues-Ullage_Value"];
                    Variables[index].StatusParameter = parameters["CM_DvValues-Ullage_Status"];
                    mapType = VariableMappingType.VolumeDisplay;
                    break;

                case IndexLevelRate:
                    Variables[index].ValueParameter = parameters["CM_DvValues-LevelRate_Value"];
                    Variables[index].StatusParameter = parameters["CM_DvValues-LevelRate_Status"];
                    mapType = VariableMappingType.VolumeDisplay;
                    break;

                case IndexSignalStrength:
                    Variables[index].ValueParameter = parameters["CM_DvValues-SignalStrength_Value"];
                    Variables[index].StatusParameter = parameters["CM_DvValues-SignalStrength_Status"];
                    mapType = VariableMappingType.VolumeDisplay;
                    break;

                case IndexVolume:
                    Variables[index].ValueParameter = parameters["CM_DvValues-Volume_Value"];
                    Variables[index].StatusParameter = parameters["CM_DvValues-Volume_Status"];
                    mapType = VariableMappingType.Default;
                    break;

                // Index order does not follow the Map bit order. MapInternalTemperature is 0x20
                // (bit 5), while index 5 is signal quality. Temperature is index 10, and it has no
                // Map constant.
                case IndexSignalQuality:
                    Variables[index].ValueParameter = parameters["CM_DvValues-SignalQuality_Value"];
                    Variables[index].StatusParameter = parameters["CM_DvValues-SignalQuality_Status"];
                    mapType = VariableMappingType.TemperatureDisplay;
                    break;

                case IndexScaledVariable:
                    Variables[index].ValueParameter = parameters["CM_DvValues-ScaledVariable_Value"];
                    Variables[index].StatusParameter = parameters["CM_DvValues-ScaledVariable_Status"];
                    mapType = VariableMappingType.VolumeDisplay;
                    break;

                // This case and the next two leave mapType as Undefined.
                case IndexPercentRangePv:
                    Variables[index].ValueParameter = parameters["CM_DvValues-PvPercOfRange_Value"];
                    Variables[index].StatusParameter = parameters["CM_DvValues-PvPercOfRange_Status"];
                    break;

                case IndexPercentRangeAuxiliary:
                    Variables[index].ValueParameter = parameters["CM_DvValues-AuxPercOfRange_Value"];
                    Variables[index].StatusParameter = parameters["CM_DvValues-AuxPercOfRange_Status"];
                    break;

                case IndexUserDefinedVariable:
                    Variables[index].ValueParameter = parameters["CM_DvValues-UserDefVariable_Value"];
                    Variables[index].StatusParameter = parameters["CM_DvValues-UserDefVariable_Status"];
                    break;

                case IndexTemperatureVariable:
                    // The temperature index reads the electronics temperature parameters.
                    Variables[index].ValueParameter = parameters["CM_DvValues-ElecTemperature_Value"];
                    Variables[index].StatusParameter = parameters["CM_DvValues-ElecTemperature_Status"];
                    mapType = VariableMappingType.TemperatureDisplay;
                    break;

                // not defined for variable index > IndexTemperatureVariable
                default:
                    // IndexNone (11) and any index above 10 end up here. The variable is disabled,
                    // but it still gets non-null parameters, as the comment below requires.
                    isEnabled = false;
                    // Initialized values required to avoid throwing Null ref exception in Dynamic Bar Graph 
                    Variables[index].ValueParameter = parameters["CM_DvValues-UserDefVariable_Value"];
                    Variables[index].StatusParameter = parameters["CM_DvValues-UserDefVariable_Status"];
                    break;
            }
            #endregion

            // Set after the switch, so every path, including the default, writes both the enabled
            // flag and the mapping type. index must refer to an entry that already exists in
            // Variables.
            Variables[index].IsEnabled = isEnabled;
            Variables[index].MappingType = mapType;
        }
        #endregion
    }
}
