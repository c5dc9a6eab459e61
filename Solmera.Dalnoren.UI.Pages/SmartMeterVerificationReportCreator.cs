/*
 * Builds a multi-page verification report from the current record, its summary items and the
 * device's configuration change history, then saves the document and opens it. StartReport creates
 * a cancellation source and asks the base page to refresh values. The refresh callback runs
 * CreateConfigurationReport, which draws a summary section, an optional appendix with a table of
 * configuration changes, and a fixed annex page. Each drawing step receives the current page and a
 * running vertical offset, and the steps that may start a new page receive them by reference.
 * Change rows come from raw register changes; string and packed-string rows are rebuilt by rolling
 * the live device value back through the newer entries of the shared verification storage's
 * history. Progress, ExecutionOk and SaveReportOk tell callers how the last run ended.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using Solmera.Dalnoren.Database;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Pages.ServiceTools;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// This class creates a Smart meter Verification report which includes a summary of the verification results
    /// </summary>
    public class SmartMeterVerificationReportCreator : DevicePageBase, IConfigurationReportCreator
    {
        /// <summary>
        /// The page start offset
        /// </summary>
        private const int PageStartOffset = 90;

        /// <summary>
        /// The default font size
        /// </summary>
        private const int DefaultFontSize = 11;

        /// <summary>
        /// The default left offset
        /// </summary>
        private const int DefaultLeftOffset = 40;

        /// <summary>
        /// The header height
        /// </summary>
        private const int HeaderHeight = 50;

        /// <summary>
        /// The line width
        /// </summary>
        private const double LineWidth = 1.65;

        /// <summary>
        /// The thinner line width
        /// </summary>
        private const double LineWidthSmall = 1.0;

        /// <summary>
        /// The offset between the cell rectangle and text
        /// </summary>
        private const int CellOffset = 5;

        /// <summary>
        /// The default cell height
        /// </summary>
        private const int DefaultCellHeight = 30;

        /// <summary>
        /// The device command base address
        /// </summary>
        private const uint DeviceCommandsAddressOffset = 100000;

        /// <summary>
        /// The footer offset
        /// </summary>
        private const int FooterTextOffset = 42;

        /// <summary>
        /// The position used to determine if table has to be wrapped to the next page
        /// </summary>
        private const int TableMaxBottom = 47;

        // to get around 2 lines per bitfield entry
        private const int BitfieldLineHeight = 13;

        /// <summary>
        /// The smart meter verification storage
        /// </summary>
        private readonly SmartMeterVerificationStorage storage;

        /// <summary>
        /// The color for verification and configuration values
        /// </summary>
        private readonly Color xBlue = Color.FromArgb(255, 0, 75, 142);

        /// <summary>
        /// The dynamic unit handler
        /// </summary>
        private readonly DynamicUnitParameterHandler unitHandler;

        /// <summary>
        /// The file name
        /// </summary>
        private string fileName;

        /// <summary>
        /// This variable used to check english text replace with german text
        /// </summary>
        private bool IsGermanLanguageSelected;

        /// <summary>
        /// The token which can be used to cancel reporting
        /// </summary>
        private CancellationTokenSource cancelReport;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartMeterVerificationReportCreator"/> class.
        /// </summary>
        internal SmartMeterVerificationReportCreator(UipUiTools uipTools, IPage parentPage, DynamicUnitParameterHandler unitHandler)
            : base(uipTools, parentPage)
        {
            // The storage is looked up by key in the shared CustomTools and cast. Its RawChanges
            // list is the history that string values and unit index values are rolled back through
            // when change rows are formatted.
            this.storage = (SmartMeterVerificationStorage)UipTools.CustomTools["SmartMeterVerificationStorage"];
            this.unitHandler = unitHandler;
            // Both outcome flags start true, and CreateConfigurationReport sets them true again at
            // the start of each run, so they only describe the most recent run.
            this.ExecutionOk = true;
            this.SaveReportOk = true;
        }

        /// <summary>
        /// Gets the report file name extension
        /// </summary>
        public override string Name => "pdf";

        /// <summary>
        /// Gets the report progress in percents
        /// </summary>
        public int Progress { get; private set; }

        /// <summary>
        /// Gets a value indicating whether report execution completed successfully.
        /// </summary>
        public bool ExecutionOk { get; private set; }

        /// <summary>
        /// Gets a value indicating whether report file was saved successfully.
        /// </summary>
        public bool SaveReportOk { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether to add configuration appendix at the end of the report.
        /// </summary>
        internal bool AddAppendix { private get; set; } = true;

        /// <summary>
        /// Gets the contact information of the test results provider.
        /// </summary>
        internal string ContactName { private get; set; }

        /// <summary>
        /// Gets the contact information of the test results provider.
        /// </summary>
        internal string ContactInformation { private get; set; }

        /// <summary>
        /// Gets the location.
        /// </summary>
        internal string Location { private get; set; }

        /// <summary>
        /// Gets the notes about results.
        /// </summary>
        internal string Notes { private get; set; }

        /// <summary>
        /// Gets the verification record.
        /// </summary>
        internal SmartMeterVerificationRecord Record { private get; set; }

        /// <summary>
        /// Gets the items with summary of the verification results.
        /// </summary>
        internal IEnumerable<SummaryEntryItem> TestResults { get; set; }

        /// <summary>
        /// Starts the report creation process.
        /// </summary>
        /// <param name="reportFileName">
        /// Name of the report file.
        /// </param>
        public void StartReport(string reportFileName)
        {
            // A fresh cancellation source is made for every run. CancelReport reads this field, so
            // it can only be used after StartReport has run at least once. The callback passed to
            // RefreshValues does all of the layout and the save.
            this.cancelReport = new CancellationTokenSource();
            this.RefreshValues(this.RefreshValuesCallback);
            // SaveReport writes the finished document to this path and then opens it.
            this.fileName = reportFileName;
        }

        /// <summary>
        /// Cancels the report creation process.
        /// </summary>
        public void CancelReport()
        {
            // Cancellation is seen only at the checkpoints in CreateConfigurationReport,
            // DrawConfigurationChanges, LoadTableData and SaveReport, so the drawing step in
            // progress finishes before the exception is raised.
            this.cancelReport.Cancel();
        }

        /// <summary>
        /// Refreshes values callback.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Cancellation raised during layout lands in the catch below and clears only
            // SaveReportOk. Cancellation raised while saving is caught inside SaveReport instead,
            // which clears both flags and returns false, so this method also sets ExecutionOk to
            // false in that case.
            try
            {
                // A false result comes only from SaveReport. Exceptions other than
                // OperationCanceledException are not caught here.
                if (!this.CreateConfigurationReport(this.cancelReport.Token))
                {
                    this.ExecutionOk = false;
                }
            }
            catch (OperationCanceledException)
            {
                this.SaveReportOk = false;
            }
        }

        /// <summary>
        /// Draws the owner information parameter.
        /// </summary>
        /// <param name="page">
        /// The page.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="currentOffset">
        /// The current offset.
        /// </param>
        private static void DrawOwnerInformationParameter(ReportPage page, SummaryEntryItem parameter, ref int currentOffset, bool germanSelected)
        {
            // The label is bold and right-aligned so that it ends just left of the value column.
            // Example for a page 600 wide (halfWidth 300): the label box spans 0 to 175 and the
            // value starts at x 190 with width 370. In German the label box spans 0 to 135 and the
            // value starts at x 140 with width 425.
            double halfWidth = page.Width / 2;
            page.SetTextFont("Arial", DefaultFontSize, System.Drawing.FontStyle.Bold);
            page.SetTextAlignment(System.Windows.TextAlignment.Right);
            if (germanSelected)
            {
                // German mode gives the label box an edge 40 units further left, and below it the
                // value starts 50 units further left with a wider box.
                page.DrawString(parameter.Label, new Rect(0, currentOffset, halfWidth - 165, page.Height));
            }
            else
            {
                page.DrawString(parameter.Label, new Rect(0, currentOffset, halfWidth - 125, page.Height));
            }

            // Outside German mode, a non-empty value is wrapped and the offset advances by the
            // wrapped height. In German mode the value is drawn even when it is empty, and the
            // offset advances by whatever height the wrapper returns.
            if (!string.IsNullOrEmpty(parameter.Value) && !germanSelected)
            {
                ReportDrawingHelper.SetFontRegular11(page);
                currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, new Rect(halfWidth - 110, currentOffset, halfWidth + 70, page.Height), parameter.Value);
            }
            else if (germanSelected)
            {
                ReportDrawingHelper.SetFontRegular11(page);
                currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, new Rect(halfWidth - 160, currentOffset, halfWidth + 125, page.Height), parameter.Value);
            }
            else
            {
                // An empty value outside German mode still takes one 20-unit line, so the next
                // owner field gets its own row.
                currentOffset += 20;
            }
        }

        /// <summary>
        /// Draws a test summary item.
        /// </summary>
        /// <param name="page">
        /// The page.
        /// </param>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <param name="currentOffset">
        /// The current offset.
        /// </param>
        private static void DrawSummaryItem(ReportPage page, SummaryEntryItem item, ref int currentOffset)
        {
            double halfWidth = page.Width / 2;
            // The label goes in the left half, starting at the 40-unit margin. The value goes in
            // the right half, from the middle to the right margin. The offset advances by the
            // wrapped value's height, or by a fixed 20 when the value is empty; the label's own
            // height is not added.
            ReportDrawingHelper.PutStandardText(page, new Rect(DefaultLeftOffset, currentOffset, halfWidth - DefaultLeftOffset, page.Height), item.Label);

            if (!string.IsNullOrEmpty(item.Value))
            {
                ReportDrawingHelper.SetFontRegular11(page);
                currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, new Rect(halfWidth, currentOffset, halfWidth - DefaultLeftOffset, page.Height), item.Value);
            }
            else
            {
                currentOffset += 20;
            }
        }

        /// <summary>
        /// Draws footnote with explanations.
        /// </summary>
        /// <param name="page">
        /// The page.
        /// </param>
        /// <param name="currentYOffset">
        /// The current vertical offset.
        /// </param>
        private static void DrawFootnote(ReportPage page, ref int currentYOffset)
        {
            // A full-width rule between the margins separates the footnotes from the content
            // above, and a 5-unit gap follows it.
            page.SetLineStyle(Colors.Black, LineWidth);
            page.DrawLine(new Point(DefaultLeftOffset, currentYOffset), new Point(page.Width - DefaultLeftOffset, currentYOffset));
            currentYOffset += 5;

            page.SetTextFont("Arial", 8, System.Drawing.FontStyle.Regular);

            string firstLine = ResourceManager.FindString("STR_SmvReportFirstNote");
            // The first note is drawn in a box measured to exactly one line of 8-point text. The
            // offset then advances by two line heights, which leaves a blank line before the
            // second note.
            Size lineSize = page.MeasureString(firstLine);
            ReportDrawingHelper.PutStandardText(page, new Rect(DefaultLeftOffset, currentYOffset, lineSize.Width, lineSize.Height), firstLine);
            currentYOffset += (int)(lineSize.Height * 2);

            string secondLine = ResourceManager.FindString("STR_SmvReportSecondNote");
            // The second note's box is limited to four line heights, but the offset advances by
            // the height the wrapper reports.
            Rect textRect = new Rect(DefaultLeftOffset, currentYOffset, page.Width - 2 * DefaultLeftOffset, lineSize.Height * 4);
            currentYOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, textRect, secondLine);
        }

        /// <summary>
        /// Draws the signature line with caption.
        /// </summary>
        /// <param name="page">
        /// The page.
        /// </param>
        /// <param name="yPosition">
        /// The vertical position.
        /// </param>
        private static void DrawSignature(ReportPage page, int yPosition)
        {
            // The caption is drawn at the given y and measured so that the signature line can
            // start 20 units to its right and run to the middle of the page along the caption's
            // bottom edge. The caller's offset is not advanced.
            string signature = ResourceManager.FindString("STR_Signature");
            ReportDrawingHelper.SetFontRegular11(page);
            Size sigSize = page.MeasureString(signature);
            Rect rectangle = new Rect(DefaultLeftOffset, yPosition, sigSize.Width, sigSize.Height);
            ReportDrawingHelper.PutStandardText(page, rectangle, signature);
            page.DrawLine(new Point(rectangle.Right + 20, rectangle.Bottom), new Point(page.Width / 2, rectangle.Bottom));
        }

        /// <summary>
        /// Draws a boilerplate text with wrapping.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="resourceId">
        /// Resource Id with the boilerplate text.
        /// </param>
        /// <param name="currentOffset">
        /// Current page vertical offset.
        /// </param>
        private static void DrawStaticText(ReportPage page, string resourceId, ref int currentOffset)
        {
            // Boilerplate is drawn in black 11-point text, wrapped between the margins (page width
            // minus 40 on each side). The offset advances by the wrapped height.
            ReportDrawingHelper.SetFontRegular11(page);
            page.SetTextColor(Colors.Black);
            string text = ResourceManager.FindString(resourceId);
            Rect textRect = new Rect(DefaultLeftOffset, currentOffset, page.Width - 2 * DefaultLeftOffset, page.Height);
            currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, textRect, text);
        }

        /// <summary>
        /// Starts the configuration change table.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="currentOffset">
        /// Current page vertical offset.
        /// </param>
        /// <param name="tableTop">
        /// The table top.
        /// </param>
        /// <param name="firstColRight">
        /// The first column right border.
        /// </param>
        /// <param name="secondColRight">
        /// The second column right border.
        /// </param>
        private void StartTable(ReportPage page, ref int currentOffset, ref int tableTop, ref double firstColRight, ref double secondColRight)
        {
            // The header row is a top rule, three bold centred captions in 30-unit-high cells, and
            // a second rule. The first column ends at the page middle and the second halfway
            // between the middle and the right margin. Example for width 600: the first column
            // ends at 300, the second at 300 + (300 - 40) / 2 = 430, and the table's right edge is
            // at 560.
            tableTop = currentOffset;
            double tableRight = page.Width - DefaultLeftOffset;
            page.SetLineStyle(Colors.Black, LineWidth);
            page.DrawLine(new Point(DefaultLeftOffset, tableTop), new Point(tableRight, tableTop));

            // header row
            page.SetTextAlignment(System.Windows.TextAlignment.Center);
            page.SetTextFont("Arial", DefaultFontSize, System.Drawing.FontStyle.Bold);
            string cellText = ResourceManager.FindString("STR_Parameter");
            firstColRight = page.Width / 2;
            Rect recTemp = new Rect(DefaultLeftOffset + CellOffset, currentOffset, firstColRight - DefaultLeftOffset - 10, DefaultCellHeight);

            // Captions are centred vertically at 13 units per line. A one-line caption is 13 high,
            // so in a 30-unit cell it moves down (30 - 13) / 2 = 8.5.
            recTemp = this.ArrangeCellTextRectangleVerticalAlignment(page, recTemp, cellText, BitfieldLineHeight);
            page.DrawString(cellText, recTemp);
            cellText = ResourceManager.FindString("STR_OldValue");
            // The column borders go back through ref parameters, so the row drawers and
            // FinishTable use the same x positions, including after a page wrap recomputes them.
            secondColRight = firstColRight + ((page.Width / 2 - DefaultLeftOffset) / 2);
            recTemp = new Rect(firstColRight + CellOffset, currentOffset, secondColRight - firstColRight - 10, DefaultCellHeight);
            recTemp = this.ArrangeCellTextRectangleVerticalAlignment(page, recTemp, cellText, BitfieldLineHeight);
            page.DrawString(cellText, recTemp);
            cellText = ResourceManager.FindString("STR_NewValue");
            recTemp = new Rect(secondColRight + CellOffset, currentOffset, tableRight - secondColRight - 10, DefaultCellHeight);
            recTemp = this.ArrangeCellTextRectangleVerticalAlignment(page, recTemp, cellText, BitfieldLineHeight);
            page.DrawString(cellText, recTemp);

            // Data rows always start 30 units below the table top, which is the fixed header cell
            // height.
            currentOffset = tableTop + DefaultCellHeight;
            page.DrawLine(new Point(DefaultLeftOffset, currentOffset), new Point(tableRight, currentOffset));
             
            // The alignment goes back to left because the page keeps the last setting, and row
            // text is meant to be left-aligned.
            page.SetTextAlignment(System.Windows.TextAlignment.Left);
        }

        /// <summary>
        /// Finishes the configuration change table.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="tableRect">
        /// Table outer border.
        /// </param>
        /// <param name="firstColRight">
        /// The first column right border.
        /// </param>
        /// <param name="secondColRight">
        /// The second column right border.
        /// </param>
        private void FinishTable(ReportPage page, Rect tableRect, double firstColRight, double secondColRight)
        {
            // table outer borders
            page.DrawLine(tableRect.TopLeft, tableRect.BottomLeft);
            // Only vertical lines are drawn here; StartTable and each row draw the horizontal
            // rules. The rectangle runs from tableTop to the bottom of the last row on this page,
            // so every page segment of a wrapped table gets its own borders.
            page.DrawLine(new Point(firstColRight, tableRect.Top), new Point(firstColRight, tableRect.Bottom));
            page.DrawLine(new Point(secondColRight, tableRect.Top), new Point(secondColRight, tableRect.Bottom));
            page.DrawLine(tableRect.TopRight, tableRect.BottomRight);
        }

        /// <summary>
        /// Chooses a layout for each change row and keeps it from running past the table limit. A
        /// bitfield row with at least one validation item gets one checkbox line per bit; every
        /// other row gets three text cells. The row's height is measured first, and if the row
        /// would end below page.Height - 47, the table is closed and restarted on a new page. The
        /// ref parameters let that wrap replace the page, the offset, the table top and the columns
        /// for the caller.
        /// </summary>
        private void DrawTableRow(ReportDocument doc, ref ReportPage page, SmartMeterVerificationConfigurationChange row, ref int currentOffset, ref int tableTop, ref double firstColRight, ref double secondColRight, string timestamp)
        {
            // Parameter is set only for changes whose register was resolved in LoadTableData.
            // Command rows and unresolved registers therefore always take the simple-row path.
            bool isBitfieldParameter = row.Parameter?.DeviceParameter.Info.ParameterType == ParameterType.Bitfield;
            if (isBitfieldParameter)
            {
                var bits = this.PrepareBitValues(row);
                // A bitfield without validation items would have no bit lines to draw, so it is
                // shown as plain text cells holding the raw decimal values.
                if (bits.Count == 0)
                {
                    var heightSimpleRow = this.CalcTableSimpleRowHeight(page, row, firstColRight, secondColRight);
                    if (currentOffset + heightSimpleRow > page.Height - TableMaxBottom)
                    {
                        this.WrapTableToNewPage(doc, ref page, ref currentOffset, ref tableTop, ref firstColRight, ref secondColRight, timestamp);
                    }

                    this.DrawTableSimpleRow(page, row, ref currentOffset, firstColRight, secondColRight);
                    return;
                }

                // This measures the whole bitfield block in advance. DrawTableBitfieldRow also
                // checks before each bit, so a block taller than the space left on a fresh page is
                // split between pages.
                var bitsHeight = this.CalcTableBitfieldRow(page, row, firstColRight, secondColRight);
                if (currentOffset + bitsHeight > page.Height - TableMaxBottom)
                {
                    this.WrapTableToNewPage(doc, ref page, ref currentOffset, ref tableTop, ref firstColRight, ref secondColRight, timestamp);
                }

                this.DrawTableBitfieldRow(doc, ref page, row, bits, ref currentOffset, ref tableTop, ref firstColRight, ref secondColRight, timestamp);
                return;
            }

            var rowHeight = this.CalcTableSimpleRowHeight(page, row, firstColRight, secondColRight);
            if (currentOffset + rowHeight > page.Height - TableMaxBottom)
            {
                this.WrapTableToNewPage(doc, ref page, ref currentOffset, ref tableTop, ref firstColRight, ref secondColRight, timestamp);
            }

            this.DrawTableSimpleRow(page, row, ref currentOffset, firstColRight, secondColRight);
        }

        /// <summary>
        /// Measures a simple row without drawing it. It uses the same cell rectangles as
        /// DrawTableSimpleRow but at y 0, because only heights matter. Each cell counts as
        /// ceil(arranged height) + 5, and the row is the largest of these, but at least 30.
        /// Example: a one-line name arranges to 20, giving 25, so the row is 30; a name that wraps
        /// to three lines gives 60 + 5 = 65.
        /// </summary>
        private int CalcTableSimpleRowHeight(ReportPage page, SmartMeterVerificationConfigurationChange row, double firstColRight, double secondColRight)
        {
            double tableRight = page.Width - DefaultLeftOffset;
            ReportDrawingHelper.SetFontRegular11(page);
            var cellText = row.Name is LocalizedString ? ((LocalizedString)row.Name).Value : row.Name.ToString();
            // Name holds either a LocalizedString or a LocalizedStringFormat, and both expose a
            // Value. This second step replaces the first result only for the format type; any
            // other ILocalizable falls back to ToString.
            cellText = row.Name is LocalizedStringFormat ? ((LocalizedStringFormat)row.Name).Value : cellText;
            int newOffset = 0;
            Rect recTemp = new Rect(DefaultLeftOffset + CellOffset, newOffset, firstColRight - DefaultLeftOffset - 10, DefaultCellHeight);
            recTemp = this.ArrangeCellTextRectangleVerticalAlignment(page, recTemp, cellText, 20);
            int cellHeight = DefaultCellHeight;
            int temp = (int)Math.Ceiling(recTemp.Height) + CellOffset;
            cellHeight = temp > cellHeight ? temp : cellHeight;
            recTemp = new Rect(firstColRight + CellOffset, newOffset, secondColRight - firstColRight - 10, DefaultCellHeight);
            recTemp = this.ArrangeCellTextRectangleVerticalAlignment(page, recTemp, row.OldValue, 20);
            temp = (int)Math.Ceiling(recTemp.Height) + CellOffset;
            cellHeight = temp > cellHeight ? temp : cellHeight;
            recTemp = new Rect(secondColRight + CellOffset, newOffset, tableRight - secondColRight - 10, DefaultCellHeight);
            recTemp = this.ArrangeCellTextRectangleVerticalAlignment(page, recTemp, row.NewValue, 20);
            temp = (int)Math.Ceiling(recTemp.Height) + CellOffset;
            cellHeight = temp > cellHeight ? temp : cellHeight;
            return cellHeight;
        }

        /// <summary>
        /// Draws a simple table row.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="row">
        /// The row.
        /// </param>
        /// <param name="currentOffset">
        /// Current page vertical offset.
        /// </param>
        /// <param name="firstColRight">
        /// The first column right border.
        /// </param>
        /// <param name="secondColRight">
        /// The second column right border.
        /// </param>
        private void DrawTableSimpleRow(ReportPage page, SmartMeterVerificationConfigurationChange row, ref int currentOffset, double firstColRight, double secondColRight)
        {
            // Draws the three cells and the row's bottom rule, then moves the offset down by the
            // tallest cell. Each cell counts as the wrapper's returned height + 5, with at least
            // 30 for the row. Text rectangles are centred first, so a single line sits in the
            // middle of the 30-unit cell.
            double tableRight = page.Width - DefaultLeftOffset;
            ReportDrawingHelper.SetFontRegular11(page);
            var cellText = row.Name is LocalizedString ? ((LocalizedString)row.Name).Value : row.Name.ToString();
            cellText = row.Name is LocalizedStringFormat ? ((LocalizedStringFormat)row.Name).Value : cellText;
            Rect recTemp = new Rect(DefaultLeftOffset + CellOffset, currentOffset, firstColRight - DefaultLeftOffset - 10, DefaultCellHeight);
            recTemp = this.ArrangeCellTextRectangleVerticalAlignment(page, recTemp, cellText, 20);
            int cellHeight = DefaultCellHeight;
            int temp = (int)Math.Ceiling(ReportDrawingHelper.PutTextWithWrapping(page, recTemp, cellText, 20)) + CellOffset;
            cellHeight = temp > cellHeight ? temp : cellHeight;
            recTemp = new Rect(firstColRight + CellOffset, currentOffset, secondColRight - firstColRight - 10, DefaultCellHeight);
            recTemp = this.ArrangeCellTextRectangleVerticalAlignment(page, recTemp, row.OldValue, 20);
            temp = (int)Math.Ceiling(ReportDrawingHelper.PutTextWithWrapping(page, recTemp, row.OldValue, 20)) + CellOffset;
            cellHeight = temp > cellHeight ? temp : cellHeight;
            recTemp = new Rect(secondColRight + CellOffset, currentOffset, tableRight - secondColRight - 10, DefaultCellHeight);
            recTemp = this.ArrangeCellTextRectangleVerticalAlignment(page, recTemp, row.NewValue, 20);
            temp = (int)Math.Ceiling(ReportDrawingHelper.PutTextWithWrapping(page, recTemp, row.NewValue, 20)) + CellOffset;
            cellHeight = temp > cellHeight ? temp : cellHeight;
            // Only the bottom rule is drawn; the rule above is the previous row's bottom or the
            // header's lower rule.
            currentOffset += cellHeight;
            page.DrawLine(new Point(DefaultLeftOffset, currentOffset), new Point(tableRight, currentOffset));
        }

        /// <summary>
        /// Estimates a bitfield row's height. The name cell uses 13 units per line. Each bit line
        /// is 30 high, or the wrapped label's height + 5 when that is larger; the new-value column
        /// can raise it only to its own label height. The row is the larger of the sum of the bit
        /// lines and the name height. Example: three single-line bits and a two-line name give
        /// max(90, 26) = 90.
        /// </summary>
        private int CalcTableBitfieldRow(ReportPage page, SmartMeterVerificationConfigurationChange row, double firstColRight, double secondColRight)
        {
            double tableRight = page.Width - DefaultLeftOffset;
            var cellText = row.Name is LocalizedString ? ((LocalizedString)row.Name).Value : row.Name.ToString();
            cellText = row.Name is LocalizedStringFormat ? ((LocalizedStringFormat)row.Name).Value : cellText;
            ReportDrawingHelper.SetFontRegular11(page);
            int newOffset = 0;
            Rect recTemp = new Rect(DefaultLeftOffset + CellOffset, newOffset, firstColRight - DefaultLeftOffset - 10, DefaultCellHeight);
            recTemp = this.ArrangeCellTextRectangleVerticalAlignment(page, recTemp, cellText, BitfieldLineHeight);
            int cellHeight = (int)Math.Ceiling(recTemp.Height);
            var bits = this.PrepareBitValues(row);
            foreach (Tuple<string, bool, bool> bit in bits)
            {
                // Bit labels start 30 units right of the column border, which leaves room for the
                // checkbox drawn between x + 8 and x + 22.
                recTemp = new Rect(firstColRight + 30, newOffset, secondColRight - firstColRight - 30 - CellOffset, DefaultCellHeight);
                recTemp = this.ArrangeCellTextRectangleVerticalAlignment(page, recTemp, bit.Item1, BitfieldLineHeight);
                int rowHeight = recTemp.Height > DefaultCellHeight ? (int)Math.Ceiling(recTemp.Height) + CellOffset : DefaultCellHeight;
                recTemp = new Rect(secondColRight + 30, newOffset, tableRight - secondColRight - 30 - CellOffset, DefaultCellHeight);
                recTemp = this.ArrangeCellTextRectangleVerticalAlignment(page, recTemp, bit.Item1, BitfieldLineHeight);
                // Both columns measure the same bit label because the old and new columns show the
                // same text; only the checkbox state differs.
                rowHeight = recTemp.Height > rowHeight ? (int)Math.Ceiling(recTemp.Height) + CellOffset : rowHeight;
                newOffset += rowHeight;
            }

            return Math.Max(newOffset, cellHeight);
        }

        /// <summary>
        /// Draws a bitfield table row.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="row">
        /// The row.
        /// </param>
        /// <param name="currentOffset">
        /// Current page vertical offset.
        /// </param>
        /// <param name="firstColRight">
        /// The first column right border.
        /// </param>
        /// <param name="secondColRight">
        /// The second column right border.
        /// </param>
        private void DrawTableBitfieldRow(ReportDocument doc, ref ReportPage page, SmartMeterVerificationConfigurationChange row, List<Tuple<string, bool, bool>> bits, ref int currentOffset, ref int tableTop, ref double firstColRight, ref double secondColRight, string timestamp)
        {
            // Draws the parameter name once in the first column, then for each bit an old-value
            // checkbox with its label and a new-value checkbox with its label, moving the offset
            // down by each bit line. When a wrap happens partway through, the name is drawn again
            // at the top of the continuation page.
            double tableRight = page.Width - DefaultLeftOffset;
            var cellText = row.Name is LocalizedString ? ((LocalizedString)row.Name).Value : row.Name.ToString();
            cellText = row.Name is LocalizedStringFormat ? ((LocalizedStringFormat)row.Name).Value : cellText;
            ReportDrawingHelper.SetFontRegular11(page);
            Rect rect = new Rect(DefaultLeftOffset + CellOffset, currentOffset, firstColRight - DefaultLeftOffset - 10, DefaultCellHeight);
            rect = ArrangeCellTextRectangleVerticalAlignment(page, rect, cellText, BitfieldLineHeight); // to get around 2 lines per bitfield entry
            ReportDrawingHelper.PutStandardText(page, rect, cellText);

            foreach (Tuple<string, bool, bool> bit in bits)
            {
                // Each bit line must start no lower than page.Height - 47 - 30, so that a 30-unit
                // line still ends above the table limit. The rule drawn next closes the part of
                // the row already on this page before the table is wrapped.
                if (currentOffset > page.Height - TableMaxBottom - DefaultCellHeight)
                {
                    //section left for bitfields
                    page.DrawLine(new Point(DefaultLeftOffset, currentOffset), new Point(tableRight, currentOffset));
                    //wrap
                    this.WrapTableToNewPage(doc, ref page, ref currentOffset, ref tableTop, ref firstColRight, ref secondColRight, timestamp);
                    // The font is set again on the new page before the name is redrawn, so the
                    // continuation looks like the first part of the row.
                    ReportDrawingHelper.SetFontRegular11(page);
                    rect = new Rect(DefaultLeftOffset + CellOffset, currentOffset, firstColRight - DefaultLeftOffset - 10, DefaultCellHeight);
                    rect = ArrangeCellTextRectangleVerticalAlignment(page, rect, cellText, BitfieldLineHeight); // to get around 2 lines per bitfield entry
                    ReportDrawingHelper.PutStandardText(page, rect, cellText);
                }

                // Checkbox geometry, with x the column border and y the line top. offset 8 gives a
                // 14-unit square from x + 8 to x + 22 and from y + 8 to y + 22. The tick runs from
                // (x + 10, y + 15) down to (x + 15, y + 20) and then up to (x + 20, y + 10).
                int offset = 8;
                int offset2 = 10;
                //Checkbox cell
                //Set black box
                page.SetLineStyle(Colors.Black, LineWidthSmall);
                page.DrawLine(new Point(firstColRight + offset, currentOffset + offset), new Point(firstColRight + offset, currentOffset + DefaultCellHeight - offset));
                page.DrawLine(new Point(firstColRight + offset, currentOffset + DefaultCellHeight - offset), new Point(firstColRight + 30 - offset, currentOffset + DefaultCellHeight - offset));
                page.DrawLine(new Point(firstColRight + 30 - offset, currentOffset + DefaultCellHeight - offset), new Point(firstColRight + 30 - offset, currentOffset + offset));
                page.DrawLine(new Point(firstColRight + 30 - offset, currentOffset + offset), new Point(firstColRight + offset, currentOffset + offset));

                // The box outline uses the thin pen and the tick the thicker one. The thin pen is
                // set again before each box because the tick leaves the thick pen active.
                page.SetLineStyle(Colors.Black, LineWidth);
                // Item2 is the bit's state in the old value and Item3 its state in the new value,
                // as computed in PrepareBitValues.
                if (bit.Item2)
                {
                    page.DrawLine(new Point(firstColRight + offset2, currentOffset + (CellOffset * 3)), new Point(firstColRight + CellOffset * 3, currentOffset + DefaultCellHeight - offset2));
                    page.DrawLine(new Point(firstColRight + CellOffset * 3, currentOffset + DefaultCellHeight - offset2), new Point(firstColRight + 30 - offset2, currentOffset + offset2));
                }

                rect = new Rect(firstColRight + 30, currentOffset, secondColRight - firstColRight - 30 - CellOffset, DefaultCellHeight);
                rect = ArrangeCellTextRectangleVerticalAlignment(page, rect, bit.Item1, BitfieldLineHeight); // to get around 2 lines per bitfield entry
                ReportDrawingHelper.PutTextWithWrapping(page, rect, bit.Item1, BitfieldLineHeight); // to get around 2 lines per bitfield entry
                // The bit line is 30 high unless the wrapped old-column label is taller, in which
                // case it is that height + 5. The new-column label below can raise it only to its
                // own height, without the extra 5.
                var rowHeight = rect.Height > DefaultCellHeight ? (int)Math.Ceiling(rect.Height) + CellOffset : DefaultCellHeight;

                //Checkbox cell
                //Set black box
                page.SetLineStyle(Colors.Black, LineWidthSmall);
                page.DrawLine(new Point(secondColRight + offset, currentOffset + offset), new Point(secondColRight + offset, currentOffset + DefaultCellHeight - offset));
                page.DrawLine(new Point(secondColRight + offset, currentOffset + DefaultCellHeight - offset), new Point(secondColRight + 30 - offset, currentOffset + DefaultCellHeight - offset));
                page.DrawLine(new Point(secondColRight + 30 - offset, currentOffset + DefaultCellHeight - offset), new Point(secondColRight + 30 - offset, currentOffset + offset));
                page.DrawLine(new Point(secondColRight + 30 - offset, currentOffset + offset), new Point(secondColRight + offset, currentOffset + offset));
                page.SetLineStyle(Colors.Black, LineWidth);
                if (bit.Item3)
                {
                    page.DrawLine(new Point(secondColRight + offset2, currentOffset + (CellOffset * 3)), new Point(secondColRight + CellOffset * 3, currentOffset + DefaultCellHeight - offset2));
                    page.DrawLine(new Point(secondColRight + CellOffset * 3, currentOffset + DefaultCellHeight - offset2), new Point(secondColRight + 30 - offset2, currentOffset + offset2));
                }

                rect = new Rect(secondColRight + 30, currentOffset, tableRight - secondColRight - 30 - CellOffset, DefaultCellHeight);
                rect = ArrangeCellTextRectangleVerticalAlignment(page, rect, bit.Item1, BitfieldLineHeight); // to get around 2 lines per bitfield entry
                ReportDrawingHelper.PutTextWithWrapping(page, rect, bit.Item1, BitfieldLineHeight); // to get around 2 lines per bitfield entry
                rowHeight = rect.Height > rowHeight ? (int)Math.Ceiling(rect.Height) : rowHeight;
                // The offset moves down by each bit line's own height. The rule after the loop
                // closes the whole row.
                currentOffset += rowHeight;
            }

            //section left for bitfields
            page.DrawLine(new Point(DefaultLeftOffset, currentOffset), new Point(tableRight, currentOffset));
        }

        /// <summary>
        /// Ends the current page's part of the table and continues the table on a new page. It
        /// draws the vertical borders from tableTop to the current offset and a footer numbered
        /// with doc.PageCount, read before the new page is added. It then adds a page, draws the
        /// running header, resets the offset to 90 and draws a new header row. The page is replaced
        /// through ref, so the caller continues on the new page.
        /// </summary>
        private void WrapTableToNewPage(ReportDocument doc, ref ReportPage page, ref int currentOffset, ref int tableTop, ref double firstColRight, ref double secondColRight, string timestamp)
        {
            double tableRight = page.Width - DefaultLeftOffset;
            this.FinishTable(page, new Rect(DefaultLeftOffset, tableTop, tableRight - DefaultLeftOffset, currentOffset - tableTop), firstColRight, secondColRight);
            this.DrawRunningFooter(page, doc.PageCount);
            page = doc.AddPage();
            this.DrawRunningHeader(page, timestamp);
            currentOffset = PageStartOffset;
            this.StartTable(page, ref currentOffset, ref tableTop, ref firstColRight, ref secondColRight);
        }

        /// <summary>
        /// Draws running footer.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="pageNumber">
        /// The page number.
        /// </param>
        private void DrawRunningFooter(ReportPage page, int pageNumber)
        {
            string assemblyNumber = this.UipTools.DeviceAssembly.GetName().Version.ToString(3);
            string footerText = ResourceManager.FindString("STR_GeneratedByRRM") + " " + assemblyNumber;
            // Footer boxes sit 42 units above the page bottom. Table rows stop 47 units above the
            // bottom, which keeps them 5 units clear of the footer text.
            Rect footerRect = new Rect(DefaultLeftOffset, page.Height - FooterTextOffset, 300, 20);
            page.DrawRectangle(footerRect);
            page.SetTextAlignment(System.Windows.TextAlignment.Left);
            page.SetTextFont("Arial", 9, System.Drawing.FontStyle.Regular);
            page.DrawString(footerText, footerRect);

            // The image appears only on pages whose Tag is "title". Its size is scaled by 72/96
            // and then divided by 2.2; an image 300 wide is drawn 300 * 72 / 96 / 2.2 ≈ 102 wide.
            if (page.Tag == "title")
            {
                string imageSource = "pack://application:,,,/Solmera.Dalnoren.UI;component/Resources/Images/Velledex_Logo.png";
                BitmapImage image = new BitmapImage(new Uri(imageSource));
                page.DrawImage(image, new Rect(page.Width - 145, page.Height - 122, (image.Width * 72 / 96) / 2.2, (image.Height * 72 / 96) / 2.2));
            }

            // The page number is right-aligned in a 100-wide box whose right edge is 45 units from
            // the page edge, the same right limit used by the running header.
            footerRect = new Rect(page.Width - 145, page.Height - FooterTextOffset, 100, 20);
            page.DrawRectangle(footerRect);
            page.SetTextAlignment(System.Windows.TextAlignment.Right);
            ReportDrawingHelper.SetFontRegular11(page);
            page.DrawString(pageNumber.ToString(), footerRect);
        }

        /// <summary>
        /// Creates the configuration report.
        /// </summary>
        /// <param name="cancellationToken">
        /// The cancellation token.
        /// </param>
        /// <returns>
        /// The report in memory.
        /// </returns>
        private bool CreateConfigurationReport(CancellationToken cancellationToken)
        {
            // The outcome flags are reset so a repeated run starts clean. Progress stays 0 until
            // SaveReport moves it.
            this.Progress = 0;
            this.ExecutionOk = true;
            this.SaveReportOk = true;

            ReportDocument doc = new ReportDocument("Smart Meter Verification Report");
            DateTime current = DateTime.Now;
            // A single timestamp is taken for the run, so every running header shows the same time
            // however many pages are added.
            string timestamp = current.ToShortDateString() + " " + current.ToShortTimeString();

            // first page
            ReportPage page = doc.AddPage();
            // The first running header has to run before DrawOwnerInformation, because it sets
            // IsGermanLanguageSelected, which the owner block reads.
            this.DrawRunningHeader(page, timestamp);
            cancellationToken.ThrowIfCancellationRequested();
            // DrawHeader returns the header's bottom edge, 90 + 50 = 140, which is where the
            // status band starts.
            int currentOffset = this.DrawHeader(page);
            cancellationToken.ThrowIfCancellationRequested();
            this.DrawStatus(page, ref currentOffset);
            cancellationToken.ThrowIfCancellationRequested();
            this.DrawOwnerInformation(page, ref currentOffset, this.IsGermanLanguageSelected);
            cancellationToken.ThrowIfCancellationRequested();

            // Page breaks in the summary happen only between sections. Device information starts a
            // new page at offset 90 when the owner block ended within 200 units of the page
            // bottom; the check before the verification details uses 400. A section is not split
            // here even when it is longer than the space left.
            if (currentOffset > page.Height - 200)
            {
                this.DrawRunningFooter(page, doc.PageCount);
                page = doc.AddPage();
                this.DrawRunningHeader(page, timestamp);
                currentOffset = PageStartOffset;
            }

            this.DrawDeviceInformation(page, ref currentOffset);
            cancellationToken.ThrowIfCancellationRequested();

            if (currentOffset > page.Height - 400)
            {
                this.DrawRunningFooter(page, doc.PageCount);
                page = doc.AddPage();
                this.DrawRunningHeader(page, timestamp);
                currentOffset = PageStartOffset;
            }

            this.DrawVerificationDetails(page, ref currentOffset);
            cancellationToken.ThrowIfCancellationRequested();

            // Page and doc are passed by reference because this step can start a new page. The
            // footnote and signature that follow go on whatever page it leaves current.
            this.DrawProofTestDetailInformation(ref page, ref currentOffset, ref doc, timestamp);
            cancellationToken.ThrowIfCancellationRequested();

            DrawFootnote(page, ref currentOffset);
            cancellationToken.ThrowIfCancellationRequested();
            // The signature is placed at the offset reached after the footnote. The footer after
            // it closes the last page of the summary section.
            DrawSignature(page, currentOffset);

            cancellationToken.ThrowIfCancellationRequested();
            this.DrawRunningFooter(page, doc.PageCount);

            // configuration changes
            if (this.AddAppendix)
            {
                // The appendix always starts on a new page. The change table can add more pages
                // through wrapping, and the closing footer goes on whichever page is current at
                // the end.
                page = doc.AddPage();
                this.DrawRunningHeader(page, timestamp);
                cancellationToken.ThrowIfCancellationRequested();
                currentOffset = this.DrawAppendixHeader(page);
                cancellationToken.ThrowIfCancellationRequested();
                this.DrawConfiguration(page, ref currentOffset);
                cancellationToken.ThrowIfCancellationRequested();
                this.DrawConfigurationChanges(doc, ref page, ref currentOffset, timestamp);
                cancellationToken.ThrowIfCancellationRequested();
                this.DrawRunningFooter(page, doc.PageCount);
            }

            // annex
            page = doc.AddPage();
            // The annex always gets its own final page of fixed resource texts. Its drawing steps
            // do not check the page height.
            this.DrawRunningHeader(page, timestamp);
            cancellationToken.ThrowIfCancellationRequested();
            currentOffset = this.DrawAnnexHeader(page);
            cancellationToken.ThrowIfCancellationRequested();
            this.DrawBackgroundText(page, ref currentOffset);
            cancellationToken.ThrowIfCancellationRequested();
            this.DrawMethod(page, ref currentOffset);
            cancellationToken.ThrowIfCancellationRequested();
            this.DrawAction(page, currentOffset);
            cancellationToken.ThrowIfCancellationRequested();
            this.DrawRunningFooter(page, doc.PageCount);
            // This is the last layout checkpoint; from here on cancellation is handled inside
            // SaveReport.
            cancellationToken.ThrowIfCancellationRequested();

            // save section
            return this.SaveReport(doc, cancellationToken);
        }

        /// <summary>
        /// Draws running header.
        /// </summary>
        private void DrawRunningHeader(ReportPage page, string timestamp)
        {
            // If the localized tag label equals a fixed German word, IsGermanLanguageSelected is
            // set. Nothing in the class sets it back to false, so it stays true for the rest of
            // this instance's life. Every page's header repeats this check, but only the first
            // call comes before the owner block reads the flag.
            string tagParameterName = ResourceManager.FindString("STR_Tag");
            if (tagParameterName == "Kennzeichnung")
            {
                IsGermanLanguageSelected = true;
            }
           
            // First throws InvalidOperationException when no summary item carries the tag label.
            // TestResults must therefore be set, and contain that item, before the report starts.
            SummaryEntryItem tag = TestResults.First(item => item.Label == tagParameterName);
            // An empty tag value is shown as the localized "none" text, so the header box is never
            // blank.
            string tagValue = string.IsNullOrEmpty(tag.Value) ? ResourceManager.FindString("STR_none") : tag.Value;
            Rect textRect = new Rect(DefaultLeftOffset, 20, 100, 20);
            page.DrawRectangle(textRect);
            page.DrawString(tagValue, textRect);

            // subtitle
            DeviceType deviceType = DeviceTypeProvider.GetDeviceType(this.UipTools.Device.DeviceInformation.Protocol, this.UipTools.Device.DeviceInformation.ManufacturerId, this.UipTools.Device.DeviceInformation.DeviceType);
            // The subtitle is a fixed prefix followed by the short name of the device type,
            // resolved from the device's protocol, manufacturer id and device type.
            string subtitle = "Pelvato " + DeviceTypeProvider.GetShortName(deviceType);
            textRect = new Rect(DefaultLeftOffset, 35, 100, 20);
            page.DrawRectangle(textRect);
            page.SetTextFont("Arial", 9, System.Drawing.FontStyle.Regular);
            page.DrawString(subtitle, textRect);

            // title
            string title = ResourceManager.FindString("STR_SmartMeterVerificationReport");
            // The title box and the timestamp box both end 45 units from the right edge. The rule
            // at y 54 runs from the left margin to the same limit.
            textRect = new Rect(page.Width - 245, 20, 200, 20);
            page.DrawRectangle(textRect);
            page.SetTextAlignment(System.Windows.TextAlignment.Right);
            page.SetTextFont("Arial", 11, System.Drawing.FontStyle.Bold);
            page.DrawString(title, textRect);
            textRect = new Rect(page.Width - 145, 35, 100, 20);
            page.DrawRectangle(textRect);
            page.SetTextFont("Arial", 9, System.Drawing.FontStyle.Regular);
            page.DrawString(timestamp, textRect);

            // line
            page.DrawLine(new Point(DefaultLeftOffset, 54), new Point(page.Width - 45, 54));
        }

        /// <summary>
        /// Draws the header.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <returns>
        /// The page vertical offset after header.
        /// </returns>
        private int DrawHeader(ReportPage page)
        {
            // The main title is centred. The appendix and annex headers use the same helper with
            // left alignment.
            page.SetTextAlignment(System.Windows.TextAlignment.Center);
            string header = ResourceManager.FindString("STR_SmartMeterVerificationReport");
            return this.DrawHeaderText(page, header);
        }

        /// <summary>
        /// Draws the appendix header.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <returns>
        /// The page vertical offset after header.
        /// </returns>
        private int DrawAppendixHeader(ReportPage page)
        {
            string header = ResourceManager.FindString("STR_Appendix");
            page.SetTextAlignment(System.Windows.TextAlignment.Left);
            return this.DrawHeaderText(page, header);
        }

        /// <summary>
        /// Draws a header text.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="headerText">
        /// The header text.
        /// </param>
        /// <returns>
        /// The page vertical offset after header.
        /// </returns>
        private int DrawHeaderText(ReportPage page, string headerText)
        {
            // Headers are always drawn at y 90, the same as PageStartOffset, and are 50 high, so
            // callers continue at 140. The text colour is left blue, and the following steps set
            // their own colours.
            page.SetTextFont("Arial", 16, System.Drawing.FontStyle.Bold);
            page.SetTextColor(this.xBlue);
            Rect headerRect = new Rect(DefaultLeftOffset, 90, page.Width - 2 * DefaultLeftOffset, HeaderHeight);
            page.DrawString(headerText, headerRect);
            return (int)headerRect.Bottom;
        }

        /// <summary>
        /// Draws the status.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="currentOffset">
        /// Current vertical offset.
        /// </param>
        private void DrawStatus(ReportPage page, ref int currentOffset)
        {
            string status;
            // The band is filled green when the record passed and red otherwise. The fill colour
            // stays set on the page until DrawOwnerInformation changes it to white.
            if (this.Record.IsPassed)
            {
                page.SetRectangleColor(Color.FromRgb(126, 162, 080));
                status = ResourceManager.FindString("STR_Passed");
            }
            else
            {
                page.SetRectangleColor(Color.FromRgb(211, 18, 69));
                status = ResourceManager.FindString("STR_Failed");
            }

            page.SetTextFont("Arial", 16, System.Drawing.FontStyle.Bold);
            page.SetTextAlignment(System.Windows.TextAlignment.Center);
            page.SetTextColor(Colors.White);
            Size statusSize = page.MeasureString(status);
            Rect statusLabelRect = new Rect(DefaultLeftOffset, currentOffset, page.Width - 2 * DefaultLeftOffset, statusSize.Height);
            page.DrawRectangle(statusLabelRect);
            page.DrawString(status, statusLabelRect);
            // The offset advances by twice the band's height, which leaves a gap as tall as the
            // band; an 18-unit band moves the offset by 36.
            currentOffset += (int)(statusLabelRect.Height * 2);
        }

        /// <summary>
        /// Draws the owner information.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="currentOffset">
        /// Current vertical offset.
        /// </param>
        private void DrawOwnerInformation(ReportPage page, ref int currentOffset,bool germanSelected)
        {
            // Resets the white text and coloured fill left by the status band. The four owner
            // fields are always drawn in this fixed order.
            page.SetTextColor(Colors.Black);
            page.SetRectangleColor(Colors.White);
            DrawOwnerInformationParameter(page, new SummaryEntryItem(ResourceManager.FindString("STR_Location"), this.Location), ref currentOffset, germanSelected);
            DrawOwnerInformationParameter(page, new SummaryEntryItem(ResourceManager.FindString("STR_ContactName"), this.ContactName), ref currentOffset, germanSelected );
            DrawOwnerInformationParameter(page, new SummaryEntryItem(ResourceManager.FindString("STR_ContactInformation"), this.ContactInformation), ref currentOffset, germanSelected);
            DrawOwnerInformationParameter(page, new SummaryEntryItem(ResourceManager.FindString("STR_Notes"), this.Notes), ref currentOffset, germanSelected);
        }

        /// <summary>
        /// Draws the device information.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="currentOffset">
        /// Current vertical offset.
        /// </param>
        private void DrawDeviceInformation(ReportPage page, ref int currentOffset)
        {
            string header = ResourceManager.FindString("STR_DeviceInformation");
            page.SetTextFont("Arial", 16, System.Drawing.FontStyle.Bold);
            page.SetTextColor(this.xBlue);
            // The header box is the full page width from x 40, so it only wraps when the text
            // would pass the right page edge.
            currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, new Rect(DefaultLeftOffset, currentOffset, page.Width, page.Height), header);

            string model = ResourceManager.FindString("STR_Model");
            // SkipWhile yields the model item and every item after it. If no item has the model
            // label, nothing is listed under the header.
            IEnumerable<SummaryEntryItem> deviceEntries = this.TestResults.SkipWhile(item => item.Label != model);
            ReportDrawingHelper.SetFontRegular11(page);
            page.SetTextColor(Colors.Black);

            foreach (SummaryEntryItem entry in deviceEntries)
            {
                DrawSummaryItem(page, entry, ref currentOffset);
            }
        }

        /// <summary>
        /// Draws the verification details.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="currentOffset">
        /// Current vertical offset.
        /// </param>
        private void DrawVerificationDetails(ReportPage page, ref int currentOffset)
        {
            string header = ResourceManager.FindString("STR_VerificationDetails");
            page.SetTextFont("Arial", 16, System.Drawing.FontStyle.Bold);
            page.SetTextColor(this.xBlue);
            currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, new Rect(DefaultLeftOffset, currentOffset, page.Width, page.Height), header);

            string counter = ResourceManager.FindString("STR_VerificationRunCounter");
            ReportDrawingHelper.SetFontRegular11(page);
            page.SetTextColor(Colors.Black);
            double halfWidth = page.Width / 2;
            ReportDrawingHelper.PutStandardText(page, new Rect(DefaultLeftOffset, currentOffset, halfWidth, page.Height), counter);
            // The run counter shown is the record's Id.
            ReportDrawingHelper.PutStandardText(page, new Rect(halfWidth, currentOffset, halfWidth, page.Height), this.Record.Id.ToString());
            currentOffset += 20;

            string timeSince = ResourceManager.FindString("STR_DeviceOperationTimeSinceVerification");
            // The label is measured so that a small 7-point marker can be drawn directly after it.
            Size textSize = page.MeasureString(timeSince);
            Rect textRect = new Rect(DefaultLeftOffset, currentOffset, textSize.Width, textSize.Height);
            ReportDrawingHelper.PutStandardText(page, textRect, timeSince);

            string markOneNote = ResourceManager.FindString("STR_OneWithBracket");
            page.SetTextFont("Arial", 7, System.Drawing.FontStyle.Regular);
            ReportDrawingHelper.PutStandardText(page, new Rect(textRect.Right, currentOffset, halfWidth - textRect.Right, textRect.Height), markOneNote);

            ReportDrawingHelper.SetFontRegular11(page);

            // A new converter is built from the shared converter in CustomTools. It turns the
            // record's device timestamp into a DateTime, and the time elapsed since then is shown
            // as friendly text.
            McuTimestampConverterTool converter = new McuTimestampConverterTool((McuTimestampConverterTool)this.UipTools.CustomTools["McuTimestampConverter"]);
            DateTime realTime = converter.GetRealTime(this.Record.Timestamp);
            string timeSinceSMV = SmvTimestampProvider.GetFriendlyElapsedTime(realTime);
            ReportDrawingHelper.PutStandardText(page, new Rect(halfWidth, currentOffset, halfWidth, page.Height), timeSinceSMV);
            currentOffset += 20;

            string restartsLabel = ResourceManager.FindString("STR_UncontrolledDeviceRestarts");
            // Every summary item, in order, is drawn as a normal line until the
            // uncontrolled-restarts item. That item gets a marker after its label and ends the
            // method, so items after it are not drawn here. If no item has that label, all items
            // are drawn.
            foreach (SummaryEntryItem item in this.TestResults)
            {
                if (item.Label == restartsLabel)
                {
                    textSize = page.MeasureString(item.Label);
                    textRect = new Rect(DefaultLeftOffset, currentOffset, textSize.Width, textSize.Height);
                    ReportDrawingHelper.PutStandardText(page, textRect, item.Label);
                    string markTwoNote = ResourceManager.FindString("STR_TwoWithBracket");
                    page.SetTextFont("Arial", 7, System.Drawing.FontStyle.Regular);
                    ReportDrawingHelper.PutStandardText(page, new Rect(textRect.Right, currentOffset, halfWidth - textRect.Right, textRect.Height), markTwoNote);
                    ReportDrawingHelper.SetFontRegular11(page);
                    ReportDrawingHelper.PutStandardText(page, new Rect(halfWidth, currentOffset, halfWidth, page.Height), item.Value);
                    currentOffset += 20;
                    return;
                }

                DrawSummaryItem(page, item, ref currentOffset);
            }
        }

        /// <summary>
        /// Draws the configuration.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="currentOffset">
        /// Current vertical offset.
        /// </param>
        private void DrawConfiguration(ReportPage page, ref int currentOffset)
        {
            string configuration = ResourceManager.FindString("STR_Configuration");
            page.SetTextFont("Arial", 13, System.Drawing.FontStyle.Bold);
            // The 13-point heading has no colour set here, so it keeps the blue left by the
            // appendix header; black is set after it for the body lines.
            Rect configRect = new Rect(DefaultLeftOffset, currentOffset, page.Width - DefaultLeftOffset, HeaderHeight);
            page.DrawString(configuration, configRect);

            currentOffset += HeaderHeight;
            ReportDrawingHelper.SetFontRegular11(page);
            page.SetTextColor(Colors.Black);

            string configChanged = ResourceManager.FindString("STR_ConfigurationChanged") + " ";
            configChanged += this.Record.IsConfigurationChanged ? ResourceManager.FindString("STR_Yes") : ResourceManager.FindString("STR_No");
            Rect configChangedRect = new Rect(DefaultLeftOffset, currentOffset, page.Width - DefaultLeftOffset, page.Height);
            ReportDrawingHelper.PutStandardText(page, configChangedRect, configChanged);
            currentOffset += 20;

            // The checksum is written as uppercase hexadecimal; for example 48879 becomes
            // "0xBEEF".
            string checksum = string.Format("{0} 0x{1:X}", ResourceManager.FindString("STR_ConfigurationChecksum"), this.Record.Details.ConfigurationChecksum);
            Rect checksumRect = new Rect(DefaultLeftOffset, currentOffset, page.Width - DefaultLeftOffset, page.Height);
            ReportDrawingHelper.PutStandardText(page, checksumRect, checksum);
            currentOffset += 20;

            page.SetTextFont("Arial", 8, System.Drawing.FontStyle.Regular);
            string note = ResourceManager.FindString("STR_NoteConfigChangesNoImpact");
            Rect noteRect = new Rect(DefaultLeftOffset, currentOffset, page.Width - 2 * DefaultLeftOffset, page.Height);
            currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, noteRect, note);
        }

        /// <summary>
        /// Draws the configuration changes.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="currentOffset">
        /// Current vertical offset.
        /// </param>
        private void DrawConfigurationChanges(ReportDocument doc, ref ReportPage page, ref int currentOffset, string timestamp)
        {
            // Nothing is drawn in this section when the record reports no configuration change.
            if (this.Record.IsConfigurationChanged)
            {
                page.SetTextFont("Arial", 12, System.Drawing.FontStyle.Bold);
                string header = ResourceManager.FindString("STR_ConfigurationChanges");
                Rect configRect = new Rect(DefaultLeftOffset, currentOffset, page.Width - DefaultLeftOffset, page.Height);
                page.DrawString(header, configRect);
                currentOffset += 20;

                if (!this.Record.Details.IsAllChangesAvailable)
                {
                    page.SetTextFont("Arial", 8, System.Drawing.FontStyle.Regular);
                    // The count in the note is stop - start, or 0 when start is not below stop;
                    // for example start 10 and stop 25 give 15. The table below is drawn only when
                    // all changes are available, so when they are not, this note appears instead
                    // of it.
                    int goodChangesCount = this.Record.Details.HclStartId < this.Record.Details.HclStopId ? (int)(this.Record.Details.HclStopId - this.Record.Details.HclStartId) : 0;
                    var note = string.Format(ResourceManager.FindString("STR_SmvConfigurationChangesDetailsError"), goodChangesCount);
                    Rect noteRect = new Rect(DefaultLeftOffset, currentOffset, page.Width - 2 * DefaultLeftOffset, page.Height);
                    currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, noteRect, note);
                }

                // Row with headers row
                if (this.Record.Details.IsAllChangesAvailable)
                {
                    // These starting column values are overwritten by StartTable, which uses the
                    // same formulas.
                    int tableTop = currentOffset;
                    double tableRight = page.Width - DefaultLeftOffset;
                    double firstColRight = page.Width / 2;
                    double secondColRight = firstColRight + ((page.Width / 2 - DefaultLeftOffset) / 2);
                    this.StartTable(page, ref currentOffset, ref tableTop, ref firstColRight, ref secondColRight);
                    this.cancelReport.Token.ThrowIfCancellationRequested();
                    var tableData = this.LoadTableData(this.cancelReport.Token);
                    // With no rows, only the header row and its borders are drawn.
                    if (tableData.Any())
                    {
                        foreach (SmartMeterVerificationConfigurationChange row in tableData)
                        {
                            // Check if we need to wrap put a new page, save table and draw a new table
                            this.DrawTableRow(doc, ref page, row, ref currentOffset, ref tableTop, ref firstColRight, ref secondColRight, timestamp);
                        }
                    }

                    this.FinishTable(page, new Rect(DefaultLeftOffset, tableTop, tableRight - DefaultLeftOffset, currentOffset - tableTop), firstColRight, secondColRight);
                }
            }
        }

        /// <summary>
        /// Loads the table data.
        /// </summary>
        /// <returns>
        /// The locations of parameters changes with parameters technical and readable values before and after changes.
        /// </returns>
        private ICollection<SmartMeterVerificationConfigurationChange> LoadTableData(CancellationToken cancellationToken)
        {
            // The sorted holding registers are used to resolve raw register numbers into registers
            // and their metadata.
            var registers = SmartMeterVerificationHelper.GetSortedHoldingRegisters(this.UipTools.Device);
            var timeConverter = new McuTimestampConverterTool((McuTimestampConverterTool)this.UipTools.CustomTools["McuTimestampConverter"]);

            var result = new List<SmartMeterVerificationConfigurationChange>();
            // A record loaded without its change list gets the list read from the device here; the
            // list is then kept on the record for later runs.
            if (this.Record.Details.Changes == null)
            {
                this.LoadChanges();
            }

            cancellationToken.ThrowIfCancellationRequested();
            foreach (SmartMeterVerificationRawChange change in this.Record.Details.Changes)
            {
                string sequenceNumber = change.Id.ToString();
                // Each raw timestamp is converted to real time with the shared converter and kept
                // with the row.
                var timestamp = timeConverter.GetRealTime(change.Timestamp);

                ILocalizable name;
                string oldValue;
                string newValue;
                IRegister register = null;
                // Numbers strictly above 100000 stand for device commands. 100000 itself and
                // anything below are looked up as registers.
                if (change.RegisterNumber > DeviceCommandsAddressOffset)
                {
                    this.Parse65KCommandChange(change, out name, out oldValue, out newValue);
                }
                else if (SmartMeterVerificationHelper.TryGetRegister(registers, change.RegisterNumber, out register))
                {
                    name = new LocalizedString(register.Info.Name);
                    // This is the change's position in the storage history sorted newest first,
                    // where 0 is the newest. GetConvertedValue passes it on so the unit index in
                    // effect at that moment can be found. IndexOf returns -1 when the change is
                    // not in that list.
                    IEnumerable<SmartMeterVerificationRawChange> rawChanges = this.storage.RawChanges.OrderByDescending(r => r.Id).ToList();
                    oldValue = this.GetConvertedValue(register, change.OldValue, ((List<SmartMeterVerificationRawChange>)rawChanges).IndexOf(change));
                    newValue = this.GetConvertedValue(register, change.NewValue, ((List<SmartMeterVerificationRawChange>)rawChanges).IndexOf(change));
                }
                else
                {
                    // An unresolved register number is shown as the name, with the raw old and new
                    // values in decimal.
                    name = new LocalizedString(change.RegisterNumber.ToString());
                    oldValue = change.OldValue.ToString();
                    newValue = change.NewValue.ToString();
                }

                IParameterViewModel parameter = null;
                // A parameter view model is attached only for resolved registers. DrawTableRow
                // uses it to detect bitfields, and PrepareBitValues reads its validation items.
                if (register != null)
                {
                    ParameterCache cache = new ParameterCache(this.UipTools.Device);
                    cache.AddParameter(register.Info.Name);
                    parameter = cache[register.Info.Name];
                }

                result.Add(new SmartMeterVerificationConfigurationChange(sequenceNumber, timestamp, name, oldValue, newValue, parameter, change));
            }

            // Two passes follow: ArrangeChanges rebuilds whole string values, then
            // ArrangeStringDuplicatedChanges merges the rows of one multi-register string write.
            return this.ArrangeStringDuplicatedChanges(this.ArrangeChanges(result));
        }

        private void LoadChanges()
        {
            // The record is read again by Id with its changes, and those changes are copied onto
            // the current record's details so later runs skip this read.
            SmartMeterVerificationReader reader = new SmartMeterVerificationReader(this.UipTools);
            var smartReader = reader.ReadRecordWithChanges(this.Record.Id);
            this.Record.Details.SetChanges(smartReader.Details.Changes);
        }

        /// <summary>
        /// Parses the device command change and fills the correct format strings.
        /// </summary>
        /// <param name="change">
        /// The change.
        /// </param>
        /// <param name="name">
        /// The command name.
        /// </param>
        /// <param name="oldValue">
        /// The value before change.
        /// </param>
        /// <param name="newValue">
        /// The new value.
        /// </param>
        private void Parse65KCommandChange(SmartMeterVerificationRawChange change, out ILocalizable name, out string oldValue, out string newValue)
        {
            // Example: register number 100060 gives command 60.
            uint cmdNumber = change.RegisterNumber - DeviceCommandsAddressOffset;
            var nameEntries = this.UipTools.Device.Model.Solmera65kCommands;
            // Command entries are matched by command number. When none matches, FirstOrDefault
            // returns a default value, and the null test on Key and Value further down treats that
            // as an unknown command.
            var formattedValue = nameEntries.Where(kvp => kvp.Value.CommandNumber == cmdNumber).FirstOrDefault();

            // Commands 3 and 5 share the analog-output calibration label, with the number appended
            // as in "label (5)". The new value is read as a float with three decimals followed by
            // the localized mA unit; the old value stays in raw decimal.
            if (cmdNumber == 3 || cmdNumber == 5)
            {
                name = new LocalizedStringFormat("{0} (" + cmdNumber + ")", new LocalizedString("STR_CalibrateAnalogOut"));
                oldValue = change.OldValue.ToString();

                RegistersData32 data = new RegistersData32();
                data.PutUInt32(change.NewValue);
                var fl = data.GetFloat(0);
                newValue = string.Format("{0:0.000} {1}", fl, ResourceManager.FindString("STR_mA"));
            }
            else if (cmdNumber == 60)
            {
                // For command 60 the name comes from the matched entry's key, and the old value is
                // always masked with four asterisks. The new value selects one of three texts: 1,
                // 2, or any other value. The ?? fallbacks keep a missing resource from leaving
                // null text in the cell.
                name = new LocalizedStringFormat("{0} (" + cmdNumber + ")", new LocalizedString(formattedValue.Key));
                oldValue = "****";
                switch (change.NewValue)
                {
                    case 1:
                        newValue = ResourceManager.FindString("STR_WriteProtectWithPassword") ?? string.Empty;
                        break;
                    case 2:
                        newValue = ResourceManager.FindString("STR_WriteProtectNoPassword") ?? string.Empty;
                        break;
                    default:
                        newValue = ResourceManager.FindString("STR_DisableWriteProtect") ?? string.Empty;
                        break;
                }
            }
            else if (formattedValue.Key != null && formattedValue.Value != null)
            {
                name = new LocalizedStringFormat("{0} (" + cmdNumber + ")", new LocalizedString(formattedValue.Key));

                // For any other known command, each argument is shown as a float with three
                // decimals when its declared type is "FLOAT", and as raw decimal otherwise.
                if (formattedValue.Value.FirstArgType == "FLOAT")
                {
                    RegistersData32 reg1 = new RegistersData32();
                    reg1.PutUInt32(change.OldValue);
                    float val = reg1.GetFloat(0);
                    oldValue = string.Format("{0:0.000}", val);
                }
                else
                {
                    oldValue = change.OldValue.ToString();
                }

                if (formattedValue.Value.SecondArgType == "FLOAT")
                {
                    RegistersData32 reg2 = new RegistersData32();
                    reg2.PutUInt32(change.NewValue);
                    var val = reg2.GetFloat(0);
                    newValue = string.Format("{0:0.000}", val);
                }
                else
                {
                    newValue = change.NewValue.ToString();
                }
            }
            else
            {
                // An unknown command is labelled with a generic command caption followed by its
                // number.
                name = new LocalizedStringFormat("{0}: " + cmdNumber, new LocalizedString("STR_Command"));
                oldValue = change.OldValue.ToString();
                newValue = change.NewValue.ToString();
            }
        }

        /// <summary>
        /// Gets the converted string value for register of a known type.
        /// </summary>
        /// <param name="register">
        /// The register.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The value string.
        /// </returns>
        private string GetConvertedValue(IParameter register, uint value, int index)
        {
            // Turns a raw 32-bit register value into display text according to the parameter type.
            // The result starts as decimal text, which Bitfield and unlisted types keep;
            // PrepareBitValues depends on that decimal form.
            var parameterType = register.Info.ParameterType;
            string result = value.ToString();

            RegistersData32 reg32;
            switch (parameterType)
            {
                case ParameterType.Float:
                    {
                        // The raw value is read back as a float and placed in a temporary
                        // read-only float view model. That model carries the register's units and
                        // validation and either the range-unit converter or the plain converter,
                        // so DisplayValue and DisplayUnit are formatted like the live parameter.
                        reg32 = new RegistersData32();
                        reg32.PutUInt32(value);
                        float floatValue = reg32.GetFloat(0);

                        IParameter floatParameter = ParameterFactory.Create("floatParameter", ParameterType.Float);
                        floatParameter.Unit.DeviceUnit = register.Unit.DeviceUnit;
                        floatParameter.Unit.ConstantUnit = register.Unit.ConstantUnit;
                        var presentationUnit = this.UipTools.Device.GetPresentationUnit(register.Unit.DeviceUnit);
                        var converter = this.UipTools.Device.Model.RangeUnitParameters.Contains(register.Info.Name) ? this.UipTools.Device.Model.RangeUnitConverter : this.UipTools.Device.Model.UnitConverter;
                        IParameterViewModel floatViewModel = new FloatParameterViewModel(floatParameter, presentationUnit, ParameterHandling.ReadOnly, converter);
                        floatParameter.Validation.Update(register.Validation);
                        floatViewModel.DeviceParameter.Value.SetDeviceValue(floatValue);

                        // A register with a dynamic unit needs the unit index that was in effect
                        // when the change happened. TryGetIndexParameterValue rebuilds that value
                        // from the history at position index. On success, a temporary unsigned
                        // parameter named indexParameter holds it; otherwise the live index
                        // parameter is read by name.
                        if (this.unitHandler.Parameters.ContainsKey(register.Info.Name))
                        {
                            // Create cache
                            var cache = new ParameterCache(this.UipTools.Device);
                            var indexParameter = this.unitHandler.Parameters[register.Info.Name].IndexParameter;

                            if (this.TryGetIndexParameterValue(indexParameter, index, out uint indexValue))
                            {
                                IParameter newIndexParameter = ParameterFactory.Create("indexParameter", ParameterType.UnsignedInteger);
                                IParameterViewModel indexViewModel = new UnsignedIntegerParameterViewModel(newIndexParameter, ParameterHandling.ReadOnly);
                                indexViewModel.DeviceParameter.Value.SetDeviceValue(indexValue);
                                cache.AddParameter(indexViewModel);
                                indexParameter = "indexParameter";
                            }
                            else
                            {
                                cache.AddParameter(indexParameter);
                            }

                            // Fill cache
                            cache.AddParameter(floatViewModel);
                            // Refresh fills the cache. The one-parameter handler then maps
                            // floatParameter's unit from the index value before DisplayUnit is
                            // read.
                            cache.Refresh();

                            // Create unit mapping
                            var dynamicUnitHandler = this.CreateDynamicUnitHandler("floatParameter", indexParameter, register.Info.Name);
                            dynamicUnitHandler.UpdateUnitMapping(cache, "floatParameter", false);

                            // Add value and unit together
                            result = floatViewModel.DisplayValue + " " + floatViewModel.DisplayUnit;
                            // The cache is disposed only in this branch, after the display text
                            // has been built.
                            cache.Dispose();
                        }
                        else
                        {
                            result = floatViewModel.DisplayValue + " " + floatViewModel.DisplayUnit;
                        }

                        break;
                    }

                case ParameterType.String:
                    {
                        // A String register value holds four characters and is padded to exactly
                        // four. GetStringValueForChange relies on that fixed width when it splices
                        // chunks into the full string.
                        reg32 = new RegistersData32();
                        reg32.PutUInt32(value);
                        result = reg32.GetAscii(0, 4);
                        result = result.PadRight(4);
                        break;
                    }

                case ParameterType.ReverseAsciiFormat:
                    {
                        reg32 = new RegistersData32();
                        reg32.PutUInt32(value);
                        // Same as the String case, but the four characters are read in reverse
                        // order; padded to four.
                        result = reg32.GetReverseAscii(0, 4);
                        result = result.PadRight(4);
                        break;
                    }

                case ParameterType.PackedAscii:
                    {
                        reg32 = new RegistersData32();
                        reg32.PutUInt32(value);
                        // Packed ASCII characters are read from the 32-bit value and padded to
                        // four characters.
                        result = reg32.GetPackedAscii(0, 4);
                        result = result.PadRight(4);
                        break;
                    }

                case ParameterType.Date:
                    {
                        reg32 = new RegistersData32();
                        reg32.PutUInt32(value);
                        // Date values are shown in the short date format of the current culture.
                        DateTime dateValue = reg32.GetDate(0);
                        result = dateValue.ToShortDateString();
                        break;
                    }

                case ParameterType.Enumerated:
                    {
                        // An enumerated value is shown as the text of its validation entry, taken
                        // from the register's validation copied onto a temporary parameter.
                        IParameter enumParameter = ParameterFactory.Create("enumParameter", ParameterType.Enumerated);
                        enumParameter.Validation.Update(register.Validation);
                        IParameterViewModel enumViewModel = new EnumeratedParameterViewModel(enumParameter);
                        enumViewModel.DeviceParameter.Value.SetDeviceValue(value);
                        result = enumViewModel.DisplayValueText;
                        break;
                    }

                // Bitfields keep the decimal text so that PrepareBitValues can parse it and test
                // each mask.
                case ParameterType.Bitfield:
                    break;

                default:
                    result = value.ToString();
                    break;
            }

            return result;
        }

        /// <summary>
        /// Replaces string register changes with the full string values before and after the change.
        /// </summary>
        /// <param name="changes">
        /// The changes.
        /// </param>
        /// <returns>
        /// Arranged list.
        /// </returns>
        private IEnumerable<SmartMeterVerificationConfigurationChange> ArrangeChanges(IEnumerable<SmartMeterVerificationConfigurationChange> changes)
        {
            // Returns every input change in its original order; the list named changesToRemove is
            // the result. Rows of String and PackedAscii registers are replaced by rows whose old
            // and new values are the whole string before and after the change. All other rows,
            // including those whose register is not found, pass through unchanged.
            var registers = SmartMeterVerificationHelper.GetSortedHoldingRegisters(this.UipTools.Device);
            List<SmartMeterVerificationConfigurationChange> changesToRemove = new List<SmartMeterVerificationConfigurationChange>();
            foreach (SmartMeterVerificationConfigurationChange change in changes)
            {
                IRegister register;
                if (!SmartMeterVerificationHelper.TryGetRegister(registers, change.RawChange.RegisterNumber, out register))
                {
                    changesToRemove.Add(change);
                    continue;
                }

                if (register.Info.ParameterType == ParameterType.String || register.Info.ParameterType == ParameterType.PackedAscii)
                {
                    string oldValue;
                    string newValue;
                    if (register.Info.ParameterType == ParameterType.String)
                    {
                        // Plain strings are rebuilt by splicing chunks in GetStringValueForChange.
                        // Packed strings go through the replay-based helpers, which undo whole
                        // writes.
                        oldValue = this.GetStringValueBeforeChange(change, register);
                        newValue = this.GetStringValueAfterChange(change, register);
                    }
                    else
                    {
                        oldValue = this.GetPackedStringValueBeforeChange(change, register);
                        newValue = this.GetPackedStringValueAfterChange(change, register);
                    }

                    var row = new SmartMeterVerificationConfigurationChange(change.Id, change.RawTimestamp, change.Name, oldValue, newValue, change.Parameter, change.RawChange);
                    changesToRemove.Add(row);
                }
                else
                {
                    changesToRemove.Add(change);
                }
            }

            return changesToRemove;
        }

        /// <summary>
        /// Changes duplicated changes self eradication.
        /// </summary>
        /// <param name="changes">
        /// The changes.
        /// </param>
        /// <returns>
        /// Arranged list.
        /// </returns>
        private List<SmartMeterVerificationConfigurationChange> ArrangeStringDuplicatedChanges(IEnumerable<SmartMeterVerificationConfigurationChange> changes)
        {
            // Merges runs of consecutive String or PackedAscii rows that belong to one write.
            // Consecutive rows merge when their resolved registers share an address and their raw
            // timestamps match. Any row of another kind, or an unresolved one, first flushes the
            // pending row and is then passed through in place.
            var registers = SmartMeterVerificationHelper.GetSortedHoldingRegisters(this.UipTools.Device);
            List<SmartMeterVerificationConfigurationChange> changesToRemove = new List<SmartMeterVerificationConfigurationChange>();
            SmartMeterVerificationConfigurationChange last = null;
            IRegister lastRegister = null;
            foreach (SmartMeterVerificationConfigurationChange change in changes)
            {
                IRegister register;
                if (!SmartMeterVerificationHelper.TryGetRegister(registers, change.RawChange.RegisterNumber, out register))
                {
                    if (last != null)
                    {
                        changesToRemove.Add(last);
                        last = null;
                        lastRegister = null;
                    }

                    changesToRemove.Add(change);
                    continue;
                }

                if (register.Info.ParameterType != ParameterType.String && register.Info.ParameterType != ParameterType.PackedAscii)
                {
                    if (last != null)
                    {
                        changesToRemove.Add(last);
                        last = null;
                        lastRegister = null;
                    }

                    changesToRemove.Add(change);
                    continue;
                }

                if (last == null)
                {
                    last = change;
                    lastRegister = register;
                    continue;
                }

                // The merged row keeps the later row's id, time, name, parameter and old value and
                // the earlier row's new value. Example: rows A then B from one write give one row
                // with B's id and old value and A's new value.
                if (lastRegister.RegisterInfo.Address == register.RegisterInfo.Address && last.RawChange.Timestamp == change.RawChange.Timestamp)
                {
                    last = new SmartMeterVerificationConfigurationChange(change.Id, change.RawTimestamp, change.Name, change.OldValue, last.NewValue, change.Parameter, change.RawChange);
                }
                else
                {
                    changesToRemove.Add(last);
                    last = change;
                    lastRegister = register;
                }
            }

            // The pending row is flushed when the input ends in the middle of a run.
            if (last != null)
            {
                changesToRemove.Add(last);
            }

            return changesToRemove;
        }

        /// <summary>
        /// Tries to get the fixate value of index register.
        /// </summary>
        /// <param name="parameterName">
        /// Name of the parameter.
        /// </param>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// true if success, false - otherwise.
        /// </returns>
        private bool TryGetIndexParameterValue(string parameterName, int index, out uint value)
        {
            // Finds the index register's value at position index of the storage history, sorted
            // newest first. The loop walks from the oldest entry to the newest. Each
            // index-register change older than the target (i > index) sets value to its new value.
            // Once one is found, reaching the target position stops the loop. If none is older,
            // the first change at or newer than the target supplies its old value. Example: index
            // 2 with index-register changes at 5 and 1 returns change 5's new value; with only
            // change 1 it returns change 1's old value.
            bool skipValues = false;
            value = 0;

            if (this.UipTools.Device.GetParameter(parameterName) is IRegister reg)
            {
                var changes = this.storage.RawChanges.OrderByDescending(r => r.Id).ToList();
                uint parameterNumber = reg.RegisterInfo.Address;
                for (int i = changes.Count - 1; i >= 0; i--)
                {
                    var change = changes[i];
                    if (i <= index && skipValues)
                    {
                        break;
                    }

                    if (change.RegisterNumber == parameterNumber)
                    {
                        value = i > index ? change.NewValue : change.OldValue;
                        skipValues = true;
                    }
                }
            }

            // Returns false, with value 0, when the parameter is not a register or the history
            // holds no change to it.
            return skipValues;
        }

        /// <summary>
        /// Creates a dynamic unit parameter handler for a single dynamic unit parameter, reusing its metadata, but remapping its indexes according to the index parameter value.
        /// </summary>
        /// <param name="dynamicParameter">
        /// The dynamic parameter.
        /// </param>
        /// <param name="indexParameter">
        /// The index parameter.
        /// </param>
        /// <param name="templateName">
        /// The template name.
        /// </param>
        /// <returns>
        /// The dynamic unit parameter handler.
        /// </returns>
        private DynamicUnitParameterHandler CreateDynamicUnitHandler(string dynamicParameter, string indexParameter, string templateName)
        {
            // The indexer throws when templateName is missing; GetConvertedValue calls this only
            // after checking ContainsKey.
            var template = this.unitHandler.Parameters[templateName];
            IParameter deviceDynamicRangeUnit = this.UipTools.Device.GetParameter("DeviceDynamicRangeUnit");
            IParameter presentationDynamicRangeUnit = this.UipTools.Device.GetParameter("PresentationDynamicRangeUnit");
            // The template's index mapping is remapped through the live device and presentation
            // dynamic range unit parameters.
            var mapping = template.GetRemappedIndexMapping(deviceDynamicRangeUnit, presentationDynamicRangeUnit);

            DynamicUnitParameterHandler result = new DynamicUnitParameterHandler(template.UnitTypeMapping);
            // The new handler holds a single entry that links the dynamic parameter name to the
            // index parameter name, using the template's unit type mapping.
            result.AddParameter(new DynamicUnitParameter(dynamicParameter, indexParameter, mapping, template.UnitTypeMapping));
            return result;
        }

        private string GetStringValueAfterChange(SmartMeterVerificationConfigurationChange change, IRegister register)
        {
            // Passing false leaves the target change applied, which gives the string as it was
            // right after the change.
            return this.GetStringValueForChange(change, register, false);
        }

        private string GetStringValueBeforeChange(SmartMeterVerificationConfigurationChange change, IRegister register)
        {
            // Passing true also undoes the target change, which gives the string as it was just
            // before the change.
            return this.GetStringValueForChange(change, register, true);
        }

        /// <summary>
        /// Gets the register value string after smart meter verification change.
        /// </summary>
        /// <param name="change">
        /// The change.
        /// </param>
        /// <param name="register">
        /// The register.
        /// </param>
        /// <returns>
        /// The value string.
        /// </returns>
        private string GetStringValueForChange(SmartMeterVerificationConfigurationChange change, IRegister register, bool includeChange)
        {
            // Rebuilds a String register's text at a point in history. It reads the live display
            // value, pads it to the register size in characters, and walks the storage history
            // newest first. Every change newer than the target is undone by writing that change's
            // old four characters at its position, and with includeChange the target itself is
            // undone too. If the target is not in the history (index -1), the live value is
            // returned unchanged.
            ParameterCache cache = new ParameterCache(this.UipTools.Device);
            cache.AddParameter(register.Info.Name, ParameterHandling.ReadOnly);
            cache.Refresh();
            string value = cache[register.Info.Name].DisplayValue;
            value = value.PadRight((int)register.Info.Size);

            var rawChanges = this.storage.RawChanges.OrderByDescending(r => r.Id).ToList();
            int changeIndex = ((List<SmartMeterVerificationRawChange>)rawChanges).IndexOf(change.RawChange);

            // Go back from this change to now
            int start = register.RegisterInfo.Address;
            // Each register number covers two characters. A register of size 8 at address 200
            // covers numbers 200 to 203, so end is 204.
            int end = register.RegisterInfo.Address + register.Info.Size / 2;
            for (int j = 0; j < rawChanges.Count; j++)
            {
                if (j < changeIndex || (j == changeIndex && includeChange))
                {
                    var currentChange = rawChanges[j];
                    if (currentChange.RegisterNumber >= start && currentChange.RegisterNumber < end)
                    {
                        // Example: number 203 in that register starts at character 6, with 8 - 6 =
                        // 2 characters left, so the converted four-character chunk is cut to two.
                        int parameterStart = (int)(currentChange.RegisterNumber - start) * 2;
                        int parameterValueLength = (int)register.Info.Size - parameterStart;
                        if (parameterValueLength > 4)
                        {
                            parameterValueLength = 4;
                        }

                        string rawValue = this.GetConvertedValue(register, currentChange.OldValue, j);

                        if (parameterValueLength < 4)
                        {
                            rawValue = rawValue.Substring(0, parameterValueLength);
                        }

                        value = value.Remove(parameterStart, parameterValueLength);
                        value = value.Insert(parameterStart, rawValue);
                    }
                }
                else
                {
                    // The walk stops at the first entry past the target, because older changes
                    // cannot affect the value at the target's time.
                    if (j > changeIndex || (j >= changeIndex && !includeChange))
                    {
                        break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Rebuilds a packed-string register's text as it was right after the target change. The
        /// live display value is padded to four characters per three bytes of size; size 6 gives 8.
        /// </summary>
        private string GetPackedStringValueAfterChange(SmartMeterVerificationConfigurationChange change, IRegister register)
        {
            ParameterCache cache = new ParameterCache(this.UipTools.Device);
            cache.AddParameter(register.Info.Name, ParameterHandling.ReadOnly);
            cache.Refresh();
            string value = cache[register.Info.Name].DisplayValue;
            value = value.PadRight((int)(register.Info.Size * 4 / 3));

            var rawChanges = this.storage.RawChanges.OrderByDescending(r => r.Id).ToList();
            int changeIndex = ((List<SmartMeterVerificationRawChange>)rawChanges).IndexOf(change.RawChange);

            // Go back from this change to now
            int start = register.RegisterInfo.Address;
            int end = register.RegisterInfo.Address + register.Info.Size / 2;
            // A contiguous run of in-range history entries that share the run's first timestamp
            // counts as one write and is undone with one ReplayBackPackedStringChanges call. A run
            // ends at an in-range entry with a different timestamp or at any out-of-range entry.
            bool replay = false;
            int replayBegin = 0;
            int replayEnd = 0;
            for (int j = 0; j < rawChanges.Count; j++)
            {
                if (j < changeIndex)
                {
                    var currentChange = rawChanges[j];
                    if (currentChange.RegisterNumber >= start && currentChange.RegisterNumber < end)
                    {
                        if (replay)
                        {
                            if (rawChanges[replayBegin].Timestamp == rawChanges[j].Timestamp)
                            {
                                // Part of the same change
                                replayEnd = j;
                                continue;
                            }

                            // Replay previous change
                            value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(value, rawChanges.GetRange(replayBegin, replayEnd - replayBegin + 1), register);
                            replayBegin = j;
                            replayEnd = j;
                        }
                        else
                        {
                            // New change
                            replayBegin = j;
                            replayEnd = j;
                            replay = true;
                        }
                    }
                    else
                    {
                        if (replay)
                        {
                            value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(value, rawChanges.GetRange(replayBegin, replayEnd - replayBegin + 1), register);
                            replay = false;
                        }
                    }
                }
                else
                {
                    // At the target or beyond, a pending run is undone only if this entry is in
                    // range and comes from a different write, and then the walk stops. Changes
                    // newer than the target are undone, and the target's own write stays applied.
                    var currentChange = rawChanges[j];
                    if (currentChange.RegisterNumber >= start && currentChange.RegisterNumber < end && replay && rawChanges[replayBegin].Timestamp != currentChange.Timestamp)
                    {
                        // Replay change
                        value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(value, rawChanges.GetRange(replayBegin, replayEnd - replayBegin + 1), register);
                    }

                    break;
                }
            }

            return value;
        }

        private string GetPackedStringValueBeforeChange(SmartMeterVerificationConfigurationChange change, IRegister register)
        {
            // Rebuilds a packed-string value as it was just before the target change. Grouping
            // works as in the after-change helper, but the target is included. Older entries that
            // share the open run's timestamp still join it, so the whole write containing the
            // target is undone. The first entry from another write, or an out-of-range entry,
            // flushes the run and ends the walk.
            ParameterCache cache = new ParameterCache(this.UipTools.Device);
            cache.AddParameter(register.Info.Name, ParameterHandling.ReadOnly);
            cache.Refresh();
            string value = cache[register.Info.Name].DisplayValue;
            value = value.PadRight((int)(register.Info.Size * 4 / 3));

            var rawChanges = this.storage.RawChanges.OrderByDescending(r => r.Id).ToList();
            int changeIndex = ((List<SmartMeterVerificationRawChange>)rawChanges).IndexOf(change.RawChange);

            // Go back from this change to now
            int start = register.RegisterInfo.Address;
            int end = register.RegisterInfo.Address + register.Info.Size / 2;
            bool replay = false;
            int replayBegin = 0;
            int replayEnd = 0;
            for (int j = 0; j < rawChanges.Count; j++)
            {
                if (j <= changeIndex)
                {
                    var currentChange = rawChanges[j];
                    if (currentChange.RegisterNumber >= start && currentChange.RegisterNumber < end)
                    {
                        if (replay)
                        {
                            if (rawChanges[replayBegin].Timestamp == rawChanges[j].Timestamp)
                            {
                                // Part of the same change
                                replayEnd = j;
                                continue;
                            }

                            // Replay previous change
                            value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(value, rawChanges.GetRange(replayBegin, replayEnd - replayBegin + 1), register);
                            replayBegin = j;
                            replayEnd = j;
                        }
                        else
                        {
                            // New change
                            replayBegin = j;
                            replayEnd = j;
                            replay = true;
                        }
                    }
                    else
                    {
                        if (replay)
                        {
                            value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(value, rawChanges.GetRange(replayBegin, replayEnd - replayBegin + 1), register);
                            replay = false;
                        }
                    }
                }
                else
                {
                    var currentChange = rawChanges[j];
                    if (currentChange.RegisterNumber >= start && currentChange.RegisterNumber < end)
                    {
                        if (replay)
                        {
                            if (rawChanges[replayBegin].Timestamp == rawChanges[j].Timestamp)
                            {
                                // Part of the same change
                                replayEnd = j;
                                continue;
                            }

                            // Replay previous change
                            value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(value, rawChanges.GetRange(replayBegin, replayEnd - replayBegin + 1), register);
                            replay = false;
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (replay)
                        {
                            value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(value, rawChanges.GetRange(replayBegin, replayEnd - replayBegin + 1), register);
                            replay = false;
                        }

                        break;
                    }
                }
            }

            // A run still open when the history runs out is undone here.
            if (replay)
            {
                value = SmartMeterVerificationHelper.ReplayBackPackedStringChanges(value, rawChanges.GetRange(replayBegin, replayEnd - replayBegin + 1), register);
            }

            return value;
        }

        /// <summary>
        /// Saves the report.
        /// </summary>
        /// <param name="doc">
        /// The doc.
        /// </param>
        /// <param name="cancellationToken">
        /// The cancellation token.
        /// </param>
        /// <returns>
        /// True on success.
        /// </returns>
        private bool SaveReport(ReportDocument doc, CancellationToken cancellationToken)
        {
            try
            {
                // The document is saved first. Progress then rises from 10 to 90 in nine steps 200
                // ms apart, about 1.8 s. After that the file is opened with its associated
                // application and Progress is set to 100.
                doc.Save(this.fileName);

                // Add fake progress for UI
                for (int i = 0; i < 9; ++i)
                {
                    this.Progress += 10;
                    Thread.Sleep(200);
                    // Cancellation here is thrown inside the try and caught below as a failure,
                    // after the file has already been written.
                    cancellationToken.ThrowIfCancellationRequested();
                }

                Process.Start(this.fileName);
                this.Progress = 100;
                return true;
            }
            catch (Exception e)
            {
                // Any failure, including that cancellation, is traced, clears both outcome flags
                // and returns false.
                Logger.Trace(e, "Error while saving report file.");
                this.ExecutionOk = false;
                this.SaveReportOk = false;
                return false;
            }
        }

        private List<Tuple<string, bool, bool>> PrepareBitValues(SmartMeterVerificationConfigurationChange row)
        {
            // Produces one tuple per validation item: the label, whether the bit is set in the old
            // value, and whether it is set in the new value. The cast requires the parameter's
            // validation to be ValueWithItemsParameterValidation<uint>.
            var bits = new List<Tuple<string, bool, bool>>();
            IList<ParameterValidationEntry<uint>> items = ((ValueWithItemsParameterValidation<uint>)row.Parameter.ValidationInfo).Items;
            foreach (ParameterValidationEntry<uint> itemEntry in items)
            {
                var val = itemEntry.Value;
                var name = itemEntry is LocalizedBitfieldParameterEntry ? ((LocalizedBitfieldParameterEntry)itemEntry).Label.Value : itemEntry.Name;
                // Both values must be decimal text, which GetConvertedValue produces for
                // bitfields; text that is not a number makes Convert throw FormatException.
                uint oldVal = Convert.ToUInt32(row.OldValue);
                uint newVal = Convert.ToUInt32(row.NewValue);
                // A bit counts as set only when every bit of its mask is set. Old value 5 (binary
                // 101) with mask 4 gives true and with mask 2 gives false; a mask of 0 always
                // gives true.
                var oldCheck = ((oldVal & val) == val);
                var newCheck = ((newVal & val) == val);

                var resultRow = new Tuple<string, bool, bool>(name, oldCheck, newCheck);
                bits.Add(resultRow);
            }

            return bits;
        }

        private Rect ArrangeCellTextRectangleVerticalAlignment(ReportPage page, Rect rect, string text, int lineHeight)
        {
            // Line count times the given line height is compared with the box height. A shorter
            // text is centred: 1 line at 20 in a 30 box moves down 5 with height 20. A taller text
            // moves down 5 and grows: 2 lines at 20 give height 40. An exact fit returns the box
            // unchanged.
            int linesCount = ReportDrawingHelper.MeasureTextLines(page, rect, text);
            var height = lineHeight * linesCount;

            if (height < rect.Height)
            {
                double diff = (rect.Height - height) / 2;
                return new Rect(rect.Left, rect.Top + diff, rect.Width, rect.Height - 2 * diff);
            }
            else if (height > rect.Height)
            {
                return new Rect(rect.Left, rect.Top + 5, rect.Width, height);
            }
            else
            {
                return rect;
            }
        }

        /// <summary>
        /// Draws the annex header.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <returns>
        /// The page vertical offset after header.
        /// </returns>
        private int DrawAnnexHeader(ReportPage page)
        {
            // Left-aligned like the appendix header, at the same fixed position, so the annex body
            // starts at 140.
            string header = ResourceManager.FindString("STR_Annex");
            page.SetTextAlignment(System.Windows.TextAlignment.Left);
            return this.DrawHeaderText(page, header);
        }

        /// <summary>
        /// Draws the background text.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="currentOffset">
        /// Current vertical offset.
        /// </param>
        private void DrawBackgroundText(ReportPage page, ref int currentOffset)
        {
            this.DrawStaticHeader(page, "STR_Background", ref currentOffset);
            // The background section is the start text, a 20-unit gap, the end text, and a further
            // 20-unit gap before the method section.
            DrawStaticText(page, "STR_BackgroundStartText", ref currentOffset);
            currentOffset += 20;
            Rect textRect = new Rect(DefaultLeftOffset, currentOffset, page.Width - (DefaultLeftOffset * 2), page.Height);
            currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, textRect, ResourceManager.FindString("STR_BackgroundEndText"));
            currentOffset += 20;
        }

        /// <summary>
        /// Draws the method.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="currentOffset">
        /// Current vertical offset.
        /// </param>
        private void DrawMethod(ReportPage page, ref int currentOffset)
        {
            // Each annex section is a 13-point header followed by wrapped boilerplate and a
            // 20-unit gap.
            this.DrawStaticHeader(page, "STR_Method", ref currentOffset);
            DrawStaticText(page, "STR_MethodText", ref currentOffset);
            currentOffset += 20;
        }

        /// <summary>
        /// Draws the action.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="currentOffset">
        /// Current vertical offset.
        /// </param>
        private void DrawAction(ReportPage page, int currentOffset)
        {
            // The offset is taken by value because the action section is the last content on the
            // annex page. Both the pass text and the fail text are drawn, whatever the record's
            // result.
            this.DrawStaticHeader(page, "STR_Action", ref currentOffset);
            DrawStaticText(page, "STR_ActionPassText", ref currentOffset);
            Rect textRect = new Rect(DefaultLeftOffset, currentOffset, page.Width - (DefaultLeftOffset * 2), page.Height);
            ReportDrawingHelper.PutTextWithWrapping(page, textRect, ResourceManager.FindString("STR_ActionFailText"));
        }

        /// <summary>
        /// Draws the static header.
        /// </summary>
        /// <param name="page">
        /// Report page.
        /// </param>
        /// <param name="resourceId">
        /// Resource Id for the header text.
        /// </param>
        /// <param name="currentOffset">
        /// Current vertical offset.
        /// </param>
        private void DrawStaticHeader(ReportPage page, string resourceId, ref int currentOffset)
        {
            page.SetTextFont("Arial", 13, System.Drawing.FontStyle.Bold);
            page.SetTextColor(this.xBlue);
            string background = ResourceManager.FindString(resourceId);
            // Static headers advance by a fixed 20, regardless of how tall the header text is.
            Rect rect = new Rect(DefaultLeftOffset, currentOffset, page.Width - DefaultLeftOffset, page.Height);
            page.DrawString(background, rect);
            currentOffset += 20;
        }

        /// <summary>
        /// Draws the proof test detail information.
        /// </summary>
        /// <param name="page">Current page reference</param>
        /// <param name="currentOffset">Dalta amount moved to Y axis</param>
        private void DrawProofTestDetailInformation(ref ReportPage page, ref int currentOffset, ref ReportDocument doc, string timestamp)
        {
            string ptDetailLabel = ResourceManager.FindString("STR_PTInfo");
            // Selects the summary items whose DetailsValue equals the proof-test label. The
            // section, its header and any page break appear only when at least one item matches.
            var detailContents = TestResults.Where(item => item.DetailsValue == ptDetailLabel);

            if (detailContents != null && detailContents.Any())
            {
                //Add new page in first if hight is not less.
                if (currentOffset > page.Height - 400)
                {
                    // The same 400-unit threshold used before the verification details decides
                    // whether the proof-test section starts a new page.
                    this.DrawRunningFooter(page, doc.PageCount);
                    page = doc.AddPage();
                    this.DrawRunningHeader(page, timestamp);
                    currentOffset = PageStartOffset;
                }

                string header = ResourceManager.FindString("STR_ProofTestDetails");
                page.SetTextFont("Arial", 16, System.Drawing.FontStyle.Bold);
                page.SetTextColor(this.xBlue);
                // The header is drawn in the blue 16-point section style. The items below use the
                // same two-column layout as the device information.
                currentOffset += (int)ReportDrawingHelper.PutTextWithWrapping(page, new Rect(DefaultLeftOffset, currentOffset, page.Width, page.Height), header);
                ReportDrawingHelper.SetFontRegular11(page);
                page.SetTextColor(Colors.Black);

                foreach (SummaryEntryItem entry in detailContents)
                {
                    DrawSummaryItem(page, entry, ref currentOffset);
                }
            }
        }
    }
}
