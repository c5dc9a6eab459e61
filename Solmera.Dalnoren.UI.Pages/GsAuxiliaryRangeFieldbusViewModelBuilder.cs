using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// Builder class for the GsAuxiliaryRangeFieldbusViewModel
   /// </summary>
   public class GsAuxiliaryRangeFieldbusViewModelBuilder : PageBuilder<GsAuxiliaryRangeFieldbusViewModel>
   {
      public GsAuxiliaryRangeFieldbusViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional)
      {
         // Each step is registered as false and set to true by its method.
         Parts[nameof(AuxiliaryVariable)] = false;
         Parts[nameof(AuxiliaryRanges)] = false;
         Parts[nameof(UnitHandler)] = false;
         Parts[nameof(PaidParameterHelper)] = false;
         Parts[nameof(VariableMapping)] = false;
         Product = new GsAuxiliaryRangeFieldbusViewModel(uipTools, parentPage, isOptional);
      }

      /// <summary>
      /// Creates the auxiliary variable parameter
      /// </summary>
      /// <param name="auxiliaryParameter">The auxiliary parameter name</param>
      /// <param name="auxiliaryItems">The auxiliary parameter items</param>
      public GsAuxiliaryRangeFieldbusViewModelBuilder AuxiliaryVariable(string auxiliaryParameter, List<ParameterValidationEntry<uint>> auxiliaryItems)
      {
         // The name must not be null, because a null parameter fails on ValidationInfo.
         // ValidationInfo must be a ValueWithItemsParameterValidation<uint>, or the cast throws.
         Product.AuxiliaryParameter = AddParameter(auxiliaryParameter, ParameterHandling.ReadWrite);
         ((ValueWithItemsParameterValidation<uint>)(object)Product.AuxiliaryParameter.ValidationInfo).Items = auxiliaryItems;
         Parts[nameof(AuxiliaryVariable)] = true;

         return this;
      }

      /// <summary>
      /// Creates the auxiliary range parameters
      /// </summary>
      /// <param name="lowerRangeParameter">The lower range parameter</param>
      /// <param name="upperRangeParameter">The upper range parameter</param>
      public GsAuxiliaryRangeFieldbusViewModelBuilder AuxiliaryRanges(string lowerRangeParameter, string upperRangeParameter)
      {
         Product.LowerRangeParameter = AddParameter(lowerRangeParameter, ParameterHandling.ReadWrite);
         Product.UpperRangeParameter = AddParameter(upperRangeParameter, ParameterHandling.ReadWrite);
         Parts[nameof(AuxiliaryRanges)] = true;

         return this;
      }
      
      /// <summary>
      /// Uses an already existing dynamic unit parameter handler
      /// </summary>
      /// <param name="unitHandler">The unit parameter handler</param>
      public GsAuxiliaryRangeFieldbusViewModelBuilder UnitHandler(DynamicUnitParameterHandler unitHandler)
      {
         Product.UnitHandler = unitHandler;
         Parts[nameof(UnitHandler)] = true;

         return this;
      }

      /// <summary>
      /// Uses an already existing paid parameter helper
      /// </summary>
      /// <param name="paidParameterHelper">The paid parameter helper</param>
      public GsAuxiliaryRangeFieldbusViewModelBuilder PaidParameterHelper(IPaidParameterHelper paidParameterHelper)
      {
         Product.PaidParameterHelper = paidParameterHelper;
         Parts[nameof(PaidParameterHelper)] = true;

         return this;
      }

      /// <summary>
      /// Creates the variable mapping parameter
      /// </summary>
      /// <param name="mappingParameter">The mapping parameter</param>
      /// <param name="mappingValue">The value that sets the bit for the mapping</param>
      public GsAuxiliaryRangeFieldbusViewModelBuilder VariableMapping(string mappingParameter, uint mappingValue)
      {
         // Added read-only by default, since it is only read for the validity check.
         Product.VariableMappingParameter = AddParameter(mappingParameter);
         Product.VariableMappingValue = mappingValue;
         Parts[nameof(VariableMapping)] = true;

         return this;
      }

      /// <summary>
      /// A null name registers nothing and returns null, leaving the target property null. Unlike
      /// the alarm builder, parent page parameters are never reused.
      /// </summary>
      private IParameterViewModel AddParameter(string parameterName, ParameterHandling parameterHandling = ParameterHandling.ReadOnly)
      {
         if (parameterName == null)
         {
            return null;
         }

         Product.Parameters.AddParameter(parameterName, parameterHandling);
         return Product.Parameters[parameterName];
      }
   }
}
