/*
 * Maps each VariableMappingType to an integer z-index, ranking Bottom lowest at 1 and Surface
 * highest at 5.
 */
namespace Solmera.Dalnoren.UI.Controls.Tank
{
    internal static  class VariableMappingToZIndexConverter
    {
        internal static int Convert(VariableMappingType value)
        {
            switch (value)
            {
                case VariableMappingType.Bottom:
                    return 1;
                case VariableMappingType.Transmitter:
                    return 2;
                case VariableMappingType.Inside:
                    return 3;
                case VariableMappingType.AdjustLevel:
                    return 4;
                case VariableMappingType.Surface:
                    return 5;
                // Any enum value without a case here gets 0, which places it below every listed
                // type.
                default:
                    return 0;
            }
        }
    }
}
