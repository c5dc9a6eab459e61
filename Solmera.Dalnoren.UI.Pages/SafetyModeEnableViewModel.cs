/*
 * Drives a page that switches a device into safety mode, either without a password or with a PIN
 * password. The user picks one of two buttons (0 without password, 1 with), and that choice sets
 * IsWithPassword. ApplyChangesSync applies pending parameter changes, stops if the SIS message
 * parameter reports an evaluate error, and otherwise sends command class 100, command 2 with the
 * password (0 when none) through Send65kCommand. On success it rereads four status parameters and
 * pauses, and ApplyChangesCallback then navigates back. The counter and timestamp parameters are
 * watched through PropertyChanged, so CounterAndTimestamp is rebuilt whenever either display value
 * changes.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Input;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Dialog;

    public class SafetyModeEnableViewModel : DevicePageBase
    {
        /// <summary>
        /// Backing field for IsWithPassword; ApplyChangesSync and CheckValidationError read it
        /// directly to decide whether the Password value is sent and validated.
        /// </summary>
        private bool isWithPassword;
        private bool isPasswordVisible;
        private string counterAndTimestamp;
        /// <summary>
        /// Result of the last EnableSafetyMode call. It is written on the apply path in
        /// ApplyChangesSync and read later by ApplyChangesCallback to decide whether to navigate
        /// back.
        /// </summary>
        private bool sisEnabled;
        private IParameterViewModel sisTimestampParameter;
        private IParameterViewModel sisCounterParameter;
        /// <summary>
        /// Keeps Dispose from running its work twice and stops OnCounterAndTimestampChanged from
        /// rebuilding the text after disposal.
        /// </summary>
        private bool disposed;

        internal SafetyModeEnableViewModel(UipUiTools uipTools, IPage parentPage)
          : base(uipTools, parentPage)
        {
            Label.Reference = "STR_EnableSafetyMode";
            var normalEnableModeIconBase64 = ResourceManager.FindString("IMG_IconSisShield48");

            // The values 0 and 1 are the two cases SelectButtonExecute handles in its switch; both
            // entries share the same icon.
            var entries = new List<SelectableButtonEntry>()
            {
                new SelectableButtonEntry("STR_EnableSafetyNoPassword", 0, normalEnableModeIconBase64),
                new SelectableButtonEntry("STR_EnableSafetyWithPassword", 1, normalEnableModeIconBase64)
            };
            this.Buttons = new SelectableButtonsGroup(entries);
            this.SelectButton = new RelayCommand<int>(
                (p) =>
                {
                    this.SelectButtonExecute(p);
                });

            // Password starts with the value 1111 and is checked by ValidatePasswordPinCode; its
            // validation error counts only while IsWithPassword is true.
            this.Password = new GenericParameterViewModel("Password", 1111u, ValidationRules.ValidatePasswordPinCode);
        }

        public override string Name
        {
            get { return "SafetyModeEnable"; }
        }

        public SelectableButtonsGroup Buttons { get; }

        public ICommand SelectButton { get; }

        public bool IsWithPassword
        {
            get => this.isWithPassword;
            set => this.Set(nameof(this.IsWithPassword), ref this.isWithPassword, value);
        }

        public bool IsPasswordVisible
        {
            get => this.isPasswordVisible;
            set => this.Set(nameof(this.IsPasswordVisible), ref this.isPasswordVisible, value);
        }

        public IParameterViewModel Password { get; }

        public IParameterViewModel OperationalModeParameter { get; internal set; }

        public IParameterViewModel WriteProtectStatusParameter { get; internal set; }

        public IParameterViewModel SisMessageParameter { get; internal set; }

        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old parameter to the new one,
        /// so replacing or clearing it (Dispose assigns null) leaves no handler on the old
        /// instance.
        /// </summary>
        public IParameterViewModel SisTimestampParameter
        {
            get => this.sisTimestampParameter;
            internal set
            {
                if (this.sisTimestampParameter != null)
                {
                    this.sisTimestampParameter.PropertyChanged -= this.OnCounterAndTimestampChanged;
                }

                this.sisTimestampParameter = value;
                if (this.sisTimestampParameter != null)
                {
                    this.sisTimestampParameter.PropertyChanged += this.OnCounterAndTimestampChanged;
                }
            }
        }

        /// <summary>
        /// Handles subscriptions the same way as SisTimestampParameter; both parameters feed
        /// OnCounterAndTimestampChanged.
        /// </summary>
        public IParameterViewModel SisCounterParameter
        {
            get => this.sisCounterParameter;
            internal set
            {
                if (this.sisCounterParameter != null)
                {
                    this.sisCounterParameter.PropertyChanged -= this.OnCounterAndTimestampChanged;
                }

                this.sisCounterParameter = value;
                if (this.sisCounterParameter != null)
                {
                    this.sisCounterParameter.PropertyChanged += this.OnCounterAndTimestampChanged;
                }
            }
        }

        /// <summary>
        /// Text built by UpdateCounterAndTimestamp: the counter, three spaces, "(", the
        /// STR_LastChanged text and a time phrase closed by ")", or "..." when either value is
        /// missing or not a uint.
        /// </summary>
        public string CounterAndTimestamp
        {
            get => this.counterAndTimestamp;
            set => this.Set(nameof(this.CounterAndTimestamp), ref this.counterAndTimestamp, value);
        }

        /// <summary>
        /// Also rebuilds CounterAndTimestamp, because that text is assembled from localized strings
        /// and would otherwise keep the previous language.
        /// </summary>
        public override void Translate()
        {
            this.Buttons.Translate();
            this.UpdateCounterAndTimestamp();
            this.Password.Translate();

            base.Translate();
        }

        /// <summary>
        /// Clearing both SIS parameters through their setters removes the change handlers; this
        /// happens only when disposing managed state.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.SisTimestampParameter = null;
                this.SisCounterParameter = null;
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Requires SisTimestampParameter and SisCounterParameter to be set, as the builder's
        /// SisStatus does, because both are dereferenced without a null check.
        /// </summary>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Make sure last timestamp and counter values are refreshed
            this.SisTimestampParameter.DeviceParameter.Value.Invalidate();
            this.SisCounterParameter.DeviceParameter.Value.Invalidate();

            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Runs the enable operation synchronously. It ends by unlocking communication and invoking
        /// operationCallback itself, whether enabling succeeded or not.
        /// </summary>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Example: with the password option chosen and 4321 entered, 4321 is sent; with the
            // no-password option, 0 is sent whatever the Password field holds.
            uint password = this.isWithPassword ? (uint)this.Password.ValidatedDisplayValue : 0u;
            this.sisEnabled = this.EnableSafetyMode(password);
            if (this.sisEnabled)
            {
                // Make delay to allow device restart smoothly
                this.UipTools.Dialog.Progress.Hide(true, 2000);
                // The progress hide is requested with a 2000 ms delay and the thread then sleeps
                // the same 2000 ms, so the callback runs only after that wait.
                Thread.Sleep(2000);
            }

            this.UnlockCommunication();

            if (operationCallback != null)
            {
                operationCallback();
            }
        }

        /// <summary>
        /// Shows the progress dialog before the base command starts the apply operation.
        /// EnableSafetyMode hides it on failure, and ApplyChangesSync hides it with a delay on
        /// success.
        /// </summary>
        protected override void ApplyChangesCommandExecute(string str)
        {
            this.UipTools.Dialog.Progress.Show();
            base.ApplyChangesCommandExecute(str);
        }

        /// <summary>
        /// Only a successful enable leaves the page; after a failure the page stays open behind the
        /// error dialog.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            base.ApplyChangesCallback();
            if (this.sisEnabled)
            {
                this.UipTools.Navigation.ExecuteNavigateBack();
            }
        }

        /// <summary>
        /// A password validation error blocks the apply only when the password option is selected;
        /// otherwise the base check decides.
        /// </summary>
        protected override bool CheckValidationError()
        {
            bool validationError = false;
            if (this.isWithPassword)
            {
                validationError = this.Password.ErrorStatus.Validation.IsSet;
            }

            return validationError ? validationError : base.CheckValidationError();
        }

        /// <summary>
        /// Returns true unconditionally, so the page treats its values as changed whether or not
        /// anything was edited.
        /// </summary>
        protected override bool CheckValuesUpdated()
        {
            return true;
        }

        /// <summary>
        /// Every refresh resets the choice to the no-password button, which clears IsWithPassword.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.SelectButtonExecute(0);

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Returns true only when the command reports Success. The steps run in order: apply
        /// pending parameter changes, stop if the SIS message parameter has an evaluate error, send
        /// command class 100 / command 2 with the password, and on success wait one second and
        /// reread the status parameters.
        /// </summary>
        private bool EnableSafetyMode(uint password)
        {
            var isSisOperational = false;

            this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ChangingSafetyMode"));
            this.Parameters.ApplyChanges(false);
            // An evaluate error here aborts before any command is sent; the user sees a
            // connection-check message and the method returns false.
            if (this.SisMessageParameter.CheckStatusError(ParameterErrorStatus.EvaluateError))
            {
                var failedMessage = ResourceManager.FindString("STR_ChangeSafetyModeFailedMsg");
                var checkMessage = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                var errorSavingMessage = ResourceManager.FindString("STR_ErrorSavingCommentMsg");

                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal(failedMessage, checkMessage, errorSavingMessage, MessageButtonPreset.Ok, MessageIcon.Error);
                return isSisOperational;
            }

            var result = this.UipTools.Device.Send65kCommand(100, 2, password, QueuePriority.High);
            if (result.Status == Solmera65kCommandStatus.Success)
            {
                // Waits one second after the command before reading back the operational mode,
                // write-protect, counter and timestamp values, then clears the progress text.
                Thread.Sleep(1000);
                var sisParameters = new List<string>()
                {
                    this.OperationalModeParameter.DeviceParameter.Info.Name,
                    this.WriteProtectStatusParameter.DeviceParameter.Info.Name,
                    this.SisCounterParameter.DeviceParameter.Info.Name,
                    this.SisTimestampParameter.DeviceParameter.Info.Name
                };

                this.UipTools.Device.ReadParameters(sisParameters, QueuePriority.High);
                this.UipTools.Dialog.Progress.UpdateText(string.Empty);
                isSisOperational = true;
            }
            else
            {
                var mainMessage = ResourceManager.FindString("STR_ChangeSafetyModeFailedMsg");
                string errorMessage;
                string additionalMessage;
                // DeviceError and CheckSumMismatch direct the user to check the device, and any
                // other failure status to check the connection; both branches format the same
                // detail text from Status and DetailedStatus.
                if (result.Status == Solmera65kCommandStatus.DeviceError || result.Status == Solmera65kCommandStatus.CheckSumMismatch)
                {
                    errorMessage = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    additionalMessage = string.Format(ResourceManager.FindString("STR_ErrorSavingSafetyModeMsg"), result.Status, result.DetailedStatus);
                }
                else
                {
                    errorMessage = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    additionalMessage = string.Format(ResourceManager.FindString("STR_ErrorSavingSafetyModeMsg"), result.Status, result.DetailedStatus);
                }

                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal(mainMessage, errorMessage, additionalMessage, MessageButtonPreset.Ok, MessageIcon.Error);
                return isSisOperational;
            }

            return isSisOperational;
        }

        /// <summary>
        /// Selecting 1 sets IsWithPassword and shows the password field. Selecting 0 clears
        /// IsWithPassword but leaves IsPasswordVisible unchanged. Any other value changes only the
        /// button selection.
        /// </summary>
        private void SelectButtonExecute(int value)
        {
            this.Buttons.Select(value);

            switch (value)
            {
                // No Password
                case 0:
                    this.IsWithPassword = false;
                    break;

                // With Password
                case 1:
                    this.IsWithPassword = true;
                    this.IsPasswordVisible = true;
                    break;

                default:
                    break;
            }
        }

        private void OnCounterAndTimestampChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayValue notifications rebuild the text; the handler ignores other property
            // changes from the two parameters.
            if (!this.disposed && e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                this.UpdateCounterAndTimestamp();
            }
        }

        /// <summary>
        /// Counter and timestamp must both parse as uint. The McuTimestampConverter tool turns the
        /// timestamp into a DateTime, and its age picks the phrase: negative gives Unknown, under
        /// 60 s gives a few seconds, under 15 minutes gives the minute count, the same calendar day
        /// gives the time, and anything older gives the short date.
        /// </summary>
        private void UpdateCounterAndTimestamp()
        {
            string counterAndTs;

            if (uint.TryParse(this.SisCounterParameter?.DisplayValue, out uint counter) &&
                uint.TryParse(this.SisTimestampParameter?.DisplayValue, out uint timestamp))
            {
                // The cast requires the McuTimestampConverter entry in CustomTools to be a
                // McuTimestampConverterTool, otherwise it throws.
                var tool = (McuTimestampConverterTool)this.UipTools.CustomTools["McuTimestampConverter"];
                var date = tool.GetRealTime(timestamp);
                var ago = DateTime.Now - date;

                string time;
                // A negative age means the converted time lies after DateTime.Now. Every branch
                // appends ")" to close the parenthesis opened before STR_LastChanged.
                if (ago.TotalSeconds < 0)
                {
                    time = ResourceManager.FindString("STR_Unknown") + ")";
                }
                else if (ago.TotalSeconds < 60)
                {
                    time = ResourceManager.FindString("STR_aFewSecondsAgo") + ")";
                }
                else if (ago.TotalMinutes < 15)
                {
                    // ago.Minutes is the whole-minute component, at most 14 here. For example, 90
                    // s gives 1 and the singular word, and 14 min 50 s gives 14 and the plural.
                    if (ago.Minutes == 1)
                    {
                        time = ago.Minutes.ToString() + " " + ResourceManager.FindString("STR_MinuteAgo") + ")";
                    }
                    else
                    {
                        time = ago.Minutes.ToString() + " " + ResourceManager.FindString("STR_MinutesAgo") + ")";
                    }
                }
                else if (DateTime.Today == date.Date)
                {
                    // Reached from 15 minutes upward when the converted date falls on today; for
                    // example, a change two hours earlier today shows the short time.
                    time = ResourceManager.FindString("STR_TodayAt") + " " + date.ToShortTimeString() + ")";
                }
                else
                {
                    time = date.ToShortDateString() + ")";
                }

                // Set value only if all values are available
                counterAndTs = counter.ToString() + "   (" + ResourceManager.FindString("STR_LastChanged") + " " + time;
            }
            else
            {
                counterAndTs = "...";
            }

            this.CounterAndTimestamp = counterAndTs;
        }
    }
}
