using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// ViewModel for Write Protect
    /// </summary>
    public class WriteProtectionDisableViewModel : DevicePageBase
    {
        private string writeProtectStatus;
        private bool isProtectedWithPassword;
        private bool isProtectedWithoutPassword;
        private bool wpDisabled;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteProtectionDisableViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UI tools</param>
        /// <param name="parentPage">The parent <see cref="IPage"/></param>
        /// <param name="writeProtectStatus">Write Protect Status Parameter</param>
        public WriteProtectionDisableViewModel(UipUiTools uipTools, IPage parentPage, string writeProtectStatus)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_WriteProtection";

            this.writeProtectStatus = writeProtectStatus;
            // The status parameter is monitored here and read again after a successful disable
            // command.
            this.Parameters.AddParameter(this.writeProtectStatus, ParameterHandling.Monitored);

            var buttonEntries = new List<SelectableButtonEntry>()
            {
                 new SelectableButtonEntry("STR_WriteProtectionYesDisable", 0),
                 new SelectableButtonEntry("STR_WriteProtectionNoKeep", 1)
            };
            // Entry 0 applies the disable and entry 1 leaves the page. SelectButtonExecute relies
            // on these values.
            buttonEntries[0].Size = new System.Windows.Size(32, 32);
            buttonEntries[1].Size = new System.Windows.Size(32, 32);
            this.Buttons = new SelectableButtonsGroup(buttonEntries);

            this.SelectButton = new RelayCommand<int>((p) => { this.SelectButtonExecute(p); });

            // The two flags are always opposites, taken from the device options.
            // RefreshValuesCallback sets them the same way.
            this.isProtectedWithPassword = this.UipTools.Device.Options.IsWriteProtectedWithPassword;
            this.isProtectedWithoutPassword = !this.UipTools.Device.Options.IsWriteProtectedWithPassword;

            // The password entry starts at 1111 and is validated by the PIN code rule.
            this.Password = new GenericParameterViewModel(
                "Password",
                (uint)1111,
                (parameterVM, s) => ValidationRules.ValidatePasswordPinCode(parameterVM, s));
        }

        #endregion Constructors

        /// <summary>
        /// Gets the page name.
        /// </summary>
        public override string Name
        {
            get { return "WriteProtectionDisable"; }
        }

        /// <summary>
        /// Gets Buttons property.
        /// </summary>
        public SelectableButtonsGroup Buttons { get; private set; }

        /// <summary>
        /// Gets SelectButton property.
        /// </summary>
        public ICommand SelectButton { get; private set; }

        /// <summary>
        /// Gets or sets IsProtectedWithPassword property.
        /// </summary>
        public bool IsProtectedWithPassword
        {
            get { return this.isProtectedWithPassword; }
            set { this.Set("IsProtectedWithPassword", ref this.isProtectedWithPassword, value); }
        }

        /// <summary>
        /// Gets or sets IsProtectedWithoutPassword property.
        /// </summary>
        public bool IsProtectedWithoutPassword
        {
            get { return this.isProtectedWithoutPassword; }
            set { this.Set("IsProtectedWithoutPassword", ref this.isProtectedWithoutPassword, value); }
        }

        /// <summary>
        /// Gets Password property.
        /// </summary>
        public IParameterViewModel Password { get; private set; }

        /// <summary>
        /// Translates the strings in this page and all controls in this view.
        /// This method is called by the page base after a change in the UI language.
        /// </summary>
        public override void Translate()
        {
            this.Buttons.Translate();
            this.Password.Translate();
            base.Translate();
        }

        /// <summary>
        /// Apply Changes synchronous
        /// </summary>
        /// <param name="operationCallback">Operation callback</param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // The entered password is sent only when the device reports password protection.
            // Otherwise 0 is sent.
            uint pwd = this.isProtectedWithPassword ? (uint)this.Password.ValidatedDisplayValue : 0;
            this.wpDisabled = this.DisableWriteProtection(pwd);
            if (this.wpDisabled)
            {
                // Runs only on success. On failure, DisableWriteProtection has already hidden the
                // progress and shown a message.
                this.UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000); // This makes progress popup show lat enough to animate as we close the page
            }

            base.ApplyChangesSync(operationCallback);
        }

        /// <summary>
        /// Apply Changes Command Execute
        /// </summary>
        /// <param name="str">command parameter</param>
        protected override void ApplyChangesCommandExecute(string str)
        {
            this.UipTools.Dialog.Progress.Show(); // do not call WaitOn, we want calling thread to maintain control here
            base.ApplyChangesCommandExecute(str);
        }

        /// <summary>
        /// Apply changes callback method
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            base.ApplyChangesCallback();

            // The page navigates back only after a successful disable. On failure it stays open
            // behind the warning.
            if (this.wpDisabled)
            {
                this.UipTools.Navigation.ExecuteNavigateBack();
            }
        }

        /// <summary>
        /// Check Validation Error method
        /// </summary>
        /// <returns>Returns true if validation error, false otherwise.</returns>
        protected override bool CheckValidationError()
        {
            bool isErrorSet = false;
            if (this.IsProtectedWithPassword)
            {
                isErrorSet = this.Password.ErrorStatus.Validation.IsSet;
            }
            // A password validation error blocks applying only when password protection is active.
            // Otherwise the base check decides.
            return isErrorSet ? isErrorSet : base.CheckValidationError();
        }

        /// <summary>
        /// Check Values Updated
        /// </summary>
        /// <returns>Returns TRUE if values are updated.</returns>
        protected override bool CheckValuesUpdated()
        {
            // Always reports updated values, so applying is not gated on any edited field.
            return true;
        }

        /// <summary>
        /// Refresh Values Callback.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Both flags are rederived from the device options on every refresh, through the
            // setters so bindings are notified.
            this.IsProtectedWithPassword = this.UipTools.Device.Options.IsWriteProtectedWithPassword;
            this.IsProtectedWithoutPassword = !this.UipTools.Device.Options.IsWriteProtectedWithPassword;
            base.RefreshValuesCallback();
        }

        private void SelectButtonExecute(int value)
        {
            this.Buttons.Select(value);

            // Only 0 applies the change. Any other value navigates back without sending a command.
            if (value == 0) //yes, disable
            {
                this.ApplyChangesCommandExecute(null);
            }
            else  //no, don't disable
            {
                this.UipTools.Navigation.ExecuteNavigateBack();
            }
        }

        private bool DisableWriteProtection(uint password)
        {
            bool success = false;
            this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString(@"STR_ChangingWriteProtection"));
            // Command 60 is shared with the enable page. Disabling passes mode 0.
            Solmera65kCommandResult result = this.UipTools.Device.Send65kCommand(60, password, 0); // Disable Write Protection
            if (result.Status == Solmera65kCommandStatus.Success)
            {
                // After a one-second pause the status parameter is re-read so the cache reflects
                // the new protection state.
                Thread.Sleep(1000);
                this.UipTools.Device.ReadParameters(new List<string>() { this.writeProtectStatus });
                this.UipTools.Dialog.Progress.UpdateText(string.Empty);
                success = true;
            }
            else
            {
                string s1 = ResourceManager.FindString(@"STR_ChangeWriteProtectionFailedMsg");
                string s2, s3;
                // An invalid message parameter is reported as a wrong password. A write-protected
                // failure points to the device, and any other status to the connection. The last
                // two include Status and DetailedStatus in the text.
                if (result.Status == Solmera65kCommandStatus.CommitFailureInvalidMessageParameter)
                {
                    s2 = ResourceManager.FindString(@"STR_CheckPasswordAndTryAgainMsg");
                    s3 = ResourceManager.FindString(@"STR_EnteredPasswordIncorrectMsg");
                }
                else if (result.Status == Solmera65kCommandStatus.CommitFailureWriteProtected)
                {
                    s2 = ResourceManager.FindString(@"STR_CheckDeviceAndTryAgainMsg");
                    s3 = string.Format(ResourceManager.FindString(@"STR_ErrorSavingWriteProtectionMsg"), result.Status, result.DetailedStatus);
                }
                else
                {
                    s2 = ResourceManager.FindString(@"STR_CheckConnectionAndTryAgainMsg");
                    s3 = string.Format(ResourceManager.FindString(@"STR_ErrorSavingWriteProtectionMsg"), result.Status, result.DetailedStatus);
                }
                // The progress dialog is hidden before the modal warning so it does not remain
                // over it.
                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal(s1, s2, s3, MessageButtonPreset.Close, MessageIcon.Warning);
            }
            return success;
        }
    }
}
