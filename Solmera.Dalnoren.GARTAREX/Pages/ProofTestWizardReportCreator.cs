/*
 * Builds and saves the proof test report for the connected device. StartReport stores the output
 * path and asks the page to refresh its parameters. The refresh callback flattens the wizard's
 * step results and device parameters into one label/value list. CreateProofTestReport then draws
 * the sections in a fixed order: running header, title, pass/fail banner, owner details, device
 * information, test information, result tables, signatures and footer. A single vertical offset is
 * passed by ref through every draw method, and a new page starts when it nears the bottom.
 * Cancellation is checked between sections, and the outcome is reported through ExecutionOk and
 * SaveReportOk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using FontStyle = System.Drawing.FontStyle;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.GARTAREX;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.UI.Pages.ServiceTools;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Wizard page that reads device parameters through the base page's refresh and renders them
    /// into a ReportDocument. Per-run state lives in fields: subtitle strings, table flags, the
    /// output path and the token source. The members are therefore meant to be driven through
    /// StartReport, not called on their own.
    /// </summary>
    public class ProofTestWizardReportCreator : ProofTestWizardRootPage, IConfigurationReportCreator
    {
        /// <summary>
        /// Y position where drawing resumes on each page added by a page break. It lies below the
        /// running header, whose rule sits at Height + 4 = 54.
        /// </summary>
        private const int PageStartOffset = 90;

        /// <summary>
        /// Point size of the bold owner-information labels.
        /// </summary>
        private const int DefaultFontSize = 11;

        /// <summary>
        /// Despite the name, mostly used as a vertical step of 20. It is the advance for a row with
        /// an empty value, the advance between paired table lines, and the gap between the two
        /// signature lines.
        /// </summary>
        private const int DefaultLeftOffset = 20;

        /// <summary>
        /// Extra space (30) added after the device-information and test-information sections. It is
        /// also the row step in the German analog-output table.
        /// </summary>
        private const int DefaultCellHeight = 30;

        /// <summary>
        /// Left margin (40) for section titles, summary labels, signature labels and the header
        /// rule. The right end of table rules is the page width minus this margin.
        /// </summary>
        private const int DefaultOffset = 40;

        /// <summary>
        /// Base y of the running header rule, which is drawn at Height + 4.
        /// </summary>
        private const int Height = 50;

        /// <summary>
        /// X of the target/device-value column in the results tables. The English layout adds 9
        /// (giving 199); the German one uses 190 as is.
        /// </summary>
        private const int FirstColumnOffset = 190;

        /// <summary>
        /// X of the measured-value column. The English layout shifts it 20 left to 290; the German
        /// layout keeps 310.
        /// </summary>
        private const int SecondColumnOffset = 310;

        /// <summary>
        /// X where the deviation header and the deviation values start.
        /// </summary>
        private const int ThirdColumnOffset = 410;

        /// <summary>
        /// X of the pass/fail result column. Only the English level-table header ignores it and
        /// uses the page width minus 100.
        /// </summary>
        private const int FourthColumnOffset = 495;

        /// <summary>
        /// Width given to most table cells; it is also the height of the deviation header cell.
        /// </summary>
        private const int DefaultHeight = 100;

        /// <summary>
        /// The version text box is drawn at the page height minus this value.
        /// </summary>
        private const int FooterTextOffset = 42;

        /// <summary>
        /// Stroke width of the signature lines.
        /// </summary>
        private const double LineWidth = 1.65D;

        /// <summary>
        /// Dark blue used for the report title and every section heading.
        /// </summary>
        private readonly Color xBlue = Color.FromArgb(0xFF, 0x00, 0x4B, 0x8E);

        /// <summary>
        /// Opaque black used for table header and row text.
        /// </summary>
        private readonly Color xBlack = Color.FromArgb(0xFF, 0x00, 0x00, 0x00);

        /// <summary>
        /// Supplies the serial-number, model-code and tag parameter names. The constructor
        /// registers them and PrepareTestStatus reads their values back.
        /// </summary>
        private SmvDeviceInfo deviceInfo;

        /// <summary>
        /// Level or distance wording chosen by SetVerificationLabel. SetSubtitleLabel copies these
        /// strings into the subtitle list, so SetVerificationLabel must run first or null entries
        /// end up in the list.
        /// </summary>
        private string reportVerification1Info;

        private string reportVerification2Info;

        /// <summary>
        /// Subtitle for types with a single verification row. The two numbered strings above are
        /// used only for dual verification.
        /// </summary>
        private string reportVerificationCInfo;

        /// <summary>
        /// Column headers of the level table (device reading and independent reading). They follow
        /// the same level/distance choice.
        /// </summary>
        private string pvVerificationHeader1;

        private string pvVerificationHeader2;

        /// <summary>
        /// Output path set by StartReport; SaveReport uses it both to save the file and to open it.
        /// </summary>
        private string fileName;

        /// <summary>
        /// Created anew by each StartReport; its token is polled between report sections.
        /// </summary>
        private CancellationTokenSource cancelReport;

        /// <summary>
        /// Row labels for the results tables, filled by SetSubtitleLabel. Index 0 labels the
        /// analog-output table, index 1 the level table, and index 2 the second level line used in
        /// dual verification.
        /// </summary>
        private List<string> getSubtitleLabel;

        /// <summary>
        /// Set by SetSubtitleLabel from the test type. This flag decides whether the level table is
        /// drawn at all.
        /// </summary>
        private bool isLevelFeatureEnabled;

        /// <summary>
        /// Adds a second verification line to the level table; only dual verification sets it.
        /// </summary>
        private bool isLevel2PageEnabled;

        /// <summary>
        /// Pairs a 20 mA line with the 4 mA line in the analog-output table.
        /// </summary>
        private bool isAnalogOutput2Enabled;

        /// <summary>
        /// Decides whether the analog-output table is drawn.
        /// </summary>
        private bool isAnalogOutput1Enabled;

        /// <summary>
        /// Set in RefreshValuesCallback when the locale is German. It selects the German results
        /// layout and the German owner-information widths.
        /// </summary>
        private bool isGermanLanguageSelected;

        private IEnumerable<SummaryEntryItem> items;
       
        internal bool AddAppendix { private get; set; } = true;
        /// <summary>
        /// Registers every parameter the report reads, so the base page's refresh fetches them:
        /// test type, result, serial number, model code, each device tag and the primary-variable
        /// assignment. Both status flags start true, and only failures clear them.
        /// </summary>
        internal ProofTestWizardReportCreator(UipUiTools uipTools, IPage parentPage, SmvDeviceInfo deviceInfo) : base(uipTools, parentPage)
        {
            this.ExecutionOk = true;
            this.SaveReportOk = true;
            this.deviceInfo = deviceInfo;
            this.Parameters.AddParameter("CM_ProofTest-TestType");
            this.Parameters.AddParameter("CM_ProofTest-Result");
            this.Parameters.AddParameter(this.deviceInfo.SerialNumber);
            this.Parameters.AddParameter(this.deviceInfo.ModelCode);
            foreach (string tag in this.deviceInfo.Tags)
            {
                this.Parameters.AddParameter(tag);
            }

            this.Parameters.AddParameter("AoutCtrl-PVAssignment");
        }

        public override string Name { get { return "pdf"; } }

        public int Progress { get; private set; }

        /// <summary>
        /// Cleared when SaveReport fails; CreateProofTestReport resets it to true at the start of
        /// each run.
        /// </summary>
        public bool ExecutionOk { get; private set; }

        /// <summary>
        /// Cleared when the run is cancelled, or when saving or opening the file throws.
        /// </summary>
        public bool SaveReportOk { get; private set; }

        /// <summary>
        /// Owner details set by the wizard and read only by DrawOwnerInformation. PerformedByName
        /// is printed under the contact-name label, not under a separate "performed by" row.
        /// </summary>
        internal string PerformedByName { private get; set; }

        internal string ApprovedByName { private get; set; }

        internal string ContactInformation { private get; set; }

        internal string Location { private get; set; }

        internal string Notes { private get; set; }

        /// <summary>
        /// Replaced by PrepareTestStatus on every run, so values assigned from outside do not
        /// survive a report. Their Value text is what marks each step row as passed or failed.
        /// </summary>
        internal LocalizedString IsStepPassed { get; set; }

        internal LocalizedString IsStepFailed { get; set; }

        ///<summary>All test results needed to generate test report</summary>
        internal IEnumerable<SummaryEntryItem> TestResults { get; set; }

        /// <summary>
        /// Read from the parameters in RefreshValuesCallback. It selects the procedure name,
        /// subtitles, table flags, signature spacing and one extra page-break check.
        /// </summary>
        private PtType type;

        /// <summary>
        /// Starts creating the proof test report: reads the page's parameters, then writes the report file.
        /// </summary>
        /// <param name="reportFileName">The path of the report file to write.</param>
        public void StartReport(string reportFileName)
        {
            // A fresh token source per run, so the token checked while drawing belongs to this
            // call.
            this.cancelReport = new CancellationTokenSource();
            this.fileName = reportFileName;
            // Nothing is drawn here. RefreshValuesCallback is handed to the base page's
            // RefreshValues, and drawing and saving happen from that callback.
            this.RefreshValues(this.RefreshValuesCallback);
        }

        /// <summary>
        /// StartReport must have run first, because the token source cancelled here is created
        /// there. The cancel takes effect at the next ThrowIfCancellationRequested in
        /// CreateProofTestReport.
        /// </summary>
        public void CancelReport()
        {
            this.cancelReport.Cancel();
        }

        protected override void RefreshValuesCallback()
        {
            // Only the exact locale string "de" switches to the German layout.
            if (UipTools.Localization.CurrentLocale == "de")
            {
                this.isGermanLanguageSelected = true;
            }
            // The converted value is unboxed to PtType. This succeeds only if it holds a boxed
            // PtType or its underlying integer type; anything else throws an InvalidCastException.
            this.type = (PtType)this.Parameters["CM_ProofTest-TestType"].ValidatedDisplayValueConverted;

            // Must run before drawing, since every section reads the TestResults built here.
            this.PrepareTestStatus();

            try
            {
               // A false return comes from SaveReport, which has already cleared both status
               // flags.
               if (!this.CreateProofTestReport(this.cancelReport.Token))
                    this.ExecutionOk = false;
            }
            catch (OperationCanceledException)
            {
                // ThrowIfCancellationRequested raises OperationCanceledException, which lands
                // here. The report counts as not saved, and ExecutionOk keeps the true value set
                // at the start of CreateProofTestReport. Other exceptions are not caught here.
                this.SaveReportOk = false;
            }
        }

        /// <summary>
        /// Draws one owner row: a bold, right-aligned label ending short of the page middle, with
        /// the value wrapped to its right, then moves currentOffset down by the value's height.
        /// German labels run longer, so their label box is 40 narrower and the value starts 50
        /// further left. On a page 600 wide (middle 300), the English label box is 175 wide with
        /// the value at x 190; the German ones are 135 and 140.
        /// </summary>
        private static void DrawOwnerInformationParameter(ReportPage page, SummaryEntryItem parameter, ref int currentOffset, bool germanSelected)
        {
            var middlePageVertical = page.Width / 2;
            page.SetTextFont("Arial", DefaultFontSize, FontStyle.Bold);
            page.SetTextAlignment(TextAlignment.Right);
            if (germanSelected == true)
            {
                page.DrawString(parameter.Label, new Rect(0, currentOffset, middlePageVertical - 165, page.Height));
            }
            else
            {
                page.DrawString(parameter.Label, new Rect(0, currentOffset, middlePageVertical - 125, page.Height));
            }

            // In English an empty value only advances the offset by 20. In German the value is
            // always passed to the wrapper, so the row height is whatever it returns for that
            // text.
            if (!(string.IsNullOrEmpty(parameter.Value)) && (germanSelected == false))
            {
                ReportDrawingHelper.SetFontRegular11(page);
                // The wrapped height is truncated by the int cast, so fractions are dropped on
                // every row.
                currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(
                    page,
                    new Rect(middlePageVertical - 110, currentOffset, middlePageVertical + 70, page.Height),
                    parameter.Value,
                    DefaultLeftOffset);
                  
            }
            else if (germanSelected == true)
            {
                ReportDrawingHelper.SetFontRegular11(page);
                currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(
                    page,
                    new Rect(middlePageVertical - 160, currentOffset, middlePageVertical+ 125, page.Height),
                    parameter.Value,
                    DefaultLeftOffset);
            }

            else
            {
                currentOffset += DefaultLeftOffset;
            }
        }

        /// <summary>
        /// Draws a label/value pair as two columns split at the page middle, 10 below
        /// currentOffset. The value starts 8 left of the middle. The offset grows by the wrapped
        /// value's height, or by 20 when the value is empty, so a long value pushes the following
        /// rows down.
        /// </summary>
        private static void DrawSummaryItem(ReportPage page, SummaryEntryItem item, ref int currentOffset)
        {
            var middleVertical = page.Width / 2;
            ReportDrawingHelper.PutStandardText(
                page,
                new Rect(DefaultOffset, currentOffset + 10, middleVertical - DefaultLeftOffset, page.Height),
                item.Label);
            if (!string.IsNullOrEmpty(item.Value))
            {
                ReportDrawingHelper.SetFontRegular11(page);
                currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(
                    page,
                    new Rect(middleVertical - 8, currentOffset + 10, middleVertical - DefaultLeftOffset, page.Height),
                    item.Value,
                    DefaultLeftOffset);
            }
            else
            {
                currentOffset += DefaultLeftOffset;
            }
        }

        /// <summary>
        /// Prepare the SummaryEntryItem to works on the report creator.
        /// </summary>
        private void PrepareTestStatus()
        {
            this.IsStepPassed = new LocalizedString("STR_PtPassed");
            this.IsStepFailed = new LocalizedString("STR_PtFailed");
            string primaryVariableValue = this.Parameters["AoutCtrl-PVAssignment"].DisplayValueText;

            // The display text may arrive in English or German. Both forms map to one localized
            // resource string, which SetVerificationLabel later compares against; any other text
            // is kept as displayed.
            switch (primaryVariableValue)
            {
                case "Level":
                case "Füllstand":
                    primaryVariableValue = ResourceManager.FindString("STR_Level");
                    break;
                case "Distance":
                case "Distanz":
                    primaryVariableValue = ResourceManager.FindString("STR_Distance");
                    break;
            }

            // Header entries only mark sections; the OfType filter at the end keeps them only if
            // they are SummaryEntryItem instances.
            List<SummaryEntryBase> parameterValueList = new List<SummaryEntryBase>
            {
                new SummaryEntryHeader(ResourceManager.FindString("STR_PTInfo")),
                new SummaryEntryItem(ResourceManager.FindString("STR_PTProcedure"), ProofTestResultHelper.GetProofTestName(this.type)),
            };

            // Only the date part, formatted with the current culture's short date pattern.
            parameterValueList.Add(new SummaryEntryItem(ResourceManager.FindString("STR_PTPerformedDate"), DateTime.Now.Date.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern)));

            // Add data for outputs 
            parameterValueList.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_PTResults")));
            var items = parameterValueList;
            // Each step adds three rows in a fixed order: the step title (pass/fail text as value,
            // deviation as third argument), the device value, then the independently measured
            // value. The results tables rely on this order to put rows on shared lines.
            foreach (PtStepResult st in SmartEchoTestHelper.ProofTestResults)
            {
                items.Add(new SummaryEntryItem(st.StepTitle.Value, st.IsPassed ? this.IsStepPassed.Value : this.IsStepFailed.Value, st.CalculatedDeviation.DisplayValue + " " + st.CalculatedDeviation.DisplayUnit));
                items.Add(new SummaryEntryItem(st.DeviceValue.DeviceParameter.Info.Name, st.DeviceValue.DisplayValue + " " + st.DeviceValue.DisplayUnit));
                items.Add(new SummaryEntryItem(st.MeasuredValue.DeviceParameter.Info.Name, st.MeasuredValue.DisplayValue + " " + st.DeviceValue.DisplayUnit));
            }

            // Add device information.
            items.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_DeviceInformation")));
            // The model row is a fixed resource string, not a device parameter.
            // DrawDeviceInformation starts printing from this row.
            items.Add(new SummaryEntryItem(ResourceManager.FindString("STR_Model"), ResourceManager.FindString("STR_Pelvato5408LevelTransmitter")));
            foreach (string tag in this.deviceInfo.Tags)
            {
                // The parameter's info name is used as a resource key for the label.
                // DrawRunningHeader looks up the tag by the STR_Tag string, so one of these labels
                // must equal it or First throws.
                items.Add(new SummaryEntryItem(ResourceManager.FindString(this.Parameters[tag].DeviceParameter.Info.Name), this.Parameters[tag].DisplayValue));
            }

            items.Add(new SummaryEntryItem(ResourceManager.FindString(this.Parameters[this.deviceInfo.SerialNumber].DeviceParameter.Info.Name), this.Parameters[this.deviceInfo.SerialNumber].DisplayValue));
            items.Add(new SummaryEntryItem(ResourceManager.FindString(this.Parameters[this.deviceInfo.ModelCode].DeviceParameter.Info.Name), this.Parameters[this.deviceInfo.ModelCode].DisplayValue));
            // Added last, so SetVerificationLabel's final iteration sees this value.
            // DrawDeviceInformation stops at this row, so it is not printed with the device data.
            items.Add(new SummaryEntryItem(ResourceManager.FindString("STR_PrimaryVariable"), primaryVariableValue));

            // ToList snapshots the filtered items, so later enumerations all see the same fixed
            // list.
            this.TestResults = items.OfType<SummaryEntryItem>().ToList();
        }

        /// <summary>
        /// Picks distance or level wording for subtitles and level headers by comparing each item's
        /// value with the localized "Distance" string. Every item overwrites all five fields, so
        /// only the last item counts; that is the primary-variable row, whose value decides.
        /// </summary>
        private void SetVerificationLabel()
        {
            foreach (var label in TestResults)
            {
                if (label.Value == ResourceManager.FindLocalString("STR_Distance"))
                {
                    this.reportVerification1Info = ResourceManager.FindLocalString("STR_PTDistanceVerification1");
                    this.reportVerification2Info = ResourceManager.FindLocalString("STR_PTDistanceVerification2");
                    this.reportVerificationCInfo = ResourceManager.FindLocalString("STR_PTDistanceVerification");
                    this.pvVerificationHeader1 = ResourceManager.FindLocalString("STR_DeviceDistanceReport");
                    this.pvVerificationHeader2 = ResourceManager.FindLocalString("STR_IndependentDistanceReport");
                }
                else
                {
                    this.reportVerification1Info = ResourceManager.FindLocalString("STR_PTLevelVerification1");
                    this.reportVerification2Info = ResourceManager.FindLocalString("STR_PTLevelVerification2");
                    this.reportVerificationCInfo = ResourceManager.FindLocalString("STR_LevelVerification");
                    this.pvVerificationHeader1 = ResourceManager.FindLocalString("STR_DeviceLevelReport");
                    this.pvVerificationHeader2 = ResourceManager.FindLocalString("STR_IndependentLevelReport");
                }
            }
        }

        /// <summary>
        /// Turns upper-case pass/fail text into title case: the value is lower-cased, then its
        /// first letter is restored with Replace. "PASS" becomes "pass", then "Pass"; "BESTANDEN"
        /// becomes "Bestanden". Any other value, including mixed-case text, comes back fully
        /// lower-cased.
        /// </summary>
        private string SetResultLabel(SummaryEntryItem item)
        {
            var data = item.Value.ToLower();
            // The switch tests the original value, so only the exact upper-case forms match.
            switch (item.Value)
            {
                case "PASS":
                    data = data.Replace('p', 'P');
                    break;
                case "FAIL":
                    data = data.Replace('f', 'F');
                    break;
                case "BESTANDEN":
                    data = data.Replace('b', 'B');
                    break;
                case "NICHT BESTANDEN":
                    // The two-word German failure text is swapped whole for its title-case form,
                    // since replacing one letter would leave the second word lower-case.
                    data = item.Value.Replace(item.Value, "Nicht Bestanden");
                    break;
            }

            return data;
        }

        /// <summary>
        /// Builds the table row labels and turns on the table flags for the test type. Label counts
        /// match what drawing reads: each type enabling the level table adds at least two labels,
        /// and dual verification, the only type enabling a second level line, adds three. An
        /// unlisted type returns an empty list and sets no flag, so no results table is drawn.
        /// </summary>
        private List<string> SetSubtitleLabel( PtType ptType)
        {
            var subTitleList = new List<string>();
            switch (ptType)
            {
                case PtType.Ao4And20mA_LoopCheck:
                    subTitleList.Add(ResourceManager.FindString("STR_PTLoopCurrent4mA"));
                    subTitleList.Add(this.reportVerificationCInfo);
                    this.isLevelFeatureEnabled = this.isAnalogOutput2Enabled = this.isAnalogOutput1Enabled = true;
                    break;
                case PtType.Ao4And20mA_DualVerification:
                    subTitleList.Add(ResourceManager.FindString("STR_PTLoopCurrent4mA"));
                    subTitleList.Add(this.reportVerification1Info);
                    subTitleList.Add(this.reportVerification2Info);
                    this.isLevelFeatureEnabled = this.isAnalogOutput2Enabled = this.isAnalogOutput1Enabled =this.isLevel2PageEnabled = true;
                    break;
                case PtType.FourmA_LVVerification:
                    subTitleList.Add(ResourceManager.FindString("STR_PTDSummaryLabel"));
                    subTitleList.Add(this.reportVerificationCInfo);
                    this.isLevelFeatureEnabled = true;
                    break;
                case PtType.FourmA_LoopCheck:
                    subTitleList.Add(ResourceManager.FindString("STR_PTDSummaryLabel"));
                    this.isAnalogOutput1Enabled = true;
                    break;
                case PtType.SmartEchoCommonEchoBand:
                    subTitleList.Add(ResourceManager.FindString("STR_SmartEchoLevelTest"));
                    this.isAnalogOutput1Enabled = true;
                    break;
                case PtType.SmartEchoVerification:
                    subTitleList.Add(ResourceManager.FindString("STR_SmartEchoLevelTest"));
                    subTitleList.Add(this.reportVerificationCInfo);
                    this.isLevelFeatureEnabled = this.isAnalogOutput1Enabled = true;
                    break;
                case PtType.Ao4And20mA_Segmented_LoopCheck:
                    subTitleList.Add(ResourceManager.FindString("STR_PTLoopCurrent4mA"));
                    this.isAnalogOutput1Enabled = this.isAnalogOutput2Enabled = true;
                    break;
            }

            return subTitleList;
        }

        /// <summary>
        /// Draws the "tested by" and "approved by" labels 20 apart. Each is followed by a 170-long
        /// rule on its bottom edge, from 20 to 190 past the label's right edge.
        /// </summary>
        private void DrawSignature(ReportPage page, int yPosition, PtType ptType)
        {
            // Dual verification already ends with its rows pulled together, so the block starts 25
            // below the offset instead of 35.
            if (ptType == PtType.Ao4And20mA_DualVerification)
            {
                yPosition += 25;
            }
            else
            {
                yPosition += 35;
            }

            page.SetLineStyle(Colors.Black, LineWidth);
            ReportDrawingHelper.SetFontRegular11(page);
            string testedBy = ResourceManager.FindString("STR_TestedbySignature");
            Size testedBySize = page.MeasureString(testedBy);
            Rect testedByRect = new Rect(DefaultOffset, yPosition, testedBySize.Width, testedBySize.Height);
            ReportDrawingHelper.PutStandardText(page, testedByRect, testedBy);
            page.DrawLine(new Point(testedByRect.Right + 20, testedByRect.Bottom), new Point(testedByRect.Right + 190, testedByRect.Bottom));

            yPosition += DefaultLeftOffset;

            string approvedBy = ResourceManager.FindString("STR_ApprovedbySignature");
            Size approvedBySize = page.MeasureString(approvedBy);
            Rect approvedByRect = new Rect(DefaultOffset, yPosition, approvedBySize.Width, approvedBySize.Height);
            ReportDrawingHelper.PutStandardText(page, approvedByRect, approvedBy);

            page.DrawLine(
                new Point(approvedByRect.Right + 20, approvedByRect.Bottom),
                new Point(approvedByRect.Right + 190, approvedByRect.Bottom));
        }

        /// <summary>
        /// Draws the generated-by text with the device assembly's version at the bottom left, and a
        /// logo image from a pack URI at the bottom right.
        /// </summary>
        private void DrawRunningFooter(ReportPage page, int pageNumber)
        {
            string velledexLogoPath = @"pack://application:,,,/Solmera.Dalnoren.UI;component/Resources/Images/Velledex_Logo.png";
            BitmapImage velledexLogo = new BitmapImage(new Uri(velledexLogoPath));

            // Version
            string version = ((UipTools)UipTools).DeviceAssembly.GetName().Version.ToString(3);
            string generatedByText = ResourceManager.FindString("STR_GeneratedByRRM") + " " + version;
            Rect versionRect = new Rect(40, page.Height - FooterTextOffset, 300, 20);
            page.DrawRectangle(versionRect);
            // Alignment and font are set here instead of relying on what earlier drawing left on
            // the page.
            page.SetTextAlignment(TextAlignment.Left);
            page.SetTextFont("Arial", 9, FontStyle.Regular);
            page.DrawString(generatedByText, versionRect);
            // The image size is converted from 1/96-inch units to 1/72-inch points, then divided
            // by 2.2. A 220-wide image becomes 165, then 75 wide.
            page.DrawImage(velledexLogo, new Rect(page.Width - 145, page.Height - 78, (velledexLogo.Width * 72 / 96) / 2.2, (velledexLogo.Height * 72 / 96) / 2.2));
        }

        #region Proof Test Report
        /// <summary>
        /// Draws all sections in order on one ReportDocument and returns SaveReport's result.
        /// Before sections that need room, the offset is compared with the page height. If it is
        /// past the limit, the footer is drawn, a page is added with its running header, and
        /// drawing resumes at y 90 (45 before the signature).
        /// </summary>
        private bool CreateProofTestReport(CancellationToken cancellationToken)
        {
            // Reset so each run starts from a clean status, even if an earlier run on this
            // instance failed.
            this.ExecutionOk = true;
            this.SaveReportOk = true;
            string title = "Proof Test Wizard Report";
            
            var doc = new ReportDocument(title);
            var currentDate = DateTime.Now;
            // Shown in every running header; both parts use the current culture's short formats.
            var timestamp = currentDate.ToShortDateString() + " " + currentDate.ToShortTimeString();

            var page = doc.AddPage();

            // The running header needs the tag row from TestResults, so PrepareTestStatus must
            // have run.
            this.DrawRunningHeader(page, timestamp);

            cancellationToken.ThrowIfCancellationRequested();

            var currentOffset = this.DrawHeader(page);

            cancellationToken.ThrowIfCancellationRequested();

            this.DrawStatus(page, ref currentOffset);

            cancellationToken.ThrowIfCancellationRequested();

            this.DrawOwnerInformation(page, ref currentOffset,this.isGermanLanguageSelected);

            cancellationToken.ThrowIfCancellationRequested();

            // Requires 300 units below the owner rows for device information. On a page 800 high,
            // an offset past 500 starts a new page.
            if (currentOffset > (page.Height - 300))
            {
                this.DrawRunningFooter(page, doc.PageCount);
                page = doc.AddPage();
                this.DrawRunningHeader(page, timestamp);
                currentOffset = PageStartOffset;
            }

            this.DrawDeviceInformation(page, ref currentOffset);

            cancellationToken.ThrowIfCancellationRequested();

            // The test-information section needs 200 units below the device rows.
            if (currentOffset > (page.Height - 200))
            {
                this.DrawRunningFooter(page, doc.PageCount);
                page = doc.AddPage();
                this.DrawRunningHeader(page, timestamp);
                currentOffset = PageStartOffset;
            }

            this.DrawProofTestRunDetails(page, ref currentOffset, this.type);

            cancellationToken.ThrowIfCancellationRequested();

            // These two types draw both the analog-output and the level table, so they get one
            // more 300-unit room check before the results.
            if ((this.type == PtType.Ao4And20mA_DualVerification) || (this.type == PtType.Ao4And20mA_LoopCheck))
            {
                if (currentOffset > (page.Height - 300))
                {
                    this.DrawRunningFooter(page, doc.PageCount);
                    page = doc.AddPage();
                    this.DrawRunningHeader(page, timestamp);
                    currentOffset = PageStartOffset;
                }
            }
            // The German layout uses its own column positions, row steps and German step-title
            // labels.
            if (this.isGermanLanguageSelected == true)
            {
                this.DrawProofTestResultsDEDetails(page, ref currentOffset, this.type);
            }
            else
            {
                this.DrawProofTestResultsDetails(page, ref currentOffset, this.type);
            }

            cancellationToken.ThrowIfCancellationRequested();

            // The signature block needs 100 units; on a fresh page it starts at 45 instead of 90.
            if (currentOffset > (page.Height - 100))
            {
                this.DrawRunningFooter(page, doc.PageCount);
                page = doc.AddPage();
                this.DrawRunningHeader(page, timestamp);
                currentOffset = 45;
            }

            this.DrawSignature(page, currentOffset, this.type);

            cancellationToken.ThrowIfCancellationRequested();

            // The last page gets its footer after the signature; earlier pages got theirs before
            // each break.
            this.DrawRunningFooter(page, doc.PageCount);

            cancellationToken.ThrowIfCancellationRequested();

            return this.SaveReport(doc, cancellationToken);
        }

        /// <summary>
        /// Draws the tag and device type at the top left, the report title and timestamp at the top
        /// right, then a rule at y 54. The tag is the value of the TestResults row labelled with
        /// the STR_Tag string; First throws if that row is missing, and an empty tag prints the
        /// "none" string.
        /// </summary>
        private void DrawRunningHeader(ReportPage page, string timestamp)
        {
            string tagParameterName = ResourceManager.FindString("STR_Tag");

            var tagValue = TestResults.First(item => item.Label == tagParameterName);
            string tag = string.IsNullOrEmpty(tagValue.Value) ? ResourceManager.FindString("STR_none") : tagValue.Value;
            Rect tagRect = new Rect(40, 20, 100, 20);

            page.DrawRectangle(tagRect);
            page.SetTextFont("Arial", 11, FontStyle.Bold);
            page.DrawString(tag, tagRect);

            var deviceType = DeviceTypeProvider.GetDeviceType(
                ((UipTools)this.UipTools).Device.DeviceInformation.Protocol,
                ((UipTools)this.UipTools).Device.DeviceInformation.ManufacturerId,
                ((UipTools)this.UipTools).Device.DeviceInformation.DeviceType);
            // Prefixes a fixed family name to the short name DeviceTypeProvider gives for the
            // connected device's protocol, manufacturer id and device type.
            string deviceTypeText = "Pelvato " + DeviceTypeProvider.GetShortName(deviceType);
            tagRect = new Rect(40, 35, 100, 20);
            page.DrawRectangle(tagRect);
            page.SetTextFont("Arial", 9, FontStyle.Regular);
            page.DrawString(deviceTypeText, tagRect);

            string deviceParametersText = ResourceManager.FindString("STR_ProofTestVerificationReport");
            // The box spans Width-245 to Width-45 and is right-aligned, so the title ends where
            // the header rule ends. The timestamp box below ends at the same x.
            tagRect = new Rect(page.Width - 245, 20, 200, 20);
            page.DrawRectangle(tagRect);
            page.SetTextAlignment(TextAlignment.Right);
            page.SetTextFont("Arial", 11, FontStyle.Bold);
            page.DrawString(deviceParametersText, tagRect);

            tagRect = new Rect(page.Width - 145, 35, 100, 20);
            page.DrawRectangle(tagRect);
            page.SetTextAlignment(TextAlignment.Right);
            page.SetTextFont("Arial", 9, FontStyle.Regular);
            page.DrawString(timestamp, tagRect);
            page.DrawLine(
                new Point(DefaultOffset, Height + 4),
                new Point(page.Width - 45, Height + 4));
        }

        /// <summary>
        /// Centers the report title and returns the y below it (110), which becomes the starting
        /// offset for the status banner.
        /// </summary>
        private int DrawHeader(ReportPage page)
        {
            page.SetTextAlignment(TextAlignment.Center);
            string data = ResourceManager.FindString("STR_ProofTestVerificationReport");
            return this.DrawHeaderText(page, data);
        }

        /// <summary>
        /// A 14-point blue title in a box from x 40 to the width minus 40, spanning y 80 to 110.
        /// The box bottom is returned as the next offset.
        /// </summary>
        private int DrawHeaderText(ReportPage page, string headerText)
        {
            page.SetTextFont("Arial", 14, FontStyle.Bold);
            page.SetTextColor(this.xBlue);
            Rect titleRect = new Rect(40, 80, page.Width - 80, 30);
            page.DrawString(headerText, titleRect);
            return (int)titleRect.Bottom;
        }

        /// <summary>
        /// Draws a full-width banner: green with the "passed" text, or red with the "failed" text
        /// when any TestResults value equals the localized step-failed string. One failed step is
        /// enough to mark the whole report failed.
        /// </summary>
        private void DrawStatus(ReportPage page, ref int currentOffset)
        {
            string statusText = string.Empty;

            page.SetRectangleColor(Color.FromRgb(126, 162, 80));
            statusText = ResourceManager.FindString("STR_Passed");
            var failedTitle = ResourceManager.FindString("STR_PtFailed");
            var failures = this.TestResults.Where(item => item.Value == failedTitle);
            if (failures.Count() != 0)
            {
                page.SetRectangleColor(Color.FromRgb(211, 18, 69));
                statusText = ResourceManager.FindString("STR_Failed");
            }

            page.SetTextFont("Arial", 16, FontStyle.Bold);
            page.SetTextAlignment(TextAlignment.Center);
            page.SetTextColor(Colors.White);
            Size statusSize = page.MeasureString(statusText);
            Rect statusRect = new Rect(DefaultOffset, currentOffset, page.Width - 80, statusSize.Height);
            page.SetTextAlignment(TextAlignment.Center);
            page.DrawRectangle(statusRect);
            page.DrawString(statusText, statusRect);
            // Moving down twice the banner height leaves a gap below it equal to its height.
            currentOffset += (int)(statusRect.Height * 2);
        }

        /// <summary>
        /// Prints the five owner rows in fixed order. Text and fill colors are reset first because
        /// DrawStatus left white text and a colored fill on the page.
        /// </summary>
        private void DrawOwnerInformation(
             ReportPage page, ref int currentOffset, bool germanSelected)
        {
             page.SetTextColor(Colors.Black);

            page.SetRectangleColor(Colors.White);

            DrawOwnerInformationParameter(page, new SummaryEntryItem(ResourceManager.FindString("STR_Location"), this.Location), ref currentOffset, germanSelected);
            DrawOwnerInformationParameter(page, new SummaryEntryItem(ResourceManager.FindString("STR_ContactName"), this.PerformedByName), ref currentOffset, germanSelected);
            DrawOwnerInformationParameter(page, new SummaryEntryItem(ResourceManager.FindString("STR_ContactInformation"), this.ContactInformation), ref currentOffset, germanSelected);
            DrawOwnerInformationParameter(page, new SummaryEntryItem(ResourceManager.FindString("STR_ApprovedTestBy"), this.ApprovedByName), ref currentOffset, germanSelected);
            DrawOwnerInformationParameter(page, new SummaryEntryItem(ResourceManager.FindString("STR_Notes"), this.Notes), ref currentOffset, germanSelected);
        }

        /// <summary>
        /// Prints the device heading, then the TestResults rows from the model row onward: tags,
        /// serial number and model code. If no model row exists, SkipWhile skips everything and
        /// only the heading is printed. Afterwards 30 units of space are added.
        /// </summary>
        private void DrawDeviceInformation(ReportPage page, ref int currentOffset)
        {
            var title = ResourceManager.FindString("STR_DeviceInformation");
            page.SetTextFont("Arial", 16, FontStyle.Bold);
            page.SetTextColor(this.xBlue);
            currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, new Rect(DefaultOffset, currentOffset, page.Width, page.Height), title, DefaultLeftOffset);

            string modelItemLabel = ResourceManager.FindString("STR_Model");

            // This code part will avoid the device parameters reading for primary variable value which not required in proof test report
            var items = TestResults.SkipWhile(item => item.Label != modelItemLabel);
            ReportDrawingHelper.SetFontRegular11(page);
            page.SetTextColor(Colors.Black);
            foreach (SummaryEntryItem keyParam in items)
            {
                // Stops at the first primary-variable, 4 mA target or first local-level row. The
                // last two labels are name constants outside this page.
                if ((keyParam.Label == ResourceManager.FindString("STR_PrimaryVariable")) || keyParam.Label == TargetOutput4mAParameterName)
                {
                    break;
                }

                if (keyParam.Label == LocalLevel1Parameter)
                {
                    break;
                }

                DrawSummaryItem(page, keyParam, ref currentOffset);
            }

            currentOffset += DefaultCellHeight;
        }

        /// <summary>
        /// Prints the test-information heading plus the procedure and date rows. It also sets the
        /// state the results tables need, so it must run before them. SetVerificationLabel runs
        /// first so the subtitle list copies the chosen wording, and the subtitle list and table
        /// flags are set when the procedure row is reached.
        /// </summary>
        private void DrawProofTestRunDetails(ReportPage page, ref int currentOffset, PtType ptType)
        {
            var title = ResourceManager.FindString("STR_PTInfo");
            page.SetTextFont("Arial", 16, FontStyle.Bold);
            page.SetTextColor(this.xBlue);
            currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, new Rect(DefaultOffset, currentOffset, page.Width, page.Height), title, DefaultLeftOffset);

            var testTimeDetails = ResourceManager.FindString("STR_PTProcedure");
            var timeParameter = ResourceManager.FindString("STR_PTPerformedDate");
            // Where keeps TestResults order, so the procedure row is printed before the date row.
            var proofTestInfo = TestResults.Where(item => (item.Label == testTimeDetails) || (item.Label == timeParameter));
            ReportDrawingHelper.SetFontRegular11(page);
            this.SetVerificationLabel();
            page.SetTextColor(Colors.Black);
            this.getSubtitleLabel = new List<string>();
            foreach (SummaryEntryItem pt in proofTestInfo)
            {
                if (pt.Label == testTimeDetails)
                {
                    this.getSubtitleLabel = this.SetSubtitleLabel(ptType);
                }
                DrawSummaryItem(page, pt, ref currentOffset);
            }

            currentOffset += DefaultCellHeight;
        }

        /// <summary>
        /// Draws the English results heading, then up to two tables chosen by the flags, each with
        /// a header row, a rule and data rows. Rows are found by matching TestResults labels
        /// against name constants and English step titles. They share lines because of the order
        /// PrepareTestStatus uses: the step title fills deviation and result, the device value the
        /// first column, and the measured value the second, after which the offset moves down one
        /// line.
        /// </summary>
        private void DrawProofTestResultsDetails(ReportPage page, ref int currentOffset, PtType ptType)
        {
            var quarterPageWidth = page.Width / 4;
            string statusElements = ResourceManager.FindString("STR_PTResults");
            page.SetTextFont("Arial", 16, FontStyle.Bold);
            page.SetTextColor(this.xBlue);
            currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, new Rect(DefaultOffset, currentOffset, page.Width, page.Height), statusElements, DefaultLeftOffset);

            if (this.isAnalogOutput1Enabled)
            {
                currentOffset += 10;
                page.SetTextColor(this.xBlack);
                page.SetTextFont("Arial", 11, FontStyle.Regular);
                // Header cells are placed at a quarter of the page width plus 50 and plus 140,
                // ahead of the fixed deviation and result columns.
                var outputCurrentHeader = new Rect(quarterPageWidth + 50, currentOffset, DefaultHeight, currentOffset);
                page.DrawRectangle(outputCurrentHeader);
                page.DrawString(ResourceManager.FindString("STR_DeviceOutput"), outputCurrentHeader);

                var ioOutputCurrentHeader = new Rect(quarterPageWidth + 140, currentOffset, DefaultHeight, currentOffset);
                page.DrawRectangle(ioOutputCurrentHeader);
                page.DrawString(ResourceManager.FindString("STR_LoopCurrent"), ioOutputCurrentHeader);

                string deviationInputLength = ResourceManager.FindString("STR_Deviation");
                Size size = page.MeasureString(deviationInputLength);
                var expectedCurrentOutputHeader = new Rect(ThirdColumnOffset, currentOffset, size.Width, DefaultHeight);
                page.DrawRectangle(expectedCurrentOutputHeader);
                page.DrawString(ResourceManager.FindString("STR_Deviation"), expectedCurrentOutputHeader);

                // To draw additional text "+/-"
                page.SetTextFont("Arial", 7, FontStyle.Regular);
                page.DrawString(ResourceManager.FindString("STR_OneWithFullBracket"), new Rect(expectedCurrentOutputHeader.Right, currentOffset, DefaultHeight, currentOffset));

                page.SetTextFont("Arial", 11, FontStyle.Regular);
                var resultCurrentOutputHeader = new Rect(FourthColumnOffset, currentOffset, DefaultHeight, currentOffset);
                page.DrawRectangle(resultCurrentOutputHeader);
                page.DrawString(ResourceManager.FindString("STR_Results"), resultCurrentOutputHeader);

                currentOffset += 15;
                page.DrawBlackLine(
                    new Point(DefaultOffset, currentOffset),
                    new Point(page.Width - DefaultOffset, currentOffset));
                currentOffset += 10;
                var output4mAParameter = new Rect(DefaultOffset, currentOffset, 150, currentOffset);
                page.DrawRectangle(output4mAParameter);
               
                page.SetTextColor(this.xBlack);
                page.SetTextFont("Arial", 11, FontStyle.Regular);
                // Every type enabling this table adds at least one subtitle, so index 0 exists.
                page.DrawString(this.getSubtitleLabel.ElementAt(0), output4mAParameter);
                ReportDrawingHelper.SetFontRegular11(page);
                page.SetTextColor(Colors.Black);
                var outputResult = this.TestResults;
                // Trace with a 20 mA line and two steps starting at y: step 1's result is drawn at
                // y and the 20 mA label at y+20. The 4 mA target steps back to y, and the measured
                // value is drawn at y before moving to y+20. Step 2's result, target and measured
                // value then share the 20 mA line, ending at y+40. With a single step the table
                // ends at y+20.
                foreach (SummaryEntryItem proofTestResult in outputResult)
                {
                    page.SetTextColor(this.xBlack);
                    page.SetTextFont("Arial", 11, FontStyle.Regular);
                    switch (proofTestResult.Label)
                    {
                        case TargetOutput4mAParameterName:
                            if (this.isAnalogOutput2Enabled)
                            {
                                // Steps back the 20 that the step-title row added for the 20 mA
                                // label, putting the 4 mA values on the 4 mA line.
                                currentOffset -= DefaultLeftOffset;
                            }

                            var target4mAParameter = new Rect(FirstColumnOffset + 9, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(target4mAParameter);
                            page.DrawString(proofTestResult.Value, target4mAParameter);
                            break;
                        case TargetOutput20mAParameterName:
                            var target20mAParameter = new Rect(FirstColumnOffset + 9, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(target20mAParameter);
                            page.DrawString(proofTestResult.Value, target20mAParameter);
                            break;
                        case MeasuredOutput4mAParameterName:
                        case MeasuredOutput20mAParameterName:
                            var inputMeasured20mAParameter = new Rect(SecondColumnOffset - 20, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(inputMeasured20mAParameter);
                            page.DrawString(proofTestResult.Value, inputMeasured20mAParameter);
                            // The measured value is the last row of a step, so the line advance
                            // happens here.
                            currentOffset += DefaultLeftOffset;
                            break;
                        case "Analog Output Verification 1":
                        case "Analog Output Verification":
                        case "Smart Echo Level Test":
                            var resultDeviation = new Rect(ThirdColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(resultDeviation);
                            page.DrawString(proofTestResult.DetailsValue, resultDeviation);
                            var resultFromDevice = new Rect(FourthColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(resultFromDevice);
                            page.DrawString(this.SetResultLabel(proofTestResult), resultFromDevice);
                            if (this.isAnalogOutput2Enabled)
                            {
                                currentOffset += DefaultLeftOffset;
                                var secondaryOutputLabel = new Rect(40, currentOffset, 150, currentOffset);
                                page.DrawRectangle(secondaryOutputLabel);
                                page.DrawString(ResourceManager.FindString("STR_PTLoopCurrent20mA"), secondaryOutputLabel);
                            }
                            break;
                        case "Analog Output Verification 2":
                            var resultDeviation20mAValue = new Rect(ThirdColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(resultDeviation20mAValue);
                            page.DrawString(proofTestResult.DetailsValue, resultDeviation20mAValue);
                            var resultForFourmA = new Rect(FourthColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(resultForFourmA);
                            page.DrawString(this.SetResultLabel(proofTestResult), resultForFourmA);
                            break;
                    }
                }
            }

            if (this.isLevelFeatureEnabled)
            {
                currentOffset += 10;
                page.SetTextColor(this.xBlack);
                page.SetTextFont("Arial", 11, FontStyle.Regular);

                // Level headers sit 2.2 below the row top and the deviation/result headers 15
                // below, forming a two-line header. The rule then goes 30 down.
                var levelLVDeviceVerificationHeader = new Rect(quarterPageWidth + 50, currentOffset + 2.2, DefaultHeight, currentOffset + 2.2);
                page.DrawRectangle(levelLVDeviceVerificationHeader);
                page.DrawString(this.pvVerificationHeader1, levelLVDeviceVerificationHeader);

                var levelLVVerificationHeader = new Rect(quarterPageWidth + 140, currentOffset + 2.2, 120, currentOffset + 2.2);
                page.DrawRectangle(levelLVVerificationHeader);
                page.DrawString(this.pvVerificationHeader2, levelLVVerificationHeader);

                string deviationInputLength = ResourceManager.FindString("STR_Deviation");
                Size size = page.MeasureString(deviationInputLength);

                var expectedLVHeaderValue = new Rect(ThirdColumnOffset, currentOffset + 15, size.Width, DefaultHeight);
                page.DrawRectangle(expectedLVHeaderValue);
                page.DrawString(ResourceManager.FindString("STR_Deviation"), expectedLVHeaderValue);

                // To draw additional text "+/-"
                page.SetTextFont("Arial", 7, FontStyle.Regular);
                page.DrawString(
                    ResourceManager.FindString("STR_OneWithFullBracket"),
                    new Rect(expectedLVHeaderValue.Right, currentOffset + 15, DefaultHeight, currentOffset + 15));

                page.SetTextFont("Arial", 11, FontStyle.Regular);
                // This layout right-aligns the result header near the page edge, at the width
                // minus 100, rather than at the fourth column.
                var resultLVHeader = new Rect(page.Width - 100, currentOffset + 15, DefaultHeight, currentOffset);
                page.DrawRectangle(resultLVHeader);
                page.DrawString(ResourceManager.FindString("STR_Results"), resultLVHeader);
                currentOffset += 30;
                page.DrawBlackLine(
                    new Point(DefaultOffset, currentOffset),
                    new Point(page.Width - DefaultOffset, currentOffset));
                currentOffset += 10;
                var subTitleInfo = new Rect(DefaultOffset, currentOffset, 150, currentOffset);
                page.DrawRectangle(subTitleInfo);
                page.SetTextColor(this.xBlack);
                page.SetTextFont("Arial", 11, FontStyle.Regular);
                // Every type enabling the level table adds at least two subtitles, so index 1
                // exists.
                page.DrawString(this.getSubtitleLabel.ElementAt(1), subTitleInfo);
                ReportDrawingHelper.SetFontRegular11(page);
                page.SetTextColor(Colors.Black);
                var results = this.TestResults;
                // Without a second level line, a step draws deviation and result at y, moves to
                // y+20, then steps back to y. The device level and measured level are drawn at y,
                // and the measured row moves to y+20. In dual verification the third subtitle is
                // printed at y+20 and the first level row steps back to y, so step 2's rows land
                // on the y+20 line.
                foreach (SummaryEntryItem proofTestInformation in results)
                {
                    page.SetTextColor(this.xBlack);
                    page.SetTextFont("Arial", 11, FontStyle.Regular);
                    switch (proofTestInformation.Label)
                    {
                        case LocalLevel1Parameter:
                            if (this.isLevel2PageEnabled)
                            {
                                currentOffset -= DefaultLeftOffset;
                            }

                            var levelLV = new Rect(FirstColumnOffset + 9, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelLV);
                            page.DrawString(proofTestInformation.Value, levelLV);
                            // continue behaves like break here, since the switch is the last
                            // statement in the loop body.
                            continue;
                        case LocalLevel2Parameter:
                            var levelLV2 = new Rect(FirstColumnOffset + 9, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelLV2);
                            page.DrawString(proofTestInformation.Value, levelLV2);
                            continue;
                        case IndependentLevelMeasuredParameterName1:
                        case IndependentLevelMeasuredParameterName2:
                            var levelMeasuredOutput = new Rect(SecondColumnOffset - 20, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelMeasuredOutput);
                            page.DrawString(proofTestInformation.Value, levelMeasuredOutput);
                            currentOffset += DefaultLeftOffset;
                            continue;
                        case "Level Verification 1":
                        case "Distance Verification 1":
                        case "Level Verification":
                        case "Distance Verification":
                            var levelExpectedResult = new Rect(ThirdColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelExpectedResult);
                            page.DrawString(proofTestInformation.DetailsValue, levelExpectedResult);
                            var levelFromDeviceResult = new Rect(FourthColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelFromDeviceResult);
                            page.DrawString(this.SetResultLabel(proofTestInformation), levelFromDeviceResult);
                            currentOffset += DefaultLeftOffset;
                            var levelLabel = new Rect(DefaultOffset, currentOffset, 150, currentOffset);
                            page.DrawRectangle(levelLabel);
                            if (this.isLevel2PageEnabled)
                            {
                                // Only dual verification sets this flag, and it adds three
                                // subtitles, so index 2 exists.
                                page.DrawString(this.getSubtitleLabel.ElementAt(2), levelLabel);
                            }
                            else
                            {
                                currentOffset -= DefaultLeftOffset;
                            }

                            continue;
                        case "Level Verification 2":
                        case "Distance Verification 2":
                            var levelExpectedResult20mAValue = new Rect(ThirdColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelExpectedResult20mAValue);
                            page.DrawString(proofTestInformation.DetailsValue, levelExpectedResult20mAValue);
                            var levelFromDeviceResultFourmA = new Rect(FourthColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelFromDeviceResultFourmA);
                            page.DrawString(this.SetResultLabel(proofTestInformation), levelFromDeviceResultFourmA);
                            continue;
                    }
                }
            }

            // The info message is drawn 20 below the last row, in 7-point text.
            currentOffset += DefaultLeftOffset;
            Rect infoSectionTitle = new Rect(DefaultOffset, currentOffset, page.Width, currentOffset);
            page.DrawRectangle(infoSectionTitle);
            page.SetTextColor(this.xBlack);
            page.SetTextFont("Arial", 7, FontStyle.Regular);
            page.DrawString(ResourceManager.FindString("STR_PTReportInfoMsg"), infoSectionTitle);
        }

        /// <summary>
        /// Same structure as the English tables, with several layout differences. It matches German
        /// step titles, puts the columns at 190 and 310 without the English shifts, uses narrower
        /// 140-wide row labels, and steps the analog-output table by 30. The level table keeps the
        /// 20 step, and the info message follows 15 below.
        /// </summary>
        private void DrawProofTestResultsDEDetails(ReportPage page, ref int currentOffset, PtType ptType)
        {
            var quarterPageWidth = page.Width / 4;
            string statusElements = ResourceManager.FindString("STR_PTResults");
            page.SetTextFont("Arial", 16, FontStyle.Bold);
            page.SetTextColor(this.xBlue);
            currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, new Rect(DefaultOffset, currentOffset, page.Width, page.Height), statusElements, DefaultLeftOffset);

            if (this.isAnalogOutput1Enabled)
            {
                currentOffset += 10;
                page.SetTextColor(this.xBlack);
                page.SetTextFont("Arial", 11, FontStyle.Regular);
                var outputCurrentHeader = new Rect(quarterPageWidth + 40, currentOffset, 100, currentOffset);
                page.DrawRectangle(outputCurrentHeader);
                page.DrawString(ResourceManager.FindString("STR_DeviceOutput"), outputCurrentHeader);

                var ioOutputCurrentHeader = new Rect(quarterPageWidth + 160, currentOffset, 100, currentOffset);
                page.DrawRectangle(ioOutputCurrentHeader);
                page.DrawString(ResourceManager.FindString("STR_LoopCurrent"), ioOutputCurrentHeader);

                string deviationInputLength = ResourceManager.FindString("STR_Deviation");
                Size size = page.MeasureString(deviationInputLength);
                var expectedCurrentOutputHeader = new Rect(ThirdColumnOffset, currentOffset, size.Width, DefaultHeight);
                page.DrawRectangle(expectedCurrentOutputHeader);
                page.DrawString(ResourceManager.FindString("STR_Deviation"), expectedCurrentOutputHeader);

                // To draw additional text "+/-"
                page.SetTextFont("Arial", 7, FontStyle.Regular);
                page.DrawString(ResourceManager.FindString("STR_OneWithFullBracket"), new Rect(expectedCurrentOutputHeader.Right, currentOffset, DefaultHeight, currentOffset));

                page.SetTextFont("Arial", 11, FontStyle.Regular);
                var resultCurrentOutputHeader = new Rect(FourthColumnOffset, currentOffset, DefaultHeight, currentOffset);
                page.DrawRectangle(resultCurrentOutputHeader);
                page.DrawString(ResourceManager.FindString("STR_Results"), resultCurrentOutputHeader);

                currentOffset += 15;
                page.DrawBlackLine(
                    new Point(DefaultOffset, currentOffset),
                    new Point(page.Width - DefaultOffset, currentOffset));
                currentOffset += 10;

                var output4mAParameter = new Rect(DefaultOffset, currentOffset, 140, currentOffset);
                page.DrawRectangle(output4mAParameter);
                page.SetTextColor(this.xBlack);
                page.SetTextFont("Arial", 11, FontStyle.Regular);
                page.DrawString(this.getSubtitleLabel.ElementAt(0), output4mAParameter);
                ReportDrawingHelper.SetFontRegular11(page);
                page.SetTextColor(Colors.Black);
                var outputResult = this.TestResults;
                foreach (SummaryEntryItem proofTestResult in outputResult)
                {
                    page.SetTextColor(this.xBlack);
                    page.SetTextFont("Arial", 11, FontStyle.Regular);
                    switch (proofTestResult.Label)
                    {
                        case TargetOutput4mAParameterName:
                            if (this.isAnalogOutput2Enabled)
                            {
                                // Steps back the 30 added for the 20 mA label, so the 4 mA values
                                // sit on the 4 mA line.
                                currentOffset -= DefaultCellHeight;
                            }

                            var target4mAParameter = new Rect(FirstColumnOffset, currentOffset, 100, currentOffset);
                            page.DrawRectangle(target4mAParameter);
                            page.DrawString(proofTestResult.Value, target4mAParameter);
                            break;
                        case TargetOutput20mAParameterName:
                            var target20mAParameter = new Rect(FirstColumnOffset, currentOffset, 100, currentOffset);
                            page.DrawRectangle(target20mAParameter);
                            page.DrawString(proofTestResult.Value, target20mAParameter);
                            break;
                        case MeasuredOutput4mAParameterName:
                        case MeasuredOutput20mAParameterName:
                            var inputMeasured20mAParameter = new Rect(SecondColumnOffset, currentOffset, 100, currentOffset);
                            // The rectangle already holds the old y, so the value lands on the
                            // current line even though the offset moves first.
                            currentOffset += DefaultCellHeight;
                            page.DrawRectangle(inputMeasured20mAParameter);
                            page.DrawString(proofTestResult.Value, inputMeasured20mAParameter);
                            break;
                        case "Verifikation des Analogausgangs":
                        case "Verifikation 1 des Analogausgangs":
                        case "Smart Echo Level Test":
                            var resultDeviation = new Rect(ThirdColumnOffset, currentOffset, 100, currentOffset);
                            page.DrawRectangle(resultDeviation);
                            page.DrawString(proofTestResult.DetailsValue, resultDeviation);
                            var resultFromDevice = new Rect(FourthColumnOffset, currentOffset, 100, currentOffset);
                            page.DrawRectangle(resultFromDevice);
                            page.DrawString(this.SetResultLabel(proofTestResult), resultFromDevice);
                            if (this.isAnalogOutput2Enabled)
                            {
                                currentOffset += DefaultCellHeight;
                                var secondaryOutputLabel = new Rect(DefaultOffset, currentOffset, 140, currentOffset);
                                page.DrawRectangle(secondaryOutputLabel);
                                page.DrawString(ResourceManager.FindString("STR_PTLoopCurrent20mA"), secondaryOutputLabel);
                            }
                            break;
                        case "Verifikation 2 des Analogausgangs":
                            var resultDeviation20mAValue = new Rect(ThirdColumnOffset, currentOffset, 100, currentOffset);
                            page.DrawRectangle(resultDeviation20mAValue);
                            page.DrawString(proofTestResult.DetailsValue, resultDeviation20mAValue);
                            var resultForFourmA = new Rect(FourthColumnOffset, currentOffset, 100, currentOffset);
                            page.DrawRectangle(resultForFourmA);
                            page.DrawString(this.SetResultLabel(proofTestResult), resultForFourmA);
                            break;
                    }
                }
            }

            if (this.isLevelFeatureEnabled)
            {
                currentOffset += 10;
                page.SetTextColor(this.xBlack);
                page.SetTextFont("Arial", 11, FontStyle.Regular);

                var levelLVDeviceVerificationHeader = new Rect(quarterPageWidth + 40, currentOffset + 2.2, 120, currentOffset + 2.2);
                page.DrawRectangle(levelLVDeviceVerificationHeader);
                page.DrawString(this.pvVerificationHeader1, levelLVDeviceVerificationHeader);

                var levelLVVerificationHeader = new Rect(quarterPageWidth + 160, currentOffset + 2.2, 120, currentOffset + 2.2);
                page.DrawRectangle(levelLVVerificationHeader);
                page.DrawString(this.pvVerificationHeader2, levelLVVerificationHeader);

                string deviationInputLength = ResourceManager.FindString("STR_Deviation");
                Size size = page.MeasureString(deviationInputLength);

                var expectedLVHeaderValue = new Rect(ThirdColumnOffset, currentOffset + 15, size.Width, DefaultHeight);
                page.DrawRectangle(expectedLVHeaderValue);
                page.DrawString(ResourceManager.FindString("STR_Deviation"), expectedLVHeaderValue);

                // To draw additional text "+/-"
                page.SetTextFont("Arial", 7, FontStyle.Regular);
                page.DrawString(ResourceManager.FindString("STR_OneWithFullBracket"), new Rect(expectedLVHeaderValue.Right, currentOffset + 15, DefaultHeight, currentOffset + 15));

                page.SetTextFont("Arial", 11, FontStyle.Regular);
                // In this layout the level result header uses the fourth column, in line with the
                // result values below it.
                var resultLVHeader = new Rect(FourthColumnOffset, currentOffset + 15, 100, currentOffset);
                page.DrawRectangle(resultLVHeader);
                page.DrawString(ResourceManager.FindString("STR_Results"), resultLVHeader);
                currentOffset += 30;
                page.DrawBlackLine(
                    new Point(DefaultOffset, currentOffset),
                    new Point(page.Width - DefaultOffset, currentOffset));
                currentOffset += 10;
                var subTitleInfo = new Rect(DefaultOffset, currentOffset, 140, currentOffset);
                page.DrawRectangle(subTitleInfo);
                page.SetTextColor(this.xBlack);
                page.SetTextFont("Arial", 11, FontStyle.Regular);
                page.DrawString(this.getSubtitleLabel.ElementAt(1), subTitleInfo);
                ReportDrawingHelper.SetFontRegular11(page);
                page.SetTextColor(Colors.Black);
                var results = this.TestResults;
                foreach (SummaryEntryItem proofTestInformation in results)
                {
                    page.SetTextColor(this.xBlack);
                    page.SetTextFont("Arial", 11, FontStyle.Regular);
                    switch (proofTestInformation.Label)
                    {
                        case LocalLevel1Parameter:
                            if (this.isLevel2PageEnabled)
                            {
                                currentOffset -= DefaultLeftOffset;
                            }

                            var levelLV = new Rect(FirstColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelLV);
                            page.DrawString(proofTestInformation.Value, levelLV);
                            continue;
                        case LocalLevel2Parameter:
                            var levelLV2 = new Rect(FirstColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelLV2);
                            page.DrawString(proofTestInformation.Value, levelLV2);
                            continue;
                        case IndependentLevelMeasuredParameterName1:
                        case IndependentLevelMeasuredParameterName2:
                            var levelMeasuredOutput = new Rect(SecondColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelMeasuredOutput);
                            page.DrawString(proofTestInformation.Value, levelMeasuredOutput);
                            currentOffset += DefaultLeftOffset;
                            continue;
                        case "Verifikation 1 des Füllstands":
                        case "Verifikation 1 des Abstands":
                        case "Füllstandsverifizierung":
                        case "Verifikation des Abstands":
                            var levelExpectedResult = new Rect(ThirdColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelExpectedResult);
                            page.DrawString(proofTestInformation.DetailsValue, levelExpectedResult);
                            var levelFromDeviceResult = new Rect(FourthColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelFromDeviceResult);
                            page.DrawString(this.SetResultLabel(proofTestInformation), levelFromDeviceResult);
                            currentOffset += DefaultLeftOffset;
                            var levelLabel = new Rect(DefaultOffset, currentOffset, 140, currentOffset);
                            page.DrawRectangle(levelLabel);
                            if (this.isLevel2PageEnabled)
                            {
                                page.DrawString(this.getSubtitleLabel.ElementAt(2), levelLabel);
                            }
                            else
                            {
                                currentOffset -= DefaultLeftOffset;
                            }

                            continue;
                        case "Verifikation 2 des Füllstands":
                        case "Verifikation 2 des Abstands":
                            var levelExpectedResult20mAValue = new Rect(ThirdColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelExpectedResult20mAValue);
                            page.DrawString(proofTestInformation.DetailsValue, levelExpectedResult20mAValue);
                            var levelFromDeviceResultFourmA = new Rect(FourthColumnOffset, currentOffset, DefaultHeight, currentOffset);
                            page.DrawRectangle(levelFromDeviceResultFourmA);
                            page.DrawString(this.SetResultLabel(proofTestInformation), levelFromDeviceResultFourmA);
                            continue;
                    }
                }
            }

            currentOffset += 15;
            Rect infoSectionTitle = new Rect(DefaultOffset, currentOffset, page.Width, currentOffset);
            page.DrawRectangle(infoSectionTitle);
            page.SetTextColor(this.xBlack);
            page.SetTextFont("Arial", 7, FontStyle.Regular);
            page.DrawString(ResourceManager.FindString("STR_PTReportInfoMsg"), infoSectionTitle);
        }
        
        /// <summary>
        /// Saves the document to the stored path, then opens it with Process.Start. An exception
        /// from either step is logged, clears both status flags and returns false, so a file that
        /// saved but failed to open still reports as not saved.
        /// </summary>
        private bool SaveReport(ReportDocument doc, CancellationToken cancellationToken)
        {
            try
            {
                doc.Save(this.fileName);
                Process.Start(this.fileName);
                return true;
            }
            catch (Exception exc)
            {
                Logger.Trace(exc, "Error while saving report file.");
                this.ExecutionOk = false;
                this.SaveReportOk = false;
                return false;
            }
        }
    }
    #endregion
}
