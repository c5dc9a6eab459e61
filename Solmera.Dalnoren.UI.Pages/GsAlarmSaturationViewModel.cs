using System.ComponentModel;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Hart;

namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// ViewModel for the alarm and saturation guided setup
   /// </summary>
   public class GsAlarmSaturationViewModel : WizardPageBase
   {
      /// <summary>
      /// Enum describing the alarm limits view state
      /// </summary>
      private enum AlarmLimitsState
      {
         Hidden,
         ReadOnly,
         Editable
      }

      private AlarmSaturationDataHandler alarmSaturationHandler;
      private bool isAlarmSaturationLimitEnabled;
      private bool disposed = false;
      private IParameterViewModel alarmSaturationTypeParameter;
      private IParameterViewModel highAlarmCurrentParameter;
      private IParameterViewModel lowAlarmCurrentParameter;
      private IParameterViewModel alarmModeParameter;
      private bool isEditableAlarmSaturationLimitVisible;
      private bool isReadOnlyAlarmSaturationLimitVisible;
      /// <summary>
      /// Starts as Hidden, the first enum member, until SetAlarmLimitsState runs. Until then
      /// UpdateAlarmLabels falls back to the simple alarm mode labels.
      /// </summary>
      private AlarmLimitsState alarmLimitsState;

      /// <summary>
      /// If the AlarmSaturationDataHandler is used or not
      /// If handler is used, internal parameters of GsAlarmSaturation are mapped to specific parameters
      /// If not used, alarm setting of each parameter are updated according to current alarm saturation setting
      /// </summary>
      public bool IsHandlerUsed { get; set; } = true;

      /// <summary>
      /// The constructor
      /// </summary>
      /// <param name="uipTools">The UIP tools</param>
      /// <param name="parentPage">The parent page</param>
      /// <param name="isOptional">True if the setup is optional; otherwise, false</param>
      public GsAlarmSaturationViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional) : base(uipTools, parentPage, isOptional)
      {
         Label.Reference = "STR_AlarmAndSaturation";
      }

      /// <summary>
      /// The alarm saturation type parameter
      /// </summary>
      public IParameterViewModel AlarmSaturationTypeParameter
      {
         get
         {
            return alarmSaturationTypeParameter;
         }

         internal set
         {
            if (Set(nameof(AlarmSaturationTypeParameter), ref alarmSaturationTypeParameter, value))
            {
               // The handler is attached only when Set reports a change, so assigning the same
               // parameter again does not subscribe twice.
               AlarmSaturationTypeParameter.PropertyChanged += AlarmSaturationTypeChanged;
            }
         }
      }

      /// <summary>
      /// The alarm mode parameter
      /// </summary>
      public IParameterViewModel AlarmModeParameter
      {
         get
         {
            return alarmModeParameter;
         }

         internal set
         {
            if (Set(nameof(AlarmModeParameter), ref alarmModeParameter, value))
            {
               if (IsHandlerUsed)
               {
                  // The handler is built from whatever the six parameters hold at this moment. The
                  // other five and IsHandlerUsed must already be set before AlarmModeParameter is
                  // assigned.
                  alarmSaturationHandler = new AlarmSaturationDataHandler(AlarmSaturationTypeParameter, AlarmModeParameter, HighAlarmCurrentParameter, HighSaturationCurrentParameter, LowSaturationCurrentParameter, LowAlarmCurrentParameter);
                  AlarmSaturationDataHandler.SetSimpleAlarmModeItemLabels(AlarmModeParameter);
               }

               // When the handler is in use this returns at once; the handler has already set the
               // simple labels.
               UpdateAlarmLabels();
            }
         }
      }

      /// <summary>
      /// The high alarm current parameter
      /// </summary>
      public IParameterViewModel HighAlarmCurrentParameter
      {
         get
         {
            return highAlarmCurrentParameter;
         }

         set
         {
            // The value must not be null, because the subscription below dereferences it.
            if (highAlarmCurrentParameter != value)
            {
               highAlarmCurrentParameter = value;
               highAlarmCurrentParameter.PropertyChanged += AlarmCurrentChanged;
            }
         }
      }

      /// <summary>
      /// The high saturation current parameter or the upper range value parameter in which case the property 'IsHandlerUsed' is set to false.
      /// </summary>
      public IParameterViewModel HighSaturationCurrentParameter { get; set; }

      /// <summary>
      /// The low saturation current parameter or the lower range value parameter in which case the property 'IsHandlerUsed' is set to false.
      /// </summary>
      public IParameterViewModel LowSaturationCurrentParameter { get; set; }

      /// <summary>
      /// The low alarm current parameter
      /// </summary>
      public IParameterViewModel LowAlarmCurrentParameter
      {
         get
         {
            return lowAlarmCurrentParameter;
         }

         set
         {
            if (lowAlarmCurrentParameter != value)
            {
               lowAlarmCurrentParameter = value;
               lowAlarmCurrentParameter.PropertyChanged += AlarmCurrentChanged;
            }
         }
      }

      /// <summary>
      /// The high alarm current parameter of the device. In case of a dynamic port configuration the parameter has different
      /// information (like unit) as the mapped 'HighAlarmCurrentParameter'.
      /// </summary>
      public IParameterViewModel UsedHighAlarmCurrentParameter { get; set; }

      /// <summary>
      /// The high saturation current parameter of the device. In case of a dynamic port configuration the parameter has different
      /// information (like unit) as the mapped 'HighSaturationCurrentParameter'.
      /// </summary>
      public IParameterViewModel UsedHighSaturationCurrentParameter { get; set; }

      /// <summary>
      /// The low saturation current parameter of the device. In case of a dynamic port configuration the parameter has different
      /// information (like unit) as the mapped 'LowSaturationCurrentParameter'.
      /// </summary>
      public IParameterViewModel UsedLowSaturationCurrentParameter { get; set; }

      /// <summary>
      /// The low alarm current parameter of the device. In case of a dynamic port configuration the parameter has different
      /// information (like unit) as the mapped 'LowAlarmCurrentParameter'.
      /// </summary>
      public IParameterViewModel UsedLowAlarmCurrentParameter { get; set; }

      /// <summary>
      /// Gets the name of the setup
      /// </summary>
      public override string Name
      {
         get
         {
            return "AlarmSaturation";
         }
      }

      /// <summary>
      /// True to enable the alarm saturation limit parameters; otherwise, false.
      /// </summary>
      public bool IsAlarmSaturationLimitEnabled
      {
         get { return isAlarmSaturationLimitEnabled; }
         private set { Set(nameof(IsAlarmSaturationLimitEnabled), ref isAlarmSaturationLimitEnabled, value); }
      }

      /// <summary>
      /// Determines if the editable alarm saturation GroupBox is visible or not.
      /// </summary>
      public bool IsEditableAlarmSaturationLimitVisible
      {
         get { return isEditableAlarmSaturationLimitVisible; }
         private set { Set(nameof(IsEditableAlarmSaturationLimitVisible), ref isEditableAlarmSaturationLimitVisible, value); }
      }

      /// <summary>
      /// Determines if the read-only alarm saturation GroupBox is visible or not.
      /// </summary>
      public bool IsReadOnlyAlarmSaturationLimitVisible
      {
         get { return isReadOnlyAlarmSaturationLimitVisible; }
         private set { Set(nameof(IsReadOnlyAlarmSaturationLimitVisible), ref isReadOnlyAlarmSaturationLimitVisible, value); }
      }

      /// <summary>
      /// Translates the texts and units on the page
      /// </summary>
      public override void Translate()
      {
         // Refresh the handler and labels before the base class translates the page, so the
         // translated texts come from the refreshed values.
         alarmSaturationHandler?.Refresh();
         UpdateAlarmLabels();

         base.Translate();
      }

      /// <summary>
      /// Releases unmanaged and managed resources
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // A second Dispose call does nothing, so the event handlers are never detached twice.
         if (disposed)
         {
            return;
         }

         if (disposing)
         {
            // AlarmSaturationTypeParameter is assumed to be set here; only the alarm current
            // parameters are null-checked.
            AlarmSaturationTypeParameter.PropertyChanged -= AlarmSaturationTypeChanged;
            alarmSaturationHandler?.Dispose();

            if (LowAlarmCurrentParameter != null)
            {
               LowAlarmCurrentParameter.PropertyChanged -= AlarmCurrentChanged;
            }

            if (HighAlarmCurrentParameter != null)
            {
               HighAlarmCurrentParameter.PropertyChanged -= AlarmCurrentChanged;
            }
         }

         disposed = true;
         base.Dispose(disposing);
      }

      protected override void RefreshValuesCallback()
      {
         // A normal refresh re-initialises the handler, while a forced refresh only refreshes it.
         alarmSaturationHandler?.Init();
         UpdateAlarmLabels();
      }

      protected override void ForceRefreshValuesCallback()
      {
         alarmSaturationHandler?.Refresh();
         UpdateAlarmLabels();
      }

      protected override void ApplyChangesSync(System.Action operationCallback)
      {
         // The edited flags are read before Parameters.ApplyChanges runs, so the decision reflects
         // the edits pending at the time of the write. All five parameters must be set.
         bool setFullRange = false;
         if (LowAlarmCurrentParameter.DisplayValueUpdated || HighAlarmCurrentParameter.DisplayValueUpdated || LowSaturationCurrentParameter.DisplayValueUpdated || HighSaturationCurrentParameter.DisplayValueUpdated || AlarmSaturationTypeParameter.DisplayValueUpdated)
         {
            setFullRange = true;
         }

         Parameters.ApplyChanges(false);

         // Only refresh if the guided setup has a different alarm saturation type parameter that needs to be refreshed (GsDeviceAlarmSaturation)
         if (setFullRange && IsHandlerUsed == false)
         {
            // Without the handler, the four device parameters behind the mapped ones are read back
            // with blocking priority. This makes the read-only limits show what the device now
            // holds. All four Used parameters must be set.
            UipTools.Device.ReadParameters(new List<string> { UsedLowAlarmCurrentParameter.DeviceParameter.Info.Name, UsedLowSaturationCurrentParameter.DeviceParameter.Info.Name,
               UsedHighSaturationCurrentParameter.DeviceParameter.Info.Name, UsedHighAlarmCurrentParameter.DeviceParameter.Info.Name }, QueuePriority.Blocking);

            // Layout comes before the labels because UpdateAlarmLabels chooses its parameters from
            // the state that this call sets.
            RefreshAlarmSaturationLimitsLayout();
            UpdateAlarmLabels();
         }

         // Communication is unlocked before the callback runs, so it is released even when the
         // callback is skipped after disposal.
         UnlockCommunication();

         // Invoke the callback as the last operation to ensure the dialog isn't destroyed mistakenly
         if (!disposed)
         {
            operationCallback?.Invoke();
         }
      }

      protected override void ApplyChangesCallback()
      {
         // The handler is refreshed only when the write reported no status error.
         if (!HasStatusErrorWrite)
         {
            alarmSaturationHandler?.Refresh();
         }

         base.ApplyChangesCallback();
      }

      /// <summary>
      /// Handles changes of the alarm saturation type
      /// </summary>
      /// <param name="sender">The parameter</param>
      /// <param name="e">The property changed arguments</param>
      private void AlarmSaturationTypeChanged(object sender, PropertyChangedEventArgs e)
      {
         if (!disposed)
         {
            // Only DisplayValueText notifications change the layout; other property changes of the
            // type parameter are ignored.
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValueText))
            {
               RefreshAlarmSaturationLimitsLayout();
               UpdateAlarmLabels();
            }
         }
      }

      /// <summary>
      /// Handles changes of the alarm current
      /// </summary>
      /// <param name="sender">The parameter</param>
      /// <param name="e">The property changed arguments</param>
      private void AlarmCurrentChanged(object sender, PropertyChangedEventArgs e)
      {
         if (!disposed)
         {
            // Only DisplayValue changes of the alarm currents update the labels.
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
               UpdateAlarmLabels();
            }
         }
      }

      /// <summary>
      /// Enables or disables the layout elements based on the current alarm saturation type
      /// </summary>
      private void RefreshAlarmSaturationLimitsLayout()
      {
         // The type is compared as its display string, "0", "1" or "2".
         string alarmSaturationType = AlarmSaturationTypeParameter.DisplayValue;

         if (IsHandlerUsed)
         {
            // With the handler, the limits group is always editable. Only whether it is enabled
            // depends on the type: "0" or "1" disables it, and any other value enables it.
            SetAlarmLimitsState(AlarmLimitsState.Editable);
            if (alarmSaturationType == "0"
               || alarmSaturationType == "1")
            {
               IsAlarmSaturationLimitEnabled = false;
            }
            else
            {
               IsAlarmSaturationLimitEnabled = true;
            }
         }
         else
         {
            // Without the handler, the limits stay enabled and the type decides which group, if
            // any, is visible.
            IsAlarmSaturationLimitEnabled = true;
            if (alarmSaturationType == "0"
               || alarmSaturationType == "1")
            {
               // the different state check is needed for the no network case
               bool parameterChanged = false;
               // With no device value, parameterChanged stays false and the read-only group is
               // shown. For example, display "1" against a device value whose ToString gives "0"
               // differs, so the group is hidden.
               if (AlarmSaturationTypeParameter.DeviceValue != null)
               {
                  parameterChanged = !(AlarmSaturationTypeParameter.DisplayValue).Equals(AlarmSaturationTypeParameter.DeviceValue.ToString());
               }
               SetAlarmLimitsState(parameterChanged ? AlarmLimitsState.Hidden : AlarmLimitsState.ReadOnly);
            }
            else if (alarmSaturationType == "2")
            {
               // Only "2" shows the editable limits.
               SetAlarmLimitsState(AlarmLimitsState.Editable);
            }
            else
            {
               // Any type value other than "0", "1" or "2" hides both groups.
               SetAlarmLimitsState(AlarmLimitsState.Hidden);
            }
         }
      }

      /// <summary>
      /// Sets the view state of the alarm saturation limits (hidden, read-only or editable)
      /// </summary>
      /// <param name="state">The new state as a value of the AlarmLimitsState enum</param>
      private void SetAlarmLimitsState(AlarmLimitsState state)
      {
         // The stored state is what UpdateAlarmLabels switches on later.
         alarmLimitsState = state;
         switch (state)
         {
            case AlarmLimitsState.Hidden:
               IsEditableAlarmSaturationLimitVisible = false;
               IsReadOnlyAlarmSaturationLimitVisible = false;
               break;

            case AlarmLimitsState.ReadOnly:
               IsEditableAlarmSaturationLimitVisible = false;
               IsReadOnlyAlarmSaturationLimitVisible = true;
               break;

            case AlarmLimitsState.Editable:
               IsEditableAlarmSaturationLimitVisible = true;
               IsReadOnlyAlarmSaturationLimitVisible = false;
               break;
         }
      }

      /// <summary>
      /// Has no effect in handler mode. Read-only uses the device (Used) parameters, editable uses
      /// the mapped parameters, and hidden uses the simple labels.
      /// </summary>
      private void UpdateAlarmLabels()
      {
         if (IsHandlerUsed)
         {
            return;
         }

         switch (alarmLimitsState)
         {
            case AlarmLimitsState.ReadOnly:
               AlarmSaturationDataHandler.SetAlarmModeItemLabels(AlarmModeParameter, UsedHighAlarmCurrentParameter, UsedLowAlarmCurrentParameter);
               break;
            case AlarmLimitsState.Editable:
               AlarmSaturationDataHandler.SetAlarmModeItemLabels(AlarmModeParameter, HighAlarmCurrentParameter, LowAlarmCurrentParameter);
               break;
            default:
               AlarmSaturationDataHandler.SetSimpleAlarmModeItemLabels(AlarmModeParameter);
               break;
         }
      }
   }
}
