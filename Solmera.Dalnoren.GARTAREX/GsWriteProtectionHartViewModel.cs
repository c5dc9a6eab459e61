namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Dialog;
    using Solmera.Dalnoren.Framework;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Wizard page that lifts HART write protection through a 65k command, with or without a
    /// password. It is only shown when the device is write protected and safety mode is off.
    /// </summary>
    public class GsWriteProtectionHartViewModel : WizardPageBase
    {
        #region Fields
        /// <summary>
        /// The whether device is protected with password.
        /// </summary>
        private bool isProtectedWithPassword;

        /// <summary>
        /// The whether device is protected without password.
        /// </summary>
        private bool isProtectedWithoutPassword;

        /// <summary>
        /// Flag to check write status.
        /// </summary>
        private bool hasStatusErrorWrite;

        /// <summary>
        /// Flag to keep Write protection.
        /// </summary>
        private bool keepWriteProtected;
        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="GsWriteProtectionHartViewModel"/> class.
        /// </summary>
        /// <param name="uipTools"> The interface page tools. </param>
        /// <param name="parentPage"> The parent page. </param>
        /// <param name="isOptional"> Value indicating whether the page is optional. </param>
        public GsWriteProtectionHartViewModel(
            UipUiTools uipTools,
            IPage parentPage,
            bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            this.Label.Reference = "STR_WriteProtection";

            // Parameter for write protection status.
            this.Parameters.AddParameter("Status-WriteProtectStatus", ParameterHandling.ReadOnly);

            var entries = new List<SelectableButtonEntry>
                              {
                                  new SelectableButtonEntry(
                                      "STR_WriteProtectionYesDisable", 0),
                                  new SelectableButtonEntry(
                                      "STR_WriteProtectionNoKeep", 1)
                              };
            entries[0].Size = new Size(32, 32);
            entries[1].Size = new Size(32, 32);

            this.Buttons = new SelectableButtonsGroup(entries);
            this.SelectButton = new RelayCommand<int>(p => this.SelectButtonExecute(p));
            this.KeepCommand = new RelayCommand<string>(this.KeepCommandExecute);

            this.keepWriteProtected = false;
            this.isProtectedWithPassword = this.UipTools.Device.Options.IsWriteProtectedWithPassword;
            // The two flags start as complements of the device option. RefreshValuesCallback keeps
            // them that way after each refresh.
            this.isProtectedWithoutPassword = !this.UipTools.Device.Options.IsWriteProtectedWithPassword;

            // Only read in ApplyChangesSync when the device is password protected. Otherwise 0 is
            // sent as the password.
            this.Password = new GenericParameterViewModel(
                "Password",
                1111u,
                ValidationRules.ValidatePasswordPinCode);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "WriteProtection";
            }
        }

        /// <summary>
        /// Gets a value indicating whether has status error write.
        /// </summary>
        public override bool HasStatusErrorWrite
        {
            get
            {
                return this.hasStatusErrorWrite;
            }
        }

        /// <summary>
        /// Gets the Buttons.
        /// </summary>
        /// <value>
        /// The buttons.
        /// </value>
        public SelectableButtonsGroup Buttons { get; private set; }

        /// <summary>
        /// Gets the SelectButton.
        /// </summary>
        /// <value>
        /// The select button.
        /// </value>
        public ICommand SelectButton { get; private set; }

        /// <summary>
        /// Gets the KeepCommand.
        /// </summary>
        /// <value>
        /// The keep command.
        /// </value>
        public ICommand KeepCommand { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this device is protected with password.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is protected with password; otherwise, <c>false</c>.
        /// </value>
        public bool IsProtectedWithPassword
        {
            get
            {
                return this.isProtectedWithPassword;
            }

            set
            {
                this.Set("IsProtectedWithPassword", ref this.isProtectedWithPassword, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this device is protected without password.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is protected without password; otherwise, <c>false</c>.
        /// </value>
        public bool IsProtectedWithoutPassword
        {
            get
            {
                return this.isProtectedWithoutPassword;
            }

            set
            {
                this.Set("IsProtectedWithoutPassword", ref this.isProtectedWithoutPassword, value);
            }
        }

        /// <summary>
        /// Gets the Password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public IParameterViewModel Password { get; private set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// This method is set on leaving page to translate the page.
        /// </summary>
        public override void Translate()
        {
            this.Buttons.Translate();
            ((ILocalizable)this.Password).Translate();
            base.Translate();
        }

        /// <summary>
        /// Checks whether the wizard can move to the next page.
        /// </summary>
        /// <returns>
        /// The true or false.
        /// </returns>
        public override bool CanMoveToNextPage()
        {
            return base.HasValuesUpdated && base.CanMoveToNextPage();
        }

        /// <summary>
        /// Checks whether the wizard can move to the previous page.
        /// </summary>
        /// <returns>
        /// The true or false value.
        /// </returns>
        public override bool CanMoveToPreviousPage()
        {
            return false;
        }
        #endregion

        #region Non-Public Methods

        /// <summary>
        /// Check whether the wirte protection operational status and device options validity.
        /// Valid when the device is write protected and safety mode is not enabled.
        /// </summary>
        /// <returns> The value whether wirte protection can be operated. </returns>
        protected override bool CheckValidity()
        {
            return this.UipTools.Device.Options.IsWriteProtected &&
                   !((R5408DeviceOptions)this.UipTools.Device.Options).IsSafetyModeEnabled;
        }

        /// <summary>
        /// Applies the changes for Write Protection
        /// </summary>
        /// <param name="operationCallback">The operation callback. </param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            var isWriteProtectionDisabled = false;

            // Devices without a password get 0, so the password field's value is ignored for them.
            var password = this.isProtectedWithPassword ? (uint)this.Password.ValidatedDisplayValue : 0u;

            if (!this.keepWriteProtected)
            {
                isWriteProtectionDisabled = this.DisableWriteProtection(password);
                // Only set when an unlock was attempted. Keeping protection leaves the flag at its
                // previous value.
                this.hasStatusErrorWrite = !isWriteProtectionDisabled;
            }

            if (isWriteProtectionDisabled)
            {
                // prevent write protection green box covering the page transition
                this.UipTools.Dialog.Progress.Hide(true, 2000);
                // Blocks for the same 2000 ms as the hide delay, so the base apply and the
                // transition start only after the progress box has gone.
                Thread.Sleep(2000);
            }

            base.ApplyChangesSync(operationCallback);
        }

        /// <summary>
        /// Checks  whether validation error was done for Write Protection.
        /// </summary>
        /// <returns>True if validation error was done for Write Protection</returns>
        protected override bool CheckValidationError()
        {
            // Password validation errors only block the page when the device uses a password.
            var flag = this.IsProtectedWithoutPassword
                           ? false
                           : this.Password.ErrorStatus.Validation.IsSet;

            return !flag ? base.CheckValidationError() : flag;
        }

        /// <summary>
        /// Checks  whether values were updated for Write Protection.
        /// </summary>
        /// <returns> True if values were updated for Write Protection. </returns>
        protected override bool CheckValuesUpdated()
        {
            bool flag = false;

            // keepWriteProtected starts false, so on password devices Next is enabled until Keep
            // is used. Without a password, only selecting "disable" counts as an update.
            if (isProtectedWithPassword)
            {
                if (!keepWriteProtected)
                {
                    flag = true;
                }
            }
            else if (this.Buttons.Items[0].IsSelected)
            {
                flag = true;
            }

            return !flag ? base.CheckValuesUpdated() : flag;
        }

        protected override void RefreshValuesCallback()
        {
            // Re-read after each refresh so the page switches between password and no-password
            // layouts. The setters raise change notifications.
            this.IsProtectedWithPassword = this.UipTools.Device.Options.IsWriteProtectedWithPassword;
            this.IsProtectedWithoutPassword = !this.UipTools.Device.Options.IsWriteProtectedWithPassword;
            base.RefreshValuesCallback();
        }
        /// <summary>
        /// Select button method to sellect the desired action
        /// </summary>
        /// <param name="value"> The device value. </param>
        private void SelectButtonExecute(int value)
        {
            this.Buttons.Select(value);

            this.keepWriteProtected = value == 1;

            // On password devices a selection does not navigate. The user enters the password and
            // presses Next, or uses KeepCommand.
            if (this.IsProtectedWithoutPassword)
            {
                var page = this.ParentPage as IWizardPage;
                if (page != null)
                {
                    page.MoveToNextPage();
                }
            }
        }

        /// <summary>
        /// Keep command method to execute action
        /// </summary>
        /// <param name="str"> The string value. </param>
        private void KeepCommandExecute(string str)
        {
            // Keep skips the unlock attempt whatever button is selected, and then moves on.
            this.keepWriteProtected = true;

            var page = this.ParentPage as IWizardPage;
            if (page != null)
            {
                page.MoveToNextPage();
            }
        }

        /// <summary>
        /// Disables the write protection.
        /// </summary>
        /// <param name="password"> The password. </param>
        /// <returns> The value whether protection is disabled. </returns>
        private bool DisableWriteProtection(uint password)
        {
            var wasSuccessfullyChanged = false;

            // Only the progress text is changed here. This method does not show the progress
            // dialog.
            this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ChangingWriteProtection"));

            // Both casts throw InvalidCastException if the device does not implement these
            // interfaces.
            var result = ((ISolmeraDeviceAdditions)(ISolmeraFieldDevice)this.UipTools.Device).Send65kCommand(
                60, password, 0, QueuePriority.Medium);
            if (result.Status == Solmera65kCommandStatus.Success)
            {
                Thread.Sleep(1000);

                // Unlike the fieldbus page, the status is read synchronously, so it is current
                // when this method returns.
                this.UipTools.Device.ReadParameters(
                    new List<string> { "Status-WriteProtectStatus" }, QueuePriority.Medium);

                // Clears the text but leaves the progress dialog visible for ApplyChangesSync to
                // hide.
                this.UipTools.Dialog.Progress.UpdateText(string.Empty);

                wasSuccessfullyChanged = true;
            }
            else
            {
                var message = ResourceManager.FindString("STR_ChangeWriteProtectionFailedMsg");
                string errorMessage;
                string details;

                // Each failure gets its own hint: password for IncorrectPassword, device for
                // NotSaved, connection for anything else. The last two also format the status and
                // detailed status into the details.
                if (result.Status == Solmera65kCommandStatus.IncorrectPassword)
                {
                    errorMessage = ResourceManager.FindString("STR_CheckPasswordAndTryAgainMsg");
                    details = ResourceManager.FindString("STR_EnteredPasswordIncorrectMsg");
                }
                else if (result.Status == Solmera65kCommandStatus.NotSaved)
                {
                    errorMessage = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    details = string.Format(
                        ResourceManager.FindString("STR_ErrorSavingWriteProtectionMsg"),
                        result.Status,
                        result.DetailedStatus);
                }
                else
                {
                    errorMessage = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    details = string.Format(
                        ResourceManager.FindString("STR_ErrorSavingWriteProtectionMsg"),
                        result.Status,
                        result.DetailedStatus);
                }

                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal(
                    message, errorMessage, details, MessageButtonPreset.OK, MessageIcon.Error);
            }

            return wasSuccessfullyChanged;
        }
        #endregion
    }
}
