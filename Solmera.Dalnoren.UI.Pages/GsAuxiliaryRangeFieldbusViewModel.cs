using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// UI Controller for the auxiliary range guided setup
   /// </summary>
   public class GsAuxiliaryRangeFieldbusViewModel : GsAuxiliaryRangeViewModel
   {
      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="uipTools">The UIP tools</param>
      /// <param name="parentPage">The AaParentPageAssignedOutput</param>
      /// <param name="isOptional">If the wizard page is optional</param>
      internal GsAuxiliaryRangeFieldbusViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional) : base(uipTools, parentPage, isOptional)
      {
      }

      #region Properties
      /// <summary>
      /// Gets or sets the bit that is used for marking the auxiliary variable mapped
      /// </summary>
      public IParameterViewModel VariableMappingParameter { get; internal set; }

      /// <summary>
      /// Gets or sets the value that is used for marking the auxiliary variable mapped
      /// </summary>
      public uint VariableMappingValue { get; internal set; }

      #endregion

      #region Override
      /// <summary>
      /// Valid only when every bit of VariableMappingValue is set in the displayed value. For
      /// example, display "13" (binary 1101) with mapping 4 is valid, and with mapping 2 it is not.
      /// Text that does not parse as uint gives false.
      /// </summary>
      protected override bool CheckValidity()
      {
         bool isValid = false;
         uint availableAuxiliaryVariable;
         if (uint.TryParse(VariableMappingParameter.DisplayValue, out availableAuxiliaryVariable))
         {
            isValid = (availableAuxiliaryVariable & VariableMappingValue) == VariableMappingValue;
         }

         return isValid;
      }

      #endregion
   }
}
