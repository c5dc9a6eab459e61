/*
 * Drives the page that turns on a device's write protection, with or without a password. The first
 * of two buttons chooses no password and the second shows and enables the password field; choosing
 * only sets these flags. When the base apply path runs, ApplyChangesSync sends command 0x3C with
 * the entered password if enabled, otherwise 0, plus a mode value derived from that password, and
 * stores the outcome in wpEnabled. ApplyChangesCallback reads that flag afterwards to navigate
 * back only after success. Failures are shown in a modal error dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    public class WriteProtectionEnableViewModel : DevicePageBase
    {
        #region Private members

        /// <summary>
        /// isPasswordVisible is only ever set to true, so once the password button has been chosen
        /// the field stays visible; isPasswordEnabled alone decides whether the password is sent
        /// and validated.
        /// </summary>
        private bool isPasswordVisible;
        private bool isPasswordEnabled;
        private bool wpEnabled = false; // Was WP enabled successfully?

        #endregion

        #region Constructor

        public WriteProtectionEnableViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_WriteProtection";

            Parameters.AddParameter("Status-WriteProtectStatus", ParameterHandling.I);

            // Both entries use the same lock image string.
            string lockImage = ResourceManager.FindString("IMG_IconLock_128");

            List<SelectableButtonEntry> entries = new List<SelectableButtonEntry>()
            {
                new SelectableButtonEntry("STR_WriteProtectNoPassword", 0, lockImage),
                new SelectableButtonEntry("STR_WriteProtectWithPassword", 1, lockImage)
            };

            Buttons = new SelectableButtonsGroup(entries);
            SelectButton = new RelayCommand<int>((p) =>
            {
                SelectButtonExecute(p);
            });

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
            get { return "WriteProtectionEnable"; }
        }

        /// <summary>
        /// Gets the all 2 button entry parameter
        /// </summary>
        public SelectableButtonsGroup Buttons { get; private set; }

        public ICommand SelectButton { get; private set; }

        /// <summary>
        /// Gets or sets the IsPasswordVisible property
        /// </summary>
        public bool IsPasswordVisible
        {
            get { return isPasswordVisible; }
            set { Set("IsPasswordVisible", ref isPasswordVisible, value); }
        }

        /// <summary>
        /// Gets the password parameter view model
        /// </summary>
        public IParameterViewModel Password { get; private set; }

        /// <summary>
        /// Gets or sets the IsPasswordEnabled property
        /// </summary>
        public bool IsPasswordEnabled
        {
            get { return isPasswordEnabled; }
            set { Set("IsPasswordEnabled", ref isPasswordEnabled, value); }
        }

        public override void Translate()
        {
            Buttons.Translate();
            Password.Translate();
            base.Translate();
        }

        #endregion

        #region Page overrides

        /// <summary>
        /// Example: with the password option chosen and 4321 entered, 4321 is sent; with the no
        /// password option, 0 is sent whatever the field holds.
        /// </summary>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Enable the write protection
            uint pwd = isPasswordEnabled ? (uint)Password.ValidatedDisplayValue : (uint)0;
            wpEnabled = EnableWriteProtection(pwd);

            if (wpEnabled)
            {
                // Artificially extend visual progress to let user know what is going on if Enable write protection is slow
                UipTools.Dialog.Progress.Hide(true, 2000);
                // Thread.Sleep takes milliseconds, so this blocks for 2 s, matching the 2000
                // passed to Hide, before the base apply continues.
                Thread.Sleep(2000); // Wait for hiding to complete
            }

            base.ApplyChangesSync(operationCallback);
        }

        protected override void ApplyChangesCommandExecute(string str)
        {
            // The progress dialog is shown before the base apply starts; EnableWriteProtection
            // updates its text and hides it on failure.
            UipTools.Dialog.Progress.Show();
            base.ApplyChangesCommandExecute(str);
        }

        protected override void ApplyChangesCallback()
        {
            base.ApplyChangesCallback();

            // wpEnabled keeps the last attempt's result, so a failed attempt leaves the page open
            // for another try.
            if (wpEnabled)
            {
                UipTools.Navigation.ExecuteNavigateBack();
            }
        }

        /// <summary>
        /// Password errors count only when the password option is selected; otherwise the base
        /// check alone decides.
        /// </summary>
        protected override bool CheckValidationError()
        {
            // Do not check data validation errors if not configured to modify
            bool hasErrors = false;
            if (isPasswordEnabled)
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

        protected override void RefreshValuesCallback()
        {
            // Selects the first entry visually only; SelectButtonExecute is not called, so
            // IsPasswordEnabled keeps its earlier value.
            Buttons.Select(0);

            base.RefreshValuesCallback();
        }
        #endregion

        #region Private functions

        /// <summary>
        /// Value 1 shows and enables the password field; any other value only disables it and
        /// leaves visibility unchanged. Nothing is sent to the device here.
        /// </summary>
        private void SelectButtonExecute(int value)
        {
            Buttons.Select(value);

            if (value == 1)
            {
                IsPasswordVisible = true;
                IsPasswordEnabled = true;
            }
            else
            {
                IsPasswordEnabled = false;
            }
        }

        /// <summary>
        /// Enables write protection to device
        /// </summary>
        private bool EnableWriteProtection(uint password)
        {
            bool success = false;            
            // Mode sent as the third command argument: 2 for a password of 0, and 1 for any
            // nonzero password. Example: 0 gives 2, 4321 gives 1.
            uint parameter = 2;

            if (password > 0)
            {
                parameter = 1;
            }

            UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ChangingWriteProtection"));

            // The cast requires the device to be an R5408HartDevice, or it throws
            // InvalidCastException.
            Solmera65kCommandResult result = ((R5408HartDevice)UipTools.Device).Send65kCommand(0x3C, password, parameter, QueuePriority.Low);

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

                // Unlike the disable page, CommandFailed is grouped with a timeout and points to
                // the device rather than to the password.
                if (result.Status == Solmera65kCommandStatus.CommandFailed || result.Status == Solmera65kCommandStatus.OperationTimeout)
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
