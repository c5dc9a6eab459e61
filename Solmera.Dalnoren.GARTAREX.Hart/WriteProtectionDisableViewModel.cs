/*
 * Drives the page that turns off a device's write protection: the first of two buttons confirms
 * and the second leaves. Confirming shows a progress dialog and enters the base apply path.
 * ApplyChangesSync picks the password (the entered value when the device reports password
 * protection, otherwise 0), sends command 0x3C through the device and stores the outcome in
 * wpDisabled. ApplyChangesCallback reads that flag afterwards, so it must run after
 * ApplyChangesSync to navigate back only on success. Failures are reported in a modal error dialog
 * and leave the page open.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    public class WriteProtectionDisableViewModel : DevicePageBase
    {
        #region Private members

        /// <summary>
        /// Always the opposite of isProtectedWithoutPassword, since both are taken from the same
        /// device option in the constructor and in RefreshValuesCallback. Only
        /// isProtectedWithPassword decides whether a password is sent and validated.
        /// </summary>
        private bool isProtectedWithPassword;
        private bool isProtectedWithoutPassword;
        private bool wpDisabled = false; // Was WP disabled successfully?

        #endregion

        #region Constructor

        public WriteProtectionDisableViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_WriteProtection";

            Parameters.AddParameter("Status-WriteProtectStatus", ParameterHandling.I);

            List<SelectableButtonEntry> entries = new List<SelectableButtonEntry>()
            {
                new SelectableButtonEntry("STR_WriteProtectionYesDisable", 0, null),
                new SelectableButtonEntry("STR_WriteProtectionNoKeep", 1, null)
            };

            // Both entries get the same 32 by 32 size and carry no image.
            entries[0].Size = new Size(32, 32);
            entries[1].Size = new Size(32, 32);

            Buttons = new SelectableButtonsGroup(entries);
            // The command parameter is the entry value given above: 0 confirms and 1 leaves the
            // page.
            SelectButton = new RelayCommand<int>((p) =>
            {
                SelectButtonExecute(p);
            });

            // The constructor assigns the fields directly rather than through the properties,
            // whereas RefreshValuesCallback later sets them through the properties.
            isProtectedWithPassword = UipTools.Device.Options.IsWriteProtectedWithPassword;
            isProtectedWithoutPassword = !UipTools.Device.Options.IsWriteProtectedWithPassword;

            // Setup password parameter VM
            Password = new GenericParameterViewModel("Password", 1111u, ValidationRules.ValidatePasswordPinCode);
        }

        #endregion

        #region ViewModel interface

        /// <summary>
        /// Unique page name
        /// </summary>
        public override string Name
        {
            get { return "WriteProtectionDisable"; }
        }

        /// <summary>
        /// Gets the all 2 button entry parameter
        /// </summary>
        public SelectableButtonsGroup Buttons { get; private set; }

        public ICommand SelectButton { get; private set; }

        /// <summary>
        /// Gets or sets the is protected with password property
        /// </summary>
        public bool IsProtectedWithPassword
        {
            get { return this.isProtectedWithPassword; }
            set { Set("IsProtectedWithPassword", ref this.isProtectedWithPassword, value); }
        }

        /// <summary>
        /// Gets or sets the is protected without password property
        /// </summary>
        public bool IsProtectedWithoutPassword
        {
            get { return this.isProtectedWithoutPassword; }
            set { Set("IsProtectedWithoutPassword", ref this.isProtectedWithoutPassword, value); }
        }

        /// <summary>
        /// Gets the password parameter view model
        /// </summary>
        public IParameterViewModel Password { get; private set; }

        public override void Translate()
        {
            Buttons.Translate();
            Password.Translate();
            base.Translate();
        }

        #endregion

        #region Page overrides

        /// <summary>
        /// Runs the device command and, on success, holds this thread through the hide delay before
        /// the base apply continues. Example: with password protection and 4321 entered, 4321 is
        /// sent; without it, 0 is sent and the entered value is ignored.
        /// </summary>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Disable the write protection
            uint pwd = isProtectedWithPassword ? (uint)Password.ValidatedDisplayValue : (uint)0;
            wpDisabled = DisableWriteProtection(pwd);

            if (wpDisabled)
            {
                // Artificially extend visual progress to let user know what is going on if Disable write protection is slow
                UipTools.Dialog.Progress.Hide(true, 2000);
                // Thread.Sleep takes milliseconds, so this blocks for 2 s, the same 2000 value
                // passed to Hide.
                Thread.Sleep(2000); // Wait for hiding to complete
            }

            base.ApplyChangesSync(operationCallback);
        }

        /// <summary>
        /// Shows the progress dialog before the base apply starts; DisableWriteProtection later
        /// updates its text and hides it on failure.
        /// </summary>
        protected override void ApplyChangesCommandExecute(string str)
        {
            UipTools.Dialog.Progress.Show();
            base.ApplyChangesCommandExecute(str);
        }

        protected override void ApplyChangesCallback()
        {
            base.ApplyChangesCallback();

            // wpDisabled keeps the last attempt's result, so a failed attempt leaves the page open
            // for another try.
            if (wpDisabled)
            {
                UipTools.Navigation.ExecuteNavigateBack();
            }
        }

        /// <summary>
        /// Example: with password protection and an invalid entry this returns true without asking
        /// the base; with no password error the base check decides.
        /// </summary>
        protected override bool CheckValidationError()
        {
            // Do not check data validation errors if not configured to modify
            bool hasErrors = false;
            if (IsProtectedWithPassword)
            {
                hasErrors = Password.ErrorStatus.Validation.IsSet;
            }

            return hasErrors ? hasErrors : base.CheckValidationError();
        }

        /// <summary>
        /// Always reports values as updated, whatever was entered.
        /// </summary>
        protected override bool CheckValuesUpdated()
        {
            return true;
        }

        /// <summary>
        /// Re-reads the protection mode from the device options and keeps the two flags opposite.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            IsProtectedWithPassword = UipTools.Device.Options.IsWriteProtectedWithPassword;
            IsProtectedWithoutPassword = !UipTools.Device.Options.IsWriteProtectedWithPassword;

            base.RefreshValuesCallback();
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Value 0 starts the apply path at once with no command string; any other value navigates
        /// back without sending anything to the device.
        /// </summary>
        private void SelectButtonExecute(int value)
        {
            Buttons.Select(value);

            if (value == 0)
            {
                ApplyChangesCommandExecute(null);
            }
            else
            {
                UipTools.Navigation.ExecuteNavigateBack();
            }
        }

        /// <summary>
        /// Disables write protection to device
        /// </summary>
        private bool DisableWriteProtection(uint password)
        {
            // Returns true only when the command reports OK.
            bool success = false;

            UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ChangingWriteProtection"));

            // The cast requires the device to be an R5408HartDevice, or it throws
            // InvalidCastException. The third argument is 0 here, where the enable page sends 1 or
            // 2.
            Solmera65kCommandResult result = ((R5408HartDevice)UipTools.Device).Send65kCommand(0x3C, password, 0, QueuePriority.Low);

            if (result.Status == Solmera65kCommandStatus.OK)
            {
                // Waits one second before re-reading the status parameter registered in the
                // constructor.
                Thread.Sleep(1000);
                UipTools.Device.ReadParameters(new List<string>() { "Status-WriteProtectStatus" }, QueuePriority.Low);
                UipTools.Dialog.Progress.UpdateText(string.Empty);
                success = true;
            }
            else
            {
                string header = ResourceManager.FindString("STR_ChangeWriteProtectionFailedMsg");

                // Show device communication error
                string reason;
                string description;

                // CommandFailed is reported as a wrong password. A timeout points to the device
                // and any other status to the connection, and both of those format the status and
                // detailed status into the description.
                if (result.Status == Solmera65kCommandStatus.CommandFailed)
                {
                    reason = ResourceManager.FindString("STR_CheckPasswordAndTryAgainMsg");
                    description = ResourceManager.FindString("STR_EnteredPasswordIncorrectMsg");
                }
                else if (result.Status == Solmera65kCommandStatus.OperationTimeout)
                {
                    reason = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    description = string.Format(ResourceManager.FindString("STR_ErrorSavingWriteProtectionMsg"), result.Status, result.DetailedStatus);
                }
                else
                {
                    reason = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    description = string.Format(ResourceManager.FindString("STR_ErrorSavingWriteProtectionMsg"), result.Status, result.DetailedStatus);
                }

                // The progress dialog is hidden before the modal error is shown, and success stays
                // false.
                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(header, reason, description, MessageButtonPreset.OK, MessageIcon.Error);
            }

            return success;
        }

        #endregion
    }
}
