/*
 * Assembles a GsAlarmSaturationViewModel one step at a time. Each setter resolves parameter names
 * through AddParameter, assigns the results to the product and records in Parts that the step has
 * run. The SetUsed setters also switch the product to IsHandlerUsed false, and Parts does not
 * track them. Call order matters: the product's AlarmModeParameter setter builds an
 * AlarmSaturationDataHandler from the type, alarm and saturation parameters whenever IsHandlerUsed
 * is still true. SetAlarmMode therefore belongs last, after the other setters and any SetUsed
 * call.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// Builder class for the GsAlarmSaturationViewModel
   /// </summary>
   public class GsAlarmSaturationViewModelBuilder : PageBuilder<GsAlarmSaturationViewModel>
   {
      /// <summary>
      /// Create an instance of the GsAlarmSaturationViewModelBuilder
      /// </summary>
      /// <param name="uipTools">The UIP tools</param>
      /// <param name="parentPage">The AoParentPageAssignedOutput</param>
      /// <param name="isOptional">True if optional; otherwise false</param>
      public GsAlarmSaturationViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional)
      {
         // The four tracked steps start as not done, and only their own setters turn them to true.
         Parts[nameof(SetSaturationCurrentParameters)] = false;
         Parts[nameof(SetAlarmCurrentParameters)] = false;
         Parts[nameof(SetAlarmSaturationType)] = false;
         Parts[nameof(SetAlarmMode)] = false;
         // The product is created up front so every setter can fill it directly.
         Product = new GsAlarmSaturationViewModel(uipTools, parentPage, isOptional);
      }

      public GsAlarmSaturationViewModelBuilder SetSaturationCurrentParameters(string lowSaturationCurrentParameter, string highSaturationCurrentParameter)
      {
         Product.LowSaturationCurrentParameter = AddParameter(lowSaturationCurrentParameter);
         Product.HighSaturationCurrentParameter = AddParameter(highSaturationCurrentParameter);
         Parts[nameof(SetSaturationCurrentParameters)] = true;

         return this;
      }

      public GsAlarmSaturationViewModelBuilder SetAlarmCurrentParameters(string lowAlarmCurrentParameter, string highAlarmCurrentParameter)
      {
         // Assigning these subscribes the product to their changes, so a new alarm current
         // relabels the alarm mode items.
         Product.LowAlarmCurrentParameter = AddParameter(lowAlarmCurrentParameter);
         Product.HighAlarmCurrentParameter = AddParameter(highAlarmCurrentParameter);
         Parts[nameof(SetAlarmCurrentParameters)] = true;

         return this;
      }

      public GsAlarmSaturationViewModelBuilder SetUsedSaturationCurrentParameters(string usedLowSaturationCurrentParameter, string usedHighSaturationCurrentParameter)
      {
         Product.UsedLowSaturationCurrentParameter = AddParameter(usedLowSaturationCurrentParameter);
         Product.UsedHighSaturationCurrentParameter = AddParameter(usedHighSaturationCurrentParameter);
         // Turning the handler off here means a later SetAlarmMode creates no
         // AlarmSaturationDataHandler, and the product labels alarm mode items itself from these
         // Used parameters when the limits are read-only.
         Product.IsHandlerUsed = false;

         return this;
      }

      public GsAlarmSaturationViewModelBuilder SetUsedAlarmCurrentParameters(string usedLowAlarmCurrentParameter, string usedHighAlarmCurrentParameter)
      {
         Product.UsedLowAlarmCurrentParameter = AddParameter(usedLowAlarmCurrentParameter);
         Product.UsedHighAlarmCurrentParameter = AddParameter(usedHighAlarmCurrentParameter);
         Product.IsHandlerUsed = false;

         return this;
      }

      public GsAlarmSaturationViewModelBuilder SetAlarmSaturationType(string alarmSaturationTypeParameter)
      {
         // Assigning this subscribes the product to its changes, which relayout the limits and
         // relabel the alarm items.
         Product.AlarmSaturationTypeParameter = AddParameter(alarmSaturationTypeParameter);
         Parts[nameof(SetAlarmSaturationType)] = true;

         return this;
      }

      public GsAlarmSaturationViewModelBuilder SetAlarmMode(string alarmModeParameter)
      {
         Product.AlarmModeParameter = AddParameter(alarmModeParameter);
         Parts[nameof(SetAlarmMode)] = true;

         return this;
      }

      private IParameterViewModel AddParameter(string parameterName)
      {
         bool isParentParameter = false;
         // A parameter that a DevicePageBase parent already holds under the same name is added as
         // the parent's object instead of by name.
         if (Product.ParentPage != null)
         {
            if ((Product.ParentPage is DevicePageBase deviceParentPage) && deviceParentPage.Parameters.Parameters.ContainsKey(parameterName))
            {
               IParameterViewModel parentPageParameter = deviceParentPage.Parameters.Parameters[parameterName];
               if (parentPageParameter != null)
               {
                  Product.Parameters.AddParameter(parentPageParameter);
                  isParentParameter = true;
               }
            }
         }

         // If there is no parent, or the parent holds no such parameter, the parameter is created
         // by name with read-write handling.
         if (isParentParameter == false)
         {
            Product.Parameters.AddParameter(parameterName, ParameterHandling.ReadWrite);
         }

         // Both paths read the parameter back by name, so the returned view model is the one
         // stored in the product's collection.
         return Product.Parameters[parameterName];
      }
   }
}
