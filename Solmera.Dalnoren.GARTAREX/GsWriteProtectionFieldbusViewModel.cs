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
    /// Wizard page that offers to lift fieldbus software write protection. It is only shown when
    /// software protection is set and hardware protection is not. Picking either option moves
    /// straight on to the next page.
    /// </summary>
    public class GsWriteProtectionFieldbusViewModel : WizardPageBase
    {
        #region Fields

        /// <summary>
        /// Flag to keep Write protection.
        /// </summary>
        private bool keepWriteProtection;

        /// <summary>
        /// Flag to check write status.
        /// </summary>
        private bool hasStatusErrorWrite;
        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GsWriteProtectionFieldbusViewModel"/> class.
        /// </summary>
        /// <param name="uipTools"> The interface page tools. </param>
        /// <param name="parentPage"> The parent page. </param>
        /// <param name="isOptional"> Value indicating whether the page is optional. </param>
        public GsWriteProtectionFieldbusViewModel(
            UipUiTools uipTools,
            IPage parentPage,
            bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            this.Label.Reference = "STR_WriteProtection";

            // Parameters for status and write locking.
            this.Parameters.AddParameter("Status-WriteProtectStatus", ParameterHandling.ReadOnly);
            // RB.WRITE_LOCK is registered read-only here. DisableWriteProtection writes it
            // directly through Device.WriteParameters rather than through this page's parameter
            // list.
            this.Parameters.AddParameter("RB.WRITE_LOCK", ParameterHandling.ReadOnly);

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
        /// Gets the Select Button.
        /// </summary>
        /// <value>
        /// The select button.
        /// </value>
        public ICommand SelectButton { get; private set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// This method is set on leaving page to translate the page.
        /// </summary>
        public override void Translate()
        {
            this.Buttons.Translate();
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
            // Next is only enabled once a value counts as updated. Selecting the "disable" entry
            // is enough for that.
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
            // This page never allows moving back.
            return false;
        }
        #endregion

        #region Non-Public Methods

        /// <summary>
        /// Check whether the wirte protection operational status and device options validity.
        /// Valid when the fieldbus software write protection is set and the hardware write protection is not.
        /// </summary>
        /// <returns> The value whether wirte protection can be operated. </returns>
        protected override bool CheckValidity()
        {
            // Both casts throw InvalidCastException if the device options are not
            // R5408DeviceOptions.
            return (((R5408DeviceOptions)this.UipTools.Device.Options).IsWriteProtectedFieldbusSoftware &&
                   !((R5408DeviceOptions)this.UipTools.Device.Options).IsWriteProtectedFieldbusHardware);
        }

        /// <summary>
        /// Checks  whether values were updated for Write Protection.
        /// </summary>
        /// <returns> True if values were updated for Write Protection. </returns>
        protected override bool CheckValuesUpdated()
        {
            var flag = this.Buttons.Items[0].IsSelected;

            // Selecting index 0 ("disable") always counts as an update. Otherwise the base class
            // decides.
            return !flag ? base.CheckValuesUpdated() : flag;
        }

        /// <summary>
        /// Applies the changes for Write Protection
        /// </summary>
        /// <param name="operationCallback">The operation callback. </param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            var isWriteProtectionDisabled = false;

            // keepWriteProtection starts false, so the unlock write is attempted unless "keep" was
            // chosen.
            if (!this.keepWriteProtection)
            {
                isWriteProtectionDisabled = this.DisableWriteProtection();
                // Only set when a write was attempted. Keeping protection leaves the flag at its
                // previous value.
                this.hasStatusErrorWrite = !isWriteProtectionDisabled;
            }

            if (isWriteProtectionDisabled)
            {
                // prevent write protection green box covering the page transition
                this.UipTools.Dialog.Progress.Hide(true, 2000);
                // Blocks this thread for the same 2000 ms as the hide delay, so the base apply and
                // the page transition start only after the progress box has gone.
                Thread.Sleep(2000);
            }

            base.ApplyChangesSync(operationCallback);
        }

        /// <summary>
        /// Select button method to sellect the desired action
        /// </summary>
        /// <param name="value"> The device value. </param>
        private void SelectButtonExecute(int value)
        {
            this.Buttons.Select(value);

            // Only value 1 ("keep") keeps protection. Any other value, including 0, leads to an
            // unlock attempt.
            this.keepWriteProtection = value == 1;

            // If the parent is not a wizard page, the choice is recorded but no navigation
            // happens.
            var page = this.ParentPage as IWizardPage;
            if (page != null)
            {
                page.MoveToNextPage();
            }
        }

        /// <summary>
        /// Disables the write protection.
        /// </summary>
        /// <returns> True if wirte protection is disabled. </returns>
        private bool DisableWriteProtection()
        {
            const uint UnlockWriting = 1;

            // On success the progress dialog stays up. ApplyChangesSync hides it with the 2000 ms
            // delay.
            this.UipTools.Dialog.Progress.Show();

            // A single specifier is written, so index 0 is its status.
            var writeStatus =
                this.UipTools.Device.WriteParameters(
                    new List<WriteSpecifier> { new WriteSpecifier("RB.WRITE_LOCK", UnlockWriting) },
                    QueuePriority.Medium)[0];

            if (writeStatus.Status != WriteStatus.Success)
            {
                var message = ResourceManager.FindString("STR_ChangeWriteProtectionFailedMsg");
                var errorMessage = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                var details = ResourceManager.FindString("STR_ErrorWritingWriteProtectDetailsMsg");

                // Hide progress first so it does not sit over the error dialog.
                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal(
                    message, errorMessage, details, MessageButtonPreset.OK, MessageIcon.Error);
                return false;
            }

            Thread.Sleep(1000);

            // The status re-read is asynchronous with no callbacks. True is returned without
            // waiting for it.
            this.UipTools.Device.BeginReadParameters(
                new List<string> { "Status-WriteProtectStatus" }, QueuePriority.Medium, null, null);

            return true;
        }
        #endregion
    }
}
