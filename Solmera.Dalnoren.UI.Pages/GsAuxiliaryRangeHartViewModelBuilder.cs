using System.Collections.Generic;
using Solmera.Dalnoren.Hart;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// Builder class for the GsAuxiliaryRangeHartViewModel
   /// </summary>
   public class GsAuxiliaryRangeHartViewModelBuilder : PageBuilder<GsAuxiliaryRangeHartViewModel>
   {
      /// <summary>
      /// Each step is registered as false and set to true by its method, including AuxiliaryIndex.
      /// </summary>
      public GsAuxiliaryRangeHartViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional)
      {
         Parts[nameof(AuxiliaryVariable)] = false;
         Parts[nameof(AuxiliaryRanges)] = false;
         Parts[nameof(UnitHandler)] = false;
         Parts[nameof(PaidParameterHelper)] = false;
         Parts[nameof(VariableMapping)] = false;
         Parts[nameof(AuxiliaryIndex)] = false;
         Product = new GsAuxiliaryRangeHartViewModel(uipTools, parentPage, isOptional);
      }

      /// <summary>
      /// Creates the auxiliary variable parameter
      /// </summary>
      /// <param name="auxiliaryParameter">The auxiliary parameter name</param>
      /// <param name="auxiliaryItems">The auxiliary parameter items</param>
      public GsAuxiliaryRangeHartViewModelBuilder AuxiliaryVariable(string auxiliaryParameter, List<ParameterValidationEntry<uint>> auxiliaryItems)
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
      public GsAuxiliaryRangeHartViewModelBuilder AuxiliaryRanges(string lowerRangeParameter, string upperRangeParameter)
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
      public GsAuxiliaryRangeHartViewModelBuilder UnitHandler(DynamicUnitParameterHandler unitHandler)
      {
         Product.UnitHandler = unitHandler;
         Parts[nameof(UnitHandler)] = true;

         return this;
      }

      /// <summary>
      /// Uses an already existing paid parameter helper
      /// </summary>
      /// <param name="paidParameterHelper">The paid parameter helper</param>
      public GsAuxiliaryRangeHartViewModelBuilder PaidParameterHelper(IPaidParameterHelper paidParameterHelper)
      {
         Product.PaidParameterHelper = paidParameterHelper;
         Parts[nameof(PaidParameterHelper)] = true;

         return this;
      }

      /// <summary>
      /// Creates the variable mapping parameters
      /// </summary>
      /// <param name="primaryVariable">The primary variable parameter</param>
      /// <param name="secondaryVariable">The secondary variable parameter</param>
      /// <param name="tertiaryVariable">The tertiary variable parameter</param>
      /// <param name="quaternaryVariable">The quaternary variable parameter</param>
      public GsAuxiliaryRangeHartViewModelBuilder VariableMapping(string primaryVariable, string secondaryVariable, string tertiaryVariable, string quaternaryVariable)
      {
         // The four variable parameters are added read-only. Any null name leaves its property
         // null.
         Product.PrimaryVariableParameter = AddParameter(primaryVariable);
         Product.SecondaryVariableParameter = AddParameter(secondaryVariable);
         Product.TertiaryVariableParameter = AddParameter(tertiaryVariable);
         Product.QuaternaryVariableParameter = AddParameter(quaternaryVariable);
         Parts[nameof(VariableMapping)] = true;

         return this;
      }

      /// <summary>
      /// Sets the auxiliary index parameter
      /// </summary>
      /// <param name="auxiliaryIndex">The auxiliary index parameter</param>
      public GsAuxiliaryRangeHartViewModelBuilder AuxiliaryIndex(string auxiliaryIndex)
      {
         // Stored as a plain string; no parameter is added for it.
         Product.AuxiliaryIndex = auxiliaryIndex;
         Parts[nameof(AuxiliaryIndex)] = true;

         return this;
      }

      /// <summary>
      /// A null name registers nothing and returns null. Unlike the alarm builder, parent page
      /// parameters are never reused.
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
