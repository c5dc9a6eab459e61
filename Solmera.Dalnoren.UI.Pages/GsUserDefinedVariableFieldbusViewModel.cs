/*
 * Valid only when this variable's bits are set in the host data scratch value and the device
 * enables the user-defined variable option.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsUserDefinedVariableFieldbusViewModel : GsUserDefinedVariableViewModel
    {
        public GsUserDefinedVariableFieldbusViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional) : base(uipTools, parentPage, isOptional)
        {
        }

        internal IParameterViewModel HostDataScratchParameter { get; set; }

        internal uint UserDefinedVariable { get; set; }

        protected override bool CheckValidity()
        {
            bool result = false;
            uint variableMapping;

            if (uint.TryParse(HostDataScratchParameter.DisplayValue, out variableMapping))
            {               
                // All bits of UserDefinedVariable must be set. For example, a value of 6 with
                // UserDefinedVariable 4 gives 6 & 4 = 4, so true; with 1 it gives 0, so false.
                // Text that is not an unsigned integer leaves the result false.
                result = (variableMapping & UserDefinedVariable) == UserDefinedVariable;
            }

            var option = false;
            if (UipTools.Device.Options.TryGetBoolOption("IsOptionUserDefinedVariableEnabled", out var optionValue))
            {
                option = optionValue;
            }

            return result && option;
        }
    }
}
