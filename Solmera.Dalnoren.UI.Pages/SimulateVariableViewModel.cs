/*
 * Drives a page that starts or stops simulation of one device variable. Navigate takes the
 * variable name after the first backslash of the path, looks up its value and status parameter
 * names and its index in the mapping, and registers both parameters. After a refresh, the status
 * value decides which button shows: Stop when bit 0x10000000 is set, Start otherwise.
 * ApplyChangesSync sends class 70 with the value's float bits to start, or class 71 with 0 to
 * stop, using the index as the command; on success ApplyChangesCallback navigates back.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls.Dialog;

    public class SimulateVariableViewModel : DevicePageBase
    {
        /// <summary>
        /// Keyed by variable name; when the constructor list holds duplicate names, the first entry
        /// wins.
        /// </summary>
        private readonly Dictionary<string, VariableMappingInfo> mappingInfo;
        private string variableValueRef = string.Empty;
        private string variableStatusRef = string.Empty;
        /// <summary>
        /// Index from the mapping, sent as the command number for both the start and the stop
        /// command.
        /// </summary>
        private uint variableIndex;
        private bool isStartSimulationVisible;
        private bool isStopSimulationVisible;
        /// <summary>
        /// Set by a successful command and read by ApplyChangesCallback to decide whether to leave
        /// the page.
        /// </summary>
        private bool success;

        public SimulateVariableViewModel(UipUiTools uipTools, IPage parentPage, List<VariableMappingInfo> variableMapping)
          : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_SimulateVariable";
            this.EditSimulationCommand = new RelayCommand<string>(this.EditSimulationCommandExecute);

            this.mappingInfo = new Dictionary<string, VariableMappingInfo>();
            foreach (var info in variableMapping)
            {
                if (!this.mappingInfo.ContainsKey(info.Name))
                {
                    this.mappingInfo.Add(info.Name, info);
                }
            }
        }

        public override string Name
        {
            get { return "SimulateVariable"; }
        }

        public ICommand EditSimulationCommand { get; }

        public bool IsStartSimulationVisible
        {
            get => this.isStartSimulationVisible;
            set => this.Set(nameof(this.IsStartSimulationVisible), ref this.isStartSimulationVisible, value);
        }

        public bool IsStopSimulationVisible
        {
            get => this.isStopSimulationVisible;
            set => this.Set(nameof(this.IsStopSimulationVisible), ref this.isStopSimulationVisible, value);
        }

        /// <summary>
        /// Valid only after Navigate has registered the value parameter named by the mapping.
        /// </summary>
        public IParameterViewModel SimulatedVariableValue
        {
            get { return this.Parameters[this.variableValueRef]; }
        }

        /// <summary>
        /// Example: the path "A\B" gives the variable name "B" and the label key "STR_B", and
        /// "A\B\C" gives "B\C". A name missing from the mapping keeps the previous parameter names,
        /// which are still registered. The base receives an empty path.
        /// </summary>
        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            var index = path.IndexOf(@"\");
            if (index >= 0)
            {
                var variableName = path.Substring(index + 1);
                this.Label.Reference = "STR_" + variableName;

                // Copies the variable-specific label onto the last history entry; history must
                // hold at least one element.
                history[history.Count - 1].Label.Reference = this.Label.Reference;

                if (this.mappingInfo.ContainsKey(variableName))
                {
                    this.variableValueRef = this.mappingInfo[variableName].ValueParameter;
                    this.variableStatusRef = this.mappingInfo[variableName].StatusParameter;
                    this.variableIndex = this.mappingInfo[variableName].Index;
                }

                this.Parameters.AddParameter(this.variableValueRef, ParameterHandling.ReadOnce);
                this.Parameters.AddParameter(this.variableStatusRef, ParameterHandling.ReadOnce);
            }

            base.Navigate(string.Empty, isBackAvailable, currentPage, history);
        }

        public override bool CheckNavigateBackConfirmation()
        {
            return true;
        }

        /// <summary>
        /// Start is chosen while the Start button is visible; the entered value is parsed as a
        /// float and its bits, packed by RegistersData32, are sent as the data word.
        /// </summary>
        protected override void ApplyChangesSync(System.Action operationCallback)
        {
            uint cmdClass;
            uint cmd = this.variableIndex;
            uint data = 0;

            if (this.IsStartSimulationVisible)
            {
                cmdClass = 70;

                // Convert input value to uint32
                object valueConverted = this.Parameters[this.variableValueRef].ValidatedDisplayValueConverted;
                float value;
                // The converted value is turned back into text and parsed as a float. On failure
                // the method shows an error and finishes through the base apply without sending
                // any command.
                if (float.TryParse(valueConverted.ToString(), out value))
                {
                    RegistersData32 rawData = new RegistersData32();
                    rawData.PutFloat(value);
                    data = rawData.GetUInt32(0);
                }
                else
                {
                    string startSimulationFailedMessage = ResourceManager.FindString("STR_StartSimulationFailedMsg");
                    string checkValueMessage = ResourceManager.FindString("STR_CheckSimulationValueAndTryAgainMsg");
                    string invalidValueMessage = ResourceManager.FindString("STR_EnteredSimulationValueIsInvalidMsg");

                    this.UipTools.Dialog.Progress.Hide();
                    this.UipTools.Dialog.Message.ShowModal(startSimulationFailedMessage, checkValueMessage, invalidValueMessage, MessageButtonPreset.Ok, MessageIcon.Error);
                    base.ApplyChangesSync(operationCallback);
                    return;
                }
            }
            else
            {
                cmdClass = 71;
                data = 0;
            }

            // IsStartSimulationVisible still reflects the chosen action here, so it selects the
            // progress text and, on failure, the headline message.
            var progressMessage = this.IsStartSimulationVisible ? ResourceManager.FindString("STR_StartingSimulation") : ResourceManager.FindString("STR_StoppingSimulation");
            this.UipTools.Dialog.Progress.UpdateText(progressMessage);

            var result = this.UipTools.Device.Send65kCommand(cmdClass, cmd, data, QueuePriority.High);
            if (result.Status == Solmera65kCommandStatus.Success)
            {
                this.UipTools.Dialog.Progress.UpdateText(string.Empty);
                this.success = true;
            }
            else
            {
                string mainMessage = string.Empty;
                if (this.IsStartSimulationVisible)
                {
                    mainMessage = ResourceManager.FindString("STR_StartSimulationFailedMsg");
                }
                else
                {
                    mainMessage = ResourceManager.FindString("STR_StopSimulationFailedMsg");
                }

                string errorMessage;
                string additionalMessage;
                // DeviceError and CheckSumMismatch direct the user to the device, any other status
                // to the connection.
                if (result.Status == Solmera65kCommandStatus.DeviceError || result.Status == Solmera65kCommandStatus.CheckSumMismatch)
                {
                    errorMessage = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    additionalMessage = string.Format(ResourceManager.FindString("STR_ErrorStartingStoppingSimulationMsg"), result.Status, result.DetailedStatus);
                }
                else
                {
                    errorMessage = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    additionalMessage = string.Format(ResourceManager.FindString("STR_ErrorStartingStoppingSimulationMsg"), result.Status, result.DetailedStatus);
                }

                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal(mainMessage, errorMessage, additionalMessage, MessageButtonPreset.Ok, MessageIcon.Error);
            }

            // Waits the same 2000 ms used for the delayed progress hide before the base apply
            // runs.
            if (this.success)
            {
                // Make delay to allow device restart smoothly
                this.UipTools.Dialog.Progress.Hide(true, 2000);
                System.Threading.Thread.Sleep(2000);
            }

            base.ApplyChangesSync(operationCallback);
        }

        protected override void ApplyChangesCommandExecute(string str)
        {
            this.UipTools.Dialog.Progress.Show();
            base.ApplyChangesCommandExecute(str);
        }

        protected override void ApplyChangesCallback()
        {
            base.ApplyChangesCallback();
            if (this.success)
            {
                this.UipTools.Navigation.ExecuteNavigateBack();
            }
        }

        /// <summary>
        /// The value parameter is checked only when starting, and only if it has been registered;
        /// stopping sends no value.
        /// </summary>
        protected override bool CheckValidationError()
        {
            bool validationError = false;
            if (this.isStartSimulationVisible)
            {
                if (this.Parameters.Parameters.ContainsKey(this.variableValueRef))
                {
                    validationError = this.Parameters[this.variableValueRef].ErrorStatus.Validation.IsSet;
                }
            }

            return validationError ? validationError : base.CheckValidationError();
        }

        /// <summary>
        /// Returns true unconditionally, so an apply is not blocked for lack of edited values.
        /// </summary>
        protected override bool CheckValuesUpdated()
        {
            return true;
        }

        /// <summary>
        /// A status that does not parse as uint is treated like a cleared bit and shows Start. For
        /// example, status 0x10000001 shows Stop and 0x00000001 shows Start.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            uint status;
            if (uint.TryParse(this.Parameters[this.variableStatusRef].DisplayValue, out status))
            {
                if ((status & 0x10000000) == 0x10000000)
                {
                    this.IsStopSimulationVisible = true;
                }
                else
                {
                    this.IsStartSimulationVisible = true;
                }
            }
            else
            {
                this.IsStartSimulationVisible = true;
            }

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Switches from the Stop button back to Start, so the next apply sends a start command
        /// with the entered value.
        /// </summary>
        private void EditSimulationCommandExecute(string str)
        {
            this.IsStopSimulationVisible = false;
            this.IsStartSimulationVisible = true;
        }
    }
}
