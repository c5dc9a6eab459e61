/*
 * Builds the HART user-defined-variable page. The base constructor adds three step flags to Parts,
 * and this constructor adds three more and creates the view model. Each fluent setter fills one
 * piece of the product and sets its flag to true. The primary to quaternary variable parameters
 * are registered with read handling. The source register, name and unit parameters go through the
 * base Init methods with write handling, and the index is stored as plain text.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsUserDefinedVariableHartViewModelBuilder : GsUserDefinedVariableViewModelBuilderBase<GsUserDefinedVariableHartViewModel>
    {
        //===========================constructor===========================
        //========================public internal======================
        public GsUserDefinedVariableHartViewModelBuilder(
            UipUiTools uipTools,
            IPage parentPage,
            bool isOptional)
        {
            // Each flag starts false and is set only by its own setter, so Parts shows which of
            // these steps a caller has not run.
            Parts["SetPrimaryVariableParameter"] = false;
            Parts["SetVariablesParameters"] = false;
            Parts["SetUserDefinedVariableIndex"] = false;

            // Every setter writes into Product, so it has to exist before any of them is called;
            // the base constructor has already added its own flags by this point.
            Product = new GsUserDefinedVariableHartViewModel(uipTools, parentPage, isOptional);
        }
        //============================functions============================
        //========================public internal======================
        /// <summary>
        /// =========== Hart only functions ===========
        /// </summary>
        public GsUserDefinedVariableHartViewModelBuilder SetPrimaryVariableParameter(string primaryVariableParameter)
        {
            // Read handling registers this parameter for reading only, unlike the name, unit and
            // register parameters, which the base class registers with write handling.
            Product.PrimaryVariableParameter = AddParameter(primaryVariableParameter, ParameterHandling.Read);

            Parts["SetPrimaryVariableParameter"] = true;
            return this;
        }

        public GsUserDefinedVariableHartViewModelBuilder SetVariablesParameters(string secondaryVariable,
            string tertiaryVariable,
            string quaternaryVariable)
        {
            // The three parameters are registered one after another under a single flag, so
            // calling this method once marks them all done.
            Product.SecondaryVariableParameter = AddParameter(secondaryVariable, ParameterHandling.Read);
            Product.TertiaryVariableParameter = AddParameter(tertiaryVariable, ParameterHandling.Read);
            Product.QuaternaryVariableParameter = AddParameter(quaternaryVariable, ParameterHandling.Read);
            
            Parts["SetVariablesParameters"] = true;
            return this;
        }

        /// <summary>
        /// This and the next two setters expose the protected base Init methods for chaining; their
        /// completion flags are the base class's Parts entries, not new ones.
        /// </summary>
        public GsUserDefinedVariableHartViewModelBuilder SetUserDefSourceIreg(string iRegName)
        {
            InitUserDefSourceIreg(iRegName);
            return this;
        }
        public GsUserDefinedVariableHartViewModelBuilder SetUserVariableName(string variableNameParameter)
        {
            InitUserVariableName(variableNameParameter);
            return this;
        }
        public GsUserDefinedVariableHartViewModelBuilder SetUserVariableUnit(string variableUnitParameter)
        {
            InitUserVariableUnit(variableUnitParameter);
            return this;
        }
        public GsUserDefinedVariableHartViewModelBuilder SetUserDefinedVariableIndex(string index)
        {
            // Only the text is kept on the product; unlike the other setters, no parameter is
            // registered for it.
            Product.UserDefinedVariableString = index;
            
            Parts["SetUserDefinedVariableIndex"] = true;
            return this;
        }

        //========================protected internal====================
        //========================private internal======================
    }
}
