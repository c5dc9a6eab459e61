/*
 * Provides builder steps shared by user-defined-variable pages. It registers the source register,
 * name and unit parameters on the product with write handling and records each completed step in
 * Parts. Derived builders create Product and add their own steps.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public abstract class GsUserDefinedVariableViewModelBuilderBase<T> : PageBuilder<T>
        where T : GsUserDefinedVariableViewModel
    {
        //===========================constructor===========================
        //========================protected internal====================
        protected GsUserDefinedVariableViewModelBuilderBase()
        {
            // Derived constructors add their flags after this one runs. Product is still unset
            // here, so a derived constructor must assign it before any Init method is called.
            Parts["InitUserDefSourceIreg"] = false;
            Parts["InitUserVariableName"] = false;
            Parts["InitUserVariableUnit"] = false;
        }

        //============================functions===========================
        //========================protected internal====================
        protected void InitUserDefSourceIreg(string iRegName)
        {
            Product.UserDefIregParameter = AddParameter(iRegName, ParameterHandling.Write);

            Parts["InitUserDefSourceIreg"] = true;
        }
        protected void InitUserVariableName(string variableNameParameter)
        {
            Product.UserVarNameParameter = AddParameter(variableNameParameter, ParameterHandling.Write);

            Parts["InitUserVariableName"] = true;
        }
        protected void InitUserVariableUnit(string variableUnitParameter)
        {
            Product.UserVarUnitParameter = AddParameter(variableUnitParameter, ParameterHandling.Write);

            Parts["InitUserVariableUnit"] = true;
        }

        /// <summary>
        /// Registers the name in the product's parameter collection, then returns the entry looked
        /// up under that same name. Handling defaults to All when the caller omits it.
        /// </summary>
        protected IParameterViewModel AddParameter(string name, ParameterHandling handling = ParameterHandling.All)
        {
            Product.Parameters.AddParameter(name, handling);
            return Product.Parameters[name];
        }
    }
}
