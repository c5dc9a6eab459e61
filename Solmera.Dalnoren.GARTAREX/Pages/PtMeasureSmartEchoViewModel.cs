/*
 * Drives the proof-test step that puts the device into Smart Echo mode. The measure command first
 * checks for simulation by mapping the PV assignment to a level or ullage status parameter and
 * testing one status bit, and if the device is simulating it shows an error and stops. Otherwise
 * it warns the user, locks communication and, on a thread-pool thread, reads SmartEchoLevelLocal
 * and passes it to SmartEchoModeSwitcher.Enable, then unlocks. A successful enable unlocks the
 * next page, blocks the previous one and suppresses the warning on later starts.
 * SmartEchoTestHelper is static state shared with other pages.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Pages;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    public class PtMeasureSmartEchoViewModel : PtStepViewModelBase
    {
        /// <summary>
        /// Bit 28 of the mapped status word; CheckSimulationStatus treats a status with this bit
        /// set as simulation.
        /// </summary>
        private readonly uint simulationStatusBit = 0x10000000;

        private LocalizedString title;
        private LocalizedString subTitle;

        private bool isSmartEchoModeActive = false;
        private bool isConfigureSmartEchoLinkHide = false;

        public PtMeasureSmartEchoViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional = false)
            : base(uipTools, parentPage, isOptional)
        {
            // The PV assignment's display value selects which status parameter
            // CheckSimulationStatus reads; the keys 0 and 1 below are those values.
            PVAssignmentParameter = AddParameter("AoutCtrl-PVAssignment");
            VariableMappingStatusMap = new Dictionary<uint, string>
            {
                { 0, "CM_DvValues-Level_Status" },
                { 1, "CM_DvValues-Ullage_Status" }
            };

            Parameters.AddParameter("CM_DvValues-Level_Status");
            Parameters.AddParameter("CM_DvValues-Ullage_Status");
            Parameters.AddParameter("SmartEchoLevelLocal");

            MeasureSmartEchoCommand = new RelayCommand<string>(StartCommandExecute);

            ConfigureSmartEchoBtnHitCommand = new RelayCommand<string>(ExecuteConfigureSmartEchoBtnHitCommand);
        }

        #region Public Properties

        public ICommand MeasureSmartEchoCommand { get; }

        public ICommand ConfigureSmartEchoBtnHitCommand { get; }

        public override string Name => "PtMeasutreSmartEcho";

        public LocalizedString Title { get { return title; } set { Set(() => this.Title, ref title, value); } }

        public LocalizedString SubTitle { get { return subTitle; } set { Set(() => this.SubTitle, ref subTitle, value); } }

        public bool IsSmartEchoModeActive { get { return isSmartEchoModeActive; } set { Set(() => this.IsSmartEchoModeActive, ref isSmartEchoModeActive, value); } }

        public bool IsConfigureSmartEchoLinkHide { get { return isConfigureSmartEchoLinkHide; } set { Set(() => this.IsConfigureSmartEchoLinkHide, ref isConfigureSmartEchoLinkHide, value); } }

        /// <summary>
        /// The constructor leaves this and RefreshParametersList unset, so both must be assigned
        /// before the measure command runs, because the worker uses them.
        /// </summary>
        public SmartEchoModeSwitcher SmartEchoModeSwitcher { get; set; }

        public List<string> RefreshParametersList { get; internal set; }
        #endregion Public Properties

        private IParameterViewModel PVAssignmentParameter { get; set; } 

        private IDictionary<uint, string> VariableMappingStatusMap { get; set; }

        /// <summary>
        /// Set only after a successful enable, so later starts skip the warning dialog.
        /// </summary>
        private bool IsWarningAlertNotRequired { get; set; }

        #region Overrides    

        public override bool CanMoveToNextPage()
        {
            return this.isSmartEchoModeActive && base.CanMoveToNextPage();
        }

        public override bool CanMoveToPreviousPage()
        {
            return !IsConfigureSmartEchoLinkHide && base.CanMoveToPreviousPage();
        }

        /// <summary>
        /// Title and SubTitle are never assigned in this class and are dereferenced here, so they
        /// must be set before Translate runs.
        /// </summary>
        public override void Translate()
        {
            Title.Translate();
            SubTitle.Translate();
            base.Translate();
        }

        #endregion Overrides

        #region Private Methods

        /// <summary>
        /// The feature name comes from the command parameter; after navigating it sets the static
        /// skip flag, which this class never reads.
        /// </summary>
        private void ExecuteConfigureSmartEchoBtnHitCommand(string selectedFeature)
        {
            UipTools.Navigation.ExecuteNavigate(selectedFeature, true);
            SmartEchoTestHelper.SkipNavigateOutConfirmationCheck = true;
        }

        private void StartCommandExecute(string parameter)
        {
            if (!CheckSimulationStatus())
            {
                string msg1 = ResourceManager.FindString("STR_StartingSmartEchoTestChangeDeviceOutput");

                //Added Warning Message for Smart Echo - ProofTest
                string msg2 = ResourceManager.FindString("STR_SmartEchoTestWarningMessage");

                // Short-circuit: once an earlier enable has succeeded the dialog is not shown;
                // otherwise only OK continues, and Cancel drops the start.
                if (IsWarningAlertNotRequired || UipTools.Dialog.Message.ShowModal(msg1, msg2, string.Empty, MessageButtonPreset.OkCancel,
                    MessageIcon.Warning) == MessageResult.Ok)
                {
                    // If the lock is refused the start is dropped and no worker is queued.
                    if (LockCommunication())
                    {
                        // The worker owns the lock from here on, and ConfigureSmartEchoModeMode
                        // releases it.
                        ThreadPool.QueueUserWorkItem(_ =>
                        {
                            ConfigureSmartEchoModeMode();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the device is simulating, after showing an error. Example:
        /// PVAssignment "1" maps to CM_DvValues-Ullage_Status, and a status of "268435456"
        /// (0x10000000) has the bit set, so the result is true. A non-numeric assignment, an
        /// unmapped value such as "5" or an unparsable status gives false.
        /// </summary>
        private bool CheckSimulationStatus()
        {
            var isSimulationModeActive = false;
            var variableSupportingStatus = this.PVAssignmentParameter.DisplayValue;
            uint varStatus;
            string statusParameterName;

            if (uint.TryParse(variableSupportingStatus, out varStatus) && this.VariableMappingStatusMap.TryGetValue(varStatus, out statusParameterName))
            {
                uint longStatus;
                isSimulationModeActive = uint.TryParse(this.Parameters[statusParameterName].DisplayValue, out longStatus) &&
                                            (longStatus & this.simulationStatusBit) == this.simulationStatusBit;
            }

            if (isSimulationModeActive)
            {
                var message = ResourceManager.FindString("STR_DeviceIsInSimulationMode");
                var detailInfo = ResourceManager.FindString("STR_SmartEchoLevelTestNotAvailableInSimulationMode");

                this.UipTools.Dialog.Message.ShowModal(message, detailInfo, string.Empty, MessageButtonPreset.Ok, MessageIcon.Error);
            }

            return isSimulationModeActive;
        }

        private void ConfigureSmartEchoModeMode()
        {
            if (!this.IsSmartEchoModeActive)
            {
                this.UipTools.Dialog.Progress.Show();
                // Level stays 0 when SmartEchoLevelLocal is not found.
                float level = 0;
                var parameter = this.Parameters["SmartEchoLevelLocal"];
                if (parameter != null)
                {
                    level = (float)parameter.ValidatedDisplayValueConverted;
                }

                // Enable's return value alone decides the mode flag, and with it next-page
                // permission.
                this.IsSmartEchoModeActive = this.SmartEchoModeSwitcher.Enable(level);
                if (this.IsSmartEchoModeActive)
                {
                    IsConfigureSmartEchoLinkHide = true;
                    this.UipTools.Device.ReadParameters(this.RefreshParametersList, QueuePriority.Low);
                    this.IsWarningAlertNotRequired = true;
                }

                this.UipTools.Dialog.Progress.Hide();
            }

            // Runs in both branches and releases the lock taken in StartCommandExecute.
            UnlockCommunication();
        }

        /// <summary>
        /// A null name returns null without registering anything; otherwise the parameter is
        /// registered for on-request reading and its view model is returned.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName)
        {
            if (parameterName == null)
            {
                return null;
            }

            Parameters.AddParameter(parameterName, ParameterHandling.ReadOnRequest);

            return Parameters[parameterName];
        }
        #endregion Private Methods
    }

    /// <summary>
    /// Static properties shared across pages and threads without synchronization; ProofTestResults
    /// is assigned by PtSummaryViewModel's constructor.
    /// </summary>
    public static class SmartEchoTestHelper
    {
        public static bool SkipNavigateOutConfirmationCheck
        {
            get;
            set;
        }

        public static PtStepResult[] ProofTestResults
        {
            get;
            set;
        }
    }
}
