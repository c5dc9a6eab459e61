using Solmera.Dalnoren.Hart;
using System.ComponentModel;

namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// UI Controller base for the auxiliary range guided setup
   /// </summary>
   public abstract class GsAuxiliaryRangeViewModel : WizardPageBase
   {
      private IParameterViewModel auxiliaryParameter;
      private IParameterViewModel lowerRangeParameter;
      private IParameterViewModel upperRangeParameter;
      private bool disposed = false;

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="uipTools">The UIP tools</param>
      /// <param name="parentPage">The AaParentPageAssignedOutput</param>
      /// <param name="isOptional">If the wizard page is optional</param>
      internal GsAuxiliaryRangeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional) : base(uipTools, parentPage, isOptional)
      {
         Label.Reference = "STR_PercentOfRangeAuxilary";
      }

      /// <summary>
      /// Gets the name of the page
      /// </summary>
      public override string Name
      {
         get
         {
            return "AuxiliaryRange";
         }
      }

      /// <summary>
      /// Gets or sets the auxiliary parameter
      /// </summary>
      public IParameterViewModel AuxiliaryParameter
      {
         get { return auxiliaryParameter; }
         set
         {
            if (Set(nameof(AuxiliaryParameter), ref auxiliaryParameter, value))
            {
               // The handler is attached only when Set reports a change, so reassigning the same
               // parameter does not subscribe twice.
               AuxiliaryParameter.PropertyChanged += AuxiliaryAssignmentChanged;
            }
         }
      }

      /// <summary>
      /// Gets the lower range parameter
      /// </summary>
      public IParameterViewModel LowerRangeParameter
      {
         get { return lowerRangeParameter; }
         internal set { Set(nameof(LowerRangeParameter), ref lowerRangeParameter, value); }
      }

      /// <summary>
      /// Gets the upper range parameter
      /// </summary>
      public IParameterViewModel UpperRangeParameter
      {
         get { return upperRangeParameter; }
         internal set { Set(nameof(UpperRangeParameter), ref upperRangeParameter, value); }
      }

      /// <summary>
      /// Optional; unit updates are skipped while it is null.
      /// </summary>
      internal DynamicUnitParameterHandler UnitHandler { get; set; }

      /// <summary>
      /// Must be set before the auxiliary assignment can change, because AuxiliaryAssignmentChanged
      /// calls it without a null check.
      /// </summary>
      internal IPaidParameterHelper PaidParameterHelper { get; set; }

      /// <summary>
      /// Refreshes the state of the slot
      /// </summary>
      protected override void RefreshValuesCallback()
      {
         UpdateDynamicUnitsParameters();

         base.RefreshValuesCallback();
      }

      protected override void ForceRefreshValuesCallback()
      {
         UpdateDynamicUnitsParameters();

         base.RefreshValuesCallback();
      }

      /// <summary>
      /// Releases unmanaged and managed resources
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposed)
         {
            return;
         }

         if (disposing)
         {
            // AuxiliaryParameter is assumed to be set when disposing.
            AuxiliaryParameter.PropertyChanged -= AuxiliaryAssignmentChanged;
         }

         disposed = true;
         base.Dispose(disposing);
      }

      private void UpdateDynamicUnitsParameters()
      {
         UnitHandler?.UpdateUnitMapping(Parameters, true);
      }

      private void AuxiliaryAssignmentChanged(object sender, PropertyChangedEventArgs e)
      {
         if (!disposed)
         {
            // Only DisplayValueText notifications count. Units are remapped before the
            // paid-parameter check runs.
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValueText))
            {
               UpdateDynamicUnitsParameters();

               if (sender is IParameterViewModel senderParameter)
               {
                  PaidParameterHelper.CheckVariableAssignment(senderParameter, UipTools.Device.Options);
               }
            }
         }
      }

      // Implementation of CheckValidity() is up to the child class.
   }
}
