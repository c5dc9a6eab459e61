/*
 * Maps device variable slots to the parameters behind them. Twelve numeric indices, each with a
 * matching decimal string, name the variable kinds. Derived providers call SetVariableData to bind
 * a slot's value and status parameters from a ParameterCache using R3408Parameters keys, then mark
 * the slot enabled and set its mapping type. Index 11, None, and any unknown index bind the
 * user-defined variable pair but leave the slot disabled. AlertSetupViewModel uses the same
 * indices as the values of its alert variable choices.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.FENVANOR
{
    using Solmera.Dalnoren.UI;

    public abstract class R3408VariableMappingProvider : VariableMappingProvider
    {
        /// <summary>
        /// Indices run from 0 to 11 without gaps; None is the highest, 11, not zero.
        /// </summary>
        public const uint IndexLevel = 0;
        /// <summary>
        /// Each string twin is a separate literal holding the same number in decimal. Nothing ties
        /// a pair together, so changing an index means editing its string as well.
        /// </summary>
        public const string IndexLevelString = "0";
        public const uint IndexDistance = 1;
        public const string IndexDistanceString = "1";
        public const uint IndexLevelRate = 2;
        public const string IndexLevelRateString = "2";
        public const uint IndexSignalStrength = 3;
        public const string IndexSignalStrengthString = "3";
        public const uint IndexVolume = 4;
        public const string IndexVolumeString = "4";
        public const uint IndexSignalQuality = 5;
        public const string IndexSignalQualityString = "5";
        public const uint IndexScaledVariable = 6;
        public const string IndexScaledVariableString = "6";
        public const uint IndexPercentRangePv = 7;
        public const string IndexPercentRangePvString = "7";
        public const uint IndexPercentRangeAuxiliary = 8;
        public const string IndexPercentRangeAuxiliaryString = "8";
        public const uint IndexUserDefinedVariable = 9;
        public const string IndexUserDefinedVariableString = "9";
        public const uint IndexTemperatureVariable = 10;
        public const string IndexTemperatureVariableString = "10";
        public const uint IndexNone = 11;
        public const string IndexNoneString = "11";

        protected R3408VariableMappingProvider()
            : base()
        {
        }

        protected R3408VariableMappingProvider(int count)
            : base(count)
        {
        }

        /// <summary>
        /// index selects the slot in Variables and varTypeIndex picks the kind of variable. For
        /// example, SetVariableData(2, IndexVolume, cache) gives slot 2 the volume value and status
        /// parameters, IsEnabled true and MappingType Volume.
        /// </summary>
        protected void SetVariableData(int index, uint varTypeIndex, ParameterCache parameters)
        {
            // Both start at their defaults and only the switch changes them; the zero value of
            // VariableMappingType stays in place for the percent-of-range and user-defined cases
            // and for default.
            var isEnabled = true;
            VariableMappingType mappingType = 0;

            switch (varTypeIndex)
            {
                case IndexLevel:
                    this.Variables[index].ValueParameter = parameters[R3408Parameters.LevelValue];
                    this.Variables[index].StatusParameter = parameters[R3408Parameters.LevelStatus];
                    // Level, distance, level rate, signal strength and scaled variable all share
                    // the LevelDistance mapping type.
                    mappingType = VariableMappingType.LevelDistance;
                    break;
                case IndexDistance:
                    this.Variables[index].ValueParameter = parameters[R3408Parameters.DistanceValue];
                    this.Variables[index].StatusParameter = parameters[R3408Parameters.DistanceStatus];
                    mappingType = VariableMappingType.LevelDistance;
                    break;
                case IndexLevelRate:
                    this.Variables[index].ValueParameter = parameters[R3408Parameters.LevelRateValue];
                    this.Variables[index].StatusParameter = parameters[R3408Parameters.LevelRateStatus];
                    mappingType = VariableMappingType.LevelDistance;
                    break;
                case IndexSignalStrength:
                    this.Variables[index].ValueParameter = parameters[R3408Parameters.SignalStrengthValue];
                    this.Variables[index].StatusParameter = parameters[R3408Parameters.SignalStrengthStatus];
                    mappingType = VariableMappingType.LevelDistance;
                    break;
                case IndexVolume:
                    this.Variables[index].ValueParameter = parameters[R3408Parameters.VolumeValue];
                    this.Variables[index].StatusParameter = parameters[R3408Parameters.VolumeStatus];
                    mappingType = VariableMappingType.Volume;
                    break;
                case IndexSignalQuality:
                    this.Variables[index].ValueParameter = parameters[R3408Parameters.SignalQualityValue];
                    this.Variables[index].StatusParameter = parameters[R3408Parameters.SignalQualityStatus];
                    mappingType = VariableMappingType.SignalQuality;
                    break;
                case IndexScaledVariable:
                    this.Variables[index].ValueParameter = parameters[R3408Parameters.ScaledVariableValue];
                    this.Variables[index].StatusParameter = parameters[R3408Parameters.ScaledVariableStatus];
                    mappingType = VariableMappingType.LevelDistance;
                    break;
                case IndexPercentRangePv:
                    this.Variables[index].ValueParameter = parameters[R3408Parameters.PvPercentOfRangeValue];
                    this.Variables[index].StatusParameter = parameters[R3408Parameters.PvPercentOfRangeStatus];
                    // No mapping type is assigned, so this case and the next two keep the zero
                    // value.
                    break;
                case IndexPercentRangeAuxiliary:
                    this.Variables[index].ValueParameter = parameters[R3408Parameters.AuxiliaryPercentOfRangeValue];
                    this.Variables[index].StatusParameter = parameters[R3408Parameters.AuxiliaryPercentOfRangeStatus];
                    break;
                case IndexUserDefinedVariable:
                    this.Variables[index].ValueParameter = parameters[R3408Parameters.UserDefinedVariableValue];
                    this.Variables[index].StatusParameter = parameters[R3408Parameters.UserDefinedVariableStatus];
                    break;
                case IndexTemperatureVariable:
                    this.Variables[index].ValueParameter = parameters[R3408Parameters.ElectronicsTemperatureValue];
                    this.Variables[index].StatusParameter = parameters[R3408Parameters.ElectronicsTemperatureStatus];
                    // Electronics temperature reuses the SignalQuality mapping type instead of
                    // having its own.
                    mappingType = VariableMappingType.SignalQuality;
                    break;
                // Reached by IndexNone and by any value above 11. For example, SetVariableData(0,
                // IndexNone, cache) binds the user-defined pair to slot 0, but IsEnabled ends up
                // false, so the slot holds real parameters while marked off.
                default:
                    isEnabled = false;
                    this.Variables[index].ValueParameter = parameters[R3408Parameters.UserDefinedVariableValue];
                    this.Variables[index].StatusParameter = parameters[R3408Parameters.UserDefinedVariableStatus];
                    break;
            }

            // Written after the switch, so every path, default included, overwrites both fields;
            // values left from an earlier call on the same slot do not survive.
            this.Variables[index].IsEnabled = isEnabled;
            this.Variables[index].MappingType = mappingType;
        }
    }
}
