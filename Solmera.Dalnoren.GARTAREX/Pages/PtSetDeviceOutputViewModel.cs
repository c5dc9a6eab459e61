/*
 * Drives the proof test step that puts the device output into fixed current mode at DeviceOutput.
 * The command shows a warning unless it was already dismissed, locks communication and runs the
 * switch on a thread pool thread. Success sets IsFixedCurrentModeActive, which CanMoveToNextPage
 * requires, reads the refresh parameters and raises SimulationSuccessComplete. Refreshes push
 * DeviceOutput into the target output parameter and raise UpdateTankControl, and moving back is
 * always refused.
 */
using System.Collections.Generic;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    using System.Windows.Input;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls.Dialog;

    public class PtSetDeviceOutputViewModel : PtStepViewModelBase
    {
        private LocalizedString title;
        private LocalizedString subTitle;
        private string buttonCaption;
        private bool isFixedCurrentModeActive;

        public PtSetDeviceOutputViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional = false)
            : base(uipTools, parentPage, isOptional)
        {
            // SetDeviceOutputExecute ignores the command's string argument.
            this.SetDeviceOutputCommand = new RelayCommand<string>(this.SetDeviceOutputExecute);
        }

        public delegate void UpdateTankControlDelegate(float deviceOutput);

        public event UpdateTankControlDelegate UpdateTankControl;

        public delegate void SimulationSuccessCompleteDelegate();

        public event SimulationSuccessCompleteDelegate SimulationSuccessComplete;

        public ICommand SetDeviceOutputCommand { get; }

        public override string Name
        {
            get { return "PtSetDeviceOutputStep"; }
        }

        public LocalizedString Title
        {
            get { return this.title; }
            set { this.Set(ref this.title, value); }
        }

        public LocalizedString SubTitle
        {
            get { return this.subTitle; }
            set { this.Set(ref this.subTitle, value); }
        }

        public string ButtonCaption
        {
            get { return this.buttonCaption; }
            set { this.Set(ref this.buttonCaption, value); }
        }

        public float DeviceOutput { get; set; }

        public bool IsFixedCurrentModeActive
        {
            get { return this.isFixedCurrentModeActive; }
            set { this.Set(ref this.isFixedCurrentModeActive, value); }
        }

        public FixedCurrentModeSwitcher CurrentModeSwitcher { get; set; }

        public List<string> RefreshParametersList { get; internal set; }

        /// <summary>
        /// Becomes true after the first successful switch, so later attempts skip the warning
        /// dialog.
        /// </summary>
        public bool IsWarningAlertNotRequired { get; set; }

        /// <summary>
        /// The caption is rebuilt rather than translated because it embeds DeviceOutput in the
        /// localized format string.
        /// </summary>
        public override void Translate()
        {
            this.Title.Translate();
            this.SubTitle.Translate();
            this.ButtonCaption = string.Format(ResourceManager.FindString("STR_SetDeviceOutput"), this.DeviceOutput);

            base.Translate();
        }

        public override void Load()
        {
            this.ButtonCaption = string.Format(ResourceManager.FindString("STR_SetDeviceOutput"), this.DeviceOutput);

            base.Load();
        }

        public void SetDeviceOutputExecute(string obj)
        {
            var header = ResourceManager.FindString("STR_PTWWarningHeader");
            var message = ResourceManager.FindString("STR_PTWStartingSimulationWarningText");

            // The warning dialog appears only while still required, and only an Ok answer
            // proceeds. If the communication lock cannot be taken, nothing is queued.
            if (IsWarningAlertNotRequired || this.UipTools.Dialog.Message.ShowModal(header, message, string.Empty,
                              MessageButtonPreset.OkCancel,
                              MessageIcon.Warning) == MessageResult.Ok)
            {
                if (this.LockCommunication())
                {
                    // Runs off the calling thread, and ConfigureFixedCurrentMode releases the lock
                    // when it finishes.
                    ThreadPool.QueueUserWorkItem((_) => this.ConfigureFixedCurrentMode());
                }
            }
        }

        public override bool CanMoveToNextPage()
        {
            return this.IsFixedCurrentModeActive && base.CanMoveToNextPage();
        }

        public override bool CanMoveToPreviousPage()
        {
            return false;
        }

        /// <summary>
        /// Writes DeviceOutput into the target parameter's device value before the base refresh and
        /// passes the same value to UpdateTankControl listeners.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.TargetOutputParameter.DeviceParameter.Value.SetDeviceValue(this.DeviceOutput);
            this.UpdateTankControl?.Invoke(this.DeviceOutput);

            base.RefreshValuesCallback();
        }

        protected void ConfigureFixedCurrentMode()
        {
            this.UipTools.Dialog.Progress.Show(string.Format(ResourceManager.FindString("STR_SettingDeviceOutputToMa"), this.DeviceOutput));

            // The float is placed in a 32-bit register buffer and word 0 is read back as an
            // unsigned integer. That integer, not the float, is what Enable receives.
            RegistersData32 data = new RegistersData32();
            data.PutFloat(this.DeviceOutput);            

            var actualValueMa = data.GetUInt32(0);

            // The page can advance only when Enable reports success. A failure leaves the warning
            // required and skips the parameter read and the success event.
            this.IsFixedCurrentModeActive = this.CurrentModeSwitcher.Enable(this.UipTools, actualValueMa);

            if (this.IsFixedCurrentModeActive)
            {
                ((UipTools)this.UipTools).Device.ReadParameters(this.RefreshParametersList, QueuePriority.View);
                this.SimulationSuccessComplete?.Invoke();

                // Warning alert to be shown only upon the first attempt to start simulation.
                this.IsWarningAlertNotRequired = true;
            }

            // Progress is hidden and communication unlocked on both the success and the failure
            // path.
            this.UipTools.Dialog.Progress.Hide();

            this.UnlockCommunication();
        }
    }
}
