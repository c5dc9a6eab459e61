/*
 * A wizard page model that offers three choices: enable safety mode without a PIN, enable it with
 * a PIN, or leave it off. On apply, it first writes the page's parameters and then sends one
 * device command carrying the PIN or 0. The builder in this document fills the status, SIS message
 * and SIS counter/timestamp members and the two option names after construction, and the apply and
 * refresh paths rely on them. SelectButtonExecute is the only place in this class that sets
 * IsWithPassword and keepSafetyModeDisabled, which validation, the apply command's availability
 * and ApplyChangesSync read. CounterAndTimestamp is rebuilt whenever either SIS display value
 * changes, through handlers that the property setters attach and Dispose detaches.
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
    /// The GsEnableSafetyModeViewModel class.
    /// </summary>
    public class GsEnableSafetyModeViewModel : WizardPageBase
    {
        #region Fields

        /// <summary>
        /// Decides whether the PIN is sent and whether its validation error counts.
        /// </summary>
        private bool isWithPassword;
        /// <summary>
        /// Turned on by the with-PIN choice, and only that branch of SelectButtonExecute changes
        /// it.
        /// </summary>
        private bool isPasswordVisible;
        /// <summary>
        /// Written only when a command is attempted: true when EnableSafetyMode fails, including a
        /// failed parameter write, and false on success.
        /// </summary>
        private bool hasStatusErrorWrite;

        /// <summary>
        /// Null until UpdateCounterAndTimestamp first runs, from Translate or a SIS display-value
        /// change. After that it holds "..." or the formatted text.
        /// </summary>
        private string counterAndTimestamp;

        /// <summary>
        /// True only after "don't enable" is chosen. It then disables the apply command, keeps this
        /// page from counting as updated and makes ApplyChangesSync skip the command.
        /// </summary>
        private bool keepSafetyModeDisabled;

        /// <summary>
        /// Backing fields whose setters move the PropertyChanged subscription from the old
        /// parameter to the new one.
        /// </summary>
        private IParameterViewModel sisTimestampParameter;
        private IParameterViewModel sisCounterParameter;

        /// <summary>
        /// Stops a second Dispose and makes events that arrive after disposal do nothing.
        /// </summary>
        private bool disposed;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GsEnableSafetyModeViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UipTools.</param>
        /// <param name="parentPage">The parentPage.</param>
        /// <param name="isOptional">It specify if this page must be skipped.</param>
        internal GsEnableSafetyModeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            Label.Reference = "STR_EnableSafetyMode";

            // Both icon keys are looked up as strings. The two enable choices share the shield
            // icon, and the third gets the blank one.
            string sisIconKey = ResourceManager.FindString("IMG_IconSisShield48");
            string noEntryIconKey = ResourceManager.FindString("IMG_IconBlank");
            // Each entry is matched to its choice by the enum value passed to it, which
            // SelectButtonExecute switches on.
            List<SelectableButtonEntry> buttonItems = new List<SelectableButtonEntry>
            {
                new SelectableButtonEntry("STR_EnableSafetyNoPassword", (int)EnableSafetyModeButtonState.EnableSafetyNoPassword, sisIconKey),
                new SelectableButtonEntry("STR_EnableSafetyWithPassword", (int)EnableSafetyModeButtonState.EnableSafetyWithPassword, sisIconKey),
                new SelectableButtonEntry("STR_DontEnableSafety", (int)EnableSafetyModeButtonState.DontEnableSafety, noEntryIconKey),
            };
            Buttons = new SelectableButtonsGroup(buttonItems);

            SelectButton = new RelayCommand<int>(p =>
            {
                SelectButtonExecute(p);
            });

            // Starts at 1111 and uses the PIN validation rule. It matters only while
            // IsWithPassword is true.
            Password = new GenericParameterViewModel("Password", 1111u, ValidationRules.ValidatePasswordPinCode);
        }

        #endregion Constructors

        #region Properties

        /// <inheritdoc />
        public override string Name
        {
            get { return "EnableSafetyMode"; }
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
        /// Gets a value indicating whether this setting is with password or not.
        /// </summary>
        public bool IsWithPassword
        {
            get { return isWithPassword; }
            // The setter is public, but this class changes the value only in SelectButtonExecute.
            set { Set(ref isWithPassword, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the password is visible or not.
        /// </summary>
        public bool IsPasswordVisible
        {
            get { return isPasswordVisible; }
            set { Set(ref isPasswordVisible, value); }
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
        /// Gets the name of the Operational mode option.
        /// </summary>
        public string OperationalModeOption { get; internal set; }

        /// <summary>
        /// Gets the WriteProtect status parameter.
        /// </summary>
        public IParameterViewModel WriteProtectStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the SisMessage parameter.
        /// </summary>
        public IParameterViewModel SisMessageParameter { get; internal set; }

        /// <summary>
        /// Gets the SisEnabled option name.
        /// </summary>
        public string SisEnabledOption { get; internal set; }

        /// <summary>
        /// Gets or sets the SisTimestamp parameter.
        /// </summary>
        public IParameterViewModel SisTimestampParameter
        {
            get { return sisTimestampParameter; }
            internal set
            {
                // The handler is removed from the old parameter before the new one is stored, so a
                // replaced parameter stops updating the page. Assigning null only detaches.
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
            Buttons.Translate();
            // Rebuilds the counter text so that its looked-up words are fetched again along with
            // the other translated parts.
            UpdateCounterAndTimestamp();
            Password.Translate();
            base.Translate();
        }

        /// <inheritdoc />
        protected override bool CheckValidity()
        {
            // Valid only when the device is not write-protected, the unsigned option named by
            // OperationalModeOption equals 1, and the boolean option named by SisEnabledOption is
            // true. Both names come from the builder's SisOptions.
            return !UipTools.Device.Options.IsWriteProtected &&
                    UipTools.Device.Options.GetUintOption(OperationalModeOption) == 1u &&
                    UipTools.Device.Options.GetBoolOption(SisEnabledOption);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // A repeated call returns before base.Dispose. With disposing true, the setters detach
            // both change handlers.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                SisTimestampParameter = null;
                SisCounterParameter = null;
            }

            disposed = true;

            base.Dispose(disposing);
        }

        /// <inheritdoc />
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Needs both SIS parameters from the builder's SisStatus, or these lines throw. Their
            // values are invalidated before the base refresh.
            SisTimestampParameter.DeviceParameter.Value.Invalidate();
            SisCounterParameter.DeviceParameter.Value.Invalidate();

            base.RefreshValuesSync(operationCallback);
        }

        /// <inheritdoc />
        protected override bool ApplyChangesCommandCanExecute(object param)
        {
            // The apply command is unavailable while "don't enable" is selected, and the base
            // check is not consulted here.
            return !keepSafetyModeDisabled;
        }

        /// <inheritdoc />
        protected override void ApplyChangesSync(Action operationCallback)
        {
            bool commandSentWithSuccess = false;

            // Without the with-PIN choice the command carries 0.
            uint password = isWithPassword ? (uint)Password.ValidatedDisplayValue : 0;

            if (!keepSafetyModeDisabled)
            {
                commandSentWithSuccess = EnableSafetyMode(password);
                hasStatusErrorWrite = !commandSentWithSuccess;
            }

            // Only after success does the page hide progress with a 2000 ms argument and then
            // block this thread for two seconds.
            if (commandSentWithSuccess)
            {
                UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000);
            }

            // Ends by unlocking communication and invoking the callback itself rather than calling
            // base.ApplyChangesSync. A null callback is skipped.
            UnlockCommunication();

            if (operationCallback != null)
            {
                operationCallback();
            }
        }

        /// <inheritdoc />
        protected override bool CheckValidationError()
        {
            bool hasValidationError;

            // The PIN's validation error blocks the page only while the with-PIN choice is active.
            if (!isWithPassword)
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
            // Any choice except "don't enable" counts as a change, including the default state
            // before any click.
            bool valuesUpdated = !keepSafetyModeDisabled;

            return valuesUpdated || base.CheckValuesUpdated();
        }

        /// <inheritdoc />
        protected override void RefreshValuesCallback()
        {
            // Every refresh resets the page to "enable without PIN", which clears both
            // IsWithPassword and keepSafetyModeDisabled.
            SelectButtonExecute((int)EnableSafetyModeButtonState.EnableSafetyNoPassword);

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Writes the pending page parameters, then sends the command only if the SIS message write
        /// did not fail. It returns true only on Success, after a one-second wait and a reread of
        /// operational mode, write-protect status, SIS counter and SIS timestamp. Any failure hides
        /// progress and shows one modal warning.
        /// </summary>
        private bool EnableSafetyMode(uint password)
        {
            bool sentCommandWithSuccess = false;

            // Update Progress text
            UipTools.Dialog.Progress.UpdateText(
                ResourceManager.FindString("STR_ChangingSafetyMode"));

            // Send the parameters first
            Parameters.ApplyChanges(false);

            // Check the status of the sent parameters
            if (SisMessageParameter.CheckStatusError(ParameterErrorStatus.Write))
            {
                // A failed SIS message write is reported as a comment-save error with a connection
                // hint. No command is sent, so the method returns false.
                string title = ResourceManager.FindString("STR_ChangeSafetyModeFailedMsg");
                string message = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                string details = ResourceManager.FindString("STR_ErrorSavingCommentMsg");

                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(title, message, details,
                                                    MessageButtonPreset.OK, MessageIcon.Warning);
            }
            else
            {
                Solmera65kCommandResult result;

                // Send the command to enable safety mode
                result = UipTools.Device.Send65kCommand(
                                                100u,
                                                2u,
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
                    // A rejected command is treated like an unsupported one and gets the device
                    // hint, while every other status gets the connection hint. All cases put the
                    // status and detailed status into the details.
                    if (result.Status == Solmera65kCommandStatus.DeviceRejected ||
                        result.Status == Solmera65kCommandStatus.UnsupportedCommand)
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
            }

            return sentCommandWithSuccess;
        }

        private void SelectButtonExecute(int value)
        {
            // The button is selected first and the flags are updated after. An unknown value still
            // selects but leaves all flags unchanged.
            Buttons.Select(value);

            switch (value)
            {
                case (int)EnableSafetyModeButtonState.EnableSafetyNoPassword:
                    IsWithPassword = false;
                    keepSafetyModeDisabled = false;
                    break;
                case (int)EnableSafetyModeButtonState.EnableSafetyWithPassword:
                    IsWithPassword = true;
                    keepSafetyModeDisabled = false;
                    IsPasswordVisible = true;
                    break;
                case (int)EnableSafetyModeButtonState.DontEnableSafety:
                    IsWithPassword = false;
                    keepSafetyModeDisabled = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Ignores events after disposal and reacts only to DisplayValue changes.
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
            // TryParse rejects, so the text becomes "...".
            if (uint.TryParse(SisCounterParameter?.DisplayValue, out uint counter) &&
                uint.TryParse(SisTimestampParameter?.DisplayValue, out uint mcuTimestamp))
            {
                // Requires a McuTimestampConverterTool registered under "McuTimestampConverter" to
                // turn the raw timestamp into a DateTime.
                DateTime lastTime = ((McuTimestampConverterTool)UipTools.CustomTools["McuTimestampConverter"]).GetRealTime(mcuTimestamp);

                TimeSpan span = DateTime.Now - lastTime;

                string lastChanged;
                // A negative span means the converted time is later than the local clock, and it
                // is shown as unknown.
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
                    // Example: 90 seconds gives TotalMinutes 1.5 and Minutes 1, so the singular
                    // text is used. Ten and a half minutes gives 10 with the plural text.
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

                // Every branch ends with ")" to close the "   (" added here. Example: counter 3
                // changed today at an earlier hour gives "3   (" + the last-changed text + " " +
                // the today-at text + " " + the short time + ")".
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
