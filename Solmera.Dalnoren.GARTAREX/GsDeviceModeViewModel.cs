/*
 * Shared base for the two block-mode wizard pages. The user picks yes or no, the choice advances
 * the wizard, and applying changes writes the subclass's TargetBlockMode. ChangeDeviceMode writes
 * mode 8 to RB and the target to MTB and RTB. It then polls the actual modes up to five times, one
 * second apart, until all three match, and reports write, read or mismatch failures in a modal
 * dialog. Subclasses must set TargetBlockMode and a two-entry Buttons group, with "no" at index 1,
 * in their constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.GARTAREX
{
  public abstract class GsDeviceModeViewModel : WizardPageBase
  {
    /// <summary>
    /// Set by the last button press: true for value 1 ("no"). While true, ApplyChangesSync writes
    /// nothing.
    /// </summary>
    private bool keepDeviceMode;
    /// <summary>
    /// True only when a write was attempted and failed; a "no" choice clears it on the next apply.
    /// </summary>
    private bool hasStatusErrorWrite;

    public GsDeviceModeViewModel ( UipUiTools uipTools, IPage parentPage, bool isOptional )
      : base ( uipTools, parentPage, isOptional )
    {
      Label.Reference = "STR_DeviceMode";
    
      SelectButton = new RelayCommand<int> ( ( int p ) => SelectButtonExecute ( p ) );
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
      protected set;
    }

    public System.Windows.Input.ICommand SelectButton
    {
      get;
      private set;
    }
   
    /// <summary>
    /// Mode written to MTB and RTB; each subclass sets it in its constructor.
    /// </summary>
    protected uint TargetBlockMode
    {
      get;
      set;
    }
   
    public override void Translate()
    {
      Buttons.Translate();

      base.Translate();
    }

    public override bool CanMoveToNextPage()
    {
      // Next stays disabled until CheckValuesUpdated reports a button selection or a base-class
      // change.
      return ( HasValuesUpdated && base.CanMoveToNextPage() );
    }


    protected override bool CheckValuesUpdated()
    {
      // This reads indexes 0 and 1 directly, so Buttons must hold at least two entries.
      bool valueSelected = Buttons.Items[0].IsSelected | Buttons.Items[1].IsSelected;
      
      return ( valueSelected || base.CheckValuesUpdated() );
    }
    
    protected override void ApplyChangesSync ( Action operationCallback )
    {
      bool res = false;

      if ( !keepDeviceMode )
      {
        res = ChangeDeviceMode ( TargetBlockMode );
      }
      
      // Example: "no" gives false; "yes" with a failed write gives true; "yes" with a successful
      // write gives false.
      hasStatusErrorWrite = ( !keepDeviceMode && !res );
      
      // Only after a successful change does the page hide the progress dialog and wait 2 s before
      // the base apply runs.
      if ( res )
      {
        UipTools.Dialog.Progress.Hide ( true, 2000 );
        Thread.Sleep ( 2000 );
      }

      base.ApplyChangesSync ( operationCallback );
    }
        
    private void SelectButtonExecute ( int value )
    {     
      Buttons.Select ( value );
      // Any value other than 1 means "change the mode".
      keepDeviceMode = ( value == 1 ) ? true : false;

      IWizardPage wizardPage = ParentPage as IWizardPage;

      if ( wizardPage != null )
      {
        // A choice advances the wizard at once, so no separate Next press is needed.
        wizardPage.MoveToNextPage();
      }
    }
    
    private bool ChangeDeviceMode ( uint targetMode )
    {
      // RB is always driven to this mode, whatever the target of the other two blocks.
      const uint targetModeOOS = 8;

      UipTools.Dialog.Progress.Show ();
      
      // The results are indexed 0 to 2 below in the same order as this list: RB, MTB, RTB.
      List<WriteResult> results = UipTools.Device.WriteParameters (
        new List<WriteSpecifier>() 
        {  
          new WriteSpecifier ( "RB.MODE_BLK.TARGET", targetModeOOS ),
          new WriteSpecifier ( "MTB.MODE_BLK.TARGET", targetMode   ),
          new WriteSpecifier ( "RTB.MODE_BLK.TARGET", targetMode   )
        },
        QueuePriority.Medium ); 
            
      // If any of the three writes fails, the method shows a connection message and stops before
      // any readback.
      if ( ( results [ 0 ].Status != WriteStatus.Success ) ||
           ( results [ 1 ].Status != WriteStatus.Success ) ||
           ( results [ 2 ].Status != WriteStatus.Success ) )
      {
        string caption = ResourceManager.FindString ( "STR_ChangeDeviceModeFailedMsg" );
        string action  = ResourceManager.FindString ( "STR_CheckConnectionAndTryAgainMsg" );
        string reason  = ResourceManager.FindString ( "STR_ErrorWritingBlockModeConfigurationMsg" );
        
        UipTools.Dialog.Progress.Hide ();
        UipTools.Dialog.Message.ShowModal ( caption, action, reason, MessageButtonPreset.Ok, MessageIcon.Error );
       
        return false;
      }

      int i = 0;
      List<ReadResult> resultsTargetModeReadback;

      // Each pass waits 1 s and then reads all three actual modes. A failed read ends at once with
      // an error. The loop exits when RB reads 8 and MTB and RTB read the target, or after the
      // fifth read, about 5 s in total.
      do
      {        
        i++;
        Thread.Sleep ( 1000 );

        resultsTargetModeReadback = UipTools.Device.ReadParameters (
          new List<string>() 
          {
            "RB.MODE_BLK.ACTUAL",
            "MTB.MODE_BLK.ACTUAL",
            "RTB.MODE_BLK.ACTUAL"
          },
          QueuePriority.Medium );
      
        if ( ( resultsTargetModeReadback [ 0 ].Status != ReadStatus.Success ) ||
             ( resultsTargetModeReadback [ 1 ].Status != ReadStatus.Success ) ||
             ( resultsTargetModeReadback [ 2 ].Status != ReadStatus.Success ) )
        {
          string caption = ResourceManager.FindString ( "STR_ChangeDeviceModeFailedMsg" );
          string action  = ResourceManager.FindString ( "STR_CheckConnectionAndTryAgainMsg" );
          string reason  = ResourceManager.FindString ( "STR_ErrorReadingBlockModeConfigurationMsg" );

          UipTools.Dialog.Progress.Hide();
          UipTools.Dialog.Message.ShowModal ( caption, action, reason, MessageButtonPreset.Ok, MessageIcon.Error );
        
          return false;
        }

      } while ( ( ( uint ) resultsTargetModeReadback [ 0 ].Value != targetModeOOS ||
                  ( uint ) resultsTargetModeReadback [ 1 ].Value != targetMode ||
                  ( uint ) resultsTargetModeReadback [ 2 ].Value != targetMode ) && 
                  i < 5 );
      
      // An asynchronous read of the write-protect status is started with no callbacks, before the
      // final result is judged, so it runs on success and on mismatch alike.
      UipTools.Device.BeginReadParameters ( new List<string>() { "Status-WriteProtectStatus" }, QueuePriority.Medium, null, null );

      // This is reached after the fifth read still shows a mismatch; it is reported as an invalid
      // configuration rather than a connection problem.
      if ( ( uint ) resultsTargetModeReadback [ 0 ].Value != targetModeOOS ||
           ( uint ) resultsTargetModeReadback [ 1 ].Value != targetMode ||
           ( uint ) resultsTargetModeReadback [ 2 ].Value != targetMode )
      {
        UipTools.Dialog.Progress.Hide ();

        string caption = ResourceManager.FindString ( "STR_ChangeDeviceModeFailedMsg" );
        string action  = ResourceManager.FindString ( "STR_CheckDeviceAndTryAgainMsg" );
        string reason  = ResourceManager.FindString ( "STR_BlockModeConfigurationInvalidMsg" );
        
        UipTools.Dialog.Message.ShowModal ( caption, action, reason, MessageButtonPreset.Ok, MessageIcon.Error );
        
        return false;
      }

      return true;
    }
  }
}
