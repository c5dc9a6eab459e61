using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX
{
  /// <summary>
  ///   ViewModel to the guided setup operational mode page.
  /// </summary>
  public class GsOperationalModeViewModel : WizardPageBase
  {
    /// <summary>
    /// Recomputed on every apply: true when the mode-change command did not return Success. Exposed
    /// through HasStatusErrorWrite.
    /// </summary>
    private bool hasStatusErrorWrite = false;
    /// <summary>
    /// Mode picked on the page, equal to the button index (0 or 1). It is sent with the command and
    /// compared against the device's current mode.
    /// </summary>
    private uint newMode;

    /// <summary>
    ///   Initializes a new instance of the GsOperationalModeViewModel class.
    /// </summary>
    /// <param name="uipTools">Device UipTools.</param>
    /// <param name="parentPage">Parent page.</param>
    /// <param name="isOptional">True if the page is optional.</param>
    public GsOperationalModeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
      : base(uipTools, parentPage, isOptional)
    {
      this.Label.Reference = "STR_OperationalMode";

      // Add parameters.
      this.Parameters.AddParameter("PM_SystemInfo-OperationalMode", ParameterHandling.Unlimited);

      // Create buttons group.
      List<SelectableButtonEntry> buttonsList = new List<SelectableButtonEntry>();
      string buttonIcon = ResourceManager.FindString("IMG_IconBlank");
      buttonsList.Add(new SelectableButtonEntry("STR_ControlMonitoring", 0, buttonIcon));
      buttonIcon = ResourceManager.FindString("IMG_IconSisShield48");
      buttonsList.Add(new SelectableButtonEntry("STR_SafetySIS", 1, buttonIcon));

      this.Buttons = new SelectableButtonsGroup(buttonsList);

      this.SelectButton = new RelayCommand<int>(pressedValue => this.SelectButtonExecute(pressedValue));
    }

    /// <summary>
    ///   Gets the name of the page.
    /// </summary>
    public override string Name
    {
      get 
      { 
        return "OperationalMode";
      }
    }

    /// <summary>
    ///   Gets a value indicating a write error in the parameters of the page
    ///   due to communication status errors.
    /// </summary>
    public override bool HasStatusErrorWrite
    {
      get
      {
        return this.hasStatusErrorWrite;
      }
    }

    /// <summary>
    ///   Gets the buttons list.
    /// </summary>
    public SelectableButtonsGroup Buttons { get; private set; }

    /// <summary>
    ///   Gets the command to press select button.
    /// </summary>
    public ICommand SelectButton { get; private set; }

    /// <summary>
    ///   Implementation of the Page abstract method to translate the items.
    /// </summary>
    public override void Translate()
    {
      // Translate buttons.
      this.Buttons.Translate();
      base.Translate();
    }

    /// <summary>
    ///   This is used by the parent container to determine if the page is capable
    ///   of switch to the previous page.
    /// </summary>
    /// <returns>True if the page could switch to the previous page.</returns>
    public override bool CanMoveToPreviousPage()
    {
      // Moving back from this page is always refused.
      return false;
    }

    /// <summary>
    ///   Checks if the page is valid.
    /// </summary>
    /// <returns>True if the page is valid.</returns>
    protected override bool CheckValidity()
    { 
      // Expects options of type R5408DeviceOptions. The page counts as valid only while SIS is
      // enabled on the device.
      R5408DeviceOptions options = this.UipTools.Device.Options as R5408DeviceOptions;
      return options.IsSisEnabled;
    }

    /// <summary>
    ///   Applies changes so that the next page loads with currently displayed values.
    ///   The handling of the apply button press is set to synchronous apply.
    /// </summary>
    /// <param name="operationCallback">The callback to call upon completion of the operation.</param>
    protected override void ApplyChangesSync(Action operationCallback)
    {
      bool usermessage = false;
      uint newModeTemp = this.newMode;
      uint safetyKey = 0;

      // Show progress.
      this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ChangingOperationalMode"));

      // Send command.
      Solmera65kCommandResult result = ((ISolmeraDeviceAdditions)this.UipTools.Device).Send65kCommand(100, newModeTemp, safetyKey, QueuePriority.High);

      if (result.Status == Solmera65kCommandStatus.Success)
      {
        // Blocks the calling thread for one second before the mode parameter is read back at high
        // priority.
        Thread.Sleep(1000);
        this.UipTools.Device.ReadParameters(new List<string>() { "PM_SystemInfo-OperationalMode" }, QueuePriority.High);

        // Show progress.
        this.UipTools.Dialog.Progress.UpdateText(string.Empty);

        usermessage = true;
      }
      else
      {
        // Error message.
        string title = ResourceManager.FindString("STR_ChangeOperationalModeFailedMsg");

        string desc;
        string label;

        // Restricted and checksum statuses direct the user to the device, and every other status
        // to the connection. Both branches build the same detail label from status and detailed
        // status.
        if (result.Status == Solmera65kCommandStatus.Restricted || result.Status == Solmera65kCommandStatus.NoUpdateChecksum)
        {
          desc = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
          label = string.Format(ResourceManager.FindString("STR_ErrorSavingOperationalModeMsg"), result.Status, result.DetailedStatus);
        }
        else
        {
          desc = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
          label = string.Format(ResourceManager.FindString("STR_ErrorSavingOperationalModeMsg"), result.Status, result.DetailedStatus);
        }

        // Message.
        this.UipTools.Dialog.Progress.Hide();
        this.UipTools.Dialog.Message.ShowModal(title, desc, label, MessageButtonPreset.OK, MessageIcon.Error);
      }

      // Show progress.
      if (usermessage)
      {
        // Hide is given 2000 ms, and the equal sleep below keeps this synchronous apply from
        // returning before then.
        this.UipTools.Dialog.Progress.Hide(true, 2000);

        // Blocks until on message end.
        Thread.Sleep(2000);
      }

      // Set on every apply, so a later success clears the flag left by an earlier failure.
      this.hasStatusErrorWrite = !usermessage;

      // The base apply runs after both success and failure, once the dialog handling is done.
      base.ApplyChangesSync(operationCallback);
    }

    /// <summary>
    ///   Determines whether if the command to apply changes can be executed.
    /// </summary>
    /// <param name="param">The parameter is not used.</param>
    /// <returns>True if the command could be executed.</returns>
    protected override bool ApplyChangesCommandCanExecute(object param)
    {
      bool ApplyCanExec = true;

      R5408DeviceOptions options = this.UipTools.Device.Options as R5408DeviceOptions;

      // Apply is disabled when the selection equals the device mode, or when the device reports 2
      // and 1 is selected. For example, device mode 0 with selection 1 enables it.
      if (options.OperationalMode == this.newMode)
      {
        ApplyCanExec = false;
      }
      else if ((options.OperationalMode == 2) && (this.newMode == 1))
      {
        ApplyCanExec = false;
      }

      return ApplyCanExec;
    }

    /// <summary>
    ///   Refresh the view values after new data has been read.
    /// </summary>
    protected override void RefreshValuesCallback()
    {
      // Operational Mode.
      R5408DeviceOptions options = this.UipTools.Device.Options as R5408DeviceOptions;

      // Any nonzero device mode, including 2, selects button 1. With device mode 2, Apply
      // therefore stays disabled until the user picks 0.
      if (options.OperationalMode == 0)
      {
        this.SelectButtonExecute(0);
      }
      else
      {
        this.SelectButtonExecute(1);
      }
    }

    /// <summary>
    ///   Executes the select button command action.
    /// </summary>
    /// <param name="value">Selected value.</param>
    private void SelectButtonExecute(int value)
    {
      this.Buttons.Select(value);

      // The button index doubles as the mode value sent in ApplyChangesSync.
      this.newMode = (uint)value;
    }
  }
}
