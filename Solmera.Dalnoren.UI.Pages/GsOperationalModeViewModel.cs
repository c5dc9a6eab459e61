/*
 * Wizard page that offers two buttons and writes the selected operational mode to the device.
 * Selecting a button, either by the user or through RefreshValuesCallback, stores its value in
 * newMode. ApplyChangesCommandCanExecute compares newMode with the device's current mode option.
 * ApplyChangesSync sends newMode with a 65k command and then rereads the mode parameter. All of
 * these look up device options and parameters by the names the builder sets in
 * OperationalModeParameter, OperationalModeOption and SisEnabledOption.
 */
using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsOperationalModeViewModel : WizardPageBase
    {
        internal GsOperationalModeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional) : base(uipTools, parentPage, isOptional)
        {
            Label.Reference = "STR_OperationalMode";

            string imageBlankPath = ResourceManager.FindString("IMG_IconBlank");
            string sisShieldImagePath = ResourceManager.FindString("IMG_IconSisShield48");
            // The button values are the raw numbers later cast into newMode. Value 0 matches
            // ModeControlMonitoring and value 1 matches ModeSisDisabled; no button carries
            // ModeSisEnabled (2).
            var buttonEntry = new List<SelectableButtonEntry>
            {
                new SelectableButtonEntry("STR_ControlMonitoring", 0, imageBlankPath),
                new SelectableButtonEntry("STR_SafetySIS", 1, sisShieldImagePath)
            };
            Buttons = new SelectableButtonsGroup(buttonEntry);

            SelectButton = new RelayCommand<int>((int p) => { SelectButtonExecute(p); });
        }

        public override string Name { get { return "OperationalMode"; } }
        public string OperationalModeParameter { get; internal set; }
        public string OperationalModeOption { get; internal set; }
        public string SisEnabledOption { get; internal set; }
        public SelectableButtonsGroup Buttons { get; private set; }
        public System.Windows.Input.ICommand SelectButton { get; }

        public override void Translate()
        {
            // The buttons' texts are translated before the base page's texts.
            Buttons.Translate();
            base.Translate();
        }

        /// <summary>
        /// Back navigation is always refused from this page.
        /// </summary>
        public override bool CanMoveToPreviousPage()
        {
            return false;
        }

        /// <summary>
        /// Validity comes only from the device's bool option named by SisEnabledOption; nothing the
        /// user selects on the page is checked.
        /// </summary>
        protected override bool CheckValidity()
        {
            return UipTools.Device.Options.GetBoolOption(SisEnabledOption);
        }

        const uint ModeControlMonitoring = 0;
        const uint ModeSisDisabled = 1;
        const uint ModeSisEnabled = 2;
        /// <summary>
        /// Written only at the end of ApplyChangesSync, as the inverse of its success, and exposed
        /// through HasStatusErrorWrite.
        /// </summary>
        bool hasStatusErrorWrite = false;

        public override bool HasStatusErrorWrite
        {
            get { return hasStatusErrorWrite; }
        }

        /// <summary>
        /// Runs on the calling thread and blocks it: for one second after a successful command, and
        /// for two more seconds while the progress dialog closes. Command 100 carries the requested
        /// mode and a transmitter status fixed at ModeControlMonitoring. On failure, an
        /// ExceptionResponse or Reject status selects the device-check recovery text, and any other
        /// status selects the connection-check text. The details text is formatted the same way in
        /// both cases. The base call runs after hasStatusErrorWrite is updated, whether the command
        /// succeeded or failed.
        /// </summary>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            bool success = false;

            uint requestedMode = this.newMode;
            uint transmitterStatus = ModeControlMonitoring; // We are still on CM

            UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ChangingOperationalMode"));
            Solmera65kCommandResult result = UipTools.Device.Send65kCommand(100, requestedMode, transmitterStatus, QueuePriority.PriorityEnlisted);
            if (result.Status == Solmera65kCommandStatus.Success)
            {
                System.Threading.Thread.Sleep(1000);        // Transmitter is doing a hard reset, hence this wait 
                // Rereads the mode parameter from the device once the wait is over.
                UipTools.Device.ReadParameters(new List<string> { OperationalModeParameter }, QueuePriority.PriorityEnlisted);
                UipTools.Dialog.Progress.UpdateText(string.Empty);
                success = true;
            }
            else
            {
                string msg = ResourceManager.FindString("STR_ChangeOperationalModeFailedMsg");
                string recoveryMsg;
                string detailsMsg;

                if (result.Status == Solmera65kCommandStatus.ExceptionResponse || result.Status == Solmera65kCommandStatus.Reject)
                {
                    recoveryMsg = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    detailsMsg = string.Format(ResourceManager.FindString("STR_ErrorSavingOperationalModeMsg"), result.Status, result.DetailedStatus);
                }
                else
                {
                    recoveryMsg = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    detailsMsg = string.Format(ResourceManager.FindString("STR_ErrorSavingOperationalModeMsg"), result.Status, result.DetailedStatus);
                }

                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(msg, recoveryMsg, detailsMsg, MessageButtonPreset.OkCancel, MessageIcon.Error);
            }

            if (success)
            {
                UipTools.Dialog.Progress.Hide(true, 2000);
                System.Threading.Thread.Sleep(2000);
            }

            hasStatusErrorWrite = !success;
            base.ApplyChangesSync(operationCallback);
        }

        uint newMode;

        /// <summary>
        /// Apply is disabled when newMode equals the device's current mode option. It is also
        /// disabled when the device reports ModeSisEnabled and newMode is ModeSisDisabled.
        /// Examples: device option 2 with button 1 selected gives false; device option 2 with
        /// button 0 gives true; device option 0 with button 0 gives false.
        /// </summary>
        protected override bool ApplyChangesCommandCanExecute(object param)
        {
            bool state = true;

            if (UipTools.Device.Options.GetUintOption(OperationalModeOption) == newMode)
            {
                state = false;
            }
            // transmitter is already in SIS, disabling by "mistake" is disallowed
            else if (UipTools.Device.Options.GetUintOption(OperationalModeOption) == ModeSisEnabled && newMode == ModeSisDisabled)
            {
                state = false;
            }

            return state;
        }

        /// <summary>
        /// A device option of 0 selects button 0, and any other value, including 1 and 2, selects
        /// button 1, which sets newMode to 1. With the device at 2, this refresh therefore leaves
        /// apply disabled until button 0 is picked.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            if (UipTools.Device.Options.GetUintOption(OperationalModeOption) == ModeControlMonitoring)
            {
                SelectButtonExecute(0);
            }
            else
            {
                SelectButtonExecute(1);
            }
        }

        /// <summary>
        /// Keeps the visual selection and newMode in step; the button value is cast straight to
        /// uint.
        /// </summary>
        private void SelectButtonExecute(int value)
        {
            Buttons.Select(value);
            newMode = (uint)value;
        }
    }
}
