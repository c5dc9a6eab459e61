using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <inheritdoc cref="PageBuilder{TProduct}" />
    /// <summary>
    /// <para>This class is used to build product of type <see cref="AlertSetupLowUserDefinedViewModel"/>.</para>
    /// <para>The client MUST call <see cref="AlertSetupLowUserDefinedViewModelBuilder" />, <see cref="PageBuilder{TProduct}.Build" />
    /// and <see cref="AlertSetupLowUserDefinedViewModelBuilder" />
    /// to get a valid object.</para>
    /// <para>Mandatory parts: <see cref="AlertSetupLowUserDefinedViewModelBuilder.AlertSettings"/>, <see cref="AlertSetupLowUserDefinedViewModelBuilder.AlertVariable"/>,
    /// and <see cref="AlertSetupLowUserDefinedViewModelBuilder.UnitHandler"/>, <see cref="AlertSetupLowUserDefinedViewModelBuilder.PaidParameterHelper"/>.</para>
    /// </summary>
    public class AlertSetupLowUserDefinedViewModelBuilder : PageBuilder<AlertSetupLowUserDefinedViewModel>
    {
        /// <inheritdoc cref="AlertSetupLowUserDefinedViewModelBuilder" />
        public AlertSetupLowUserDefinedViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // Each mandatory part starts unmarked and is marked only by its own method.
            Parts[nameof(AlertSettings)] = false;
            Parts[nameof(AlertVariable)] = false;
            Parts[nameof(UnitHandler)] = false;
            Parts[nameof(PaidParameterHelper)] = false;
            // The product exists from the start so the part methods can be called in any order.
            Product = new AlertSetupLowUserDefinedViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Sets the alert settingd parameter names
        /// </summary>
        /// <param name="enableParameter">The name of the AlertEnable parameter</param>
        /// <param name="limitParameter">The name of the AlertLimit parameter</param>
        /// <param name="deadbandParameter">The name of the AlertDeadband parameter</param>
        public AlertSetupLowUserDefinedViewModelBuilder AlertSettings(string enableParameter, string limitParameter, string deadbandParameter)
        {
            // A null name leaves the property null, but the part is still marked as supplied.
            Product.EnableAlertParameter = AddParameter(enableParameter, ParameterHandling.ReadWrite);
            Product.AlertLimitParameter = AddParameter(limitParameter, ParameterHandling.ReadWrite);
            Product.AlertDeadbandParameter = AddParameter(deadbandParameter, ParameterHandling.ReadWrite);
            Parts[nameof(AlertSettings)] = true;
            return this;
        }

        /// <summary>
        /// Sets the alert variable parameter name and variable specific limit
        /// </summary>
        /// <param name="variableParameter">Enumerated AlertVariable parameter</param>
        /// <param name="variableItems">List of validation items for the variable paramter</param>
        public AlertSetupLowUserDefinedViewModelBuilder AlertVariable(string variableParameter, List<ParameterValidationEntry<uint>> variableItems)
        {
            // Assigning the property also subscribes the page to its changes. The cast on the next
            // line requires the validation info to be ValueWithItemsParameterValidation<uint>; any
            // other type throws InvalidCastException, and a null name makes the property null
            // before the cast.
            Product.AlertVariableParameter = AddParameter(variableParameter, ParameterHandling.ReadWrite);
            ((ValueWithItemsParameterValidation<uint>)Product.AlertVariableParameter.ValidationInfo).Items = variableItems;
            Parts[nameof(AlertVariable)] = true;
            return this;
        }

        /// <summary>
        /// Sets the unit handler to be used.
        /// </summary>
        /// <param name="unitHandler"></param>
        /// <returns></returns>
        public AlertSetupLowUserDefinedViewModelBuilder UnitHandler(DynamicUnitParameterHandler unitHandler)
        {
            // A null handler is accepted and still marks the part; the page then skips unit
            // remapping.
            Product.UnitHandler = unitHandler;
            Parts[nameof(UnitHandler)] = true;
            return this;
        }

        /// <summary>
        /// Sets the Paid parameter helper to be used.
        /// </summary>
        /// <param name="paidParameterHelper"></param>
        /// <returns></returns>
        public AlertSetupLowUserDefinedViewModelBuilder PaidParameterHelper(IPaidParameterHelper paidParameterHelper)
        {
            // The page calls this helper on Load and on every variable change, so it must be set
            // before the page loads.
            Product.PaidParameterHelper = paidParameterHelper;
            Parts[nameof(PaidParameterHelper)] = true;
            return this;
        }

        /// <summary>
        /// The default is ReadOnly, but every caller in this builder passes ReadWrite.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName, ParameterHandling parameterHandling = ParameterHandling.ReadOnly)
        {
            // A null name adds nothing to the cache and yields null.
            if (parameterName == null)
            {
                return null;
            }

            Product.Parameters.AddParameter(parameterName, parameterHandling);
            return Product.Parameters[parameterName];
        }
    }
}
