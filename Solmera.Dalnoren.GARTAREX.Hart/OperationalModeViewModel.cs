namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Input;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Dialog;

    /// <summary>
    /// Implements the Operational Mode view model.
    /// </summary>
    public class OperationalModeViewModel : DevicePageBase
    {
        /// <summary>
        /// Set true only after the mode command succeeds. ApplyChangesCallback navigates back only
        /// when it is true.
        /// </summary>
        private bool success;

        /// <summary>
        /// The selected button index, 0 or 1. It is sent unchanged as the mode command value and
        /// compared with the device's OperationalMode.
        /// </summary>
        private uint newMode;

        /// <summary>
        /// Initializes an instance of the <see cref="OperationalModeViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The ui tools manager.</param>
        /// <param name="parentPage">The parent page.</param>
        public OperationalModeViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_OperationalMode";

            this.Parameters.AddParameter("PM_SystemInfo-OperationalMode");

            string imgBlank = ResourceManager.FindString("IMG_IconBlank");
            string imgIconSisShield48 = ResourceManager.FindString("IMG_IconSisShield48");

            // Each entry's index doubles as the mode value sent to the device, so the order here
            // must match those values.
            var buttonsList = new List<SelectableButtonEntry>
                                  {
                                      new SelectableButtonEntry("STR_ControlMonitoring", 0, imgBlank),
                                      new SelectableButtonEntry("STR_SafetySIS", 1, imgIconSisShield48)
                                  };

            this.Buttons = new SelectableButtonsGroup(buttonsList);

            // Create buttons Commands.
            this.SelectButton = new RelayCommand<int>(p => this.SelectButtonExecute(p));
        }

        /// <summary>
        /// Gets the name for this view.
        /// </summary>
        public override string Name
        {
            get { return "OperationalMode"; }
        }

        /// <summary>
        /// Gets the selectable buttons group.
        /// </summary>
        public SelectableButtonsGroup Buttons { get; private set; }

        /// <summary>
        /// Gets the SelectButton command.
        /// </summary>
        public ICommand SelectButton { get; private set; }

        /// <summary>
        /// Translates the strings on the view.
        /// </summary>
        public override void Translate()
        {
            //// Translate Buttons Labels
            this.Buttons.Translate();

            base.Translate();
        }

        /// <summary>
        /// Applies the changes synchronously.
        /// </summary>
        /// <param name="operationCallback">The operation callback.</param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // The button index is used directly as the command value.
            uint mainCommand = this.newMode;
            uint current = 0;

            this.UipTools.Dialog.Progress.UpdateText(ResourceManager.FindString("STR_ChangingOperationalMode"));

            Solmera65kCommandResult response = ((R5408HartDevice)this.UipTools.Device).Send65kCommand(100, mainCommand, current, QueuePriority.High);

            // If successful, update this device with ReadDeviceData.
            // This is needed to obtain the new Operational Mode value, because the HART command that
            // changes the mode is only acknowledged by the device.
            if (response.Status == Solmera65kCommandStatus.Success)
            {
                // Allow some time to process.
                Thread.Sleep(1000);

                // The mode is re-read so the page sees the value the device now reports.
                this.UipTools.Device.ReadParameters(new List<string>() { "PM_SystemInfo-OperationalMode" }, QueuePriority.High);   
             
                this.UipTools.Dialog.Progress.UpdateText(string.Empty);

                this.success = true;
            }
            else
            {
                string resultText = ResourceManager.FindString("STR_ChangeOperationalModeFailedMsg");
                string infoText;
                string dialogLabelText;

                // Only the hint differs between the two branches; the label text is the same.
                if (response.Status == Solmera65kCommandStatus.FailureFromProperties
                 || response.Status == Solmera65kCommandStatus.InternalStateFailure)
                {
                    infoText = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    dialogLabelText = string.Format(ResourceManager.FindString("STR_ErrorSavingOperationalModeMsg"), response.Status, response.DetailedStatus);
                }
                else
                {
                    infoText = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    dialogLabelText = string.Format(ResourceManager.FindString("STR_ErrorSavingOperationalModeMsg"), response.Status, response.DetailedStatus);
                }

                // The progress box is closed before the modal warning.
                this.UipTools.Dialog.Progress.Hide();

                this.UipTools.Dialog.Message.ShowModal(resultText, infoText, dialogLabelText, MessageButtonPreset.Ok, MessageIcon.Warning);
            }
      
            if (this.success)
            {   
                this.UipTools.Dialog.Progress.Hide(true, 2000);
                Thread.Sleep(2000);
            }

            base.ApplyChangesSync(operationCallback);
        }

        /// <summary>
        /// Step 1 of the apply changes process.
        /// </summary>
        /// <param name="str">The parameter.</param>
        protected override void ApplyChangesCommandExecute(string str)
        {   
            // If progress dialog functionality is migrated to the framework, this is not needed.
            this.UipTools.Dialog.Progress.Show();

            base.ApplyChangesCommandExecute(str);
        }

        /// <summary>
        /// Callback initiated after changes are applied.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            // The base callback runs first, and the page leaves only after a successful change.
            base.ApplyChangesCallback();

            if (this.success)
            {
                this.UipTools.Navigation.ExecuteNavigateBack();
            }
        }

        /// <summary>
        /// Determines whether this instance can execute apply changes command.
        /// </summary>
        /// <param name="param">The bool to apply changes.</param>
        /// <returns>
        /// A bool indicating whether the command is executable.
        /// </returns>
        protected override bool ApplyChangesCommandCanExecute(object param)
        {
            bool canExecute = true;

            // Apply is disabled when the selection already matches the device's mode.
            if (((R5408DeviceOptions)this.UipTools.Device.Options).OperationalMode == this.newMode)
            {
                canExecute = false;
            }
            else if (((R5408DeviceOptions)this.UipTools.Device.Options).OperationalMode == 2
                  && this.newMode == 1)
            {
                canExecute = false;
            }

            return canExecute;
        }

        /// <summary>
        /// Callback initiated after values are refreshed.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Mode 0 selects button 0 and any other mode selects button 1. With the device in mode
            // 2, newMode becomes 1 and Apply stays disabled until button 0 is chosen.
            if (((R5408DeviceOptions)this.UipTools.Device.Options).OperationalMode == 0)
            {
                this.SelectButtonExecute(0);
            }
            else
            {
                this.SelectButtonExecute(1);
            }
        }

        /// <summary>
        /// Executes the select button command.
        /// </summary>
        /// <param name="value">The selected index (0 or 1).</param>
        private void SelectButtonExecute(int value)
        {
            this.Buttons.Select(value);

            // This keeps the value that ApplyChangesCommandCanExecute and ApplyChangesSync read in
            // step with the visible selection.
            this.newMode = (uint)value;
        }
    }
}
