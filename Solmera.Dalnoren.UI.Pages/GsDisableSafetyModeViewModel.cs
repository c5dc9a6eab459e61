/*
 * A wizard page model that asks whether to turn off the device's safety mode. When changes are
 * applied, it sends one device command carrying the PIN or 0 and then rereads four status
 * parameters. The builder in this document assigns the status, SIS and option members after
 * construction, and RefreshValuesSync, DisableSafetyMode and the counter display rely on them
 * being set. Button presses and KeepCommand set keepSafetyModeEnabled, which CheckValuesUpdated,
 * navigation and ApplyChangesSync read later. CounterAndTimestamp is rebuilt whenever the SIS
 * counter or timestamp display value changes, through handlers that the two property setters
 * attach and Dispose detaches.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// The GsDisableSafetyModeViewModel class.
    /// </summary>
    public class GsDisableSafetyModeViewModel : WizardPageBase
    {
        #region Fields

        /// <summary>
        /// These two flags are kept as opposites of each other. They are read from the device
        /// options here and again in RefreshValuesCallback, and the first one decides whether the
        /// PIN is sent and whether its validation counts.
        /// </summary>
        private bool isProtectedWithPassword;
        private bool isProtectedWithoutPassword;

        /// <summary>
        /// Written only in ApplyChangesSync when a command is actually sent: true after a failed
        /// send, false after a successful one. Otherwise it keeps its previous value.
        /// </summary>
        private bool hasStatusErrorWrite;

        /// <summary>
        /// Holds "..." until both SIS display values parse as unsigned integers.
        /// </summary>
        private string counterAndTimestamp;

        /// <summary>
        /// True after No or KeepCommand, false after Yes. While it is true, ApplyChangesSync sends
        /// nothing.
        /// </summary>
        private bool keepSafetyModeEnabled;

        /// <summary>
        /// Backing fields for properties whose setters move the PropertyChanged subscription from
        /// the old parameter to the new one.
        /// </summary>
        private IParameterViewModel sisTimestampParameter;
        private IParameterViewModel sisCounterParameter;

        /// <summary>
        /// Stops Dispose from running twice and makes PropertyChanged events that arrive after
        /// disposal do nothing.
        /// </summary>
        private bool disposed;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GsDisableSafetyModeViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UipTools.</param>
        /// <param name="parentPage">The parentPage.</param>
        /// <param name="isOptional">It specify if this page must be skipped.</param>
        internal GsDisableSafetyModeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            Label.Reference = "STR_DisableSafetyMode";

            List<SelectableButtonEntry> buttonItems = new List<SelectableButtonEntry>
            {
                new SelectableButtonEntry("STR_DisableSafetyYes", (int)DisableSafetyModeButtonState.Yes),
                new SelectableButtonEntry("STR_DisableSafetyNo", (int)DisableSafetyModeButtonState.No),
            };
            // The list is indexed by the enum values, so Yes and No must cast to valid positions
            // in this two-entry list. Both entries get the same 32 by 32 size.
            buttonItems[(int)DisableSafetyModeButtonState.Yes].Size = new Size(32, 32);
            buttonItems[(int)DisableSafetyModeButtonState.No].Size = new Size(32, 32);
            Buttons = new SelectableButtonsGroup(buttonItems);

            // The command's integer argument is the enum value given to the pressed entry, which
            // SelectButtonExecute compares against No.
            SelectButton = new RelayCommand<int>(p =>
            {
                SelectButtonExecute(p);
            });

            KeepCommand = new RelayCommand<string>(KeepCommandExecute);

            // Starts false, so with password protection the page already counts as changed before
            // any button is chosen.
            keepSafetyModeEnabled = false;

            isProtectedWithPassword = UipTools.Device.Options.IsWriteProtectedWithPassword;
            isProtectedWithoutPassword = !UipTools.Device.Options.IsWriteProtectedWithPassword;

            // The PIN field starts at 1111 and is checked by the PIN validation rule. Its error
            // counts only while the device is protected with a password.
            Password = new GenericParameterViewModel("Password", 1111u, ValidationRules.ValidatePasswordPinCode);

            counterAndTimestamp = "...";
        }

        #endregion Constructors

        #region Properties

        /// <inheritdoc />
        public override string Name
        {
            get { return "DisableSafetyMode"; }
        }

        /// <inheritdoc />
        public override bool HasStatusErrorWrite
        {
            get { return hasStatusErrorWrite; }
        }

        /// <summary>
        /// Gets the list of buttons.
        /// </summary>
        public SelectableButtonsGroup Buttons { get; }

        /// <summary>
        /// Gets the SelectButton command.
        /// </summary>
        public ICommand SelectButton { get; }

        /// <summary>
        /// Gets the KeepCommand.
        /// </summary>
        public ICommand KeepCommand { get; }

        /// <summary>
        /// Gets a value indicating whether this setting is protected with password or not.
        /// </summary>
        public bool IsProtectedWithPassword
        {
            get { return isProtectedWithPassword; }
            // Set is used so that bindings see the update made in RefreshValuesCallback after a
            // device refresh.
            private set { Set(ref isProtectedWithPassword, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this setting is NOT protected with password or not.
        /// </summary>
        public bool IsProtectedWithoutPassword
        {
            get { return isProtectedWithoutPassword; }
            private set { Set(ref isProtectedWithoutPassword, value); }
        }

        /// <summary>
        /// Gets the password PinCode.
        /// </summary>
        public IParameterViewModel Password { get; }

        /// <summary>
        /// Gets operational mode parameter.
        /// </summary>
        public IParameterViewModel OperationalModeParameter { get; internal set; }

        /// <summary>
        /// Gets the WriteProtect status parameter.
        /// </summary>
        public IParameterViewModel WriteProtectStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the SisMessage parameter.
        /// </summary>
        public IParameterViewModel SisMessageParameter { get; internal set; }

        /// <summary>
        /// Gets the options name for SafetyMode.
        /// </summary>
        public string SafetyModeOption { get; internal set; }

        /// <summary>
        /// Gets or sets the SisTimestamp parameter.
        /// </summary>
        public IParameterViewModel SisTimestampParameter
        {
            get { return sisTimestampParameter; }
            internal set
            {
                // The handler is detached from the old parameter first, so a replaced or cleared
                // parameter no longer updates this page. Assigning null, as Dispose does, only
                // detaches.
                if (sisTimestampParameter != null)
                {
                    sisTimestampParameter.PropertyChanged -= OnCounterAndTimestampChanged;
                }

                sisTimestampParameter = value;

                if (sisTimestampParameter != null)
                {
                    sisTimestampParameter.PropertyChanged += OnCounterAndTimestampChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the SisCounter parameter.
        /// </summary>
        public IParameterViewModel SisCounterParameter
        {
            get { return sisCounterParameter; }
            internal set
            {
                if (sisCounterParameter != null)
                {
                    sisCounterParameter.PropertyChanged -= OnCounterAndTimestampChanged;
                }

                sisCounterParameter = value;

                if (sisCounterParameter != null)
                {
                    sisCounterParameter.PropertyChanged += OnCounterAndTimestampChanged;
                }
            }
        }

        /// <summary>
        /// Gets the SisCounter and SisTimestamp information in a form of human-readable string.
        /// </summary>
        public string CounterAndTimestamp
        {
            get { return counterAndTimestamp; }
            set { Set(ref counterAndTimestamp, value); }
        }

        #endregion Properties

        #region Methods

        /// <inheritdoc />
        public override void Translate()
        {
            // Rebuilds the counter text so that its looked-up words are fetched again along with
            // the other translated parts.
            Buttons.Translate();
            UpdateCounterAndTimestamp();
            Password.Translate();
            base.Translate();
        }

        /// <inheritdoc />
        public override bool CanMoveToNextPage()
        {
            // Next is allowed only when the values count as updated and the base page agrees. Back
            // is never allowed from this page.
            return HasValuesUpdated && base.CanMoveToNextPage();
        }

        /// <inheritdoc />
        public override bool CanMoveToPreviousPage()
        {
            return false;
        }

        /// <inheritdoc />
        protected override bool CheckValidity()
        {
            // The page applies only when the boolean device option named by SafetyModeOption is
            // true. That name is set by the builder's SisOptions.
            return UipTools.Device.Options.GetBoolOption(SafetyModeOption);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // A second call returns at once, so base.Dispose also runs only once.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Going through the setters detaches OnCounterAndTimestampChanged from both
                // parameters.
                SisTimestampParameter = null;
                SisCounterParameter = null;
            }

            disposed = true;

            base.Dispose(disposing);
        }

        /// <inheritdoc />
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Both SIS parameters must already be set by the builder's SisStatus, or these lines
            // throw. Their values are invalidated before the base refresh runs.
            SisTimestampParameter.DeviceParameter.Value.Invalidate();
            SisCounterParameter.DeviceParameter.Value.Invalidate();

            base.RefreshValuesSync(operationCallback);
        }

        /// <inheritdoc />
        protected override void ApplyChangesSync(Action operationCallback)
        {
            bool commandSentWithSuccess = false;

            // Without password protection the command carries 0 instead of the PIN.
            uint password = isProtectedWithPassword ? (uint)Password.ValidatedDisplayValue : 0;

            // Choosing No or Keep skips the command. hasStatusErrorWrite then keeps its old value,
            // and only the base apply runs.
            if (!keepSafetyModeEnabled)
            {
                commandSentWithSuccess = DisableSafetyMode(password);
                hasStatusErrorWrite = !commandSentWithSuccess;
            }

            // The device needs a little delay after executing the command
            if (commandSentWithSuccess)
            {
                UipTools.Dialog.Progress.Hide(true, 2000);
                // Blocks the thread running ApplyChangesSync for 2000 ms before the base apply
                // continues.
                Thread.Sleep(2000);
            }

            base.ApplyChangesSync(operationCallback);
        }

        /// <inheritdoc />
        protected override bool CheckValidationError()
        {
            // The PIN's validation error is ignored without password protection, because the PIN
            // is then not sent.
            bool hasValidationError;

            if (IsProtectedWithoutPassword)
            {
                hasValidationError = false;
            }
            else
            {
                hasValidationError = Password.ErrorStatus.Validation.IsSet;
            }

            return hasValidationError || base.CheckValidationError();
        }

        /// <inheritdoc />
        protected override bool CheckValuesUpdated()
        {
            // Example: with a password and Yes chosen, keepSafetyModeEnabled is false and the
            // result is true. Without a password, only a selected Yes counts, so an untouched page
            // reports no change unless the base does.
            bool valuesUpdated = false;

            if (isProtectedWithPassword)
            {
                if (!keepSafetyModeEnabled)
                {
                    valuesUpdated = true;
                }
            }
            else
            {
                if (Buttons.Items[(int)DisableSafetyModeButtonState.Yes].IsSelected)
                {
                    valuesUpdated = true;
                }
            }

            return valuesUpdated || base.CheckValuesUpdated();
        }

        /// <inheritdoc />
        protected override void RefreshValuesCallback()
        {
            // Protection is re-read after each device refresh, and the setters notify bindings
            // only when the value changed.
            IsProtectedWithPassword = UipTools.Device.Options.IsWriteProtectedWithPassword;
            IsProtectedWithoutPassword = !UipTools.Device.Options.IsWriteProtectedWithPassword;

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Any value other than No, including an unexpected one, clears keepSafetyModeEnabled.
        /// </summary>
        private void SelectButtonExecute(int value)
        {
            Buttons.Select(value);

            if (value == (int)DisableSafetyModeButtonState.No)
            {
                keepSafetyModeEnabled = true;
            }
            else
            {
                keepSafetyModeEnabled = false;
            }

            // With password protection the page does not advance, so the PIN field stays
            // available.
            if (IsProtectedWithoutPassword)
            {
                // Move to next page automatically if write protection not enabled
                IWizardPage parentPage = ParentPage as IWizardPage;
                parentPage?.MoveToNextPage();
            }
        }

        /// <summary>
        /// Sets keepSafetyModeEnabled no matter which button is selected, then advances if the
        /// parent is a wizard page.
        /// </summary>
        private void KeepCommandExecute(string str)
        {
            keepSafetyModeEnabled = true;

            IWizardPage parentPage = ParentPage as IWizardPage;
            parentPage?.MoveToNextPage();
        }

        /// <summary>
        /// Returns true only on Success, after a one-second wait and a reread of the operational
        /// mode, write-protect status, SIS counter and SIS timestamp parameters. Any other status
        /// hides progress, shows one modal warning and returns false.
        /// </summary>
        private bool DisableSafetyMode(uint password)
        {
            bool sentCommandWithSuccess = false;

            // Update Progress text
            UipTools.Dialog.Progress.UpdateText(
                ResourceManager.FindString("STR_ChangingSafetyMode"));

            // Send the command to disable safety mode
            Solmera65kCommandResult result = UipTools.Device.Send65kCommand(
                                            100u,
                                            1u,
                                            password,
                                            QueuePriority.Immediate);

            // Check the status code and show the corresponding message.
            if (result.Status == Solmera65kCommandStatus.Success)
            {
                // Refresh Parameters

                // Wait a little after we received the success code, so that the parameters would reflect new content
                Thread.Sleep(1000);

                // All four parameters must have been set by the builder's DeviceStatus and
                // SisStatus, otherwise building this list throws.
                List<string> parameters = new List<string>
                {
                    OperationalModeParameter.DeviceParameter.Info.Name,
                    WriteProtectStatusParameter.DeviceParameter.Info.Name,
                    SisCounterParameter.DeviceParameter.Info.Name,
                    SisTimestampParameter.DeviceParameter.Info.Name,
                };
                UipTools.Device.ReadParameters(parameters, QueuePriority.Immediate);

                UipTools.Dialog.Progress.UpdateText(string.Empty);

                sentCommandWithSuccess = true;
            }
            else
            {
                string title = ResourceManager.FindString("STR_ChangeSafetyModeFailedMsg");
                string message;
                string details;

                // DeviceRejected is reported as a wrong PIN, and its details carry no status
                // codes. UnsupportedCommand and every other status format the status and detailed
                // status into the details text, with different hints.
                if (result.Status == Solmera65kCommandStatus.DeviceRejected)
                {
                    message = ResourceManager.FindString("STR_CheckPasswordAndTryAgainMsg");
                    details = ResourceManager.FindString("STR_EnteredPasswordIncorrectMsg");
                }
                else if (result.Status == Solmera65kCommandStatus.UnsupportedCommand)
                {
                    message = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    details = string.Format(ResourceManager.FindString("STR_ErrorSavingSafetyModeMsg"),
                                            result.Status, result.DetailedStatus);
                }
                else
                {
                    message = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    details = string.Format(ResourceManager.FindString("STR_ErrorSavingSafetyModeMsg"),
                                            result.Status, result.DetailedStatus);
                }

                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(title, message, details,
                                                    MessageButtonPreset.OK, MessageIcon.Warning);
            }

            return sentCommandWithSuccess;
        }

        /// <summary>
        /// Ignores events after disposal and reacts only to DisplayValue changes, not to other
        /// properties of the parameter.
        /// </summary>
        private void OnCounterAndTimestampChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!disposed)
            {
                if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
                {
                    UpdateCounterAndTimestamp();
                }
            }
        }

        private void UpdateCounterAndTimestamp()
        {
            string counterAndTimestampString;

            // Both values must parse as unsigned integers. A missing parameter gives null, which
            // TryParse rejects, so the text falls back to "...".
            if (uint.TryParse(SisCounterParameter?.DisplayValue, out uint counter) &&
                uint.TryParse(SisTimestampParameter?.DisplayValue, out uint mcuTimestamp))
            {
                // Requires a custom tool registered under "McuTimestampConverter" of type
                // McuTimestampConverterTool, which turns the raw timestamp into a DateTime.
                DateTime lastTime = ((McuTimestampConverterTool)UipTools.CustomTools["McuTimestampConverter"]).GetRealTime(mcuTimestamp);

                TimeSpan span = DateTime.Now - lastTime;

                string lastChanged;
                // A negative span means the converted time lies after the local clock, and it is
                // shown as unknown.
                if (span.TotalSeconds < 0)
                {
                    lastChanged = ResourceManager.FindString("STR_Unknown") + ")";
                }
                else if (span.TotalSeconds < 60)
                {
                    lastChanged = ResourceManager.FindString("STR_aFewSecondsAgo") + ")";
                }
                else if (span.TotalMinutes < 15)
                {
                    // span.Minutes is the whole-minute part. Example: 90 seconds passes the
                    // 60-second check, TotalMinutes is 1.5 and Minutes is 1, so the singular text
                    // is used. At 14 min 59 s the value is 14 with the plural text.
                    if (span.Minutes == 1)
                    {
                        lastChanged = span.Minutes.ToString() + " " + ResourceManager.FindString("STR_MinuteAgo") + ")";
                    }
                    else
                    {
                        lastChanged = span.Minutes.ToString() + " " + ResourceManager.FindString("STR_MinutesAgo") + ")";
                    }
                }
                else
                {
                    // From 15 minutes on, a time on the same calendar day shows the short time,
                    // and an earlier day shows only the short date.
                    if (DateTime.Today == lastTime.Date)
                    {
                        lastChanged = ResourceManager.FindString("STR_TodayAt") + " " + lastTime.ToShortTimeString() + ")";
                    }
                    else
                    {
                        lastChanged = lastTime.ToShortDateString() + ")";
                    }
                }

                // Every branch ends with ")" to close the "   (" added here. Example: counter 7
                // changed five minutes ago gives "7   (" + the last-changed text + " 5 " + the
                // minutes-ago text + ")".
                counterAndTimestampString = counter.ToString() + "   (" + ResourceManager.FindString("STR_LastChanged") + " " + lastChanged;
            }
            else
            {
                counterAndTimestampString = "...";
            }

            CounterAndTimestamp = counterAndTimestampString;
        }

        #endregion Methods
    }
}
