using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Implements the LoopTest page view model.
    /// </summary>
    /// <seealso cref="Solmera.Dalnoren.UI.Pages.DevicePageBase" />
    public class LoopTestViewModel : DevicePageBase
    {
        private bool isOtherCurrentVisible;
        private bool isOtherCurrentEnabled;
        private bool isFixedCurrentModeActive;
        /// <summary>
        /// Written by ApplyChangesSync, Close and the worker in CheckNavigateOutConfirmation, and
        /// read later by ApplyChangesCallback to decide whether to toggle the mode.
        /// </summary>
        private bool success;
        private DispatcherTimer loopCheckTimer;
        private string deviceOutputIsSetHeader = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoopTestViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The user interface process tools.</param>
        /// <param name="parentPage">The parent page.</param>
        [SuppressMessage("Documentation", "SA1011:Closing square brackets must be spaced correctly", Justification = "Multi-value output not yet supported.")]
        public LoopTestViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Initialization
            Label.Reference = "STR_LoopTest";

            // Parameters
            Current = new GenericParameterViewModel("Current", 12.0f, ValidateCurrent);

            // Buttons
            var buttons = new List<SelectableButtonEntry>
            {
                new SelectableButtonEntry("STR_4mA", 0),
                new SelectableButtonEntry("STR_20mA", 1),
                new SelectableButtonEntry("STR_Other", 2)
            };

            // Button values 0, 1 and 2 must match the cases in ExecuteSelectButton and the
            // IsSelected checks by index in ApplyChangesSync.
            buttons[0].Size = new Size(32, 32);
            buttons[1].Size = new Size(32, 32);
            buttons[2].Size = new Size(32, 32);

            this.Buttons = new SelectableButtonsGroup(buttons);
            this.SelectButton = new RelayCommand<int>(p => this.ExecuteSelectButton(p));

            // A placeholder header with no value; Translate and ApplyChangesCallback replace it
            // with the device's current reading.
            deviceOutputIsSetHeader = ResourceManager.FindString("STR_LoopTestOutputIsSetTo") + " ... " + ResourceManager.FindString("STR_mA");

            // Initializes the loop test check timer
            UserInterfaceDispatcher.DispatchAction(() =>
            {
                // Created through the UI dispatcher so that the DispatcherTimer ticks on the UI
                // thread, where the tick handler shows a modal dialog.
                this.loopCheckTimer = new DispatcherTimer();
                // While fixed current mode is active, the device is polled once a minute to see
                // whether it left the mode on its own.
                this.loopCheckTimer.Interval = TimeSpan.FromMinutes(1);
                this.loopCheckTimer.Tick += LoopCheckTimerTick;
            });
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public override string Name
        {
            get { return "LoopTest"; }
        }

        /// <summary>
        /// Gets the buttons.
        /// </summary>
        /// <value>The buttons.</value>
        public SelectableButtonsGroup Buttons { get; }

        /// <summary>
        /// Gets the select button command.
        /// </summary>
        /// <value>The select button.</value>
        public ICommand SelectButton { get; }

        /// <summary>
        /// Gets the current.
        /// </summary>
        /// <value>The current.</value>
        public IParameterViewModel Current { get; }

        /// <summary>
        /// Gets the current value parameter.
        /// </summary>
        /// <value>The current value parameter.</value>
        public IParameterViewModel CurrentValueParameter { get; internal set; }

        /// <summary>
        /// Gets the current status parameter.
        /// </summary>
        /// <value>The current status parameter.</value>
        public IParameterViewModel CurrentStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the analog output status parameter.
        /// </summary>
        /// <value>The analog output status parameter.</value>
        public IParameterViewModel AnalogOutputStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the parameters list used to refresh the view.
        /// </summary>
        /// <value>The parameters list used to refresh the view.</value>
        public List<string> RefreshParametersList { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the other current is visible.
        /// </summary>
        /// <value><c>true</c> if other current is visible; otherwise, <c>false</c>.</value>
        public bool IsOtherCurrentVisible
        {
            get
            {
                return this.isOtherCurrentVisible;
            }

            set
            {
                this.Set(nameof(this.IsOtherCurrentVisible), ref this.isOtherCurrentVisible, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the other current is enabled.
        /// </summary>
        /// <value><c>true</c> if other current is enabled; otherwise, <c>false</c>.</value>
        public bool IsOtherCurrentEnabled
        {
            get
            {
                return this.isOtherCurrentEnabled;
            }

            set
            {
                this.Set(nameof(this.IsOtherCurrentEnabled), ref this.isOtherCurrentEnabled, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the fixed current mode is active.
        /// </summary>
        /// <value><c>true</c> if fixed current mode is active; otherwise, <c>false</c>.</value>
        public bool IsFixedCurrentModeActive
        {
            get
            {
                return this.isFixedCurrentModeActive;
            }

            set
            {
                // The timer is started or stopped only when Set reports that the value actually
                // changed.
                if (this.Set(nameof(this.IsFixedCurrentModeActive), ref this.isFixedCurrentModeActive, value))
                {
                    if (value)
                    {
                        this.loopCheckTimer.Start();
                    }
                    else
                    {
                        this.loopCheckTimer.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the device output is set.
        /// </summary>
        /// <value>The device output is set.</value>
        public string DeviceOutputIsSet
        {
            get
            {
                return this.deviceOutputIsSetHeader;
            }

            set
            {
                this.Set(nameof(this.DeviceOutputIsSet), ref this.deviceOutputIsSetHeader, value);
            }
        }

        /// <summary>
        /// Translates the localizable elements into the active language.
        /// </summary>
        [SuppressMessage("Documentation", "SA1011:Closing square brackets must be spaced correctly", Justification = "Multi-value input not yet supported.")]
        public override void Translate()
        {
            // Needs CurrentValueParameter, so the builder's AnalogOutputInformation step must run
            // before the page is translated.
            this.DeviceOutputIsSet = ResourceManager.FindString("STR_LoopTestOutputIsSetTo") + " " + CurrentValueParameter.DisplayValue + " " + ResourceManager.FindString("STR_mA");
            this.Buttons.Translate();
            ((ILocalizable)this.Current).Translate();

            base.Translate();
        }

        /// <summary>
        /// Method that is called when the user interface is being closed
        /// to clean up things.
        /// </summary>
        /// <param name="silentMode">If set to <c>true</c> no UI operations take place.</param>
        /// <remarks>
        /// This method gets called before the framework is terminated. It allows the user interface to
        /// exit it gracefully. The framework does not wait until this method call returns.
        /// </remarks>
        public override void Close(bool silentMode)
        {
            // Raises the Closed event to allow layers above to remove all the references they have set for the reference tracker
            base.Close(silentMode);

            // Leaving the page while the output is held sends current 0 so that the device exits
            // fixed current mode. silentMode suppresses every dialog on this path.
            if (this.isFixedCurrentModeActive)
            {
                if (!silentMode)
                {
                    string progMessage = ResourceManager.FindString("STR_ExitingFixedCurrentMode");
                    base.UipTools.Dialog.Progress.Show(progMessage);
                }

                Thread.Sleep(100);
                // Reset first so that a failed or aborted command leaves success false.
                this.success = false;
                this.success = this.ChangeFixedCurrentMode(0, silentMode);

                if (this.success)
                {
                    if (!silentMode)
                    {
                        base.UipTools.Dialog.Progress.Hide(true, 2 * 1000);
                        // Blocks this thread for the full two-second hide delay.
                        Thread.Sleep(2 * 1000); // Give enough time for the dispatcher to process the invokes in Hide
                    }

                    // Flips the flag to false, which also stops the loop check timer.
                    this.IsFixedCurrentModeActive = !this.IsFixedCurrentModeActive;
                }
            }
        }

        /// <summary>
        /// Checks the navigate out confirmation.
        /// </summary>
        /// <value>The navigate out confirmation result.</value>
        [SuppressMessage("Documentation", "SA1011:Closing square brackets must be spaced correctly", Justification = "Multi-value output not yet supported.")]
        public override bool CheckNavigateOutConfirmation()
        {
            // The exit command runs on a pool thread while this thread shows progress and polls
            // pending every 100 ms. Both pending and result are captured by the lambda.
            bool pending;
            bool result = true;

            if (this.isFixedCurrentModeActive)
            {
                string headText = ResourceManager.FindString("STR_LoopTestIsInProgress");
                string bodyText = ResourceManager.FindString("STR_AreYouSureToExitLoopTest");
                string recommendedActionBody = string.Empty;

                MessageResult messageResult = base.UipTools.Dialog.Message.ShowModal(headText, bodyText, recommendedActionBody, MessageButtonPreset.YesNo, MessageIcon.Warning);

                // Any answer other than Yes keeps the user on the page and leaves the device in
                // fixed current mode.
                if (messageResult != MessageResult.Yes)
                {
                    result = false;
                }
                else
                {
                    // Set before the work item is queued so that the wait loop below cannot finish
                    // before the worker starts.
                    pending = true;

                    string progMessage = ResourceManager.FindString("STR_ExitingFixedCurrentMode");

                    ThreadPool.QueueUserWorkItem(
                        (obj) =>
                    {
                        Thread.Sleep(100);
                        this.success = false;
                        this.success = this.ChangeFixedCurrentMode(0, false);

                        if (this.success)
                        {
                            base.UipTools.Dialog.Progress.Hide(true, 2 * 1000);
                            Thread.Sleep(2 * 1000); // Give enough time for the dispatcher to process the invokes in Hide
                            this.IsFixedCurrentModeActive = !this.IsFixedCurrentModeActive;
                        }
                        else
                        {
                            // A failed exit command also blocks navigation, so the device is not
                            // left holding a fixed current unnoticed.
                            result = false;
                        }

                        // Cleared last, so result already holds its final value when the wait loop
                        // ends.
                        pending = false;
                    });

                    // Shown after queueing; the worker sleeps 100 ms before sending the command.
                    base.UipTools.Dialog.Progress.Show(progMessage);
                    while (pending)
                    {
                        Thread.Sleep(100);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the navigate back confirmation.
        /// </summary>
        /// <returns>The navigate back confirmation result.</returns>
        public override bool CheckNavigateBackConfirmation()
        {
            bool result = true;

            if (this.isFixedCurrentModeActive)
            {
                // Going back while the output is fixed runs apply, which in this state sends 0 to
                // exit the mode. Navigation is refused this time either way.
                this.ApplyChangesCommandExecute(null);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Applies the changes made in the UI to the remote device.
        /// </summary>
        /// <param name="operationCallback">Callback to execute when the operation is completed.</param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            string progMessage = ResourceManager.FindString("STR_ExitingFixedCurrentMode");
            // 0 means "exit fixed current mode". Every entered value is at least 3.6 mA, and a
            // non-zero float never packs to 0, so 0 cannot be mistaken for a real current.
            uint current = 0;

            if (!this.isFixedCurrentModeActive)
            {
                float numCurrent;

                if (this.Buttons.Items[0].IsSelected)
                {
                    numCurrent = 4.0f;
                }
                else if (this.Buttons.Items[1].IsSelected)
                {
                    numCurrent = 20.0f;
                }
                else
                {
                    // Only reached with the Other button selected. CheckValidationError keeps an
                    // invalid entry from getting this far.
                    numCurrent = (float)this.Current.ValidatedDisplayValue;
                }

                // The float is packed into a register block and read back as one 32-bit word, the
                // form Send65kCommand takes.
                RegistersData32 data = new RegistersData32();
                data.PutFloat(numCurrent);
                current = data.GetUInt32(0);

                progMessage = string.Format(ResourceManager.FindString("STR_SettingDeviceOutputToMa"), numCurrent);
            }

            this.UipTools.Dialog.Progress.UpdateText(progMessage);
            // Reset before the command so that an exception leaves success false for
            // ApplyChangesCallback.
            this.success = false;
            this.success = this.ChangeFixedCurrentMode(current, false);

            if (this.success)
            {
                this.UipTools.Dialog.Progress.Hide(true, 2 * 1000);
                // Waits one second here, while Close and the navigate-out path wait two.
                Thread.Sleep(1 * 1000); // Give enough time for the dispatcher to process the invokes in Hide
            }

            base.ApplyChangesSync(operationCallback);
        }

        /// <summary>
        /// Method that is called when the apply changes command is executed.
        /// </summary>
        /// <param name="str">The parameter.</param>
        protected override void ApplyChangesCommandExecute(string str)
        {
            this.UipTools.Dialog.Progress.Show();
            base.ApplyChangesCommandExecute(str);
        }

        /// <summary>
        /// Override this method to do some additional things in the Apply changes operation
        /// after the device write has completed.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            if (this.success)
            {
                this.DeviceOutputIsSet = ResourceManager.FindString("STR_LoopTestOutputIsSetTo") + " " + this.CurrentValueParameter.DisplayValue + " " + ResourceManager.FindString("STR_mA");

                // A successful command toggles the mode: the set path turns it on and the exit
                // path turns it off.
                this.IsFixedCurrentModeActive = !this.IsFixedCurrentModeActive;
            }

            base.ApplyChangesCallback();
        }

        /// <summary>
        /// Checks the validation error.
        /// </summary>
        /// <returns>
        /// <c>true</c> whether an error has been detected; otherwise, <c>false</c>.
        /// </returns>
        protected override bool CheckValidationError()
        {
            bool result = false;

            // The Current entry is checked only when entering fixed current mode with Other
            // selected. Exiting ignores whatever is typed there.
            if (!this.isFixedCurrentModeActive && this.isOtherCurrentEnabled)
            {
                result = this.Current.ErrorStatus.Validation.IsSet;
            }

            // Without a local error, the decision falls to the base validation.
            return !result ? base.CheckValidationError() : result;
        }

        /// <summary>
        /// Checks the values updated.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the values where updated; otherwise, <c>false</c>.
        /// </returns>
        protected override bool CheckValuesUpdated()
        {
            // Always reports updated values, so apply never depends on what was edited.
            return true;
        }

        /// <summary>
        /// Override this method to do some additional things in the refresh values operation
        /// after the device read has completed.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Each refresh resets the selection to the 4 mA button and disables the Other entry.
            this.ExecuteSelectButton(0);
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Handles disposing of the event handler.
        /// </summary>
        /// <param name="disposing">A value indicating whether the object is disposing.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the handler added in the constructor.
                this.loopCheckTimer.Tick -= LoopCheckTimerTick;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Choosing Other shows the entry field, and nothing here hides it again.
        /// </summary>
        private void ExecuteSelectButton(int value)
        {
            this.Buttons.Select(value);

            switch (value)
            {
                case 0:
                    {
                        this.IsOtherCurrentEnabled = false;
                        break;
                    }

                case 1:
                    {
                        this.IsOtherCurrentEnabled = false;
                        break;
                    }

                case 2:
                    {
                        this.IsOtherCurrentEnabled = true;
                        this.IsOtherCurrentVisible = true;
                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }

        private bool ChangeFixedCurrentMode(uint current, bool silentMode)
        {
            bool result = false;
            string errorMessage = string.Empty;

            // Sync priority makes this call block until the device answers. current is either 0
            // (exit) or the packed float.
            Solmera65kCommandResult cmdResult = ((UipTools)this.UipTools).Device.Send65kCommand(1, 0xBADBAD, current, QueuePriority.Sync);
            if (cmdResult.Status == Solmera65kCommandStatus.Success)
            {
                // Waits one second for the device to settle before reading the value, status and
                // analog output status back.
                System.Threading.Thread.Sleep(1 * 1000); // Give enough time for the device to set the current
                ((UipTools)this.UipTools).Device.ReadParameters(this.RefreshParametersList, QueuePriority.Sync);

                if (!silentMode)
                {
                    this.UipTools.Dialog.Progress.UpdateText(string.Empty);
                }

                result = true;
            }
            else
            {
                if (!silentMode)
                {
                    // current 0 selects the exit-failure texts; any other value selects the
                    // set-output texts.
                    string headText = current == 0 ? ResourceManager.FindString("STR_ExitFixedCurrentModeFailedMsg") : ResourceManager.FindString("STR_SetDeviceOutputToFixedCurrentModeFailedMsg");
                    string recommendedActionBody;

                    // Permanent NACK or Busy means the device answered, so the user is told to
                    // check the device. Any other status points to the connection.
                    if (cmdResult.Status == Solmera65kCommandStatus.Nack_PermanentFailure || cmdResult.Status == Solmera65kCommandStatus.Busy)
                    {
                        recommendedActionBody = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    }
                    else
                    {
                        recommendedActionBody = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    }

                    errorMessage = current == 0 ? "STR_ErrorExitingFixedCurrentModeMsg" : "STR_ErrorSettingDeviceOutputToFixedCurrentMsg";
                    string bodyText = string.Format(ResourceManager.FindString(errorMessage), cmdResult.Status, cmdResult.DetailedStatus);

                    // The progress dialog is hidden before the modal error so the two do not
                    // overlap.
                    this.UipTools.Dialog.Progress.Hide();

                    this.UipTools.Dialog.Message.ShowModal(headText, recommendedActionBody, bodyText, MessageButtonPreset.OK, MessageIcon.Error);
                }

                return result;
            }

            return result;
        }

        [SuppressMessage("Documentation", "SA1011:Closing square brackets must be spaced correctly", Justification = "Multi-value output not yet supported.")]
        private object ValidateCurrent(IParameterViewModel parameter, string current)
        {
            float? value = null;
            var errorMessage = string.Empty;
            var recommendedActionText = string.Empty;

            // Empty input is rejected before parsing, with its own message.
            if (string.IsNullOrEmpty(current))
            {
                errorMessage = ResourceManager.FindString("STR_ValidationValueCannotBeEmpty");
                recommendedActionText = ResourceManager.FindString("STR_ValidationEnterFloatValue");
                parameter.ErrorStatus.Validation.SetInfo(errorMessage, recommendedActionText);
                return null;
            }

            // The accepted range is 3.6 to 22.5 mA, both ends inclusive. For example, 3.6 and 22.5
            // pass, while 3.5 and 22.6 are out of range.
            recommendedActionText = string.Format(ResourceManager.FindString("STR_ValidationValueBetweenMinAndMaxUnits"), 3.6f, 22.5f, ResourceManager.FindString("STR_mA"));
            // float.TryParse uses the current culture, so the decimal separator follows the user's
            // locale.
            if (float.TryParse(current, out float auxValue))
            {
                if (auxValue < 3.6f || auxValue > 22.5f)
                {
                    errorMessage = ResourceManager.FindString("STR_ValidationValueIsOutOfRange");
                    parameter.ErrorStatus.Validation.SetInfo(errorMessage, recommendedActionText);
                    return null;
                }
                else
                {
                    value = auxValue;
                    parameter.ErrorStatus.Validation.ClearInfo();
                    // Returns the value boxed as a float; every error path returns null.
                    return value;
                }
            }
            else
            {
                errorMessage = ResourceManager.FindString("STR_ValidationValueDataTypeIsInvalid");
                parameter.ErrorStatus.Validation.SetInfo(errorMessage, recommendedActionText);
                return null;
            }
        }

        [SuppressMessage("Documentation", "SA1011:Closing square brackets must be spaced correctly", Justification = "Multi-value output not yet supported.")]
        private void LoopCheckTimerTick(object sender, EventArgs e)
        {
            // The device can drop fixed current mode on its own. The page then stops polling,
            // tells the user and clears its flag.
            if (!this.IsDeviceInFixedCurrentMode())
            {
                this.loopCheckTimer.Stop();
                string headText = ResourceManager.FindString("STR_LoopTestHasTimedOut");
                string bodyText = ResourceManager.FindString("STR_DeviceReturnedToNormalOperation");
                string recommendedActionBody = string.Empty;

                this.UipTools.Dialog.Message.ShowModal(headText, bodyText, recommendedActionBody, MessageButtonPreset.OK, MessageIcon.Information);

                // The timer is already stopped; setting the flag to false calls Stop again, which
                // does nothing further.
                this.IsFixedCurrentModeActive = false;
            }
        }

        [SuppressMessage("Documentation", "SA1011:Closing square brackets must be spaced correctly", Justification = "Multi-value output not yet supported.")]
        private bool IsDeviceInFixedCurrentMode()
        {
            List<string> list = new List<string>
            {
                this.AnalogOutputStatusParameter.DeviceParameter.Info.Name
            };

            List<ReadResult> readResults = ((UipTools)this.UipTools).Device.ReadParameters(list, QueuePriority.Sync);
            // A failed read or a value that does not parse counts as still in fixed current mode,
            // so polling continues.
            if (readResults[0].Status == ReadStatus.Success && uint.TryParse(readResults[0].Value.ToString(), out uint value))
            {
                // Bit 0x0008 marks fixed current mode. For example, 0x000C keeps the mode and
                // 0x0004 ends it.
                if ((value & 0x0008) != 0x0008)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
