/*
 * Valid only when one of the four HART variable parameters shows UserDefinedVariableString and the
 * device enables the user-defined variable option.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsUserDefinedVariableHartViewModel : GsUserDefinedVariableViewModel
    {
        public GsUserDefinedVariableHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional) : base(uipTools, parentPage, isOptional)
        {
        }

        internal IParameterViewModel PrimaryVariableParameter { get; set; }

        internal IParameterViewModel SecondaryVariableParameter { get; set; }

        internal IParameterViewModel TertiaryVariableParameter { get; set; }

        internal IParameterViewModel QuaternaryVariableParameter { get; set; }

        internal string UserDefinedVariableString { get; set; }

        protected override bool CheckValidity()
        {
            // string.Equals compares ordinally and case-sensitively, and the || chain stops at the
            // first match. All four parameters must be set, and a null DisplayValue reached by the
            // chain throws.
            var optionValue = PrimaryVariableParameter.DisplayValue.Equals(UserDefinedVariableString) ||
                SecondaryVariableParameter.DisplayValue.Equals(UserDefinedVariableString) ||
                TertiaryVariableParameter.DisplayValue.Equals(UserDefinedVariableString) ||
                QuaternaryVariableParameter.DisplayValue.Equals(UserDefinedVariableString);

            var option = false;
            // A missing option counts as disabled.
            if (UipTools.Device.Options.TryGetBoolOption("IsOptionUserDefinedVariableEnabled", out var cachedOptionValue))
            {
                option = cachedOptionValue;
            }

            return optionValue && option;
        }
    }
}
