/*
 * Builds the summary page shown after a proof test. The constructor stores the step results,
 * registers device-information parameters and publishes the results array to SmartEchoTestHelper.
 * Load, Translate and RefreshValuesCallback all go through BeginLoadValues, which moves to the UI
 * dispatcher, builds a fresh row list in LoadValues and swaps it into Items, and LoadValues also
 * sets IsPassed and IsFailed. The save command appends value rows to Items, stores a ProofTestTool
 * under "PtwResults" and navigates to "PtSaveReport".
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    public class PtSummaryViewModel : WizardPageBase
    {
        private List<SummaryEntryBase> items;
        private bool disposed;
        private bool isPassed;
        private bool isFailed;
        private List<SummaryEntryBase> testResults;
        private LocalizedString printReportInfo;
        private LocalizedString summaryTitle;
        private LocalizedString infoHeader;
        private LocalizedString resultHeader;
        private LocalizedString deviceInfoHeader;
        private LocalizedString ptLabel;
        private LocalizedString ptRunningDate;
        private LocalizedString ptFeatureName;
        /// <summary>
        /// results must not be null, because LoadValues and the save command enumerate it. Label
        /// strings such as InfoHeader are not set here and must be assigned before Load or
        /// Translate, which dereference them.
        /// </summary>
        public PtSummaryViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional, PtStepResult[] results, UI.Pages.PtType proofTestType)
                : base(uipTools, parentPage, isOptional)
         {
            this.IsStepPassed = new LocalizedString("STR_PtPassed");
            this.IsStepFailed = new LocalizedString("STR_PtFailed");

            // Device-information rows come from these, and AddItem skips any that the lookup does
            // not find.
            this.Parameters.AddParameter("CM_HART-Tag", ParameterHandling.ReadOnRequest);
            this.Parameters.AddParameter("CM_HART-LongTag", ParameterHandling.ReadOnRequest);
            this.Parameters.AddParameter("CM_Factory-FinalAssemblySerialNo_0", ParameterHandling.ReadOnRequest);
            this.Parameters.AddParameter("CM_Factory-ModelCode_0", ParameterHandling.ReadOnRequest);
            this.Parameters.AddParameter("AoutCtrl-PVAssignment");
            this.Parameters.AddParameter("CM_Unit-LengthUnit", ParameterHandling.ReadOnRequest);

            PrintSaveReportCommand = new RelayCommand<string>(this.SaveReportCommandExecute);

            this.Results = results;
            this.ProofTestType = proofTestType;
            this.Items = new List<SummaryEntryBase>();

            // Shares the same array reference, not a copy.
            SmartEchoTestHelper.ProofTestResults = results;
         }

        #region Public Properties

        public ICommand PrintSaveReportCommand { get; }

        public LocalizedString PrintReportInfo { get { return this.printReportInfo; } set { Set(() => this.PrintReportInfo, ref this.printReportInfo, value); } }

        public LocalizedString SummaryTitle { get { return this.summaryTitle; } set { Set(() => this.SummaryTitle, ref this.summaryTitle, value); } }

        public LocalizedString InfoHeader { get { return this.infoHeader; } set { Set(() => this.InfoHeader, ref this.infoHeader, value); } }

        public LocalizedString ResultHeader { get { return this.resultHeader; } set { Set(() => this.ResultHeader, ref this.resultHeader, value); } }

        public LocalizedString DeviceInfoHeader { get { return this.deviceInfoHeader; } set { Set(() => this.DeviceInfoHeader, ref this.deviceInfoHeader, value); } }

        public LocalizedString PtLabel { get { return this.ptLabel; } set { Set(() => this.PtLabel, ref this.ptLabel, value); } }

        public LocalizedString PtRunningDate { get { return this.ptRunningDate; } set { Set(() => this.PtRunningDate, ref this.ptRunningDate, value); } }
        public LocalizedString PtFeatureName { get { return this.ptFeatureName; } set { Set(() => this.PtFeatureName, ref this.ptFeatureName, value); } }

        public bool IsPassed { get { return this.isPassed; } set { Set(() => this.IsPassed, ref this.isPassed, value); } }

        public bool IsFailed { get { return this.isFailed; } set { Set(() => this.IsFailed, ref this.isFailed, value); } }

        public override string Name => "PtSummary";

        public List<SummaryEntryBase> Items
        {
            get
            {
                return this.items;
            }

            private set
            {
                this.Set(() => this.Items, ref this.items, value);
            }
        }

        public List<SummaryEntryBase> TestResults { get { return this.testResults; } private set { Set(() => TestResults, ref testResults, value); } }

        public LocalizedString IsStepPassed { get; set; }

        public LocalizedString IsStepFailed { get; set; }

        public PtStepResult[] Results { get; set; }

        public IParameterViewModel LengthUnitsParameter { get; internal set; }

        #endregion Public Properties

        #region Protected Properties

        /// <summary>
        /// Handed to the ProofTestTool built by the save command.
        /// </summary>
        protected UI.Pages.PtType ProofTestType { get; }
        #endregion

        #region Overrides

        /// <summary>
        /// Does nothing until IsInitialized is true.
        /// </summary>
        public override void Load()
        {
            BeginLoadValues();
        }

        /// <summary>
        /// Rebuilds the rows from the labels' current values, then translates each label, so every
        /// label here must be non-null.
        /// </summary>
        public override void Translate()
        {
            BeginLoadValues();
            this.SummaryTitle.Translate();
            this.InfoHeader.Translate();
            this.ResultHeader.Translate();
            this.DeviceInfoHeader.Translate();
            this.PrintReportInfo.Translate();
            this.PtLabel.Translate();
            this.PtFeatureName.Translate();
            this.PtRunningDate.Translate();
            IsStepPassed.Translate();
            IsStepFailed.Translate();
            base.Translate();
        }

        public override void Close(bool silentMode)
        {
            base.Close(silentMode);

        }

        /// <summary>
        /// Always false, whatever the base would allow.
        /// </summary>
        public override bool CanMoveToPreviousPage()
        {
            return false;
        }

        #endregion Overrides

        /// <summary>
        /// Rebuilds the rows before the base refresh runs.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.BeginLoadValues();
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// A second call returns at once, and the flag it sets also makes BeginLoadValues return
        /// without loading.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.Items?.Clear();
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        protected override void RefreshValuesSync(Action operationCallback)
        {
             base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Returns early when disposed, not initialized or without a dispatcher. Off the UI thread
        /// it re-enters itself synchronously through Dispatcher.Invoke, so the list swap always
        /// runs on the UI thread.
        /// </summary>
        protected void BeginLoadValues()
        {
            if (this.disposed || !IsInitialized)
            {
                return;
            }

            if (Application.Current.Dispatcher != null)
            {
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.Invoke(() => this.BeginLoadValues());
                    return;
                }
            }
            else
            {
                return;
            }

            // Items is replaced first, raising its change, and only then is the old list emptied.
            var oldList = this.Items;

            this.Items = this.LoadValues();

            oldList?.Clear();
        }

        protected List<SummaryEntryBase> LoadValues()
        {
            // All over an empty Results is true, so having no steps counts as passed. Example: one
            // passed and one failed step give IsPassed false and IsFailed true.
            var isSummaryPassed = Results.All(x => x.IsPassed);
            if (!isSummaryPassed)
            {
                IsPassed = false;
                IsFailed = true;
            }
            else
            {
                IsPassed = true;
                IsFailed = false;
            }

            // Rows: info header, feature name, today's date reformatted with the current culture's
            // short date pattern, then the result header.
            List<SummaryEntryBase> items = new List<SummaryEntryBase>()
            {
                new SummaryEntryHeader(this.InfoHeader.Value),
                 new SummaryEntryItem(this.PtLabel.Value, this.PtFeatureName.Value),
                 new SummaryEntryItem(this.PtRunningDate.Value, DateTime.Parse(DateTime.Now.ToShortDateString()).ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern)),
                new SummaryEntryHeader(this.ResultHeader.Value),
            };

            // Same list, not a copy: every row below is appended to items.
            List<SummaryEntryBase> testResultsItems = items;

            foreach (var ptStepResult in Results)
            {
                // One row per step: title, passed or failed text, and deviation as value and unit;
                // for example "0.12" and "mm" give "0.12 mm".
                testResultsItems.Add(new SummaryEntryItem(ptStepResult.StepTitle.Value, ptStepResult.IsPassed ? this.IsStepPassed.Value : this.IsStepFailed.Value, ptStepResult.CalculatedDeviation.DisplayValue + " " + ptStepResult.CalculatedDeviation.DisplayUnit));
            }

            testResultsItems.Add(new SummaryEntryHeader(this.DeviceInfoHeader.Value));
            // The model row is fixed resource text, not read from the device.
            testResultsItems.Add(new SummaryEntryItem(ResourceManager.FindString("STR_Model"), ResourceManager.FindString("STR_Pelvato5408LevelTransmitter")));

            this.AddItem("CM_HART-Tag", testResultsItems);
            this.AddItem("CM_HART-LongTag", testResultsItems);
            this.AddItem("CM_Factory-FinalAssemblySerialNo_0", testResultsItems);
            this.AddItem("CM_Factory-ModelCode_0", testResultsItems);

            this.TestResults = this.items;

            return testResultsItems;
        }

        /// <summary>
        /// Adds the label and display text of a registered parameter; a null lookup result adds
        /// nothing.
        /// </summary>
        protected void AddItem(string name, List<SummaryEntryBase> items)
        {
            var parameter = this.Parameters[name];
            if (parameter != null)
            {
                items.Add(new SummaryEntryItem(parameter.Label.Value, parameter.DisplayValueText));
            }
        }

        /// <summary>
        /// Appends to the list shown in Items, two rows per result (device value and measured
        /// value, each with a unit), then the PV assignment row.
        /// </summary>
        private void SaveReportCommandExecute(string obj)
        {
            foreach (var result in Results)
            {
                Items.Add(new SummaryEntryItem(result.DeviceValue.DeviceParameter.Info.Name, result.DeviceValue.DisplayValue + " " + result.DeviceValue.DisplayUnit));
                Items.Add(new SummaryEntryItem(result.MeasuredValue.DeviceParameter.Info.Name, result.MeasuredValue.DisplayValue + " " + result.DeviceValue.DisplayUnit));
            }

            AddItem("AoutCtrl-PVAssignment", Items);
            // TestResults becomes the same list instance as Items.
            this.TestResults = Items;

            // The report tool is stored in CustomTools under "PtwResults" before navigating to
            // "PtSaveReport".
            this.UipTools.CustomTools["PtwResults"] = new ProofTestTool(this.TestResults, this.ProofTestType);

            this.UipTools.Navigation.ExecuteNavigate("PtSaveReport", true);
        }
    }
}
