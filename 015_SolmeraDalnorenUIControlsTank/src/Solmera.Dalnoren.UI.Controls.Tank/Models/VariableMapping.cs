using Solmera.Dalnoren.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    public enum VariableMappingType
    {
        Bottom = 0,
        Surface = 1,
        Inside = 2,
        Transmitter = 3,
        AdjustLevel = 4,
    }

    public class VariableMapping : ObservableObject
    {
        private IParameterViewModel valueParameter;
        private IParameterViewModel statusParameter;
        private bool isEnabled;
        private VariableMappingType mappingType;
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
