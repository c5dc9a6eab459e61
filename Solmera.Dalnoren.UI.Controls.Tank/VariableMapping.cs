using Solmera.Dalnoren.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    /// <summary>
    /// Bottom is 0, so an unset field and Undefined both place the variable at the bottom.
    /// </summary>
    public enum VariableMappingType
    {
        Bottom = 0,
        Surface = 1,
        Inside = 2,
        Transmitter = 3,
        AdjustLevel = 4,

        /// <summary>
        /// A level, distance or level-related variable, shown at the surface: same as <see cref="Surface"/>.
        /// </summary>
        LevelDistance = Surface,

        /// <summary>
        /// A volume, shown inside the tank: same as <see cref="Inside"/>.
        /// </summary>
        Volume = Inside,

        /// <summary>
        /// A signal quality or electronics variable, shown beside the transmitter: same as <see cref="Transmitter"/>.
        /// </summary>
        SignalQuality = Transmitter,

        // Names used by the GARTAREX variable mapping provider.

        /// <summary>
        /// A level, distance or level-related variable, shown at the surface: same as <see cref="Surface"/>.
        /// </summary>
        VolumeDisplay = Surface,

        /// <summary>
        /// A volume, shown inside the tank: same as <see cref="Inside"/>.
        /// </summary>
        Default = Inside,

        /// <summary>
        /// A signal quality or temperature variable, shown beside the transmitter: same as <see cref="Transmitter"/>.
        /// </summary>
        TemperatureDisplay = Transmitter,

        /// <summary>
        /// A variable without a place of its own, shown at the bottom: same as <see cref="Bottom"/>.
        /// </summary>
        Undefined = Bottom,
    }

    /// <summary>
    /// One variable of the tank picture: its value and status parameters, whether it is shown, and
    /// where. Each setter passes nameof to Set, so the name handed on stays in step if a property
    /// is renamed.
    /// </summary>
    public class VariableMapping : ObservableObject
    {
        private IParameterViewModel valueParameter;
        private IParameterViewModel statusParameter;
        private bool isEnabled;
        private VariableMappingType mappingType;
        /// <summary>
        /// The starting state is disabled, with no parameters, at Bottom. It is the same state
        /// ClearVariableData restores, so keep the two in step.
        /// </summary>
        public VariableMapping()
        {
            valueParameter = null;
            statusParameter = null;
            isEnabled = false;
            mappingType = VariableMappingType.Bottom;
        }

        public IParameterViewModel ValueParameter
        {
            get
            {
                return valueParameter;
            }
            set
            {
                Set(nameof(ValueParameter), ref valueParameter, value);
            }
        }

        public IParameterViewModel StatusParameter
        {
            get
            {
                return statusParameter;
            }
            set
            {
                Set(nameof(StatusParameter), ref statusParameter, value);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                Set(nameof(IsEnabled), ref isEnabled, value);
            }
        }

        public VariableMappingType MappingType
        {
            get
            {
                return mappingType;
            }
            set
            {
                Set(nameof(MappingType), ref mappingType, value);
            }
        }
    }
}
