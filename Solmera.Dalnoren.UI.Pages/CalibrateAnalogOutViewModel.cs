/*
 * Drives a five-step wizard that calibrates a device's analog output against values the user
 * enters. Step decides both what the page shows and what the Apply press does. Steps 0 and 2 put
 * the output into a fixed-current mode at 4 mA and 20 mA, steps 1 and 3 send the entered low or
 * high reading, and step 4 leaves fixed-current mode and navigates back. On a "No, different"
 * answer, each confirm step (2 and 4) re-reads the device parameters and returns to its entry
 * step. Every device command re-reads RefreshParametersList on success and, unless silent, shows a
 * warning on failure, leaving Step unchanged so the press can be retried. Navigating out while
 * fixed-current mode is active asks for confirmation, and Close tries to leave that mode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Controls.Slider;

namespace Solmera.Dalnoren.UI.Pages
{
    public class CalibrateAnalogOutViewModel : DevicePageBase
    {
        #region fields
        /// <summary>
        /// Text for the apply button. RefreshPage resets it to the Next label on every redraw, and
        /// at step 4 ExecuteSelectButton may switch it to Finish.
        /// </summary>
        private string applyButtonLabel;

        /// <summary>
        /// Entry parameter for the low point. It starts at 4.0, is validated to 3.6–4.4, and is
        /// bound through Current at step 1.
        /// </summary>
        private IParameterViewModel currentLow;

        /// <summary>
        /// Entry parameter for the high point. It starts at 20.0, is validated to 19.6–20.4, and is
        /// bound through Current at step 3.
        /// </summary>
        private IParameterViewModel currentHigh;

        /// <summary>
        /// Holds whichever of currentLow or currentHigh the entry screen is editing.
        /// </summary>
        private IParameterViewModel current;

        private bool isEnterValueVisible;

        private bool isConfirmCalibrationVisible;

        private string deviceOutputIsEqual = string.Empty;

        /// <summary>
        /// Answer from the last Yes/No press: id 0 sets it true and any other id sets it false.
        /// RefreshPage resets it to true on each confirm step.
        /// </summary>
        private bool isCalibrationConfirmed = true;

        /// <summary>
        /// Set only after the step 0 command succeeds, and cleared only once a current of 0 has
        /// been sent successfully. Guards both the exit prompt and the exit in Close.
        /// </summary>
        private bool isFixedCurrentModeActive;

        private string deviceOutputIsSet = string.Empty;

        /// <summary>
        /// Starts true to match step 0, the startup screen.
        /// </summary>
        private bool isStartupVisible = true;

        /// <summary>
        /// Wizard position 0–4. ApplyChangesSync, RefreshPage and CheckValidationError read it
        /// directly, and it is changed only through Step.
        /// </summary>
        private uint step;

        /// <summary>
        /// Result of the most recent device command, shared by Close and ApplyChangesSync.
        /// </summary>
        private bool success;
        #endregion //fields

        #region ctor
        public CalibrateAnalogOutViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_CalibrateAnalogOut";

            applyButtonLabel = ResourceManager.FindString("STR_NextWithArrow");

            // Both entry parameters start at the nominal 4.0 and 20.0 and validate through
            // ValidateCurrentLow and ValidateCurrentHigh.
            currentLow = new GenericParameterViewModel(
                "CurrentLow",
                Convert.ToSingle(4.0f),
                ValidateCurrentLow);

            currentHigh = new GenericParameterViewModel(
                "CurrentHight",
                Convert.ToSingle(20.0f),
                ValidateCurrentHigh);

            // Entry id 0 is Yes and id 1 is No. ExecuteSelectButton treats 0 as confirmed and any
            // other id as not confirmed.
            List<SelectableButtonEntry> buttons =
                 new List<SelectableButtonEntry> {
                    new SelectableButtonEntry("STR_YesEqual", 0),
                    new SelectableButtonEntry("STR_NoDifferent", 1)
                 };
            buttons[0].Size = new Size(32, 32);
            buttons[1].Size = new Size(32, 32);

            Buttons = new SelectableButtonsGroup(buttons);
            // The command parameter is the selected entry id.
            SelectButton = new RelayCommand<int>(p => { ExecuteSelectButton(p); });
        }
        #endregion //ctor

        #region properties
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
                Set(nameof(ApplyButtonLabel), ref this.applyButtonLabel, value);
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
                Set(nameof(Current), ref this.current, value);
            }
        }

        /// <summary>
        /// Read-only device parameters assigned by the builder. CurrentValueParameter's display
        /// value fills the texts for steps 1–4, so it must be set before the page reaches step 1.
        /// </summary>
        public IParameterViewModel CurrentValueParameter { get; internal set; }

        public IParameterViewModel CurrentStatusParameter { get; internal set; }

        public IParameterViewModel AnalogOutputStatusParameter { get; internal set; }

        /// <summary>
        /// Names re-read from the device after each successful command and after a No answer; set
        /// by the builder.
        /// </summary>
        public List<string> RefreshParametersList { get; internal set; }

        public bool IsStartupVisible
        {
            get
            {
                return this.isStartupVisible;
            }

            private set
            {
                Set(nameof(IsStartupVisible), ref this.isStartupVisible, value);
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
                Set(nameof(IsEnterValueVisible), ref this.isEnterValueVisible, value);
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
                Set(nameof(IsConfirmCalibrationVisible), ref this.isConfirmCalibrationVisible, value);
            }
        }

        public uint Step
        {
            get
            {
                return this.step;
            }
            private set
            {
                // RefreshPage runs only when Set reports an actual change, so assigning the
                // current step again does not redraw the page.
                if (Set(nameof(Step), ref this.step, value))
                {
                    RefreshPage();
                }
            }
        }

        /// <summary>
        /// Text for the entry screens: the loop-test prefix, the device's current value and the mA
        /// unit, separated by spaces.
        /// </summary>
        public string DeviceOutputIsSet
        {
            get
            {
                return this.deviceOutputIsSet;
            }

            private set
            {
                Set(nameof(DeviceOutputIsSet), ref this.deviceOutputIsSet, value);
            }
        }

        /// <summary>
        /// Question text for the confirm screens, with the device's current value and unit inserted
        /// into the format string.
        /// </summary>
        public string DeviceOutputIsEqual
        {
            get
            {
                return this.deviceOutputIsEqual;
            }

            private set
            {
                Set(nameof(DeviceOutputIsEqual), ref this.deviceOutputIsEqual, value);
            }
        }

        #endregion //properties

        #region methods
        public override void Translate()
        {
            // RefreshPage runs first so the step-specific strings are fetched in the new language
            // before the children and the base translate.
            RefreshPage();
            Buttons.Translate();
            currentHigh.Translate();
            currentLow.Translate();
            base.Translate();
        }

        public override void Close(bool silentMode)
        {
            base.Close(silentMode);
            // Acts only if fixed-current mode was entered; the base close has already run by this
            // point.
            if (isFixedCurrentModeActive)
            {
                // if not in silentMode, try to exit fixed current mode
                // else, exit fixed current mode without showing progress
                if (!silentMode)
                {
                    string progressMsg = ResourceManager.FindString("STR_ExitingFixedCurrentMode");
                    UipTools.Dialog.Progress.Show(progressMsg);
                }

                System.Threading.Thread.Sleep(100);

                success = false;
                // A current of 0 selects the exit variant of ChangeFixedCurrentMode. In silent
                // mode, neither progress nor a failure dialog is shown.
                success = ChangeFixedCurrentMode(0, silentMode);
                if (success)
                {
                    if (!silentMode)
                    {
                        // Progress is hidden with a 2000 ms argument, and the thread then sleeps
                        // the same 2000 ms before continuing.
                        UipTools.Dialog.Progress.Hide(true, 2000);
                        System.Threading.Thread.Sleep(2000);
                    }

                    // reset step
                    Step = 0;
                    // The flag is true at this point, so the toggle clears it. If the exit command
                    // fails, the flag stays true.
                    isFixedCurrentModeActive = !isFixedCurrentModeActive;
                }
            }
        }

        /// <summary>
        /// Allows leaving unless fixed-current mode is active and the user answers anything other
        /// than Ok to the OkCancel question.
        /// </summary>
        public override bool CheckNavigateOutConfirmation()
        {
            bool result = true;

            if (isFixedCurrentModeActive)
            {
                string header = ResourceManager.FindString("STR_AnalogOutputCalibrationIsInProgress");
                string summary = ResourceManager.FindString("STR_AreYouSureToExitCalibration");
                string details = string.Empty;

                MessageResult messageResult = UipTools.Dialog.Message.ShowModal(
                    header,
                    summary,
                    details,
                    MessageButtonPreset.OkCancel,
                    MessageIcon.Question);

                if (messageResult != MessageResult.Ok)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Performs the action for the current step, then always passes the callback on to the base
        /// apply. A failed command leaves Step unchanged. Success advances or rewinds Step, which
        /// redraws the page through RefreshPage.
        /// </summary>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            uint analogOutputCurrent;
            float valueForMsg;

            switch (step)
            {
                case 0: // Startup screen

                    // step 0 only sets fixed current to device
                    valueForMsg = 4.0f;
                    // Step 0 always requests 4.0 mA. The float is put into a RegistersData32
                    // buffer, and word 0 is read back as the uint the device command takes.
                    RegistersData32 regData = new RegistersData32();
                    regData.PutFloat(valueForMsg);
                    analogOutputCurrent = regData.GetUInt32(0);

                    string progressMsg = string.Format(ResourceManager.FindString("STR_SettingDeviceOutputToMa"), valueForMsg);
                    UipTools.Dialog.Progress.UpdateText(progressMsg);

                    // Send the message and if communication was successfull then
                    // increment the step. 65kMessage SetOutputAtFixedCurrent
                    success = false;
                    success = ChangeFixedCurrentMode(analogOutputCurrent, false);
                    if (success)
                    {
                        UipTools.Dialog.Progress.Hide(true, 2000);
                        System.Threading.Thread.Sleep(1000);
                        // Marked active only after the device accepts the command, which enables
                        // the exit prompt and the exit in Close.
                        isFixedCurrentModeActive = true;
                        Step++; // Go to step CheckingCurrentLow
                    }

                    break;

                case 1: // Low Current Section

                    // The validated entry value, such as 3.95 typed on the low screen, is packed
                    // the same way and sent as the low calibration point.
                    valueForMsg = (float)currentLow.ValidatedDisplayValue;
                    regData = new RegistersData32();
                    regData.PutFloat(valueForMsg);
                    analogOutputCurrent = regData.GetUInt32(0);

                    UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_CalibratingMsg"));

                    // Send the message and if communication was successfull then
                    // increment the step. 65kMessage CalibrateAnalogOutputLow
                    success = false;
                    success = CalibrateAnalogOutputLow(analogOutputCurrent);
                    if (success)
                    {
                        UipTools.Dialog.Progress.Hide(true, 2000);
                        System.Threading.Thread.Sleep(1000);
                        Step++;
                    }

                    break;

                case 2: // Confirm/Exit Low Current
                    // RefreshPage reset isCalibrationConfirmed to true on entering step 2, so only
                    // a later No press makes it false.
                    if (isCalibrationConfirmed)
                    {
                        // only update HIGH if the low calibration was confirmed
                        valueForMsg = 20.0f;
                        regData = new RegistersData32();
                        regData.PutFloat(valueForMsg);
                        analogOutputCurrent = regData.GetUInt32(0);

                        progressMsg = string.Format(ResourceManager.FindString("STR_SettingDeviceOutputToMa"), valueForMsg);
                        UipTools.Dialog.Progress.UpdateText(progressMsg);

                        // Send the message and if communication was successfull then
                        // increment the step. 65kMessage SetOutputAtFixedCurrent
                        success = false;
                        // On success, Step becomes 3, the high entry screen.
                        success = ChangeFixedCurrentMode(analogOutputCurrent, false);
                        if (success)
                        {
                            UipTools.Dialog.Progress.Hide(true, 2000);
                            System.Threading.Thread.Sleep(1000);
                            Step++;
                        }
                    }
                    else
                    {
                        // Refresh Parameters if the user selected "No, Different"
                        UipTools.Device.ReadParameters(RefreshParametersList);
                        // Parameters are re-read before Step drops back to 1, so RefreshPage
                        // builds the entry text after the read.
                        UipTools.Dialog.Progress.Hide();

                        // decrement the step
                        Step--;
                    }

                    break;

                case 3: // High Current Section
                    // Same packing as step 1, using the validated high entry value.
                    valueForMsg = (float)currentHigh.ValidatedDisplayValue;
                    regData = new RegistersData32();
                    regData.PutFloat(valueForMsg);
                    analogOutputCurrent = regData.GetUInt32(0);
                    UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_CalibratingMsg"));

                    // Send the message and if communication was successfull then
                    // increment the step. 65kMessage CalibrateAnalogOutputHigh
                    success = false;
                    // This path passes zeroGain as true, so command 5 is sent.
                    success = CalibrateAnalogOutputHigh(analogOutputCurrent);
                    if (success)
                    {
                        UipTools.Dialog.Progress.Hide(true, 2000);
                        System.Threading.Thread.Sleep(1000);
                        Step++;
                    }

                    break;

                case 4: // Confirm/Exit High Current
                    // A Yes on the last confirm screen sends current 0 to leave fixed-current mode
                    // and, on success, navigates back.
                    if (isCalibrationConfirmed)
                    {
                        // exit fixed current mode
                        UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ExitingFixedCurrentMode"));

                        // Send the message and if communication was successfull then
                        // increment the step. 65kMessage ChangeFixedCurrentMode
                        success = false;
                        success = ChangeFixedCurrentMode(0, false);
                        if (success)
                        {
                            UipTools.Dialog.Progress.Hide(true, 2000);
                            System.Threading.Thread.Sleep(1000);

                            // Cleared before navigating back, so CheckNavigateOutConfirmation sees
                            // the mode as already left.
                            isFixedCurrentModeActive = false;
                            UipTools.Navigation.ExecuteNavigateBack();
                        }
                    }
                    else
                    {
                        // Refresh Parameters if the user selected "No, Different"
                        UipTools.Device.ReadParameters(RefreshParametersList);
                        // A No on step 4 re-reads parameters and returns to step 3 while the
                        // device is still in fixed-current mode.
                        UipTools.Dialog.Progress.Hide();

                        // decrement the step
                        Step--;
                    }

                    break;
            }

            // Runs for every step, including ones whose command failed.
            base.ApplyChangesSync(operationCallback);
        }

        protected override void ApplyChangesCommandExecute(string str)
        {
            // Progress opens before the base apply. The step handlers and helper methods then
            // update its text and hide it.
            UipTools.Dialog.Progress.Show();
            base.ApplyChangesCommandExecute(str);
        }

        protected override void ApplyChangesCallback()
        {
            // Only delegates; the step handlers hide the progress dialog rather than this
            // callback.
            base.ApplyChangesCallback();
        }

        /// <summary>
        /// Checks only the entry parameter the current step will send: currentLow at step 1,
        /// currentHigh at step 3, and none otherwise. A set error is returned as true without
        /// consulting the base; otherwise the base check decides.
        /// </summary>
        protected override bool CheckValidationError()
        {
            bool validationError = false;

            // automatically only check the validation errors of the parameter that will be written
            if (step == 1)
            {
                validationError = currentLow.ErrorStatus.Validation.IsSet;
            }
            else if (step == 3)
            {
                validationError = currentHigh.ErrorStatus.Validation.IsSet;
            }

            if (!validationError)
            {
                // changes will be made, and validation error is NOT set... check the base class too
                return base.CheckValidationError();
            }
            else
            {
                return validationError;
            }
        }

        protected override bool CheckValuesUpdated()
        {
            // Reports changes on every call, regardless of step or whether anything was edited.
            return true;
        }

        /// <summary>
        /// Highlights the chosen entry and records the answer. At step 4, the button reads Finish
        /// for Yes (0) and Next for No, matching what ApplyChangesSync does there. Other steps keep
        /// the label RefreshPage set.
        /// </summary>
        private void ExecuteSelectButton(int value)
        {
            Buttons.Select(value);
            isCalibrationConfirmed = value == 0 ? true : false;

            if (step == 4)
            {
                ApplyButtonLabel = value == 0 ?
                    ResourceManager.FindString("STR_Finish") :
                    ResourceManager.FindString("STR_NextWithArrow");
            }
        }

        /// <summary>
        /// Resets the label to Next and makes exactly one of the three panels visible for the
        /// current step. Steps 2 and 4 call ExecuteSelectButton(0), so each confirm screen starts
        /// on Yes, and at step 4 the label just set becomes Finish. Steps outside 0–4 only reset
        /// the label.
        /// </summary>
        private void RefreshPage()
        {
            ApplyButtonLabel = ResourceManager.FindString("STR_NextWithArrow");

            switch (step)
            {
                case 0: // Startup screen
                    IsStartupVisible = true;
                    IsEnterValueVisible = false;
                    IsConfirmCalibrationVisible = false;
                    break;

                case 1: // Low Current Section
                    DeviceOutputIsSet = ResourceManager.FindString("STR_LoopTestOutputIsSetTo") + " " +
                        CurrentValueParameter.DisplayValue + " " +
                        ResourceManager.FindString("STR_mA");
                    // The shared entry panel is bound to Current, so swapping the parameter
                    // switches it between the low and high point.
                    Current = currentLow;
                    IsStartupVisible = false;
                    IsEnterValueVisible = true;
                    IsConfirmCalibrationVisible = false;
                    break;

                case 2: // Confirm/Exit Low Current
                    DeviceOutputIsEqual = string.Format(
                        ResourceManager.FindString("STR_IsDeviceOutputEqualsToReferenceMeter"), CurrentValueParameter.DisplayValue + " " + ResourceManager.FindString("STR_mA"));
                    ExecuteSelectButton(0);
                    IsStartupVisible = false;
                    IsEnterValueVisible = false;
                    IsConfirmCalibrationVisible = true;
                    break;

                case 3: // High Current Section
                    DeviceOutputIsSet = ResourceManager.FindString("STR_LoopTestOutputIsSetTo") + " " +
                        CurrentValueParameter.DisplayValue + " " +
                        ResourceManager.FindString("STR_mA");
                    Current = currentHigh;
                    IsStartupVisible = false;
                    IsEnterValueVisible = true;
                    IsConfirmCalibrationVisible = false;
                    break;

                case 4: // Confirm/Exit High Current
                    DeviceOutputIsEqual = string.Format(
                        ResourceManager.FindString("STR_IsDeviceOutputEqualsToReferenceMeter"), CurrentValueParameter.DisplayValue + " " + ResourceManager.FindString("STR_mA"));
                    ExecuteSelectButton(0);
                    IsStartupVisible = false;
                    IsEnterValueVisible = false;
                    IsConfirmCalibrationVisible = true;
                    break;
            }

            return;
        }

        private bool CalibrateAnalogOutputLow(uint current)
        {
            return CalibrateAnalogOutput(current, false);
        }

        private bool CalibrateAnalogOutputHigh(uint current)
        {
            return CalibrateAnalogOutput(current, true);
        }

        /// <summary>
        /// Sends command 5 when zeroGain is true (the high path) and command 3 when it is false
        /// (the low path), with 0 as the second argument and the packed current as the third. On
        /// success it waits 1 s, re-reads RefreshParametersList, clears the progress text and
        /// returns true. Otherwise it hides progress, shows a modal warning and returns false.
        /// </summary>
        private bool CalibrateAnalogOutput(uint current, bool zeroGain)
        {
            bool result = false;
            uint command = zeroGain ? 5u : 3u;
            Solmera65kCommandResult cmdResult = UipTools.Device.Send65kCommand(command, 0u, current);
            if (cmdResult.Status == Solmera65kCommandStatus.Success)
            {
                System.Threading.Thread.Sleep(1000);

                // Refresh Parameters
                UipTools.Device.ReadParameters(RefreshParametersList);
                UipTools.Dialog.Progress.UpdateText(string.Empty);

                result = true;
            }
            else
            {
                string header = ResourceManager.FindString("STR_CalibrateAnalogOutputFailedMsg");
                // Used as the summary argument of ShowModal. It holds a device-check hint for
                // CommandFail or AccessApproachingTimeout, and a connection hint for any other
                // failure status.
                string icon = cmdResult.Status == Solmera65kCommandStatus.CommandFail ||
                    cmdResult.Status == Solmera65kCommandStatus.AccessApproachingTimeout ? ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg") :
                     ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                // The details format receives the status and the detailed status as arguments 0
                // and 1.
                string details = string.Format(ResourceManager.FindString("STR_ErrorCalibratingAnalogOutputMsg"), cmdResult.Status, cmdResult.DetailedStatus);

                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(
                        header,
                        icon,
                        details,
                        MessageButtonPreset.Ok,
                        MessageIcon.Warning);

                return result;
            }

            return result;
        }

        /// <summary>
        /// Sends command 1 with a fixed second argument and the packed current. A current of 0
        /// leaves fixed-current mode, and any other value enters it. On success it waits 1 s and
        /// re-reads parameters. silentMode suppresses the progress text update and the failure
        /// dialog, but not the parameter read.
        /// </summary>
        private bool ChangeFixedCurrentMode(uint current, bool silentMode)
        {
            bool result = false;
            string failedDetailsMsg = string.Empty;

            Solmera65kCommandResult cmdResult = UipTools.Device.Send65kCommand(1u, 12245933u, current);
            if (cmdResult.Status == Solmera65kCommandStatus.Success)
            {
                System.Threading.Thread.Sleep(1000);

                // Refresh Parameters
                UipTools.Device.ReadParameters(RefreshParametersList);

                if (!silentMode)
                {
                    UipTools.Dialog.Progress.UpdateText(string.Empty);
                }

                result = true;
            }
            else
            {
                if (!silentMode)
                {
                    // The header and the details resource are chosen by whether this was an exit
                    // (current 0) or a set request.
                    string header = current == 0 ? ResourceManager.FindString("STR_ExitFixedCurrentModeFailedMsg") :
                        ResourceManager.FindString("STR_SetDeviceOutputToFixedCurrentModeFailedMsg");
                    string icon = cmdResult.Status == Solmera65kCommandStatus.CommandFail ||
                       cmdResult.Status == Solmera65kCommandStatus.AccessApproachingTimeout ? ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg") :
                        ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    failedDetailsMsg = current == 0 ? "STR_ErrorExitingFixedCurrentModeMsg" : "STR_ErrorSettingDeviceOutputToFixedCurrentMsg";
                    string details = string.Format(ResourceManager.FindString(failedDetailsMsg), cmdResult.Status, cmdResult.DetailedStatus);

                    UipTools.Dialog.Progress.Hide();
                    UipTools.Dialog.Message.ShowModal(
                            header,
                            icon,
                            details,
                            MessageButtonPreset.Ok,
                            MessageIcon.Warning);
                }

                return result;
            }

            return result;
        }

        private object ValidateCurrentLow(IParameterViewModel parameter, string current)
        {
            // Accepts 3.6 to 4.4 inclusive, that is 4.0 ± 0.4.
            return ValidateCurrent(parameter, current, 3.6f, 4.4f);
        }

        private object ValidateCurrentHigh(IParameterViewModel parameter, string current)
        {
            // Accepts 19.6 to 20.4 inclusive, that is 20.0 ± 0.4.
            return ValidateCurrent(parameter, current, 19.6f, 20.4f);
        }

        /// <summary>
        /// Returns the parsed value as a boxed float when it lies within the inclusive bounds,
        /// otherwise null, and sets or clears the parameter's validation info to match. With the
        /// low bounds, "4.4" passes, "4.5" is out of range, "abc" has an invalid type and "" is
        /// empty.
        /// </summary>
        private object ValidateCurrent(IParameterViewModel parameter, string current, float minCurrent, float maxCurrent)
        {
            float? result = null;
            string validateErrorHeader = string.Empty;
            string validateErrorSummary = string.Empty;

            if (string.IsNullOrEmpty(current))
            {
                validateErrorHeader = ResourceManager.FindString("STR_ValidationValueCannotBeEmpty");
                validateErrorSummary = ResourceManager.FindString("STR_ValidationEnterFloatValue");
                parameter.ErrorStatus.Validation.SetInfo(validateErrorHeader, validateErrorSummary);

                return null;
            }

            // The range summary is built once and reused for both the out-of-range and the
            // invalid-type messages.
            validateErrorSummary = string.Format(
                ResourceManager.FindString("STR_ValidationValueBetweenMinAndMaxUnits"),
                minCurrent,
                maxCurrent,
                ResourceManager.FindString("STR_mA"));

            // float.TryParse uses the current culture, so the decimal separator follows the system
            // settings.
            if (float.TryParse(current, out float newCurrent))
            {
                if (newCurrent < minCurrent || newCurrent > maxCurrent)
                {
                    validateErrorHeader = ResourceManager.FindString("STR_ValidationValueIsOutOfRange");
                    parameter.ErrorStatus.Validation.SetInfo(validateErrorHeader, validateErrorSummary);

                    return null;
                }

                parameter.ErrorStatus.Validation.ClearInfo();
                result = newCurrent;
                return result;
            }
            else
            {
                validateErrorHeader = ResourceManager.FindString("STR_ValidationValueDataTypeIsInvalid");
                parameter.ErrorStatus.Validation.SetInfo(validateErrorHeader, validateErrorSummary);

                return null;
            }
        }
        #endregion //methods
    }
}
