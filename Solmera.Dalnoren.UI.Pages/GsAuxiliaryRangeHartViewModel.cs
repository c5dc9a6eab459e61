using Solmera.Dalnoren.Hart;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// UI Controller for the auxiliary range guided setup
   /// </summary>
   public class GsAuxiliaryRangeHartViewModel : GsAuxiliaryRangeViewModel
   {
      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="uipTools">The UIP tools</param>
      /// <param name="parentPage">The AaParentPageAssignedOutput</param>
      /// <param name="isOptional">If the wizard page is optional</param>
      internal GsAuxiliaryRangeHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional) : base(uipTools, parentPage, isOptional)
      {
      }

      #region Properties
      /// <summary>
      /// Gets or sets the primary variable mapping parameter
      /// </summary>
      public IParameterViewModel PrimaryVariableParameter { get; internal set; }

      /// <summary>
      /// Gets or sets the secondary variable mapping parameter
      /// </summary>
      public IParameterViewModel SecondaryVariableParameter { get; internal set; }

      /// <summary>
      /// Gets or sets the tertiary variable mapping parameter
      /// </summary>
      public IParameterViewModel TertiaryVariableParameter { get; internal set; }

      /// <summary>
      /// Gets or sets the quaternary variable mapping parameter
      /// </summary>
      public IParameterViewModel QuaternaryVariableParameter { get; internal set; }

      /// <summary>
      /// Gets or sets the index of the auxiliary parameter in the command response
      /// </summary>
      public string AuxiliaryIndex { get; internal set; }

      #endregion

      #region Override
      /// <summary>
      /// The page is valid only if one of the four variable mappings shows exactly the auxiliary
      /// index text. This is ordinal string equality, so "2" does not match "02". All four
      /// parameters and their display values must be non-null, and a null AuxiliaryIndex never
      /// matches.
      /// </summary>
      protected override bool CheckValidity()
      {
         return PrimaryVariableParameter.DisplayValue.Equals(AuxiliaryIndex)
            || SecondaryVariableParameter.DisplayValue.Equals(AuxiliaryIndex)
            || TertiaryVariableParameter.DisplayValue.Equals(AuxiliaryIndex)
            || QuaternaryVariableParameter.DisplayValue.Equals(AuxiliaryIndex);
      }

      #endregion
   }
}
