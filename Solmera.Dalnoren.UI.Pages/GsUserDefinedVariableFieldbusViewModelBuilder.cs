/*
 * Builder for the fieldbus user-defined variable page; it adds a variable mapping step to the
 * shared builder steps and returns its own type so chains keep these methods.
 */
using Solmera.Dalnoren.Framework;


namespace Solmera.Dalnoren.UI.Pages
{
    public class GsUserDefinedVariableFieldbusViewModelBuilder : GsUserDefinedVariableViewModelBuilderBase<GsUserDefinedVariableFieldbusViewModel>
    {
        public GsUserDefinedVariableFieldbusViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional) : base()
        {
            // Starts as not done until SetVariablMapping runs.
            Parts["SetVariablMapping"] = false;

            Product = new GsUserDefinedVariableFieldbusViewModel(uipTools, parentPage, isOptional);
        }

        /// <summary>
        /// variableIndex is stored unchanged and used as a bit mask in CheckValidity, e.g. 4 checks
        /// the third bit. The scratch parameter is added with ParameterHandling.ChangePage.
        /// </summary>
        public GsUserDefinedVariableFieldbusViewModelBuilder SetVariablMapping(string hostDataScratchParameterName, uint variableIndex)
        {
            Product.HostDataScratchParameter = AddParameter(hostDataScratchParameterName, ParameterHandling.ChangePage);
            Product.UserDefinedVariable = variableIndex;

            Parts["SetVariablMapping"] = true;

            return this;
        }

        public GsUserDefinedVariableFieldbusViewModelBuilder SetUserDefSourceIreg(string iRegName)
        {
            InitUserDefSourceIreg(iRegName);

            return this;
        }

        public GsUserDefinedVariableFieldbusViewModelBuilder SetUserVariableName(string variableNameParameter)
        {
            InitUserVariableName(variableNameParameter);

            return this;
        }

        public GsUserDefinedVariableFieldbusViewModelBuilder SetUserVariableUnit(string variableUnitParameter)
        {
            InitUserVariableUnit(variableUnitParameter);

            return this;
        }
    }
}
