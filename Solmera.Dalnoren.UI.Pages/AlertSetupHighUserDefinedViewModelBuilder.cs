/*
 * Fluent builder that creates the high user-defined alert view model in its constructor and fills
 * it in step by step. Each step sets properties on Product and then marks its own Parts entry
 * true. All four entries start false, so Parts records which steps have run. Parameters are
 * registered in the product's parameter cache and then read back from it before being assigned.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class AlertSetupHighUserDefinedViewModelBuilder : PageBuilder<AlertSetupHighUserDefinedViewModel>
    {
        public AlertSetupHighUserDefinedViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            Parts["AlertSettings"] = false;
            Parts["AlertVariable"] = false;
            Parts["UnitHandler"] = false;
            Parts["PaidParameterHelper"] = false;
            Product = new AlertSetupHighUserDefinedViewModel(uipTools, parentPage);
        }

        public AlertSetupHighUserDefinedViewModelBuilder AlertSettings(string enableParameter, string limitParameter, string deadbandParameter)
        {
            Product.EnableAlertParameter = AddParameter(enableParameter, ParameterHandling.Standard);
            Product.AlertLimitParameter = AddParameter(limitParameter, ParameterHandling.Standard);
            Product.AlertDeadbandParameter = AddParameter(deadbandParameter, ParameterHandling.Standard);
            Parts["AlertSettings"] = true;
            return this;
        }

        public AlertSetupHighUserDefinedViewModelBuilder AlertVariable(string variableParameter, List<ParameterValidationEntry<uint>> variableItems)
        {
            // The cast on the next line requires the registered parameter's ValidationInfo to be a
            // ValueWithItemsParameterValidation<uint>, otherwise it throws InvalidCastException;
            // its item list is replaced with the given entries.
            Product.AlertVariableParameter = AddParameter(variableParameter, ParameterHandling.Standard);
            ((ValueWithItemsParameterValidation<uint>)Product.AlertVariableParameter.ValidationInfo).Items = variableItems;
            Parts["AlertVariable"] = true;
            return this;
        }

        public AlertSetupHighUserDefinedViewModelBuilder UnitHandler(DynamicUnitParameterHandler unitHandler)
        {
            Product.UnitHandler = unitHandler;
            Parts["UnitHandler"] = true;
            return this;
        }

        public AlertSetupHighUserDefinedViewModelBuilder PaidParameterHelper(IPaidParameterHelper paidParameterHelper)
        {
            Product.PaidParameterHelper = paidParameterHelper;
            Parts["PaidParameterHelper"] = true;
            return this;
        }

        /// <summary>
        /// A null name returns null without touching the cache, so that view model property stays
        /// null; any other name is registered with the given handling and its cache entry is
        /// returned.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName,
            ParameterHandling parameterHandling = ParameterHandling.Normal)
        {
            if (parameterName == null)
                return null;

            Product.Parameters.AddParameter(parameterName, parameterHandling);
            return Product.Parameters[parameterName];
        }
    }
}
