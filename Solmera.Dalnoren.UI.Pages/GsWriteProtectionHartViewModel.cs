/*
 * Wizard page that lets the user disable or keep the device's write protection over HART. Two
 * buttons choose between the two; when protection has no password, picking one moves the wizard on
 * at once, otherwise a PIN is taken from Password. On apply, unless keep was chosen,
 * DisableWriteProtection sends a device command with the PIN or 0 and rereads the status parameter
 * named by WriteProtectStatus. Failures are reported in a modal message, and hasStatusErrorWrite
 * records the outcome. The page applies only while the device is write-protected and the option
 * named by SafetyModeOption reads false.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using Solmera.Dalnoren.Framework;
    using System;
    using System.Threading;
    using System.Windows.Input;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Dialog;

    public class GsWriteProtectionHartViewModel : WizardPageBase
    {
        /// <summary>
        /// Copied from the device options at construction and on each refresh. It decides whether a
        /// PIN is sent and whether Password errors count.
        /// </summary>
        private bool isProtectedWithPassword; 
        private bool isProtectedWithoutPassword;
        /// <summary>
        /// Set by ApplyChangesSync when the disable command fails; exposed through
        /// HasStatusErrorWrite.
        /// </summary>
        private bool hasStatusErrorWrite;
        /// <summary>
        /// Set by the button and Keep handlers. When true, apply skips the device command, and
        /// CheckValuesUpdated treats a password-protected device as unchanged.
        /// </summary>
        private bool keepWriteProtected;

        #region Constructors
        internal GsWriteProtectionHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
          : base(uipTools, parentPage, isOptional)
        {
            Label.Reference = "STR_WriteProtection";

            var parameters = new System.Collections.Generic.List<SelectableButtonEntry>
            {
                new SelectableButtonEntry("STR_WriteProtectionYesDisable", 0),
                new SelectableButtonEntry("STR_WriteProtectionNoKeep", 1)
            };

            parameters[0].Size = new System.Windows.Size(32, 32);
            parameters[1].Size = new System.Windows.Size(32, 32);

            // Button values 0 and 1 are compared with DialogResult.Keep in SelectButtonExecute;
            // CheckValuesUpdated looks at Items[0] directly.
            Buttons = new SelectableButtonsGroup(parameters);

            SelectButton = new RelayCommand<int>((int p) => SelectButtonExecute(p));

            KeepCommand = new RelayCommand<string>(KeepCommandExecute);

            keepWriteProtected = false;
            isProtectedWithPassword = UipTools.Device.Options.IsWriteProtectedWithPassword;
            isProtectedWithoutPassword = !UipTools.Device.Options.IsWriteProtectedWithPassword;

            // Starts at 1111u with a PIN validation rule. Its validity matters only on a
            // password-protected device, as CheckValidationError shows.
            Password = new GenericParameterViewModel("Password", 1111u, ValidationRules.ValidatePasswordPinCode);
        }
        #endregion


        #region Properties
        public override string Name => "WriteProtection";

        /// <summary>
        /// Name of the device parameter that is reread after a successful change; set by the
        /// builder's DeviceStatus.
        /// </summary>
        public string WriteProtectStatus { get; internal set; }

        /// <summary>
        /// Name of a device bool option; when it reads true, CheckValidity rules the page out. Set
        /// by the builder's SisOptions.
        /// </summary>
        public string SafetyModeOption { get; internal set; }

        public override bool HasStatusErrorWrite => hasStatusErrorWrite;

        public SelectableButtonsGroup Buttons { get; }

        public ICommand SelectButton { get; }

        public ICommand KeepCommand { get; }

        public bool IsProtectedWithPassword
        {
            get { return isProtectedWithPassword; }
            set { Set(nameof(IsProtectedWithPassword), ref isProtectedWithPassword, value); }
        }

        public bool IsProtectedWithoutPassword
        {
            get { return isProtectedWithoutPassword; }
            set { Set(nameof(IsProtectedWithoutPassword), ref isProtectedWithoutPassword, value); }
        }

        public IParameterViewModel Password { get; }
        #endregion

        #region Public Methods
        public override void Translate()
        {
            Buttons.Translate();
            Password.Translate();
            base.Translate();
        }

        public override bool CanMoveToNextPage()
        {
            // Forward navigation needs HasValuesUpdated as well as the base checks.
            return this.HasValuesUpdated && base.CanMoveToNextPage();
        }

        public override bool CanMoveToPreviousPage()
        {
            // Going back from this page is never allowed.
            return false;
        }
        #endregion

        #region Protected Methods
        protected override bool CheckValidity()
        {
            // The page applies only to a write-protected device whose SafetyModeOption option is
            // false.
            return this.UipTools.Device.Options.IsWriteProtected && !this.UipTools.Device.Options.GetBoolOption(SafetyModeOption);
        }

        protected override void ApplyChangesSync(Action operationCallback)
        {
            bool changesApplied = false;

            // Without password protection the PIN sent is 0, whatever the field holds.
            uint pin = isProtectedWithPassword
                ? (uint)Password.ValidatedDisplayValue
                : 0u;

            // When keep was chosen, no command is sent; changesApplied stays false and
            // hasStatusErrorWrite keeps its previous value.
            if (!keepWriteProtected)
            {
                changesApplied = DisableWriteProtection(pin);
                hasStatusErrorWrite = !changesApplied;
            }

            // After a successful change, the progress dialog is hidden with a 2000 argument and
            // the thread sleeps 2000 ms before the base apply runs.
            if (changesApplied)
            {
                UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000);
            }

            base.ApplyChangesSync(operationCallback);
        }

        protected override bool CheckValidationError()
        {
            // Password errors count only on a password-protected device. A password error returns
            // true at once; otherwise the base check decides.
            bool errorOccured = IsProtectedWithoutPassword
                ? false
                : Password.ErrorStatus.Validation.IsSet;

            return errorOccured
                ? errorOccured
                : base.CheckValidationError();
        }

        protected override bool CheckValuesUpdated()
        {
            bool valuesUpdated = false;

            // Password device: updated unless keep was chosen. No password: updated only when the
            // first button is selected. In every other case the base check decides.
            if (isProtectedWithPassword)
            {
                if (!keepWriteProtected)
                {
                    valuesUpdated = true;
                }
            }
            else
            {
                if (Buttons.Items[0].IsSelected)
                {
                    valuesUpdated = true;
                }
            }

            return valuesUpdated
                ? valuesUpdated
                : base.CheckValuesUpdated();
        }

        protected override void RefreshValuesCallback()
        {
            // Rereads the option so the two flags stay the inverse of each other after the device
            // is refreshed.
            IsProtectedWithPassword = UipTools.Device.Options.IsWriteProtectedWithPassword;
            IsProtectedWithoutPassword = !UipTools.Device.Options.IsWriteProtectedWithPassword;
            base.RefreshValuesCallback();
        }
        #endregion

        #region Private Methods
        private void SelectButtonExecute(int value)
        {
            Buttons.Select(value);

            // Any value other than DialogResult.Keep clears the keep flag.
            if (value == (int)DialogResult.Keep)
            {
                keepWriteProtected = true;
            }
            else
            {
                keepWriteProtected = false;
            }

            // With no password there is nothing to enter, so a selection advances the parent
            // wizard directly. If ParentPage is not an IWizardPage, the page stays where it is.
            if (IsProtectedWithoutPassword)
            {
                var parentPage = ParentPage as IWizardPage;

                parentPage?.MoveToNextPage();
            }
        }

        /// <summary>
        /// Sets keep and advances whatever the password mode, unlike the button handler.
        /// </summary>
        private void KeepCommandExecute(string str)
        {
            keepWriteProtected = true;

            var parentPage = ParentPage as IWizardPage;

            parentPage?.MoveToNextPage();
        }

        private bool DisableWriteProtection(uint password)
        {
            bool writeProtectionDisabled = false;

            UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ChangingWriteProtection"));

            // Sends command 60 with the PIN as its argument; the returned status picks the branch
            // below.
            var result = UipTools.Device.Send65kCommand(60, password);

            if (result.Status == Solmera65kCommandStatus.Success)
            {
                // On success, waits one second, rereads the status parameter and clears the
                // progress text before returning true.
                Thread.Sleep(1000);
                UipTools.Device.ReadParameters(new System.Collections.Generic.List<string> { WriteProtectStatus });
                UipTools.Dialog.Progress.UpdateText(string.Empty);
                writeProtectionDisabled = true;
            }
            else
            {
                var title = ResourceManager.FindString("STR_ChangeWriteProtectionFailedMsg");
                string recommendation;
                string reason;

                // Rejected gets the incorrect-password messages. NoAccessRight and any other
                // status get device or connection advice, with the status and detailed status
                // formatted into the reason.
                if (result.Status == Solmera65kCommandStatus.Rejected)
                {
                    recommendation = ResourceManager.FindString("STR_CheckPasswordAndTryAgainMsg");
                    reason = ResourceManager.FindString("STR_EnteredPasswordIncorrectMsg");
                }
                else if (result.Status == Solmera65kCommandStatus.NoAccessRight)
                {
                    recommendation = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    reason = string.Format(ResourceManager.FindString("STR_ErrorSavingWriteProtectionMsg"), result.Status, result.DetailedStatus);
                }
                else
                {
                    recommendation = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    reason = string.Format(ResourceManager.FindString("STR_ErrorSavingWriteProtectionMsg"), result.Status, result.DetailedStatus);
                }

                // Hides progress, then shows the warning modally; the method then returns false.
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(title, recommendation, reason, MessageButtonPreset.OkButton, MessageIcon.Warning);
            }

            return writeProtectionDisabled;
        }
        #endregion
    }
}
