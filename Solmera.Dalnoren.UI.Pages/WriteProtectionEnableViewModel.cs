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
    public class WriteProtectionEnableViewModel : DevicePageBase
    {
        private string writeProtectStatus;
        private bool isPasswordVisible;
        private bool isPasswordEnabled;
        private bool wpEnabled;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteProtectionEnableViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UI tools</param>
        /// <param name="parentPage">The parent IPage</param>
        /// <param name="writeProtectStatus">Write Protect Status Parameter</param>
        public WriteProtectionEnableViewModel(UipUiTools uipTools, IPage parentPage, string writeProtectStatus)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_WriteProtection";

            this.writeProtectStatus = writeProtectStatus;
            // The status parameter is monitored here and read again after a successful enable
            // command.
            this.Parameters.AddParameter(this.writeProtectStatus, ParameterHandling.Monitored);

            // The same lock icon is used for both choices.
            string icon = ResourceManager.FindString("IMG_IconLock_128");
            // Entry 0 is without a password and entry 1 is with one. SelectButtonExecute and
            // RefreshValuesCallback rely on these values.
            var buttonEntries = new List<SelectableButtonEntry>()
            {
                 new SelectableButtonEntry("STR_WriteProtectNoPassword", 0, icon),
                 new SelectableButtonEntry("STR_WriteProtectWithPassword", 1, icon),
            };
            this.Buttons = new SelectableButtonsGroup(buttonEntries);

            this.SelectButton = new RelayCommand<int>((p) => { this.SelectButtonExecute(p); });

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
            get { return "WriteProtectionEnable"; }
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
        /// Gets or sets IsPasswordVisible property.
        /// </summary>
        public bool IsPasswordVisible
        {
            get { return this.isPasswordVisible; }
            set { this.Set("IsPasswordVisible", ref this.isPasswordVisible, value); }
        }

        /// <summary>
        /// Gets Password property.
        /// </summary>
        public IParameterViewModel Password { get; private set; }

        /// <summary>
        /// Gets or sets IsPasswordEnabled property.
        /// </summary>
        public bool IsPasswordEnabled
        {
            get
            {
                return this.isPasswordEnabled;
            }
            set
            {
                this.Set("IsPasswordEnabled", ref this.isPasswordEnabled, value);
            }
        }

        /// <summary>
        /// Translates the strings in this page and all controls in this view.
        /// This method is called by the page base after a change in the UI language.
        /// </summary>
        /// <remarks>
        /// Note that the parameters are updated separately by the parameters handler.
        /// </remarks>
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
            // The password is read only when password entry is enabled. Otherwise 0 is passed on.
            uint pwd = this.isPasswordEnabled ? (uint)this.Password.ValidatedDisplayValue : 0;
            this.wpEnabled = this.EnableWriteProtection(pwd);
            if (this.wpEnabled)
            {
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

            // The page navigates back only when the enable command succeeded.
            if (this.wpEnabled)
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
            // A password validation error counts only while password entry is enabled.
            if (this.isPasswordEnabled)
            {
                isErrorSet = this.Password.ErrorStatus.Validation.IsSet;
            }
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
            // Every refresh preselects the no-password entry.
            this.Buttons.Select(0);
            base.RefreshValuesCallback();
        }

        private void SelectButtonExecute(int value)
        {
            this.Buttons.Select(value);

            // Choosing with password shows and enables the field. Choosing without only disables
            // it, so once shown it stays visible.
            if (value == 1) //with password
            {
                this.IsPasswordVisible = true;
                this.IsPasswordEnabled = true;
            }
            else // without password
            {
                this.IsPasswordEnabled = false;
            }
        }

        private bool EnableWriteProtection(uint password)
        {
            bool success = false;
            // The mode follows the password. For example, 1111 sends mode 1 and 0 sends mode 2, so
            // a zero password is treated as no password even when entry was enabled.
            uint mode = 2;
            if (password > 0)
            {
                mode = 1;
            }

            this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString(@"STR_ChangingWriteProtection"));
            // Same command 60 as disabling, with mode 1 or 2 instead of 0.
            Solmera65kCommandResult result = this.UipTools.Device.Send65kCommand(60, password, mode); // Enable Write Protection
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
                // Unlike the disable page, an invalid message parameter is not reported as a wrong
                // password. It shares the device message with the write-protected failure.
                if (result.Status == Solmera65kCommandStatus.CommitFailureInvalidMessageParameter || result.Status == Solmera65kCommandStatus.CommitFailureWriteProtected)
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
