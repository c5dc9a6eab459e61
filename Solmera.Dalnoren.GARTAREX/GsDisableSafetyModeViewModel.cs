/*
 * Wizard page that asks whether to turn off safety mode and is valid only while safety mode is
 * enabled. When the device has no password protection, pressing yes or no advances at once. With a
 * password, the user enters a validated PIN, while KeepCommand skips the change. On apply, a
 * confirmed choice sends a device command carrying the password, then rereads operational mode,
 * write-protect status, counter and timestamp. Changes to the counter and timestamp parameters
 * rebuild a localized "counter (last changed …)" text; Dispose unhooks those handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;

using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.GARTAREX
{
  public class GsDisableSafetyModeViewModel : WizardPageBase
  {
    /// <summary>
    /// These two fields are always opposite values; they are taken from the device options in the
    /// constructor and again after each refresh.
    /// </summary>
    private bool isProtectedWithPassword;
    private bool isProtectedWithoutPassword;
    /// <summary>
    /// Assigned only when a disable attempt runs; choosing to keep safety mode leaves the previous
    /// value unchanged.
    /// </summary>
    private bool hasStatusErrorWrite;
    
    /// <summary>
    /// Shows "..." until both the counter and the timestamp parse as unsigned integers.
    /// </summary>
    private string counterAndTimestamp;

    /// <summary>
    /// Starts false, so in password mode the page counts as changed without any button press; "no"
    /// and KeepCommand set it to true.
    /// </summary>
    private bool keepSafetyModeEnabled;
    /// <summary>
    /// Guards against repeated Dispose calls and stops the change handler from acting after
    /// disposal.
    /// </summary>
    private bool disposed;
    
    public GsDisableSafetyModeViewModel ( UipUiTools uipTools, IPage parentPage, bool isOptional )
      : base ( uipTools, parentPage, isOptional )
    {
      Label.Reference = "STR_DisableSafetyMode";

      // These parameters are registered read-only; the counter and timestamp entries also feed the
      // summary text and are watched below.
      Parameters.AddParameter ( "PM_SystemInfo-OperationalMode", ParameterHandling.ReadOnly );
      Parameters.AddParameter ( "Status-WriteProtectStatus", ParameterHandling.ReadOnly );
      Parameters.AddParameter ( "CM_HostData-Scratch_0", ParameterHandling.ReadOnly );
      Parameters.AddParameter ( "PM_SystemInfo-SISModeTimeStamp", ParameterHandling.ReadOnly );
      Parameters.AddParameter ( "PM_SystemInfo-SISModeCounter", ParameterHandling.ReadOnly );

      List<SelectableButtonEntry> buttons = new List<SelectableButtonEntry>
                                            {
                                              new SelectableButtonEntry ( "STR_DisableSafetyYes", 0 ),
                                              new SelectableButtonEntry ( "STR_DisableSafetyNo",  1 )
                                            };
      buttons [ 0 ].Size = new System.Windows.Size ( 32, 32 );
      buttons [ 1 ].Size = new System.Windows.Size ( 32, 32 );

      Buttons = new SelectableButtonsGroup ( buttons );

      SelectButton = new RelayCommand<int> ( ( int p ) => SelectButtonExecute ( p ) );
      KeepCommand = new RelayCommand<string> ( KeepCommandExecute );
      keepSafetyModeEnabled = false;

      // The fields are set directly here, so no change notification fires during construction;
      // RefreshValuesCallback later uses the notifying setters.
      isProtectedWithPassword = UipTools.Device.Options.IsWriteProtectedWithPassword;
      isProtectedWithoutPassword = !UipTools.Device.Options.IsWriteProtectedWithPassword;

      // CheckValidationError only consults this field's validation when the device is
      // password-protected.
      Password = new GenericParameterViewModel ( "Password", ( uint ) 1111, ValidationRules.ValidatePasswordPinCode );

      ( Parameters [ "PM_SystemInfo-SISModeTimeStamp" ] as INotifyPropertyChanged ).PropertyChanged += OnCounterAndTimestampChanged;
      ( Parameters [ "PM_SystemInfo-SISModeCounter" ] as INotifyPropertyChanged ).PropertyChanged += OnCounterAndTimestampChanged;
      // Same placeholder that UpdateCounterAndTimestamp uses when parsing fails.
      counterAndTimestamp = "...";
    }

    public override string Name
    {
      get
      {
        return "DisableSafetyMode";
      }
    }

    public override bool HasStatusErrorWrite
    {
      get
      {
        return hasStatusErrorWrite;
      }
    }

    public SelectableButtonsGroup Buttons
    {
      get;
      private set;
    }

    public ICommand SelectButton
    {
      get;
      private set;
    }

    public ICommand KeepCommand
    {
      get;
      private set;
    }

    public bool IsProtectedWithPassword
    {
      get
      {
        return isProtectedWithPassword;
      }
      private set
      {
        Set( "IsProtectedWithPassword", ref isProtectedWithPassword, value );
      }
    }

    public bool IsProtectedWithoutPassword
    {
      get
      {
        return isProtectedWithoutPassword;
      }
      private set
      {
        Set( "IsProtectedWithoutPassword", ref isProtectedWithoutPassword, value ); 
      }
    }

    public IParameterViewModel Password
    {
      get;
      private set;
    }

    public string CounterAndTimestamp
    {
      get
      {
        return counterAndTimestamp;
      }
      set
      {
        Set( "CounterAndTimestamp", ref counterAndTimestamp, value );
      }
    }

    public override void Translate()
    {
      Buttons.Translate();
      // The summary text is built from resource strings, so it must be rebuilt when the language
      // changes.
      UpdateCounterAndTimestamp();
      ( ( ILocalizable ) Password ).Translate();

      base.Translate();
    }

    public override bool CanMoveToNextPage()
    {
      return ( HasValuesUpdated && base.CanMoveToNextPage() );
    }

    public override bool CanMoveToPreviousPage()
    {
      return false;
    }


    protected override bool CheckValidity()
    {
      R5408DeviceOptions options = UipTools.Device.Options as R5408DeviceOptions;

      // Options must be an R5408DeviceOptions; any other type yields null from the cast.
      return options.IsSafetyModeEnabled;
    }

    protected override void Dispose( bool disposing )
    {
      // The early return makes a second Dispose do nothing; the handlers are detached only on the
      // disposing path.
      if ( disposed )
         return;

      if ( disposing )
      {
        ( Parameters [ "PM_SystemInfo-SISModeTimeStamp" ] as INotifyPropertyChanged ).PropertyChanged -= OnCounterAndTimestampChanged;
        ( Parameters [ "PM_SystemInfo-SISModeCounter" ] as INotifyPropertyChanged ).PropertyChanged -= OnCounterAndTimestampChanged;
      }

      disposed = true;

      base.Dispose( disposing );
    }

    protected override void RefreshValuesSync( Action operationCallback )
    {
      // Both cached values are marked invalid before the base refresh runs.
      Parameters["PM_SystemInfo-SISModeTimeStamp"].DeviceParameter.Value.Invalidate();
      Parameters["PM_SystemInfo-SISModeCounter"].DeviceParameter.Value.Invalidate();

      base.RefreshValuesSync ( operationCallback );
    }

    protected override void ApplyChangesSync( Action operationCallback )
    {
      bool res = false;
      // Without password protection, 0 is sent in place of the entered value.
      uint password = isProtectedWithPassword ? ( uint ) Password.ValidatedDisplayValue : ( uint ) 0;
      
      if ( !keepSafetyModeEnabled )
      {
        res = DisableSafetyMode ( password );
        // This is set only when a disable attempt actually ran.
        hasStatusErrorWrite = !res;
      }
      
      // On success, the progress dialog is hidden and the page waits 2 s before the base apply, as
      // on the block-mode pages.
      if ( res )
      {
        UipTools.Dialog.Progress.Hide( true, 2000 );
        Thread.Sleep( 2000 );
      }

      base.ApplyChangesSync( operationCallback );
    }

    protected override bool CheckValidationError()
    {
      bool validationError;

      // Without a password there is no field to validate, so only the base checks count.
      validationError = IsProtectedWithoutPassword ? false : Password.ErrorStatus.Validation.IsSet;

      return ( validationError || base.CheckValidationError() );
    }

    protected override bool CheckValuesUpdated()
    {
      bool valuesUpdated = false;

      // Example: in password mode the page counts as changed until keep is chosen. Without a
      // password, it counts as changed only once "yes" (index 0) is selected.
      if ( isProtectedWithPassword )
      {
        if ( !keepSafetyModeEnabled )
        {
          valuesUpdated = true;
        }
      }
      else
      {
        if ( Buttons.Items [ 0 ].IsSelected )
        {
          valuesUpdated = true;
        }
      }

      return ( valuesUpdated || base.CheckValuesUpdated() );
    }

    protected override void RefreshValuesCallback()
    {
      // The setters raise change notifications, so password-dependent parts of the view update
      // after each refresh.
      IsProtectedWithPassword = UipTools.Device.Options.IsWriteProtectedWithPassword;
      IsProtectedWithoutPassword = !UipTools.Device.Options.IsWriteProtectedWithPassword;

      base.RefreshValuesCallback();
    }

    private void SelectButtonExecute( int value )
    {      
      Buttons.Select( value );

      if ( value == 1) // no
      {
        keepSafetyModeEnabled = true;
      }
      else
      {
        keepSafetyModeEnabled = false;
      }

      // With password protection, a button press only records the choice; the user stays to enter
      // the PIN and presses Next.
      if ( IsProtectedWithoutPassword )
      {
        IWizardPage wizardPage = ParentPage as IWizardPage;

        if ( wizardPage != null )
        {
          wizardPage.MoveToNextPage();
        }
      }
    }

    private void KeepCommandExecute( string str )
    {
      // This works in both protection modes and advances at once; the string argument is not used.
      keepSafetyModeEnabled = true;

      IWizardPage wizardPage = ParentPage as IWizardPage;

      if ( wizardPage != null )
      {
        wizardPage.MoveToNextPage();
      }
    }
    
    private bool DisableSafetyMode( uint password )
    {
      bool res = false;

      UipTools.Dialog.Progress.UpdateText( ResourceManager.FindString( "STR_ChangingSafetyMode" ) );
      // The password value comes from ApplyChangesSync and is 0 when the device has no password
      // protection.
      Solmera65kCommandResult result = ( UipTools.Device as ISolmeraDeviceAdditions ).Send65kCommand ( ( uint ) 0x64, ( uint ) 0x01, password, QueuePriority.Medium );
      
      if ( result.Status == Solmera65kCommandStatus.Success )
      {
        // After success, the page waits 1 s and then rereads the four state values, blocking this
        // thread until the read returns.
        Thread.Sleep( 1000 );

        List<string> parameterNamesToRead = new List<string> () { "PM_SystemInfo-OperationalMode",
                                                                  "Status-WriteProtectStatus",
                                                                  "PM_SystemInfo-SISModeCounter",
                                                                  "PM_SystemInfo-SISModeTimeStamp" };

        UipTools.Device.ReadParameters( parameterNamesToRead, QueuePriority.Medium );

        UipTools.Dialog.Progress.UpdateText( string.Empty );
        
        res = true;
      }
      else
      {
        string caption = ResourceManager.FindString( "STR_ChangeSafetyModeFailedMsg" );
        string action;
        string reason;

        // The error text depends on the status: CommandFailed points to a wrong password, and
        // RequestedTransitionNotPossible points to the device. Any other status points to the
        // connection.
        if ( result.Status == Solmera65kCommandStatus.CommandFailed )
        {
          action = ResourceManager.FindString( "STR_CheckPasswordAndTryAgainMsg" );
          reason = ResourceManager.FindString( "STR_EnteredPasswordIncorrectMsg" );
        }
        else if ( result.Status == Solmera65kCommandStatus.RequestedTransitionNotPossible )
        {
          action = ResourceManager.FindString( "STR_CheckDeviceAndTryAgainMsg" );
          // The localized template receives the status as {0} and the detailed status as {1}.
          reason = string.Format( ResourceManager.FindString( "STR_ErrorSavingSafetyModeMsg" ), result.Status, result.DetailedStatus );
        }
        else
        {
          action = ResourceManager.FindString( "STR_CheckConnectionAndTryAgainMsg" );
          reason = string.Format( ResourceManager.FindString( "STR_ErrorSavingSafetyModeMsg" ), result.Status, result.DetailedStatus );
        }

        // The progress dialog is hidden before the modal error so that it does not stay over the
        // message.
        UipTools.Dialog.Progress.Hide();
        UipTools.Dialog.Message.ShowModal( caption, action, reason, MessageButtonPreset.Ok, MessageIcon.Error );
      }

      return res;
    }

    private void OnCounterAndTimestampChanged( object sender, PropertyChangedEventArgs e )
    {
      // Only DisplayValue changes rebuild the text; other property notifications are ignored.
      if ( !disposed )
      {
        if ( e.PropertyName == "DisplayValue" )
        {
          UpdateCounterAndTimestamp();
        }
      }
    }

    private void UpdateCounterAndTimestamp()
    {
      string counterAndTimestampTemp;
      uint counter;
      uint timestamp;

      // Both values must parse as uint; otherwise the text falls back to "...".
      if ( uint.TryParse( Parameters [ "PM_SystemInfo-SISModeCounter" ].DisplayValue, out counter ) &&
           uint.TryParse( Parameters [ "PM_SystemInfo-SISModeTimeStamp" ].DisplayValue, out timestamp ) )
      {
        // The MCU timestamp is converted to local real time and compared with DateTime.Now.
        DateTime timestampConverted = ( UipTools.CustomTools [ "McuTimestampConverter" ] as McuTimestampConverterTool ).GetRealTime ( timestamp );

        TimeSpan timeSpan = DateTime.Now - timestampConverted;
        string description;

        // A negative span, meaning the timestamp is in the future, gives "unknown". Example: 45 s
        // gives "a few seconds ago". 90 s has Minutes 1, so the singular form is used. 14 min 50 s
        // shows "14 minutes ago". Older times from today show the time of day; anything earlier
        // shows the date.
        if ( timeSpan.TotalSeconds < 0 )
        {
          // Every branch ends with ")" to close the parenthesis opened in the final string.
          description = ResourceManager.FindString( "STR_Unknown" ) + ")";
        }
        else if ( timeSpan.TotalSeconds < 60 )
        {
          description = ResourceManager.FindString( "STR_aFewSecondsAgo" ) + ")";
        }
        else if ( timeSpan.TotalMinutes < 15 )
        {
          if ( timeSpan.Minutes == 1 )
          {
            description = timeSpan.Minutes.ToString() + " " + ResourceManager.FindString( "STR_MinuteAgo" ) + ")";
          }
          else
          {
            description = timeSpan.Minutes.ToString() + " " + ResourceManager.FindString( "STR_MinutesAgo" ) + ")";
          }
        }
        else if ( DateTime.Today == timestampConverted.Date )
        {
          description = ResourceManager.FindString( "STR_TodayAt" ) + " " + timestampConverted.ToShortTimeString() + ")";
        }
        else
        {
          description = timestampConverted.ToShortDateString() + ")";
        }

        // Example: counter 3 gives "3   (" followed by the last-changed label and the description.
        counterAndTimestampTemp = counter.ToString() + "   (" + ResourceManager.FindString( "STR_LastChanged" ) + " " + description;
      }
      else
      {
        counterAndTimestampTemp = "...";
      }

      CounterAndTimestamp = counterAndTimestampTemp;
    }
  }
}
