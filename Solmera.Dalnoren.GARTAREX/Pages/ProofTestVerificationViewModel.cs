/*
 * Drives the proof test page. It reads the device's stored proof test record and maps it onto one
 * of seven feature tiles. It also tracks the active alert symbol and alert count from an alert
 * summary bit field. Each test launch is gated behind a multidrop check, a primary variable check
 * and an alert confirmation. The builder fills in the masks, option name, register name and the
 * two watched parameters after construction, and Initialize must build FeatureItems before Load,
 * Translate or any refresh runs. Change handlers on the alert summary and device option
 * parameters, plus the refresh callbacks, keep AlertStatus, AlertsCount, the enabled flags and the
 * tile results current, and Dispose detaches both handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    ///     Proof test and verification view model.
    /// </summary>
    public class ProofTestVerificationViewModel : DevicePageBase
    {
        #region Fields

        /// <summary>
        /// Guards Dispose against running twice and makes OptionsChanged ignore events that arrive
        /// after disposal.
        /// </summary>
        private bool disposed;
        private bool isSmartProofTestEnabled;
        /// <summary>
        /// Starts true so the feature reads as disabled until UpdateSoftwareOptions has read the
        /// option; the two flags are always written as opposites.
        /// </summary>
        private bool isSmartProofTestDisabled = true;

        private IParameterViewModel alertSummaryParameter;

        private IParameterViewModel deviceOptionsParameter;

        private int alertStatus;

        private int alertsCount;

        private bool isProofTestResultLoaded;

        private string selectedFeature;

        private PtFeatureItem lastExecutedPtResult;

        #endregion Fields
        #region Public Properties

        /// <inheritdoc />
        public override string Name => "ProofTest";

        #endregion Public Properties
        #region Internal Properties

        public bool IsSmartProofTestDisabled
        {
            get => isSmartProofTestDisabled;
            private set => this.Set(nameof(this.IsSmartProofTestDisabled), ref isSmartProofTestDisabled, value);
        }

        public bool IsSmartProofTestEnabled
        {
            get => isSmartProofTestEnabled;
            private set => this.Set(nameof(this.IsSmartProofTestEnabled), ref isSmartProofTestEnabled, value);
        }

        /// <summary>
        /// Maps an alert symbol key to the alert bits that raise it. ReverseComparer fixes the
        /// order in which UpdateAlerts tests the keys, and the first key that matches wins.
        /// </summary>
        internal IDictionary<int, uint> AlertStatusMask { get; } = new SortedDictionary<int, uint>(new ReverseComparer<int>());

        /// <summary>
        /// Only alert summary bits inside this mask are counted into AlertsCount.
        /// </summary>
        internal uint AlertsCountMask { get; set; }

        /// <summary>
        /// Swapping the parameter moves the DisplayValue subscription. The old instance is unhooked
        /// first, so assigning the same instance again leaves exactly one handler, and assigning
        /// null, as Dispose does, leaves none.
        /// </summary>
        internal IParameterViewModel AlertSummaryParameter
        {
            get => alertSummaryParameter;

            set
            {
                if (alertSummaryParameter != null)
                {
                    alertSummaryParameter.PropertyChanged -= this.OnAlertSummaryChanged;
                }

                if (alertSummaryParameter != value)
                {
                    alertSummaryParameter = value;
                }

                if (alertSummaryParameter != null)
                {
                    alertSummaryParameter.PropertyChanged += this.OnAlertSummaryChanged;
                }
            }
        }

        /// <summary>
        /// Same subscription swap as AlertSummaryParameter, wired to OptionsChanged.
        /// </summary>
        internal IParameterViewModel DeviceOptionsParameter
        {
            get => deviceOptionsParameter;

            set
            {
                if (deviceOptionsParameter != null)
                {
                    deviceOptionsParameter.PropertyChanged -= this.OptionsChanged;
                }

                if (deviceOptionsParameter != value)
                {
                    deviceOptionsParameter = value;
                }

                if (deviceOptionsParameter != null)
                {
                    deviceOptionsParameter.PropertyChanged += this.OptionsChanged;
                }
            }
        }

        /// <summary>
        /// Name of the boolean device option read by UpdateSoftwareOptions; the builder's
        /// DeviceOptions part sets it.
        /// </summary>
        internal string ProofTestOption { get; set; }

        /// <summary>
        /// Bit mask that IsDeviceInMultidrop requires to be fully set in the analog output status
        /// value.
        /// </summary>
        protected internal uint MultiDropModeStatus { get; set; }

        /// <summary>
        /// Name of the register read on each feature command to detect multidrop.
        /// </summary>
        protected internal string AnalogOutputStatusRegister { get; set; }
        #endregion Internal Properties
        #region Constructors and Finalizers

        /// <summary>
        ///     Initializes a new instance of the <see cref="ProofTestVerificationViewModel" /> class.
        /// </summary>
        internal ProofTestVerificationViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_SmartProofTest";

            // The command argument is a feature path string, which FeatureCommandExecute uses both
            // for its switch and as the navigation target.
            this.FeatureCommand = new RelayCommand<string>(this.FeatureCommandExecute);
            // PV assignment and alert summary use default handling. The serial number and the four
            // proof test record parameters are polled, and UpdateProofTestResults reads all five
            // of them.
            this.Parameters.AddParameter("AoutCtrl-PVAssignment");
            this.Parameters.AddParameter("AlertBitTree-AlertSummary");
            this.Parameters.AddParameter("DeviceInfo-SerialNo", ParameterHandling.Poll);
            this.Parameters.AddParameter("CM_ProofTest-TestType", ParameterHandling.Poll);
            this.Parameters.AddParameter("CM_ProofTest-TestDate", ParameterHandling.Poll);
            this.Parameters.AddParameter("CM_ProofTest-Result", ParameterHandling.Poll);
            this.Parameters.AddParameter("CM_ProofTest-ChkSum", ParameterHandling.Poll);
        }
        #endregion Constructors and Finalizers

        #region Public Methods and Operators
        /// <summary>
        /// Reacts only to DisplayValue changes. A value that does not parse as uint leaves
        /// AlertStatus and AlertsCount unchanged.
        /// </summary>
        private void OnAlertSummaryChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayValue")
            {
                if (uint.TryParse(this.AlertSummaryParameter?.DisplayValue, out uint temp))
                {
                    this.UpdateAlerts(temp);
                }
            }
        }
        #endregion
        #region Public Properties

        public ICommand FeatureCommand { get; }

        /// <summary>
        /// Set true by UpdateProofTestResults once type, result and date all have values, even when
        /// the type is out of range; nothing here sets it back to false.
        /// </summary>
        public bool IsProofTestResultsLoaded
        {
            get => isProofTestResultLoaded;
            set => this.Set(nameof(this.IsProofTestResultsLoaded), ref isProofTestResultLoaded, value);
        }

        public int AlertStatus
        {
            get => alertStatus;
            private set => this.Set(nameof(this.AlertStatus), ref alertStatus, value);
        }

        public int AlertsCount
        {
            get => alertsCount;
            private set => this.Set(nameof(this.AlertsCount), ref alertsCount, value);
        }

        public ObservableCollection<PtFeatureItem> FeatureItems { get; set; }

        /// <summary>
        /// Holds the tile whose stored record passed the checksum test, or null when no record is
        /// valid.
        /// </summary>
        public PtFeatureItem LastExecutedPtResult
        {
            get => lastExecutedPtResult;
            set => this.Set(nameof(LastExecutedPtResult), ref lastExecutedPtResult, value);
        }

        /// <summary>
        /// Set from the command argument before the alert and PV checks, so it keeps the last
        /// requested feature even when that launch is refused.
        /// </summary>
        public string SelectedFeature
        {
            get => selectedFeature;
            private set => this.Set(nameof(this.SelectedFeature), ref selectedFeature, value);
        }

        /// <inheritdoc />
        public override void Translate()
        {
            // Relies on Initialize having built FeatureItems; each tile's caption and description
            // are translated before the base page.
            foreach (PtFeatureItem feature in this.FeatureItems)
            {
                feature.ButtonCaption.Translate();
                feature.Description.Translate();
            }

            base.Translate();
        }
        #endregion Public Properties

        #region Methods

        /// <inheritdoc />
        public override void Load()
        {
            // Base loading runs first, then the tiles are filled from the current parameter
            // values.
            base.Load();

            this.UpdateProofTestResults();
        }

        /// <inheritdoc />
        protected override void Initialize()
        {
            // The order matters because UpdateProofTestResults indexes this list by test type
            // minus one, so type 1 selects the (A) tile and type 5 the (E) tile. The FeaturePath
            // values match the case labels in FeatureCommandExecute.
            this.FeatureItems = new ObservableCollection<PtFeatureItem>
            {
                new PtFeatureItem
                {
                    ButtonCaption = new LocalizedString("STR_PTWA"),
                    Description = new LocalizedString("STR_Feature(A)"),
                    FeaturePath = "Proof Test (A)",
                    DeviceResult = new PtDeviceResult(),
                    IsExecuted = false
                },
                new PtFeatureItem
                {
                    ButtonCaption = new LocalizedString("STR_PTWB"),
                    Description = new LocalizedString("STR_Feature(B)"),
                    FeaturePath = "Proof Test (B)",
                    DeviceResult = new PtDeviceResult(),
                    IsExecuted = false
                },
                new PtFeatureItem
                {
                    ButtonCaption = new LocalizedString("STR_PTWC"),
                    Description = new LocalizedString("STR_Feature(C)"),
                    FeaturePath = "Proof Test (C)",
                    DeviceResult = new PtDeviceResult(),
                    IsExecuted = false
                },
                new PtFeatureItem
                {
                    ButtonCaption = new LocalizedString("STR_PTWD"),
                    Description = new LocalizedString("STR_Feature(D)"),
                    FeaturePath = "Proof Test (D)",
                    DeviceResult = new PtDeviceResult(),
                    IsExecuted = false
                },
                new PtFeatureItem
                {
                    ButtonCaption = new LocalizedString("STR_PTWE"),
                    Description = new LocalizedString("STR_SmartEchoLevelTest"),
                    FeaturePath = "Proof Test (E)",
                    DeviceResult = new PtDeviceResult(),
                    IsExecuted = false
                },
                new PtFeatureItem
                {
                    ButtonCaption = new LocalizedString("STR_PTWF"),
                    Description = new LocalizedString("STR_Feature(F)"),
                    FeaturePath = "Proof Test (F)",
                    DeviceResult = new PtDeviceResult(),
                    IsExecuted = false
                },
                new PtFeatureItem
                {
                    ButtonCaption = new LocalizedString("STR_PTWG"),
                    Description = new LocalizedString("STR_Feature(G)"),
                    FeaturePath = "Proof Test (G)",
                    DeviceResult = new PtDeviceResult(),
                    IsExecuted = false
                }
            };

            base.Initialize();
        }

        /// <inheritdoc />
        protected override void RefreshValuesCallback()
        {
            // Both refresh paths re-read the option before the results, so the enabled flags and
            // tile states are updated before the base callback runs.
            this.UpdateSoftwareOptions();
            this.UpdateProofTestResults();

            base.RefreshValuesCallback();
        }

        /// <inheritdoc />
        protected override void ForceRefreshValuesCallback()
        {
            this.UpdateSoftwareOptions();
            this.UpdateProofTestResults();

            base.ForceRefreshValuesCallback();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return at once, so handlers are detached and the base is disposed
            // only once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Assigning null through the setters unhooks OptionsChanged and
                // OnAlertSummaryChanged from their parameters.
                this.DeviceOptionsParameter = null;
                this.AlertSummaryParameter = null;
            }

            this.disposed = true;
            base.Dispose(disposing);
        }

        private void UpdateProofTestResults()
        {
            // Every tile is reset first, so a record that fails a later check leaves all tiles not
            // executed and not passed.
            this.ClearProofTestResults();

            // All three record parameters must have validated values. Otherwise the tiles stay
            // cleared and IsProofTestResultsLoaded keeps its previous value.
            if (this.Parameters["CM_ProofTest-TestType"].ValidatedDisplayValueConverted != null
                && this.Parameters["CM_ProofTest-Result"].ValidatedDisplayValueConverted != null
                && this.Parameters["CM_ProofTest-TestDate"].ValidatedDisplayValueConverted != null)
            {
                var displayType = (PtType)this.Parameters["CM_ProofTest-TestType"].ValidatedDisplayValueConverted;
                // Types above None up to EmptyBin are accepted. Type minus one indexes
                // FeatureItems, so type 1 picks the (A) tile.
                if (displayType > PtType.None && displayType <= PtType.EmptyBin)
                {
                    PtFeatureItem featureItem = this.FeatureItems[(int)displayType - 1];

                    // A new result object replaces the tile's DeviceResult, and the checksum below
                    // is computed from these values.
                    featureItem.DeviceResult = new PtDeviceResult
                    {
                        Type = displayType,
                        Result = (uint)this.Parameters["CM_ProofTest-Result"].ValidatedDisplayValueConverted,
                        Date = (DateTime)this.Parameters["CM_ProofTest-TestDate"].ValidatedDisplayValueConverted
                    };

                    // Set if the test passed 
                    featureItem.IsPassed = featureItem.DeviceResult.Result == 0;

                    // Without both a checksum and a serial number the tile stays not executed,
                    // even though IsPassed may already be true.
                    if (this.Parameters["CM_ProofTest-ChkSum"].ValidatedDisplayValueConverted != null 
                        && this.Parameters["DeviceInfo-SerialNo"].ValidatedDisplayValueConverted != null)
                    {

                        uint? serialNo = (uint?)this.Parameters["DeviceInfo-SerialNo"]?.ValidatedDisplayValueConverted;
                        // The stored checksum must equal one computed from the new result and the
                        // serial number; only then does the tile count as executed.
                        uint checksum = PtResultPostman.CalculateChecksum(featureItem.DeviceResult, serialNo ?? default(uint));
                        uint deviceChecksum =
                            (uint?)this.Parameters["CM_ProofTest-ChkSum"]?.ValidatedDisplayValueConverted ?? default(uint);
                        featureItem.IsExecuted = checksum == deviceChecksum; // Valid checksum
                    }

                    // A record with a missing or mismatched checksum leaves no last executed
                    // result.
                    this.LastExecutedPtResult = featureItem.IsExecuted ? featureItem : null;
                }

                this.IsProofTestResultsLoaded = true;
            }
        }

        private void ClearProofTestResults()
        {
            // Only the two flags are reset; each tile's DeviceResult keeps its last value.
            foreach (PtFeatureItem featureItem in this.FeatureItems)
            {
                featureItem.IsExecuted = featureItem.IsPassed = false;
            }

            this.LastExecutedPtResult = null;
        }

        private void OptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            if (e.PropertyName == "DisplayValue")
            {
                this.UpdateSoftwareOptions();
            }
        }

        private void UpdateSoftwareOptions()
        {
            // The option value is cast to bool and negated. IsSmartProofTestEnabled is derived
            // from the result, so the two properties stay opposite.
            this.IsSmartProofTestDisabled = !(bool)this.UipTools.Device.Options.GetBoolOption(this.ProofTestOption);
            this.IsSmartProofTestEnabled = !this.IsSmartProofTestDisabled;
        }

        private void UpdateAlerts(uint status)
        {
            var isAlertActive = false;
            // Keys are visited in AlertStatusMask's sorted order, and the first key whose bits
            // overlap status sets AlertStatus; if nothing overlaps, AlertStatus falls back to 0.
            foreach (KeyValuePair<int, uint> kvp in this.AlertStatusMask)
            {
                if ((status & kvp.Value) != 0)
                {
                    // Set the symbol (priority has been handled by ordering the Dictionary)
                    this.AlertStatus = kvp.Key;
                    
                    isAlertActive = true;
                    break;
                }
            }

            if (!isAlertActive)
            {
                AlertStatus = 0;
            }

            // Compute alerts count
            status &= this.AlertsCountMask;
            int count = default(int);
            // Counts set bits by clearing the lowest one on each pass. With AlertsCountMask 0b0110
            // and status 0b1110, status becomes 0b0110, then 0b0100, then 0, giving AlertsCount 2.
            while (status != default(uint))
            {
                status &= status - 1; // Remove the last bit set to 1 in status
                count++;
            }

            AlertsCount = count;
        }

        private void FeatureCommandExecute(string selectedFeature)
        {
            // Reads the device first; in multidrop mode a message is shown there and
            // SelectedFeature is left unchanged.
            if (this.IsDeviceInMultidrop()) 
                return;

            this.SelectedFeature = selectedFeature;
            switch (this.SelectedFeature)
            {
                // Tests A, B, C, E and F also require the primary variable assignment check; D, G
                // and any other path skip it.
                case "Proof Test (A)":
                case "Proof Test (B)":
                case "Proof Test (C)":
                case "Proof Test (E)":
                case "Proof Test (F)":
                {
                    if (this.IsPVLevelOrDistance())
                    {
                        // The confirmation appears only when AlertsCount is not zero, and
                        // answering No aborts the launch.
                        if (this.AlertsCount != 0 && !this.ProceedWithAlerts())
                        {
                            return;
                        }

                        // The feature path is also the navigation target.
                        this.UipTools.Navigation.ExecuteNavigate(this.SelectedFeature, true);
                    }
                    else
                    {
                        // When the PV assignment is not accepted, an informational dialog is shown
                        // and no navigation happens.
                        this.UipTools.Dialog.Message.ShowModal(
                            ResourceManager.FindString("STR_PrimaryVariableTitle"),
                            ResourceManager.FindString("STR_PrimaryVariableInfo"),
                            null,
                            MessageButtonPreset.OK);
                    }

                    break;
                }

                // Same alert gate and navigation as above, without the PV check.
                default:
                {
                    if (this.AlertsCount != 0 && !this.ProceedWithAlerts())
                    {
                        return;
                    }

                    this.UipTools.Navigation.ExecuteNavigate(this.SelectedFeature, true);
                    break;
                }
            }
        }

        private bool IsDeviceInMultidrop()
        {
            bool isInMultidrop = false;

            // Reads the register named by AnalogOutputStatusRegister at normal priority and uses
            // only the first result.
            List<ReadResult> results = this.UipTools.Device.ReadParameters(
                new List<string> { this.AnalogOutputStatusRegister },
                QueuePriority.Normal);

            // Multidrop needs a successful read, a value that parses as uint, and every bit of
            // MultiDropModeStatus set. With mask 4, a status of 5 (0b101) matches and 3 (0b011)
            // does not. A failed read or an unparsable value counts as not multidrop.
            if (results[0].Status == ReadStatus.Succeeded &&
                uint.TryParse(results[0].Value.ToString(), out uint analogOutputStatus) &&
                (analogOutputStatus & this.MultiDropModeStatus) == this.MultiDropModeStatus)
            {
                string title = ResourceManager.FindString("STR_MultidropModeTitle");
                string message = ResourceManager.FindString("STR_MultidropModeMsg");

                // The progress dialog is hidden before the modal message is shown.
                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal(
                    title,
                    message,
                    string.Empty,
                    MessageButtonPreset.OK);
                isInMultidrop = true;
            }
            return isInMultidrop;
        }

        private bool ProceedWithAlerts()
        {
            string title = ResourceManager.FindString("STR_ActiveAlertsPresent");
            string message =
                $"{ResourceManager.FindString("STR_PTActiveAlertsInfo")}\n\n{ResourceManager.FindString("STR_DoYouWishToProceed")}";
            // Warning dialog with Yes and No buttons; only Yes lets the caller continue.
            MessageResult result = this.UipTools.Dialog.Message.ShowModal(
                title,
                message,
                string.Empty,
                MessageButtonPreset.YesNo,
                MessageIcon.Warning);

            return result == MessageResult.Yes;
        }

        private bool IsPVLevelOrDistance()
        {
            // Only the display values "0" and "1" pass; any other text is rejected.
            string parameter = this.Parameters["AoutCtrl-PVAssignment"].DisplayValue;
            return parameter.Equals("0") || parameter.Equals("1");
        }
        #endregion Methods

        #region Nested Types

        /// <summary>
        /// One tile per proof test, holding a localized caption and description, the path used for
        /// navigation and the last device result. IsExecuted marks a stored record with a matching
        /// checksum, and IsPassed marks a zero result code.
        /// </summary>
        public class PtFeatureItem : ObservableObject
        {
            private bool isExecuted;
            private bool isPassed;

            public LocalizedString ButtonCaption { get; set; }

            public LocalizedString Description { get; set; }

            public string FeaturePath { get; set; }

            private PtDeviceResult result;

            public PtDeviceResult DeviceResult
            {
                get => result;
                set => this.Set(nameof(DeviceResult), ref result, value);
            }

            public bool IsExecuted
            {
                get => isExecuted;
                set => this.Set(nameof(IsExecuted), ref isExecuted, value);
            }

            public bool IsPassed
            {
                get => isPassed;
                set => this.Set(nameof(IsPassed), ref isPassed, value);
            }
        }
        #endregion Nested Types
    }
}
