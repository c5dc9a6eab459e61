/*
 * Lets the user choose one of three smart-meter verification schedules (recurring, one-shot or
 * removal), enter day counts, and send them to the device as a single command. Pressing a button
 * through SelectButton sets the visibility flags. ScheduleSmartMeterVerification later reads those
 * same flags to decide which day counts are sent and which are zeroed. Applying changes sends the
 * command, then unlocks communication, then invokes the callback. On success the stored parameter
 * list is read back from the device and the page navigates back; on failure an error dialog is
 * shown.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Solmera.Dalnoren.UI.Pages
{
    public class ScheduleSmartMeterVerificationViewModel : DevicePageBase
    {
        /// <summary>
        /// Day counts entered by the user are multiplied by this to get the seconds sent to the
        /// device, so 3 days becomes 259200.
        /// </summary>
        private const int SecondsInDay = 86400;
        private bool isTimeIntervalVisible;
        private bool isFirstRunVisible;
        private bool isScheduleRemovedWarningVisible;
        /// <summary>
        /// Set on the first button press so that the default "1" values are written only once.
        /// </summary>
        private bool isButtonSelected;
        /// <summary>
        /// Stays -1 until a button is pressed; the value 2 enables Apply on its own.
        /// </summary>
        private int selectedButtonIndex = -1;
        /// <summary>
        /// The list handed in by the caller, which is passed to BeginReadParameters after a
        /// successful schedule.
        /// </summary>
        private List<string> parameters = new List<string>();

        public override string Name => "ScheduleSmartMeterVerification";
        public SelectableButtonsGroup Buttons { get; private set; }
        public ICommand SelectButton { get; }
        public IParameterViewModel TimeUntilNextRunParameter { get; private set; }
        public IParameterViewModel RecurrenceTimeParameter { get; private set; }

        public bool IsTimeIntervalVisible
        {
            get => isTimeIntervalVisible;
            set => Set(nameof(IsTimeIntervalVisible), ref isTimeIntervalVisible, value);
        }

        public bool IsFirstRunVisible
        {
            get => isFirstRunVisible;
            set => Set(nameof(IsFirstRunVisible), ref isFirstRunVisible, value);
        }

        public bool IsScheduleRemovedWarningVisible
        {
            get => isScheduleRemovedWarningVisible;
            set => Set(nameof(IsScheduleRemovedWarningVisible), ref isScheduleRemovedWarningVisible, value);
        }

        public ScheduleSmartMeterVerificationViewModel(UipUiTools uipTools, IPage parentPage,
            List<string> parameters) : base(uipTools, parentPage)
        {
            Label.Reference = "STR_ScheduleVerification";
            // The second argument of each entry is the index that SelectButton receives and that
            // ExecuteSelectButton switches on.
            var buttons = new List<SelectableButtonEntry>
            {
                new SelectableButtonEntry("Scheduler_Recureence", 0, null), // Repeat Periodically
                new SelectableButtonEntry("Scheduler_One_Shoot", 1, null), // Runs the verification once
                new SelectableButtonEntry("STR_RemoveVerifications", 2, null) // Removes scheduled configurations
            };
            buttons[0].Size = new System.Windows.Size(32, 32);
            buttons[1].Size = new System.Windows.Size(32, 32);
            buttons[2].Size = new System.Windows.Size(32, 32);
            Buttons = new SelectableButtonsGroup(buttons);
            SelectButton = new RelayCommand<int>(p => ExecuteSelectButton(p));

            // Each day-count parameter is registered in Parameters and then exposed through the
            // view-model returned by looking it up under the same name.
            var parameter = ParameterFactory.Create(new ParameterInfo("TimeUntilNextRunParameter", ParameterClass.Limited, ParameterType.Integer, 4),
                    new ValueParameterValidation<uint>(1, 1000, 0));
            Parameters.AddParameter(parameter);
            TimeUntilNextRunParameter = Parameters["TimeUntilNextRunParameter"];

            parameter = ParameterFactory.Create(new ParameterInfo("RecurrenceTimeParameter", ParameterClass.Limited, ParameterType.Integer, 4),
                    new ValueParameterValidation<uint>(1, 1000, 0));
            Parameters.AddParameter(parameter);
            RecurrenceTimeParameter = Parameters["RecurrenceTimeParameter"];
            this.parameters = parameters;
        }

        public override void Translate()
        {
            Buttons.Translate();
            base.Translate();
        }

        public override bool CheckNavigateBackConfirmation() => true;
        public override bool CheckNavigateOutConfirmation() => true;

        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Unlocking and the callback follow whichever branch ScheduleSmartMeterVerification
            // takes, success or failure.
            ScheduleSmartMeterVerification();

            UnlockCommunication();

            operationCallback?.Invoke();
        }

        protected override bool ApplyChangesCommandCanExecute(object param)
        {
            // Removal sends zeros and uses no entered values, so index 2 enables Apply even when
            // the base check would not.
            return selectedButtonIndex == 2 || base.ApplyChangesCommandCanExecute(param);
        }

        private void ScheduleSmartMeterVerification()
        {          
            // Recurring (0) with a first run of 3 and a recurrence of 7 gives 259200 and 604800.
            // One-shot (1) keeps 259200 but zeroes the recurrence, because IsFirstRunVisible is
            // true and the interval is hidden. Removal (2) sends 0 and 0.
            var second = IsScheduleRemovedWarningVisible ? 0 : Convert.ToUInt32(TimeUntilNextRunParameter.DisplayValue) * SecondsInDay;
            var third = IsScheduleRemovedWarningVisible || (IsFirstRunVisible && !isTimeIntervalVisible) ? 0 : Convert.ToUInt32(RecurrenceTimeParameter.DisplayValue) * SecondsInDay;

            UipTools.Dialog.Progress.Show();

            // Both day counts go out in seconds, as the two arguments after the command code.
            var commandResult = UipTools.Device.Send65kCommand(
                    1207u,
                    second,
                    third,
                    QueuePriority.Normal);

            if (commandResult.Status == Solmera65kCommandStatus.Success)
            {
                // Starts reading back the parameter list supplied at construction, then blocks
                // this thread for 2000 ms before navigating back.
                var obj = UipTools.Device.BeginReadParameters(parameters, QueuePriority.Normal, null, null);
                UipTools.Dialog.Progress.UpdateText(string.Empty);
                UipTools.Dialog.Progress.Hide(true, 2000);
                System.Threading.Thread.Sleep(2000);
                UipTools.Navigation.ExecuteNavigateBack();
            }
            else
            {
                var errorMessage = ResourceManager.FindString("STR_ScheduleSmartMeterVerificationFailedMsg");
                string hint;
                // DeviceBusy and NoSession point the user to the device; every other failure
                // status points to the connection.
                if (commandResult.Status == Solmera65kCommandStatus.DeviceBusy ||
                    commandResult.Status == Solmera65kCommandStatus.NoSession)
                {
                    hint = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                }
                else
                {
                    hint = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                }

                // Status and DetailedStatus are formatted into the technical details shown beneath
                // the hint.
                var technicalInfo = string.Format(
                        ResourceManager.FindString("STR_ErrorSchedulingSmartMeterVerificationMsg"),
                        commandResult.Status,
                        commandResult.DetailedStatus);            
                // The progress dialog is hidden before the modal error message is opened.
                UipTools.Dialog.Progress.Hide();

                UipTools.Dialog.Message.ShowModal(
                        errorMessage,
                        hint,
                        technicalInfo,
                        MessageButtonPreset.Ok,
                        MessageIcon.Error);
            }
            
        }

        private void ExecuteSelectButton(int value)
        {
            // Runs before the switch, so the first selection seeds both day counts with "1".
            UpdateValues();
            Buttons.Select(value);
            // The index is stored even for values outside 0–2, where the switch returns without
            // changing any visibility flag.
            selectedButtonIndex = value;

            switch (value)
            {
                default:
                    return;
                case 0:
                    IsTimeIntervalVisible = true;
                    IsFirstRunVisible = true;
                    IsScheduleRemovedWarningVisible = false;
                    break;
                case 1:
                    IsTimeIntervalVisible = false;
                    IsFirstRunVisible = true;
                    IsScheduleRemovedWarningVisible = false;
                    break;
                case 2:
                    IsTimeIntervalVisible = false;
                    IsFirstRunVisible = false;
                    IsScheduleRemovedWarningVisible = true;
                    break;
            }
        }

        private void UpdateValues()
        {
            if (isButtonSelected)
            {
                return;
            }

            // Later selections return early above and keep whatever the user entered.
            RecurrenceTimeParameter.DisplayValue = "1";
            TimeUntilNextRunParameter.DisplayValue = "1";
            isButtonSelected = true;
        }
    }
}
