/*
 * Drives a step-by-step calibration of a device's analog current output, with the field step
 * selecting one of five stages from 0 to 4. Each apply runs ApplyChangesSync for the current
 * stage. Steps 0, 2 and 4 drive the output to a fixed current through ChangeFixedCurrentMode: 4
 * mA, then 20 mA, then 0 to leave fixed mode. Steps 2 and 4 do so only after the user confirms
 * with Yes. Steps 1 and 3 send the user's reference reading through CalibrateAnalogOutput. Every
 * real change of Step goes through its setter, which calls RefreshPage to switch the visible panel
 * and rebuild its text from the freshly read output current, and isFixedCurrentModeActive is
 * shared with Close and CheckNavigateOutConfirmation so leaving the page warns and then exits
 * fixed-current mode.
 */
namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Input;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Dialog;

    public class CalibrateAnalogOutViewModel : DevicePageBase
    {
        /// <summary>
        /// RefreshPage resets this to the "next" text; ExecuteSelectButton switches it to the
        /// finish text when Yes is picked at step 4.
        /// </summary>
        private string applyButtonLabel;
        /// <summary>
        /// Entry fields for the meter reading at the low and high points; Current points at
        /// whichever one the current step shows.
        /// </summary>
        private IParameterViewModel currentLow;
        private IParameterViewModel currentHigh;
        /// <summary>
        /// Backing field for Current, set by RefreshPage to currentLow at step 1 and to currentHigh
        /// at step 3.
        /// </summary>
        private IParameterViewModel current;
        /// <summary>
        /// Exactly one of the three panel flags is true after RefreshPage handles a step from 0 to
        /// 4.
        /// </summary>
        private bool isEnterValueVisible = false;
        private bool isConfirmCalibrationVisible = false;
        private bool isStartupVisible = true;
        /// <summary>
        /// True from a successful step 0 until fixed-current mode is left at step 4 or in Close; it
        /// gates the exit prompt and the exit command sent on close.
        /// </summary>
        private bool isFixedCurrentModeActive = false;
        private string deviceOutputIsSet = string.Empty;
        private string deviceOutputIsEqual = string.Empty;
        /// <summary>
        /// Yes/No answer from the button group, true only for Yes (index 0); it starts true and
        /// RefreshPage resets it to Yes on entering steps 2 and 4.
        /// </summary>
        private bool isCalibrationConfirmed = true;

        /// <summary>
        /// Stage from 0 to 4; ApplyChangesSync moves it forward only after a device command
        /// succeeds, and back by one when the user answers No at step 2 or 4.
        /// </summary>
        uint step = 0;
        /// <summary>
        /// Holds the result of the most recent device command sent by ApplyChangesSync or Close.
        /// </summary>
        private bool success = false;

        public CalibrateAnalogOutViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_CalibrateAnalogOut";

            this.applyButtonLabel = ResourceManager.FindString("STR_NextWithArrow");

            // Defaults to 4 and accepts 3.6 to 4.4; its validated value is sent as the low
            // calibration point at step 1.
            this.currentLow = new GenericParameterViewModel(
                "CurrentLow",
                4F,
                this.ValidateCurrentLow);

            // Defaults to 20 and accepts 19.6 to 20.4; its validated value is sent as the high
            // calibration point at step 3.
            this.currentHigh = new GenericParameterViewModel(
                "CurrentHight",
                20F,
                this.ValidateCurrentHigh);

            // These three signals are re-read after every successful device command, and
            // RefreshPage builds its messages from CM_DvValues-Current_Value.
            this.Parameters.AddParameter("CM_DvValues-Current_Value", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-Current_Status", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("AoutInfo-AoutStatus", ParameterHandling.ReadOnly);

            // Index 0 is Yes and index 1 is No; ExecuteSelectButton receives that index and treats
            // only 0 as confirmation.
            var groupButtons = new List<SelectableButtonEntry> {
                new SelectableButtonEntry("STR_YesEqual", 0, null),
                new SelectableButtonEntry("STR_NoDifferent", 1, null)                
            };

            groupButtons[0].Size = new System.Windows.Size(32, 32);
            groupButtons[1].Size = new System.Windows.Size(32, 32);

            this.Buttons = new SelectableButtonsGroup(groupButtons);

            // Forwards the integer command parameter, the chosen button index, to
            // ExecuteSelectButton.
            this.SelectButton = new RelayCommand<int>(p =>
                this.ExecuteSelectButton(p));
        }

        public override string Name
        {
            get
            {
                return "CalibrateAnalogOut";
            }
        }

        public string ApplyButtonLabel
        {
            get
            {
                return this.applyButtonLabel;
            }

            private set
            {
                this.Set("ApplyButtonLabel", ref this.applyButtonLabel, value);
            }
        }

        public SelectableButtonsGroup Buttons { get; private set; }

        public ICommand SelectButton { get; private set; }

        public IParameterViewModel Current
        {
            get
            {
                return this.current;
            }

            private set
            {
                this.Set("Current", ref this.current, value);
            }
        }

        public bool IsStartupVisible
        {
            get
            {
                return this.isStartupVisible;
            }

            private set
            {
                this.Set("IsStartupVisible", ref this.isStartupVisible, value);
            }
        }

        public bool IsEnterValueVisible
        {
            get
            {
                return this.isEnterValueVisible;
            }

            private set
            {
                this.Set("IsEnterValueVisible", ref this.isEnterValueVisible, value);
            }
        }

        public bool IsConfirmCalibrationVisible
        {
            get
            {
                return this.isConfirmCalibrationVisible;
            }

            private set
            {
                this.Set("IsConfirmCalibrationVisible", ref this.isConfirmCalibrationVisible, value);
            }
        }

        /// <summary>
        /// Set returns true only when the value changes, so RefreshPage runs once per real step
        /// change and assigning the same step does not redraw the page.
        /// </summary>
        public uint Step
        {
            get
            {
                return this.step;
            }

            private set
            {
                if (this.Set("Step", ref this.step, value))
                {
                    this.RefreshPage();
                }
            }
        }

        public string DeviceOutputIsSet
        {
            get
            {
                return this.deviceOutputIsSet;
            }

            private set
            {
                this.Set("DeviceOutputIsSet", ref this.deviceOutputIsSet, value);
            }
        }

        public string DeviceOutputIsEqual
        {
            get
            {
                return this.deviceOutputIsEqual;
            }

            private set
            {
                this.Set("DeviceOutputIsEqual", ref this.deviceOutputIsEqual, value);
            }
        }

        /// <summary>
        /// Rebuilds the step texts first, because RefreshPage fetches localized strings, then
        /// translates the button group and both entry fields before the base page.
        /// </summary>
        public override void Translate()
        {
            this.RefreshPage();

            this.Buttons.Translate();
            ((ILocalizable)this.currentHigh).Translate();
            ((ILocalizable)this.currentLow).Translate();

            base.Translate();
        }

        /// <summary>
        /// Closes the base page first, then sends a current of 0 if fixed-current mode is still
        /// active. silentMode suppresses the progress and error dialogs and the final 2-second
        /// wait. On failure the flag and the step stay as they are.
        /// </summary>
        public override void Close(bool silentMode)
        {
            base.Close(silentMode);

            // Exit from current fixed mode
            if (this.isFixedCurrentModeActive)
            {
                if (!silentMode)
                {
                    string progressMessage = ResourceManager.FindString("STR_ExitingFixedCurrentMode");
                    this.UipTools.Dialog.Progress.Show(progressMessage);
                }

                Thread.Sleep(100);
                this.success = false;

                this.success = this.ChangeFixedCurrentMode(0, silentMode);

                if (this.success)
                {
                    if (!silentMode)
                    {
                        this.UipTools.Dialog.Progress.Hide(true, 2000);
                        Thread.Sleep(2000);
                    }

                    this.Step = 0;
                    // The flag is known to be true inside this branch, so toggling it clears it.
                    this.isFixedCurrentModeActive = !this.isFixedCurrentModeActive;
                }
            }
        }

        /// <summary>
        /// Prompts only while fixed-current mode is active; any answer other than Yes keeps the
        /// user on the page.
        /// </summary>
        public override bool CheckNavigateOutConfirmation()
        {
            bool navigate = true;

            if (this.isFixedCurrentModeActive)
            {
                string message1 = ResourceManager.FindString("STR_AnalogOutputCalibrationIsInProgress");
                string message2 = ResourceManager.FindString("STR_AreYouSureToExitCalibration");
                string message3 = string.Empty;

                var messageResult = this.UipTools.Dialog.Message.ShowModal(
                    message1,
                    message2,
                    message3,
                    MessageButtonPreset.YesNo,
                    MessageIcon.Warning);

                if (messageResult != MessageResult.Yes)
                {
                    navigate = false;
                }
            }

            return navigate;
        }

        /// <summary>
        /// Runs one stage per call, then the base apply. Example: a successful step 0 sets fixed
        /// mode and Step becomes 1. At step 2 with No selected the signals are re-read and Step
        /// drops back to 1, so the low calibration can be redone. At step 4 with Yes the device
        /// leaves fixed mode and the page navigates back.
        /// </summary>
        protected override void ApplyChangesSync(System.Action operationCallback)
        {
            uint intCurrent;
            float current;

            switch (this.step)
            {
                case 0:
                    current = 4;
                    // The float is put into a RegistersData32 and read back as a uint at index 0,
                    // the form Send65kCommand takes for its current argument.
                    RegistersData32 intCurrent1 = new RegistersData32();
                    intCurrent1.PutFloat(current);
                    intCurrent = intCurrent1.GetUInt32(0);

                    this.UipTools.Dialog.Progress.UpdateText(string.Format(ResourceManager.FindString("STR_SettingDeviceOutputToMa"), current));

                    this.success = false;

                    this.success = this.ChangeFixedCurrentMode(intCurrent, false);

                    if (this.success)
                    {
                        this.UipTools.Dialog.Progress.Hide(true, 2000);
                        Thread.Sleep(1000);

                        // Set only after success, so a failed start leaves nothing for Close or
                        // the navigation prompt to undo.
                        this.isFixedCurrentModeActive = true;    

                        // Goes through the Step setter, which calls RefreshPage to show the entry
                        // panel with the output value just read.
                        this.Step++;
                    }

                    break;
                case 1:
                    // The cast expects the float that ValidateCurrentLow returns for accepted
                    // input; CheckValidationError reports this field's state at this step.
                    current = (float)currentLow.ValidatedDisplayValue;
                    RegistersData32 intCurrent2 = new RegistersData32();
                    intCurrent2.PutFloat(current);
                    intCurrent = intCurrent2.GetUInt32(0);

                    this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_CalibratingMsg"));
                    this.success = false;

                    // If the time has come to calibrate the analog output
                    // For Low Current: Send command code 3 = Calibrate Low Current
                    this.success = this.CalibrateAnalogOutputLow(intCurrent);

                    if (this.success)
                    {
                        this.UipTools.Dialog.Progress.Hide(true, 2000);
                        Thread.Sleep(1000);

                        this.Step++;
                    }
                    break;

                case 2:
                    // Yes drives the output to 20 mA for the high point; No re-reads the output
                    // and returns to step 1 to repeat the low calibration.
                    if (this.isCalibrationConfirmed)
                    {
                        current = 20;
                        RegistersData32 intCurrent3 = new RegistersData32();
                        intCurrent3.PutFloat(current);
                        intCurrent = intCurrent3.GetUInt32(0);

                        this.UipTools.Dialog.Progress.UpdateText(string.Format(ResourceManager.FindString("STR_SettingDeviceOutputToMa"), current));

                        this.success = false;

                        this.success = this.ChangeFixedCurrentMode(intCurrent, false);

                        if (this.success)
                        {
                            this.UipTools.Dialog.Progress.Hide(true, 2000);
                            Thread.Sleep(1000);

                            this.Step++;
                        }
                    }
                    else
                    {
                        List<string> signals = new List<string>
                        {
                            "CM_DvValues-Current_Value",
                            "CM_DvValues-Current_Status",
                            "AoutInfo-AoutStatus"
                        };

                        // Reading the signals before Step drops lets RefreshPage at step 1 show
                        // the current output value.
                        this.UipTools.Device.ReadParameters(signals, QueuePriority.High);
                        this.UipTools.Dialog.Progress.Hide();

                        this.Step--;
                    }
                    break;
                case 3:
                    current = (float)currentHigh.ValidatedDisplayValue;
                    RegistersData32 intCurrent4 = new RegistersData32();
                    intCurrent4.PutFloat(current);
                    intCurrent = intCurrent4.GetUInt32(0);

                    this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_CalibratingMsg"));
                    this.success = false;

                    // If the time has come to calibrate the analog output
                    // For High Current: Send command code 5 = Calibrate High Current
                    this.success = this.CalibrateAnalogOutputHigh(intCurrent);

                    if (this.success)
                    {
                        this.UipTools.Dialog.Progress.Hide(true, 2000);
                        Thread.Sleep(1000);

                        this.Step++;
                    }
                    break; ;
                case 4:
                    // Yes sends a current of 0 to leave fixed-current mode and navigates back; No
                    // returns to step 3 to redo the high calibration.
                    if (this.isCalibrationConfirmed)
                    {
                        this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ExitingFixedCurrentMode"));
                        this.success = false;

                        this.success = this.ChangeFixedCurrentMode(0, false);

                        if (this.success)
                        {
                            this.UipTools.Dialog.Progress.Hide(true, 2000);
                            Thread.Sleep(1000);

                            // Cleared before navigating back, so CheckNavigateOutConfirmation does
                            // not prompt and Close does not send the exit command again.
                            this.isFixedCurrentModeActive = false;

                            this.UipTools.Navigation.ExecuteNavigateBack();
                        }
                    }
                    else
                    {
                        List<string> signals = new List<string>
                        {
                            "CM_DvValues-Current_Value",
                            "CM_DvValues-Current_Status",
                            "AoutInfo-AoutStatus"
                        };

                        this.UipTools.Device.ReadParameters(signals, QueuePriority.High);
                        this.UipTools.Dialog.Progress.Hide();
                        this.Step--;
                    }
                    break;
            }

            // The base apply runs after every stage, whether or not the device command succeeded.
            base.ApplyChangesSync(operationCallback);
        }

        /// <summary>
        /// Shows the progress dialog before the base apply; the stages in ApplyChangesSync update
        /// its text and hide it, and the two command helpers hide it before showing an error.
        /// </summary>
        protected override void ApplyChangesCommandExecute(string str)
        {
            this.UipTools.Dialog.Progress.Show();
            base.ApplyChangesCommandExecute(str);
        }

        protected override void ApplyChangesCallback()
        {
            base.ApplyChangesCallback();
        }

        /// <summary>
        /// Only steps 1 and 3 have an entry field, so only they check it. A set error is returned
        /// directly, otherwise the base check decides. Example: entering 4.5 at step 1 makes
        /// ValidateCurrentLow set the error, so this returns true.
        /// </summary>
        protected override bool CheckValidationError()
        {
            bool validationError = false;

            if (this.step == 1)
            {
                validationError = this.currentLow.ErrorStatus.Validation.IsSet;
            }
            else if (this.step == 3)
            {
                validationError = this.currentHigh.ErrorStatus.Validation.IsSet;
            }

            if (!validationError)
            {
                return base.CheckValidationError();
            }

            return validationError;
        }

        /// <summary>
        /// Returns true at every step, including steps 0, 2 and 4 where nothing is entered.
        /// </summary>
        protected override bool CheckValuesUpdated()
        {
            return true;
        }

        /// <summary>
        /// Marks the chosen button and records Yes (0) as confirmation; at step 4, Yes turns the
        /// apply button into Finish because that apply ends the calibration.
        /// </summary>
        private void ExecuteSelectButton(int value)
        {
            this.Buttons.Select(value);

            this.isCalibrationConfirmed = value == 0;

            if (this.step == 4)
            {
                this.ApplyButtonLabel = value == 0 ? ResourceManager.FindString("STR_Finish") : ResourceManager.FindString("STR_NextWithArrow");
            }
        }

        /// <summary>
        /// Resets the apply text, then shows one panel for the current step and builds its message
        /// from the last read CM_DvValues-Current_Value. Steps 2 and 4 also preselect Yes, which at
        /// step 4 switches the label to Finish. A step outside 0 to 4 leaves the panels unchanged.
        /// </summary>
        private void RefreshPage()
        {
            this.ApplyButtonLabel = ResourceManager.FindString("STR_NextWithArrow");

            switch (this.step)
            {
                case 0:
                    this.IsStartupVisible = true;
                    this.IsEnterValueVisible = false;
                    this.IsConfirmCalibrationVisible = false;
                    break;
                case 1:
                    this.DeviceOutputIsSet = ResourceManager.FindString("STR_LoopTestOutputIsSetTo") + " " + this.Parameters["CM_DvValues-Current_Value"].DisplayValue + " " + ResourceManager.FindString("STR_mA");
                    this.Current = this.currentLow;
                    this.IsStartupVisible = false;
                    this.IsEnterValueVisible = true;
                    this.IsConfirmCalibrationVisible = false;
                    break;
                case 2:
                    this.DeviceOutputIsEqual = string.Format(ResourceManager.FindString("STR_IsDeviceOutputEqualsToReferenceMeter"), this.Parameters["CM_DvValues-Current_Value"].DisplayValue + " " + ResourceManager.FindString("STR_mA"));
                    this.ExecuteSelectButton(0);
                    this.IsStartupVisible = false;
                    this.IsEnterValueVisible = false;
                    this.IsConfirmCalibrationVisible = true;
                    break;
                case 3:
                    this.DeviceOutputIsSet = ResourceManager.FindString("STR_LoopTestOutputIsSetTo") + " " + this.Parameters["CM_DvValues-Current_Value"].DisplayValue + " " + ResourceManager.FindString("STR_mA");
                    this.Current = this.currentHigh;
                    this.IsStartupVisible = false;
                    this.IsEnterValueVisible = true;
                    this.IsConfirmCalibrationVisible = false;
                    break;
                case 4:
                    this.DeviceOutputIsEqual = string.Format(ResourceManager.FindString("STR_IsDeviceOutputEqualsToReferenceMeter"), this.Parameters["CM_DvValues-Current_Value"].DisplayValue + " " + ResourceManager.FindString("STR_mA"));
                    this.ExecuteSelectButton(0);
                    this.IsStartupVisible = false;
                    this.IsEnterValueVisible = false;
                    this.IsConfirmCalibrationVisible = true;
                    break;
            }
        }

        private bool CalibrateAnalogOutputLow(uint current)
        {
            return this.CalibrateAnalogOutput(current, false);
        }

        private bool CalibrateAnalogOutputHigh(uint current)
        {
            return this.CalibrateAnalogOutput(current, true);
        }

        /// <summary>
        /// Sends command code 3 or 5 with the packed reference current. On Completed it waits a
        /// second, re-reads the output signals, clears the progress text and returns true. On any
        /// other status it hides the progress, shows an error whose hint depends on the status, and
        /// returns false.
        /// </summary>
        private bool CalibrateAnalogOutput(uint current, bool zeroGain)
        {
            bool result = false;

            // Send command code 3 = Calibrate Low Current
            // Send command code 5 = Calibrate High Current
            uint commandCode = (uint)(zeroGain ? 5 : 3);

            // Send a characterize command to the device
            Solmera65kCommandResult solmera65kCommandResult = ((R5408HartDevice)this.UipTools.Device).Send65kCommand(
                commandCode,
                0,
                current,
                QueuePriority.High);

            if (solmera65kCommandResult.Status == Solmera65kCommandStatus.Completed)
            {
                Thread.Sleep(1000);

                List<string> signals = new List<string>
                {
                    "CM_DvValues-Current_Value",
                    "CM_DvValues-Current_Status",
                    "AoutInfo-AoutStatus"
                };

                this.UipTools.Device.ReadParameters(signals, QueuePriority.High);

                this.UipTools.Dialog.Progress.UpdateText(string.Empty);

                result = true;
            }
            else
            {
                string message1 = ResourceManager.FindString("STR_CalibrateAnalogOutputFailedMsg");
                string message2; 
                // TimedOut and Conflict1 point the user at the device; all other failure statuses
                // point at the connection.
                if (solmera65kCommandResult.Status == Solmera65kCommandStatus.TimedOut || solmera65kCommandResult.Status == Solmera65kCommandStatus.Conflict1)
                {
                    message2 = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                }
                else
                {
                    message2 = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                }

                string message3 = string.Format(
                        ResourceManager.FindString("STR_ErrorCalibratingAnalogOutputMsg"),
                        solmera65kCommandResult.Status,
                        solmera65kCommandResult.DetailedStatus);

                this.UipTools.Dialog.Progress.Hide();

                this.UipTools.Dialog.Message.ShowModal(
                    message1,
                    message2,
                    message3,
                    MessageButtonPreset.Ok,
                    MessageIcon.Error);

                return result;
            }

            return result;
        }

        /// <summary>
        /// Sends command 1 with the packed current. A current of 0 is how callers leave
        /// fixed-current mode, and the failure texts switch on that case. In silent mode a failure
        /// returns false with no dialog, and a success leaves the progress text untouched.
        /// </summary>
        private bool ChangeFixedCurrentMode(uint current, bool silentMode)
        {
            bool result = false;

            Solmera65kCommandResult solmera65kCommandResult = ((R5408HartDevice)this.UipTools.Device).Send65kCommand(
                1,
                12245933,
                current,
                QueuePriority.High);

            if (solmera65kCommandResult.Status == Solmera65kCommandStatus.Completed)
            {
                Thread.Sleep(1000);

                List<string> signals = new List<string>
                {
                    "CM_DvValues-Current_Value",
                    "CM_DvValues-Current_Status",
                    "AoutInfo-AoutStatus"
                };

                // RefreshPage relies on this fresh read for the output value it shows at the next
                // step.
                this.UipTools.Device.ReadParameters(signals, QueuePriority.High);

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
                    string message1 = current == 0 ? ResourceManager.FindString("STR_ExitFixedCurrentModeFailedMsg") : ResourceManager.FindString("STR_SetDeviceOutputToFixedCurrentModeFailedMsg");
                    string message2;
                    if (solmera65kCommandResult.Status == Solmera65kCommandStatus.TimedOut || solmera65kCommandResult.Status == Solmera65kCommandStatus.Conflict1)
                    {
                        message2 = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    }
                    else
                    {
                        message2 = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    }

                    string message3 = string.Format(
                            ResourceManager.FindString(current == 0 ? "STR_ErrorExitingFixedCurrentModeMsg" : "STR_ErrorSettingDeviceOutputToFixedCurrentMsg"),
                            solmera65kCommandResult.Status,
                            solmera65kCommandResult.DetailedStatus);

                    this.UipTools.Dialog.Progress.Hide();

                    this.UipTools.Dialog.Message.ShowModal(
                        message1,
                        message2,
                        message3,
                        MessageButtonPreset.Ok,
                        MessageIcon.Error);
                }

                return result;
            }

            return result;
        }

        /// <summary>
        /// Low point range is 3.6 to 4.4, both bounds inclusive.
        /// </summary>
        private object ValidateCurrentLow(IParameterViewModel parameter, string current)
        {
            return this.ValidateCurrent(parameter, current, 3.6F, 4.4F);
        }

        /// <summary>
        /// High point range is 19.6 to 20.4, both bounds inclusive.
        /// </summary>
        private object ValidateCurrentHigh(IParameterViewModel parameter, string current)
        {
            return this.ValidateCurrent(parameter, current, 19.6F, 20.4F);
        }

        /// <summary>
        /// Returns the parsed float when it lies within the bounds and clears the error; otherwise
        /// it records an error and a hint on the parameter and returns null. Example with the low
        /// range: "4.4" is accepted, "4.5" gets the out-of-range error, "" gets the empty-value
        /// error and "abc" gets the invalid-type error.
        /// </summary>
        private object ValidateCurrent(IParameterViewModel parameter, string current, float minCurrent, float maxCurrent)
        {
            string errorMsg = string.Empty;
            string hintMsg = string.Empty;

            if (string.IsNullOrEmpty(current))
            {
                errorMsg = ResourceManager.FindString("STR_ValidationValueCannotBeEmpty");
                hintMsg = ResourceManager.FindString("STR_ValidationEnterFloatValue");
                parameter.ErrorStatus.Validation.SetInfo(errorMsg, hintMsg);
                return null;
            }

            hintMsg = string.Format(ResourceManager.FindString("STR_ValidationValueBetweenMinAndMaxUnits"), minCurrent, maxCurrent, ResourceManager.FindString("STR_mA"));

            float value;
            // float.TryParse uses the current culture, so the entered decimal separator must match
            // it.
            if (float.TryParse(current, out value))
            {
                if (value < minCurrent || value > maxCurrent)
                {
                    errorMsg = ResourceManager.FindString("STR_ValidationValueIsOutOfRange");
                    parameter.ErrorStatus.Validation.SetInfo(errorMsg, hintMsg);
                    return null;
                }

                parameter.ErrorStatus.Validation.ClearInfo();

                return value;
            }

            errorMsg = ResourceManager.FindString("STR_ValidationValueDataTypeIsInvalid");
            parameter.ErrorStatus.Validation.SetInfo(errorMsg, hintMsg);
            return null;
        }
    }
}
