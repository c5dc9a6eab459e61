namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Input;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Dialog;

    /// <summary>
    /// Implements the Loop Test view model.
    /// </summary>
    public class LoopTestViewModel : DevicePageBase
    {
        /// <summary>
        /// Backing field of DeviceOutputIsSet. It holds the "output is set to ... mA" placeholder
        /// until a successful apply replaces it with the current read back from the device.
        /// </summary>
        private string deviceOutputIsSetHeader;

        /// <summary>
        /// Created through the UI dispatcher in the constructor and started or stopped only by the
        /// IsFixedCurrentModeActive setter. Being a DispatcherTimer, its Tick runs on that
        /// dispatcher's thread, where the modal dialog in LoopCheckTimerTick is shown.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer loopCheckTimer;

        private bool isOtherCurrentVisible;

        private bool isOtherCurrentEnabled;

        /// <summary>
        /// The page's view of whether the device is in Fixed Current Mode. It decides whether Apply
        /// enters or exits the mode and whether navigation needs confirming. Write it through the
        /// property so the timer follows it; Close and the navigation checks read the field
        /// directly.
        /// </summary>
        private bool isFixedCurrentModeActive;

        /// <summary>
        /// Outcome of the last ChangeFixedCurrentMode call. ApplyChangesCallback reads it after
        /// ApplyChangesSync to decide whether to flip the mode flag.
        /// </summary>
        private bool success;

        /// <summary>
        /// Initializes an instance of the <see cref="LoopTestViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The ui tools manager.</param>
        /// <param name="parentPage">The parent page.</param>
        public LoopTestViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.deviceOutputIsSetHeader = string.Empty;

            this.Label.Reference = "STR_LoopTest";

            // Create the Current item.
            this.Current = new GenericParameterViewModel("Current", 12.0f, this.ValidateCurrent);
            // ChangeFixedCurrentMode re-reads these same three parameters after a successful
            // command. Current_Value feeds DeviceOutputIsSet, and AoutStatus is what the timer
            // polls.
            this.Parameters.AddParameter("CM_DvValues-Current_Value");
            this.Parameters.AddParameter("CM_DvValues-Current_Status");
            this.Parameters.AddParameter("AoutInfo-AoutStatus");

            // The index of each entry is the value passed to ExecuteSelectButton. ApplyChangesSync
            // also checks the buttons by position: 0 is 4 mA, 1 is 20 mA, and anything else takes
            // the Current field.
            var buttonsList = new List<SelectableButtonEntry>
                                  {
                                      new SelectableButtonEntry("STR_4mA", 0),
                                      new SelectableButtonEntry("STR_20mA", 1),
                                      new SelectableButtonEntry("STR_Other", 2)
                                  };

            // Loop Test buttons
            buttonsList[0].Size = new System.Windows.Size(32.0d, 32.0d);
            buttonsList[1].Size = new System.Windows.Size(32.0d, 32.0d);
            buttonsList[2].Size = new System.Windows.Size(32.0d, 32.0d);

            this.Buttons = new SelectableButtonsGroup(buttonsList);

            // Create buttons Commands.
            this.SelectButton = new RelayCommand<int>(p => this.ExecuteSelectButton(p));

            this.deviceOutputIsSetHeader = ResourceManager.FindString("STR_LoopTestOutputIsSetTo") + " ... " + ResourceManager.FindString("STR_mA");

            // The IsFixedCurrentModeActive setter dereferences loopCheckTimer, so this action must
            // have run before the mode can first be switched.
            UserInterfaceDispatcher.DispatchAction(new Action(() =>
                                                        {
                                                            this.loopCheckTimer = new System.Windows.Threading.DispatcherTimer();
                                   
                                                            // Minimum read loop test state interval as specified by 08009-0201-3100, Rev. DC, pg.57
                                                            this.loopCheckTimer.Interval = TimeSpan.FromMinutes(1);

                                                            // Detached again in Dispose.
                                                            this.loopCheckTimer.Tick += this.LoopCheckTimerTick;
                                                        }));
        }

        /// <summary>
        /// Gets the name for this view model.
        /// </summary>
        public override string Name
        {
            get { return "LoopTest"; }
        }

        /// <summary>
        /// Gets the selectable buttons group.
        /// </summary>
        public SelectableButtonsGroup Buttons { get; private set; }

        /// <summary>
        /// Gets the SelectButton command.
        /// </summary>
        public ICommand SelectButton { get; private set; }

        /// <summary>
        /// Gets the parameter view model for the Current value.
        /// </summary>
        public IParameterViewModel Current { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the other current edit box is visible.
        /// </summary>
        public bool IsOtherCurrentVisible
        {
            get
            {
                return this.isOtherCurrentVisible;
            }

            set
            {
                this.Set("IsOtherCurrentVisible", ref this.isOtherCurrentVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the other current edit box is enabled.
        /// </summary>
        public bool IsOtherCurrentEnabled
        {
            get
            {
                return this.isOtherCurrentEnabled;
            }

            set
            {
                this.Set("IsOtherCurrentEnabled", ref this.isOtherCurrentEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Fixed Current Mode is active.
        /// </summary>
        public bool IsFixedCurrentModeActive
        {
            get
            {
                return this.isFixedCurrentModeActive;
            }

            set
            {
                // The timer is started or stopped only when Set reports a change, so assigning the
                // same value again neither restarts nor stops it.
                if (this.Set("IsFixedCurrentModeActive", ref this.isFixedCurrentModeActive, value))
                {
                    if (value)
                    {
                        // Start timer to periodically check that the 870 transmitter remains in Fixed Current Mode.
                        this.loopCheckTimer.Start();
                    }
                    else
                    {
                        // Stop timer that periodically checks that the 870 transmitter remains in Fixed Current Mode.
                        this.loopCheckTimer.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets value that represents device output is set to x mA.
        /// </summary>
        public string DeviceOutputIsSet
        {
            get 
            { 
                return this.deviceOutputIsSetHeader; 
            }

            set
            {
                this.Set("DeviceOutputIsSet", ref this.deviceOutputIsSetHeader, value);
            }
        }

        /// <summary>
        /// Translates the strings on the view.
        /// </summary>
        public override void Translate()
        {
            //// Translate Buttons Labels
            this.Buttons.Translate();
            
            //// Translate Current
            ((ILocalizable)this.Current).Translate();

            base.Translate();
        }

        /// <summary>
        /// Cleanup code.
        /// </summary>
        /// <param name="silentMode">True if view is closed in silent mode.</param>
        public override void Close(bool silentMode)
        {
            // The base close runs first; exiting the mode follows whatever the base has done.
            base.Close(silentMode);

            // If Loop Test is still in progress, exit the Fixed Current Mode.
            if (this.isFixedCurrentModeActive)
            {
                // In silent mode no progress is shown, and ChangeFixedCurrentMode also suppresses
                // its failure dialog.
                if (!silentMode)
                { 
                    string wrongMode = ResourceManager.FindString("STR_ExitingFixedCurrentMode");
                    this.UipTools.Dialog.Progress.Show(wrongMode);
                }

                // Allow progress box to display before starting the write operations.
                // If this is removed, the label would not be displayed.
                Thread.Sleep(100);

                this.success = false;
                // A current of 0 requests the exit. The same 0 makes ChangeFixedCurrentMode pick
                // the exit-failure texts.
                this.success = this.ChangeFixedCurrentMode(0, silentMode);
                if (this.success)
                {
                    if (!silentMode)
                    { 
                        this.UipTools.Dialog.Progress.Hide(true, 2000);
                        // Blocks for the same 2000 ms passed to Hide, so closing continues only
                        // after the progress box has gone.
                        Thread.Sleep(2000);
                    }           

                    // The flag is known to be true here, so toggling clears it and stops the loop
                    // check timer. On failure it stays true and the timer keeps running.
                    this.IsFixedCurrentModeActive = !this.IsFixedCurrentModeActive;
                }
            }
        }

        /// <summary>
        /// Checks the navigation out confirmation.
        /// </summary>
        /// <returns>
        /// A bool indicating whether to proceed or not.
        /// </returns>
        public override bool CheckNavigateOutConfirmation()
        {
            // Make local variable set to true as a default return value.
            bool returnValue = true;

            // If Loop Test is still in progress, ask the question about leaving the Loop Test page.
            if (this.isFixedCurrentModeActive)
            {
                string dialogHeading = ResourceManager.FindString("STR_LoopTestIsInProgress");
                string dialogText = ResourceManager.FindString("STR_AreYouSureToExitLoopTest"); 
                string dialogLabelText = string.Empty;

                // Only Yes goes on to the exit; any other result keeps the user on the page.
                var result = this.UipTools.Dialog.Message.ShowModal(
                    dialogHeading, dialogText, dialogLabelText, MessageButtonPreset.YesNo, MessageIcon.Question);

                if (result != MessageResult.Yes)
                {   
                    // Set local return variable to false if the leaving is not confirmed.
                    returnValue = false;
                }
                else
                {
                    // Flag that stays true while the device is being set back to normal operation.
                    bool modeSwitch = true;

                    // Make a wait label appear while the transmitter is set into correct mode, 
                    // so it is visible that the program is working and won't allow navigation.
                    string wrongMode = ResourceManager.FindString("STR_ExitingFixedCurrentMode");
                
                    // This allows own thread for setting the correct operational mode to device.
                    ThreadPool.QueueUserWorkItem(
                        obj =>
                        {
                            // Allow progress box to display before starting the write operations.
                            // If this is removed, the label would not be displayed.
                            Thread.Sleep(100);
                            
                            // This runs on a thread pool thread and reports back only through the
                            // captured returnValue and modeSwitch locals.
                            this.success = false;
                            this.success = this.ChangeFixedCurrentMode(0, false);
                            if (this.success)
                            {
                                this.UipTools.Dialog.Progress.Hide(true, 2000);
                                Thread.Sleep(2000);

                                this.IsFixedCurrentModeActive = !this.IsFixedCurrentModeActive;
                            }
                            else
                            {
                                // A failed exit vetoes the navigation, so the user stays on the
                                // page while the device may still hold a fixed current.
                                returnValue = false;
                            } 

                            // Cleared on success and on failure alike, so the wait loop below
                            // always gets its signal.
                            modeSwitch = false;
                        });
                    
                    // Shown after queueing the work. The worker's 100 ms sleep lets this Show land
                    // before the writes start.
                    this.UipTools.Dialog.Progress.Show(wrongMode);

                    // Holds the calling thread, polling every 100 ms, until the worker finishes.
                    // The method therefore returns the final outcome, not just the user's answer.
                    while (modeSwitch)
                    { 
                        Thread.Sleep(100);
                    }
                } 
            }

            // False if the user declined or the exit failed; true if the mode was not active or
            // was exited.
            return returnValue;
        }

        /// <summary>
        /// Checks the navigate back confirmation.
        /// </summary>
        /// <returns>
        /// A bool indicating whether to proceed or not.
        /// </returns>
        public override bool CheckNavigateBackConfirmation()
        {
            // Make local variable set to true as a default return value.
            bool returnValue = true;

            // Allow navigate back value is false when Fixed Current Mode is active
            // so that navigation to Commissioning Wizard does not occur in any case.
            if (this.isFixedCurrentModeActive)
            {
                // Directs to the ApplyChangesCommandExecute where a dialog is displayed,
                // where CheckNavigateOutConfirmation is called.
                this.ApplyChangesCommandExecute(null);
                // Back navigation is always refused while the mode is active. The apply path sends
                // 0 in that state, so it performs the exit and does not set a new current.
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Applies the changes synchronously.
        /// </summary>
        /// <param name="operationCallback">The operation callback.</param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Stays as the exit text unless a current is being set below.
            string fixedCurrentToast = ResourceManager.FindString("STR_ExitingFixedCurrentMode");
            
            // Make current value have zero value, in case fixed current mode is deactivated.
            // This if prepares correct current value for setting and the correct toast to be displayed.
            uint current = 0;
            // The same Apply action toggles. While the mode is active it sends 0 to exit;
            // otherwise it sends the chosen current to enter.
            if (!this.isFixedCurrentModeActive)
            {
                float currentMa;
                // If neither preset is selected, the value in the Other field is used.
                // CheckValidationError covers that field only when it is enabled.
                if (this.Buttons.Items[0].IsSelected)
                {
                    currentMa = 4;    
                }
                else if (this.Buttons.Items[1].IsSelected)
                {
                    currentMa = 20;
                }
                else
                { 
                    currentMa = (float)this.Current.ValidatedDisplayValue;
                }

                // The HART protocol transmits floating point numbers as unsigned 32 bit integers.
                // Therefore a type conversion from float to a data type that the HART command supports is needed.
                RegistersData32 currentRegister = new RegistersData32();
                // The float's bit pattern is sent, not its numeric value. 4 mA goes as the
                // single-precision bits of 4.0f (0x40800000), not as the integer 4.
                currentRegister.PutFloat(currentMa);
                // Any accepted current (3.6 to 22.5 mA) is a nonzero float and so never encodes to
                // 0. This keeps 0 free to mean exit.
                current = currentRegister.GetUInt32(0);

                fixedCurrentToast = string.Format(ResourceManager.FindString("STR_SettingDeviceOutputToMa"), currentMa);        
            }

            this.UipTools.Dialog.Progress.UpdateText(fixedCurrentToast);

            this.success = false;
            // Stored for ApplyChangesCallback, which flips the mode flag only when this succeeded.
            this.success = this.ChangeFixedCurrentMode(current, false);
            if (this.success)
            {   
                this.UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(1000);
            }

            // Called whether or not the command succeeded; the callback uses success to tell the
            // two apart.
            base.ApplyChangesSync(operationCallback);
        }

        /// <summary>
        /// Step 1 of the apply changes process.
        /// </summary>
        /// <param name="str">The parameter.</param>
        protected override void ApplyChangesCommandExecute(string str)
        {   
            // If progress dialog functionality is migrated to the framework, this is not needed.
            this.UipTools.Dialog.Progress.Show();

            // The progress box is opened first so the UpdateText calls in ApplyChangesSync and
            // ChangeFixedCurrentMode have a dialog to change.
            base.ApplyChangesCommandExecute(str);
        }

        /// <summary>
        /// Callback initiated after changes are applied.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            // Entering sets the flag true; exiting sets it false. A failed command leaves both the
            // flag and the timer unchanged.
            if (this.success)
            {
                // Shows the current the device reported in the re-read, which may differ from the
                // value that was entered.
                this.DeviceOutputIsSet = ResourceManager.FindString("STR_LoopTestOutputIsSetTo") + " " + this.Parameters["CM_DvValues-Current_Value"].DisplayValue + " " + ResourceManager.FindString("STR_mA");
                this.IsFixedCurrentModeActive = !this.IsFixedCurrentModeActive;
            }

            base.ApplyChangesCallback();
        }

        /// <summary>
        /// Checks if there is any validation error with the values.
        /// </summary>
        /// <returns>
        /// A bool indicating whether No Validation errors.
        /// </returns>
        protected override bool CheckValidationError()
        {
            //// When desired output is zero, exit Fixed Current Mode button is clicked.
            //// Validation for current output value is not checked in that case.
            bool hasErrors = false;
            // The field's validation counts only when entering the mode with Other selected. The
            // presets and the exit request ignore whatever text the field holds.
            if (!this.isFixedCurrentModeActive && this.isOtherCurrentEnabled)
            {
                hasErrors = this.Current.ErrorStatus.Validation.IsSet;
            }

            // True here means an error was found, which blocks the apply.
            if (hasErrors)
            {
                return hasErrors;
            }
            
            return base.CheckValidationError();
        }

        /// <summary>
        /// Checks the values have been updated.
        /// </summary>
        /// <returns>
        /// A bool indicating values have been updated.
        /// </returns>
        protected override bool CheckValuesUpdated()
        {
            // Not needed as only SOLMERA commands are used.
            return true;
        }

        /// <summary>
        /// Callback initiated after values are refreshed.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Select 4 mA option again always when Loop Test page is refreshed.
            this.ExecuteSelectButton(0);

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Cleanup managed resources.
        /// </summary>
        /// <param name="disposing">If disposing is set to <c>true</c> the method is called directly.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //// The HART command that activates the Loop Test mode is only acknowledged by the device.
                //// The user must always navigate out to Home page before exiting the app, 
                //// so that the ChangeFixedCurrentMode will deactivate Loop Test mode before exiting the app.
                this.loopCheckTimer.Tick -= this.LoopCheckTimerTick;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Execute the selection of a button.
        /// </summary>
        /// <param name="value">The selected index (0, 1 or 2).</param>
        private void ExecuteSelectButton(int value)
        {
            this.Buttons.Select(value);

            // Choosing a preset only disables the Other box. Once Other has been picked, the box
            // stays visible for the life of the page.
            switch (value)
            {
                case 0:
                    this.IsOtherCurrentEnabled = false;
                    break;
                case 1:
                    this.IsOtherCurrentEnabled = false;
                    break;
                case 2:
                    this.IsOtherCurrentEnabled = true;
                    this.IsOtherCurrentVisible = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Changes the fixed current mode to the given current.
        /// </summary>
        /// <param name="current">The desired current.</param>
        /// <param name="silentMode">The flag may be used to distinguish if Loop Test mode should be disactivated silently. 
        /// Communication problems and device errors are ignored silently.</param>
        /// <returns>Boolean flag indicating if the change was successful.</returns>
        private bool ChangeFixedCurrentMode(uint current, bool silentMode)
        {     
            bool returnValue = false;
            string dialogText = string.Empty;

            // Calling this method to set the desired current for the 870 transmitter.
            Solmera65kCommandResult response = ((R5408HartDevice)this.UipTools.Device).Send65kCommand(1, 12245933, current, QueuePriority.High);

            // If successful, update this device with ReadDeviceData.
            // This is needed to obtain the new Status value, because the HART command that
            // activates the Loop Test mode is only acknowledged by the device.
            if (response.Status == Solmera65kCommandStatus.Success)
            {
                // Allow some time to process.
                Thread.Sleep(1000);

                // Read all needed parameters from this device.
                var readParameters = new List<string>()
                {
                    "CM_DvValues-Current_Value", 
                    "CM_DvValues-Current_Status",
                    "AoutInfo-AoutStatus"
                }; 
                // ApplyChangesCallback shows Current_Value from this read, and the timer later
                // re-reads AoutStatus.
                this.UipTools.Device.ReadParameters(readParameters, QueuePriority.High);

                 // No dialog text needed if successful.
                if (!silentMode)
                {
                    // dialogText is empty on success, so this clears the progress text.
                    this.UipTools.Dialog.Progress.UpdateText(dialogText);
                }

                // Return value indicates that write operation of fixed current mode has been executed successfully.
                returnValue = true;
            }
            else
            { 
                if (!silentMode)
                {
                    string resultText = current == 0 ? ResourceManager.FindString("STR_ExitFixedCurrentModeFailedMsg") : ResourceManager.FindString("STR_SetDeviceOutputToFixedCurrentModeFailedMsg");
             
                    string infoText;
                    // Device-side statuses point the user to the device. Every other failure is
                    // treated as a connection problem.
                    if (response.Status == Solmera65kCommandStatus.FailureFromProperties 
                     || response.Status == Solmera65kCommandStatus.InternalStateFailure)
                    {
                        infoText = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    }
                    else
                    {
                        infoText = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    }

                    string dialogLabelText = string.Format(ResourceManager.FindString(current == 0 ? "STR_ErrorExitingFixedCurrentModeMsg" : "STR_ErrorSettingDeviceOutputToFixedCurrentMsg"), response.Status, response.DetailedStatus);

                    // The progress box is closed before the modal warning so the two are not shown
                    // together.
                    this.UipTools.Dialog.Progress.Hide();
                    this.UipTools.Dialog.Message.ShowModal(resultText, infoText, dialogLabelText, MessageButtonPreset.Ok, MessageIcon.Warning);
                }

                // Return value indicates that write operation of fixed current mode has failed.
                return returnValue;            
            }

            return returnValue;
        }

        /// <summary>
        /// Validate the current.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="current">The current.</param>
        /// <returns>
        /// The validated current value, or null if validation failed.
        /// </returns>
        private object ValidateCurrent(IParameterViewModel parameter, string current)
        {
            string validationResult = string.Empty;
            string minMaxInfo = string.Empty;
            
            //// Current cannot be empty
            if (string.IsNullOrEmpty(current))
            {
                validationResult = ResourceManager.FindString("STR_ValidationValueCannotBeEmpty");
                minMaxInfo = ResourceManager.FindString("STR_ValidationEnterFloatValue");
                parameter.ErrorStatus.Validation.SetInfo(validationResult, minMaxInfo);

                return null;                
            }

            //// The device limits Fixed Current Mode to 4.0 mA to 20.8 mA.
            //// The AO active range is limited between 4.0 mA to 20.0 mA.
            //// 4 mA is transmitted as 4.000000238418579, so the lower value of the limit is 3.6 to accommodate tolerance for this unintentionally transmitted extra portion,
            //// so min value is 3.6.
            //// Lower alarm and Upper alarm are displayed with one decimal accuracy, so the Lower alarm = 20.8 is transmitted in actuality as 20.8000013828277587890625,
            //// so the upper limit is 22.5 to accommodate tolerance for this unintentionally transmitted extra portion, so the max value is 22.5.
            //// Because device returns to normal state during setting of mA outside of this boundary on Device values,
            //// this limit limits the issue of ignoring user entry and display big number when user enters outside of boundaries (ex. 22.8).
            //// However this action cannot be blocked for second set when exiting HART page (using back button) completely,
            //// because no validation after entering fixed current mode is countable to validate this correctly.
            //// When navigation out is denied, back button navigation will be denied to.
            minMaxInfo = string.Format(ResourceManager.FindString("STR_ValidationValueBetweenMinAndMaxUnits"), 3.6f, 22.5f, ResourceManager.FindString("STR_mA"));

            //// Check whether the value can be converted to float.
            float value;
            // float.TryParse with no format arguments uses the current culture, so the decimal
            // separator follows the UI culture.
            if (float.TryParse(current, out value))
            {
                //// Check whether the value is in the range
                if ((value < 3.6f) || (value > 22.5f))
                {
                    validationResult = ResourceManager.FindString("STR_ValidationValueIsOutOfRange");
                    parameter.ErrorStatus.Validation.SetInfo(validationResult, minMaxInfo);

                    return null;
                }
                else
                {
                    // A valid current comes back as a boxed float; every failure returns null with
                    // the error info set.
                    float? current1 = value;
                    parameter.ErrorStatus.Validation.ClearInfo();
                    return current1;
                }

            }

            //// "Invalid value! Value data type is invalid."
            validationResult = ResourceManager.FindString("STR_ValidationValueDataTypeIsInvalid");
            // Text that is not a number gets the data type error, still with the min and max hint.
            parameter.ErrorStatus.Validation.SetInfo(validationResult, minMaxInfo);

            return null;
        }

        /// <summary>
        /// Loop test is activated only for 60 seconds by default after first activated per unit power cycle.
        /// To be able to send NAMUR NE 43 message when loop test has timed out and device has returned back to normal operation, this timer is implemented.
        /// HART vague note also mentions this as burst state, but this is more accurate.
        /// Reference documents:
        /// 1) Change fixed current mode: 08009-0201-3100, Rev. DC, pg. 32.
        /// Note: Broadcast commands are intended for field devices/end users, not applicable for generic HART hosts.
        /// 2) Loop test mode timeout explanation: 80069H, Rev K, Summer 2017, pg 98.
        /// "If the device is left in Loop Test mode for more than an hour, the device will time out of Loop Test mode automatically."
        /// 3) Maximum loop test period specification from HART Field Device Specification: HCF_SPEC-93_TS_16-08-2011_FINAL.pdf, pg 190.
        ///  a) 1 hour (Maximum time between consecutive commands in the "Loop Test" state; recommendation is approximately 60 seconds).
        ///  b) 1 hour (Maximum time in the "Loop Test" state; including time from Enter "Loop Test" command to the exit "Loop Test" command or consecutive commands).
        /// </summary>
        /// <param name="sender">Sender object for an event.</param>
        /// <param name="e">An Event Arguments object. This parameter is always null.</param>
        private void LoopCheckTimerTick(object sender, EventArgs e)
        {   
            // When Loop test is active, a reliable way to check whether the device is still in loop test state is to check AO status flag, as stated in 80069H, Rev K.
            // Only the AO status bit (bit index 3, mask 0x08) is checked, which indicates that the device is in fixed current loop test mode.
            if (!this.IsDeviceInFixedCurrentMode())
            {
                // Stop timer that periodically checks that the 870 transmitter remains in Fixed Current Mode.
                this.loopCheckTimer.Stop();

                string alarmStatus = ResourceManager.FindString("STR_LoopTestHasTimedOut");
                string operationalStatus = ResourceManager.FindString("STR_DeviceReturnedToNormalOperation");
                string dialogLabelText = string.Empty;

                this.UipTools.Dialog.Message.ShowModal(alarmStatus, operationalStatus, dialogLabelText, MessageButtonPreset.Ok, MessageIcon.Info);
                
                // Goes through the property, whose Stop is harmless after the one above. The next
                // Apply will then enter the mode again rather than try to exit it.
                this.IsFixedCurrentModeActive = false;
            }
        }

        /// <summary>
        /// Check whether the device is in fixed current mode.
        /// </summary>
        /// <returns>Boolean flag indicating if the device is in fixed current mode.</returns>
        private bool IsDeviceInFixedCurrentMode()
        {
            var readParameters = new List<string>() 
            { 
                "AoutInfo-AoutStatus"
            };
            List<ReadResult> response = this.UipTools.Device.ReadParameters(readParameters, QueuePriority.High);

            uint aoutInfo = 0;
            // Only a successful, parseable read with the bit clear ends the test. For example,
            // AoutStatus 0x0C keeps the mode and 0x04 ends it.
            if (response[0].Status == ReadStatus.Success && uint.TryParse(response[0].Value.ToString(), out aoutInfo))
            {
                if ((aoutInfo & 0x008) != 0x008)
                {
                    return false;
                }                
            }

            // A failed or unparseable read counts as still in the mode, so a single communication
            // error does not end the test on the page.
            return true;
        } 
    }
}
