/*
 * Builds a multi-page configuration report for a device and saves it as a file. The constructor
 * registers local unit parameters and adds every device parameter to the page's parameter cache.
 * Each report line is passed to ProcessString, which picks a drawing method from the line's
 * prefix: headers, text, page breaks, tank and echo-curve images, local values or device
 * parameters. The drawing methods share Doc, the current ReportPage and a vertical offset passed
 * by ref, and they call AddNewPage when the offset passes the bottom limit (150 points on the
 * title page, 80 on others). Unit-dependent values are printed by pointing a parameter at
 * temporary units, formatting it and then restoring the saved units, and WPF controls are built
 * and rendered to bitmaps through the application dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Bitmap = System.Drawing.Bitmap;
using FontStyle = System.Drawing.FontStyle;

using Solmera.Dalnoren.Database.GARTAREX;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Chart;
using Solmera.Dalnoren.UI.Controls.Chart.EchoCurve;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.UI.Pages.Converters;
using Solmera.Dalnoren.UI.Pages.ServiceTools;
using Solmera.Dalnoren.UI.Converters;
using Solmera.Dalnoren.Database;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
	/// <summary>
	/// Base class for report creator
	/// </summary>
	public abstract class ConfigurationReportCreatorBase : DevicePageBase, IConfigurationReportCreator
	{
		/// <summary>
		/// Max cloud width
		/// </summary>
		protected const double MaxCloudWidth = 168;

		/// <summary>
		/// Y position where content starts on every page, below the title block whose rule line
		/// sits at y 54. AddNewPage resets the offset to this value, and PAGEBREAK_ compares
		/// against it to tell whether the current page is still empty.
		/// </summary>
		private const int PageStartOffset = 90;
		/// <summary>
		/// Fallback reference height used by GetDistanceRange when the tank value is NaN or
		/// missing. With both offsets at their defaults, the echo range becomes 0 to 20 + 0 + 0.3 =
		/// 20.3.
		/// </summary>
		private const float DefaultReferenceHeight = 20;
		/// <summary>
		/// Fallback for the reference offset and the bottom offset in GetDistanceRange whenever
		/// their converted values are NaN.
		/// </summary>
		private const float DefaultOffset = 0;
		/// <summary>
		/// Always added to the upper end of the echo distance range in GetDistanceRange, so the
		/// requested range reaches 0.3 beyond reference height plus bottom offset.
		/// </summary>
		private const float AdditionalOffset = 0.3f;

		/// <summary>
		/// File name
		/// </summary>
		private string fileName;

		/// <summary>
		/// Sets the device varables to show on the tank control
		/// </summary>
		/// <param name="tank">Tank control</param>
		protected abstract void SetDeviceVariablesToShow(ref TankControl tank);

		/// <summary>
		/// Gets the range100
		/// </summary>
		/// <returns>Value 100</returns>
		protected abstract double GetRange100();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uipTools">Uip tools</param>
        /// <param name="parentPage">Parent page</param>
        protected ConfigurationReportCreatorBase(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            // add local parameters
            Parameters.AddParameter("LengthUnit_m", ParameterHandling.Local);
            // These local parameters hold unit selections rather than device values. Each
            // device/presentation pair is written by GetRangeValue, GetAuxRangeValue,
            // GetUdaParameter or UpdateUnitsForScaled just before a value is formatted, and is
            // then used as that value's DeviceUnit or PresentationUnit.
            Parameters.AddParameter("PresentationLengthUnit", ParameterHandling.Local);
            Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.Local);
            Parameters.AddParameter("PresentationVolumeUnit", ParameterHandling.Local);
            Parameters.AddParameter("VelocityUnit_m/s", ParameterHandling.Local);
            Parameters.AddParameter("PresentationVelocityUnit", ParameterHandling.Local);
            Parameters.AddParameter("TemperatureUnit_C", ParameterHandling.Local);

            // Unit pair used by GetRangeValue for the analog output range values; it is filled
            // from the length or volume units, depending on AoutCtrl-PVAssignment.
            Parameters.AddParameter("DevicePvRangeUnit", ParameterHandling.Local);
            Parameters.AddParameter("PresentationPvRangeUnit", ParameterHandling.Local);
            // Unit pair used by GetAuxRangeValue; its source unit depends on
            // PM_MeasVars-POR_SourceDV.
            Parameters.AddParameter("DeviceAuxRangeUnit", ParameterHandling.Local);
            Parameters.AddParameter("PresentationAuxRangeUnit", ParameterHandling.Local);
            Parameters.AddParameter("PresentationTemperatureUnit", ParameterHandling.Local);

            // Separate unit pairs for the high and low UDA parameters, chosen in GetUdaParameter
            // by its isHighAlert argument, so the two limits can follow different source
            // variables.
            Parameters.AddParameter("DeviceHighAlertRangeUnit", ParameterHandling.Local);
            Parameters.AddParameter("PresentationHighAlertRangeUnit", ParameterHandling.Local);
            Parameters.AddParameter("DeviceLowAlertRangeUnit", ParameterHandling.Local);
            Parameters.AddParameter("PresentationLowAlertRangeUnit", ParameterHandling.Local);

            // Unit pair linked to all 50 scaled-table input values by UpdateUnitsForScaled.
            Parameters.AddParameter("DeviceScaledInputUnit", ParameterHandling.Local);
            Parameters.AddParameter("PresentationScaledInputUnit", ParameterHandling.Local);

            // Fetched once per instance from the device. The title tag, the "&" bitfield
            // conditions and the drawing of each identifier line all look parameters up here by
            // name.
            AllParameters = UipTools.Device.GetAllParameters();

            foreach (var item in AllParameters.Keys)
            {
                // Each device parameter is registered as Visible. This lets the drawing methods
                // read display values, units and validation info through Parameters[name] for any
                // device parameter.
                Parameters.AddParameter(AllParameters[item], ParameterHandling.Visible);
            }

            // Both flags start as true and are only cleared by SaveReport when saving or opening
            // the file throws.
            ExecutionOk = true;
            SaveReportOk = true;

            // Opaque ARGB color (alpha 255, red 0, green 75, blue 142). It is used as the text
            // color of HEADER1_ and HEADER2_ lines.
            XBlue = Color.FromArgb(255, 0, 75, 142);
        }

        /// <inheritdoc />
        public override string Name => "pdf";

        /// <summary>
        /// Progress in %
        /// </summary>
        public int Progress { get; protected set; }

		/// <summary>
		/// Validates couse of error in rendering
		/// </summary>
		public bool ExecutionOk { get; protected set; }

		/// <summary>
		/// Is report save ok
		/// </summary>
		public bool SaveReportOk { get; protected set; }

		/// <summary>
		/// Tag parameter name for title block
		/// </summary>
		protected string TagParameterName { get; set; }

        /// <summary>
        /// Report
        /// </summary>
        protected ReportDocument Doc { get; set; }

        /// <summary>
        /// X logo color
        /// </summary>
        protected Color XBlue { get; }

        /// <summary>
        /// All parameters
        /// </summary>
        protected Dictionary<string, IParameter> AllParameters { get; }

        /// <summary>
        /// Report structure
        /// </summary>
        protected List<string> ReportStructure { get; set; }

		/// <summary>
		/// Report timestamp
		/// </summary>
		protected string Timestamp { get; set; }

		/// <summary>
		/// Cancell action
		/// </summary>
		protected bool NeedCancelReport { get; set; }

        /// <summary>
        /// Cancell report and immediate stop report creating
        /// </summary>
        public void CancelReport()
        {
            // Only raises NeedCancelReport. It does not interrupt a drawing method that is already
            // running; stopping happens wherever the flag is checked.
            NeedCancelReport = true;
        }

        /// <summary>
        /// Refresh the values.
        /// </summary>
        public void StartReport(string reportFileName)
        {
            // Starts the value refresh with RefreshValuesCallback as its completion handler and
            // keeps the target path. SaveReport later passes that path to Doc.Save and
            // Process.Start.
            RefreshValues(RefreshValuesCallback);
            fileName = reportFileName;
        }

        /// <summary>
        /// Update local parameters
        /// </summary>
        protected virtual void UpdateLocalParameters()
        {
            // Derives the local "…Local" selection parameters from the bit flags in
            // PM_Sip-AutoConfMeasFunc and PM_Echo-EchoConfig. It is virtual, so derived classes
            // can add their own local values.
            UpdateEchoTracking();
            UpdateEmptyTankHandling();
            UpdateMeasRecoveryHandling();
        }

        /// <summary>
        /// Add new report page
        /// </summary>
        /// <param name="currentOffset">Current offset</param>
        protected ReportPage AddNewPage(out int currentOffset)
        {
            // Appends a page to Doc, so Doc must be assigned before the first call. Because the
            // page is added before the footer is drawn, Doc.PageCount below equals this page's
            // 1-based number.
            var pg = Doc.AddPage();

            // title block
            IParameter parameter;
            // TagParameterName must be set before pages are added, because a null key makes
            // Dictionary.TryGetValue throw. An unknown name just leaves parameter null.
            AllParameters.TryGetValue(TagParameterName, out parameter);
            // Falls back to the localized STR_none text when the tag parameter is missing, has no
            // device value, or its value prints as an empty string.
            string tagValue = string.IsNullOrEmpty(parameter?.Value.DeviceValue?.ToString()) ? ResourceManager.FindString("STR_none") : parameter.Value.DeviceValue.ToString();
            // Fixed model label printed under the tag. GetLocalParameter returns the same text for
            // LOCAL_Model lines.
            string m5408Var = "Pelvato 5408";
            string configurationReport = ResourceManager.FindString("STR_ConfigurationReport");

            // Title block layout: tag box at x 40 / y 20, model box at y 35, report title
            // right-aligned in a 200-wide box ending 45 points from the right edge, and timestamp
            // below it. The tag is drawn before any SetTextFont call, so it uses whatever font the
            // page already has.
            Rect Rect = new Rect(40, 20, 100, 20);
            pg.DrawRectangle(Rect);
            pg.DrawString(tagValue, Rect);
            Rect = new Rect(40, 35, 100, 20);
            pg.DrawRectangle(Rect);
            pg.SetTextFont("Arial",  9, FontStyle.Regular);
            pg.DrawString(m5408Var, Rect);
            Rect = new Rect(pg.Width - 245, 20, 200, 20);
            pg.DrawRectangle(Rect);
            // Right alignment set here also applies to the timestamp. The title-page footer
            // switches back to left, and the page number sets right again.
            pg.SetTextAlignment(TextAlignment.Right);
            pg.SetTextFont("Arial", 11, FontStyle.Bold);
            pg.DrawString(configurationReport, Rect);
            Rect = new Rect(pg.Width - 145, 35, 100, 20);
            pg.DrawRectangle(Rect);
            pg.SetTextFont("Arial", 9, FontStyle.Regular);
            pg.DrawString(Timestamp, Rect);
            // Rule under the title block, from x 40 to 45 points before the right edge. Content
            // starts at PageStartOffset (90), leaving a gap below it.
            pg.DrawLine(new Point(40, 54), new Point(pg.Width - 45, 54));

            // Only a page whose Tag is exactly "title" gets the generator line and the logo. Its
            // bottom content limit is also larger (150 instead of 80) in every overflow check in
            // this class.
            if (string.Compare(pg.Tag, "title", StringComparison.Ordinal) == 0)
            {
                // logo on title page
                var versionString = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
                var generatedByRRMRevision = ResourceManager.FindString("STR_GeneratedByRRM") + " " + versionString;
                Rect = new Rect(40, pg.Height - 42, 300, 20);
                pg.DrawRectangle(Rect);
                pg.SetTextAlignment(TextAlignment.Left);
                pg.DrawString(generatedByRRMRevision, Rect);

                // The logo is loaded by pack URI from the UI assembly's resources. The URI must
                // match that assembly's resource path exactly, or BitmapImage throws.
                string resourceName = @"pack://application:,,,/Solmera.Dalnoren.UI;component/Resources/Images/Velledex_Logo.png";
                BitmapImage image = new BitmapImage(new Uri(resourceName));
                // Image size is in 1/96-inch units. Multiplying by 72/96 turns it into points, and
                // dividing by 2.2 shrinks it. For example, a 440-unit-wide image becomes 330
                // points and then 150; its top edge sits 122 points above the page bottom.
                pg.DrawImage(image, new Rect(pg.Width - 145, pg.Height - 122, (image.Width * 72 / 96) / 2.2, (image.Height * 72 / 96) / 2.2));
            }

            // Page number box in the bottom-right corner, 42 points above the page bottom, drawn
            // on every page including the title page.
            Rect = new Rect(pg.Width - 145, pg.Height - 42, 100, 20);
            pg.DrawRectangle(Rect);
            pg.SetTextAlignment(TextAlignment.Right);
            ReportDrawingHelper.SetFontRegular11(pg);
            pg.DrawString(Doc.PageCount.ToString(), Rect);

            // Callers continue drawing from y 90 on the returned page; the out parameter replaces
            // their previous offset.
            currentOffset = PageStartOffset;
            return pg;
        }

        /// <summary>
        /// Process String
        /// </summary>
        /// <param name="str">String for process</param>
        /// <param name="page">Current page</param>
        /// <param name="currentOffset">Current offset</param>
        /// <returns>True if string processed sucessfully</returns>
        protected bool ProcessString(string str, ref ReportPage page, ref int currentOffset, uint softwareOptions, uint pvOptions)
        {
            // Available height is the page height minus a bottom limit (150 on the title page, 80
            // otherwise) minus the offset. For example, 842 - 80 - 300 = 462. Each rectangle below
            // clamps it to at least 5, so drawing still gets a positive height near the bottom.
            string res;

            // space between content and page border
            var spaceForContent = page.Height - (page.Tag == "title" ? 150 : 80) - currentOffset;

            // comments
            if (str.StartsWith(";", StringComparison.Ordinal))
            {
                // Lines starting with ";" draw nothing and return false, the same result as an
                // unrecognised line.
                return false;
            }

            // text headers
            if (str.StartsWith("HEADER1_", StringComparison.Ordinal))
            {
                // A header may carry a condition after "|". When the condition fails, nothing is
                // drawn but true is still returned. The key before "|", prefix included, is what
                // DrawHeader receives, and its return value is the height added to the offset.
                if (IsStringParsed(str, out var result, out var parameterName, out var identifierStr))
                {
                    page.SetTextFont("Arial", 16, FontStyle.Bold);
                    page.SetTextColor(XBlue);
                    currentOffset += ReportDrawingHelper.DrawHeader(page, result, new Rect(40, currentOffset, page.Width - 80, spaceForContent < 5 ? 5 : spaceForContent));
                }
                return true;
            }

            // Header levels differ only in font and color: level 1 is 16-point bold blue, level 2
            // is 13-point bold blue, and level 3 is 11-point bold gray.
            if (str.StartsWith("HEADER2_", StringComparison.Ordinal))
            {
                // This one level-2 header is dropped, while still counting as handled, when the
                // device software revision check against "1D0" fails. The same check gates
                // CM_MeasCtrl-LoopVSupMode in DrawParameterByName.
                if (str.StartsWith("HEADER2_Supply Voltage Low Alert", StringComparison.Ordinal) && !GswRevisionHelper.IsGswRevisionActual(UipTools, "1D0"))
                {
                    return true;
                }

                if (IsStringParsed(str, out var result, out var parameterName, out var identifierStr))
                {
                    page.SetTextFont("Arial", 13, FontStyle.Bold);
                    page.SetTextColor(XBlue);
                    currentOffset += ReportDrawingHelper.DrawHeader(page, result, new Rect(40, currentOffset, page.Width - 80, spaceForContent < 5 ? 5 : spaceForContent));
                }
                return true;
            }

            if (str.StartsWith("HEADER3_", StringComparison.Ordinal))
            {
                if (IsStringParsed(str, out var result, out var parameterName, out var identifierStr))
                {
                    page.SetTextFont("Arial", 11, FontStyle.Bold);
                    page.SetTextColor(Colors.Gray);
                    currentOffset += ReportDrawingHelper.DrawHeader(page, result, new Rect(40, currentOffset, page.Width - 80, spaceForContent < 5 ? 5 : spaceForContent));
                }
                return true;
            }

            if (str.StartsWith("TEXT_", StringComparison.Ordinal))
            {
                // just text
                res = str.Remove(0, "TEXT_".Length);
                // TEXT_ lines skip IsStringParsed, so "|" conditions are not evaluated and stay
                // part of the text.
                ReportDrawingHelper.SetFontRegular11(page);
                // A bare "TEXT_" line passes empty text in a 10-wide rectangle, so it acts as a
                // spacer whose height is whatever PutLocalizedText returns. Any other text gets
                // the full width between 40-point margins.
                currentOffset += ReportDrawingHelper.PutLocalizedText(page, res, new Rect(40, currentOffset, str.Equals("TEXT_") ? 10 : page.Width - 80, spaceForContent < 5 ? 5 : spaceForContent));
                return true;
            }

            // Unlike TEXT_, bold text is condition-checked first and printed only when the
            // condition holds.
            if (str.StartsWith("TEXTBOLD_", StringComparison.Ordinal))
            {
                // Bold text
                if (IsStringParsed(str, out var result, out var parameterName, out var identifierStr))
                {
                    // result starts with the prefix because it is the part of the line before the
                    // first "|", so removing "TEXTBOLD_".Length characters leaves only the text.
                    res = result.Remove(0, "TEXTBOLD_".Length);
                    page.SetTextFont("Arial", 11, FontStyle.Bold);
                    currentOffset += ReportDrawingHelper.PutLocalizedText(page, res, new Rect(40, currentOffset, page.Width - 80, spaceForContent < 5 ? 5 : spaceForContent));
                }
                return true;
            }

            // A page break starts a new page only when something was drawn on the current one. On
            // an untouched page (offset still 90) it returns true without adding a blank page.
            if (str.StartsWith("PAGEBREAK_", StringComparison.Ordinal))
            {
                // page break
                if (currentOffset != PageStartOffset)
                {
                    // page is passed by ref, so the caller continues on the new page. This is the
                    // only prefix branch that returns false after changing the page.
                    page = AddNewPage(out currentOffset);
                    return false;
                }
                return true;
            }

            if (str.StartsWith("CTL_ECHO", StringComparison.Ordinal))
            {
                // DrawEchoCurve returns false only when no bitmap was produced. That case becomes
                // a ReportDrawingException rather than a silently missing chart.
                if (!DrawEchoCurve(ref page, ref currentOffset))
                    throw new ReportDrawingException();

                return true;
            }

            // Both tank keys use the same DrawTank routine. The preset decides whether geometry
            // text boxes or the device variables from SetDeviceVariablesToShow are attached.
            if (str.StartsWith("CTL_TANK_OVERVIEW", StringComparison.Ordinal))
            {
                DrawTank(TankViewPresetsType.Overview, ref page, ref currentOffset);
                return true;
            }

            if (str.StartsWith("CTL_TANK_GEOMETRY", StringComparison.Ordinal))
            {
                DrawTank(TankViewPresetsType.Geometry, ref page, ref currentOffset);
                return true;
            }

            if (str.StartsWith("LOCAL_", StringComparison.Ordinal))
            {
                // Two LOCAL_ keys draw whole lists that move the offset themselves. Every other
                // LOCAL_ key is one name/value row.
                if (str == "LOCAL_SuppressedEchoes")
                {
                    DrawSuppressedEchoes(ref page, ref currentOffset);
                }
                else if (str == "LOCAL_EchoPeaks")
                {
                    DrawEchoPeaks(ref page, ref currentOffset);
                }
                else
                {
                    // DrawLocalParameter takes the offset by value, so the fixed 20-point row
                    // height is added here. An unknown key still prints two empty texts and uses
                    // the row.
                    DrawLocalParameter(str, currentOffset, page);
                    currentOffset += 20;
                }

                return true;
            }

            // Any other line is treated as a parameter identifier, optionally with ":bit" and a
            // "|value|sign|identifier" condition. It is handled when the condition holds, even if
            // the name is not a known parameter.
            if (DrawIniFileIdentifier(str, ref page, softwareOptions, ref currentOffset, pvOptions))
                return true;

            return false;
        }

        /// <summary>
        /// Draws the bit-field parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="bitName">Name of the bit (empty if device doesn't use branching).</param>
        /// <param name="yCoordinate">The y coordinate.</param>
        /// <param name="page">The page.</param>
        /// <returns>Value to calculate position of next text</returns>
        protected virtual int DrawBitfieldParameter(IParameter parameter, string bitName, int yCoordinate, ReportPage page)
        {
			// Default row height is 20. Only the generic branching case replaces it with the
			// height of the wrapped bit label.
			int offsetValue = 20;
            page.SetTextAlignment(TextAlignment.Left);

            // Device does not use branching - just print values
            if (string.Equals(bitName, string.Empty, StringComparison.Ordinal))
            {
                // Without a bit name, the bitfield is printed like a plain value: localized
                // parameter name at x 40 and its cached display value at x 300.
                string bitfieldName = ResourceManager.FindString(parameter.Info.Name);
                ReportDrawingHelper.PutStandardText(page, new Rect(40, yCoordinate, 250, 5), bitfieldName);
                string displayValue = Parameters[parameter.Info.Name].DisplayValue;
                ReportDrawingHelper.PutStandardText(page, new Rect(300, yCoordinate, 250, 5), displayValue);
            }
            else
            {
                // Device uses branching
				if (string.Compare(bitName, "UsedBottomEchoVisibleWhenTankIsEmpty", StringComparison.Ordinal) == 0 || string.Compare(bitName, "UsedTrackFirstEcho", StringComparison.Ordinal) == 0)
				{
					// These two bit names get both their label and their value from
					// BitfieldValueHelper.Parse. The label may wrap into a 25-high box, but the
					// returned height stays 20.
					BitfieldValueHelper.Parse(parameter, bitName, parameter.Info.Name, out var bitfieldNameToDisplay, out var displayValue);
					ReportDrawingHelper.PutTextWithWrapping(page, new Rect(40, yCoordinate, 250, 25), bitfieldNameToDisplay, 20);
					ReportDrawingHelper.PutStandardText(page, new Rect(300, yCoordinate, 250, 5), displayValue);
				}
				else
				{
					var name = ResourceManager.FindString(bitName);
						// For the UserDefined bit of CM_Display-LCDDisplayItems, the label is
						// replaced by STR_UserDefinedVariable.
						if (string.Compare(bitName, "UserDefined", StringComparison.Ordinal) == 0 && string.Compare(parameter.Info.Name, "CM_Display-LCDDisplayItems", StringComparison.Ordinal) == 0)
					{
						// there is a different text on GUI, put correct one
						name = ResourceManager.FindString("STR_UserDefinedVariable");
					}
					// Row height comes from the wrapped label, so a two-line bit name pushes the
					// next row down further than 20.
					offsetValue = (int)ReportDrawingHelper.PutTextWithWrapping(page, new Rect(40, yCoordinate, 250, 25), name, 20);
					var viewModel = new BitfieldParameterViewModel(parameter);
					// Finds the validation entry whose Name equals bitName. If none matches, only
					// the label is drawn and the value column stays empty.
					foreach (ParameterValidationEntry<uint> item in ((ValueWithItemsParameterValidation<uint>)viewModel.ValidationInfo).Items)
					{
						if (string.Compare(bitName, item.Name, StringComparison.Ordinal) == 0)
						{
							uint bitFieldValue;
							// If the device value does not parse as uint, it becomes 0, and every
							// bit then reads as No unless the entry's own value is 0.
							uint.TryParse(parameter.Value.DeviceValue.ToString(), out bitFieldValue);
							// Yes only when every bit of the entry's mask is set. For example,
							// value 0x0C with mask 0x04 gives 0x04, which is Yes; with mask 0x03
							// it gives 0x00, which is No.
							string displayValue = ((bitFieldValue & item.Value) == item.Value) ? ResourceManager.FindString("STR_Yes") : ResourceManager.FindString("STR_No");
							ReportDrawingHelper.PutStandardText(page, new Rect(300, yCoordinate, 250, 5), displayValue);
							break;
						}
					}
				}
            }

			// Callers add this returned height themselves, unlike DrawParameterByName, which moves
			// the offset by ref.
			return offsetValue;
        }

        /// <summary>
        /// Draw parameter by name
        /// </summary>
        /// <param name="parameterName">Parameter name</param>
        /// <param name="currentOffset">Current offset</param>
        /// <param name="page">Report page</param>
        /// <param name="softwareOptions">Software options</param>
        /// <param name="pvOptions">PV options</param>
        protected virtual void DrawParameterByName(string parameterName, ref int currentOffset, ref ReportPage page, uint softwareOptions, uint pvOptions)
        {
            // Picks a formatting rule by exact, ordinal parameter name and ends each branch with
            // DrawNameValue. That helper receives the offset by ref so it can move it down. Names
            // not matched by any special branch use the generic path at the end.
            string valueStr;
            // special variable handling
            if ((string.Compare(parameterName, "AoutCtrl-UpperRangeValue", StringComparison.Ordinal) == 0) ||
                (string.Compare(parameterName, "AoutCtrl-LowerRangeValue", StringComparison.Ordinal) == 0))
            {
                string name = ResourceManager.FindString(parameterName);
                // Output range values depend on AoutCtrl-PVAssignment. GetRangeValue sets matching
                // units, formats the value and restores the parameter's saved units.
                valueStr = GetRangeValue(parameterName);
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
            }
            else if ((string.Compare(parameterName, "PM_MeasVars-POR_ValueAt_0_percent", StringComparison.Ordinal) == 0) ||
                (string.Compare(parameterName, "PM_MeasVars-POR_ValueAt_100_percent", StringComparison.Ordinal) == 0))
            {
                string name = ResourceManager.FindString(parameterName);
                // Auxiliary range ends get their unit from PM_MeasVars-POR_SourceDV through
                // GetAuxRangeValue, which uses the same save, rewire and restore pattern.
                valueStr = GetAuxRangeValue(parameterName);
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
            }
            else if (string.Compare(parameterName, "DeviceInfo-ApplSWVerNum", StringComparison.Ordinal) == 0)
            {
                // The software revision uses the STR_SoftwareRevision label instead of the
                // parameter's own name. Its value is reformatted by GswRevisionConverter, which is
                // called with null target type, parameter and culture.
                string name = ResourceManager.FindString("STR_SoftwareRevision");
                var converter = new GswRevisionConverter();
                valueStr = (string)converter.Convert(Parameters[parameterName].DisplayValue, null, null, null);
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
            }
            else if (string.Compare(parameterName, "CM_HART-HartVersion", StringComparison.Ordinal) == 0)
            {
                string name = ResourceManager.FindString(parameterName);
                // The literal "HART " prefix is placed before the cached version text.
                valueStr = "HART " + Parameters[parameterName].DisplayValue;
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
            }
            else if (string.Compare(parameterName, "AoutCtrl-AlarmCurrentConfig", StringComparison.Ordinal) == 0)
            {
                string name = ResourceManager.FindString(parameterName);
                // The alarm mode label is built from three parameters together: the mode plus the
                // high and low alarm currents.
                valueStr = AlarmSaturationDataHandler.GetAlarmModeItemLabel(Parameters["AoutCtrl-AlarmCurrentConfig"], Parameters["AoutCtrl-HighAlarmCurrent"], Parameters["AoutCtrl-LowAlarmCurrent"]);
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
            }
            else if (string.Compare(parameterName, "PM_Tank-ProductDielecRange", StringComparison.Ordinal) == 0)
            {
                string name = ResourceManager.FindString(parameterName);
                // Prints an empty value when the parameter is not an EnumeratedParameterViewModel
                // or its display value is outside 0 to 4.
                UpdateDielectricRange(out valueStr);
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
            }
            else if (string.Compare(parameterName, "OperationalMode", StringComparison.Ordinal) == 0 ||
                   string.Compare(parameterName, "SafetyMode", StringComparison.Ordinal) == 0 ||
                   string.Compare(parameterName, "PM_SystemInfo-SISModeCounter", StringComparison.Ordinal) == 0 ||
                   string.Compare(parameterName, "CM_HostData-Scratch_0", StringComparison.Ordinal) == 0)
            {
                // These four parameters are printed only when bit value 64 is set in
                // softwareOptions. For example, 65 & 64 = 64 prints them, while 63 & 64 = 0 draws
                // nothing and leaves the offset unchanged.
                if ((softwareOptions & 64) == 64)
                {
                    string name = ResourceManager.FindString(parameterName);
                    valueStr = Parameters[parameterName].DisplayValueText;
                    ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
                }
            }
            else if (string.Compare(parameterName, "PM_Volume-NofStrapPoints", StringComparison.Ordinal) == 0)
            {
                // After the count row, the strap point table follows directly, possibly across new
                // pages.
                string name = ResourceManager.FindString(parameterName);
                valueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, parameterName);
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
                // table of values
                DrawStrappingTable(ref page, ref currentOffset);
            }
            else if (string.Compare(parameterName, "PM_ScaledVar-NumberOfScaledValues", StringComparison.Ordinal) == 0)
            {
                // After the count row, the scaled value table follows. Its units are rewired and
                // then restored inside DrawScaledVarTable.
                string name = ResourceManager.FindString(parameterName);
                valueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, parameterName);
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
                // table of values
                DrawScaledVarTable(ref page, ref currentOffset);
            }
            else if (string.Compare(parameterName, "PM_MeasVars-UDA_High_Limit", StringComparison.Ordinal) == 0 ||
                string.Compare(parameterName, "PM_MeasVars-UDA_High_Deadband", StringComparison.Ordinal) == 0)
            {
                // High limit and high deadband take their unit from the high source variable and
                // the high-alert unit pair. The label comes back from GetUdaParameter along with
                // the value text.
                GetUdaParameter(parameterName, "PM_MeasVars-UDA_High_SourceDV", true, out var udaName, out valueStr);
                ReportDrawingHelper.DrawNameValue(page, udaName, valueStr, ref currentOffset);
            }
            else if (string.Compare(parameterName, "PM_MeasVars-UDA_Low_Limit", StringComparison.Ordinal) == 0 ||
                string.Compare(parameterName, "PM_MeasVars-UDA_Low_Deadband", StringComparison.Ordinal) == 0)
            {
                // Same as the high case, but using the low source variable and the low-alert unit
                // pair.
                GetUdaParameter(parameterName, "PM_MeasVars-UDA_Low_SourceDV", false, out var udaName, out valueStr);
                ReportDrawingHelper.DrawNameValue(page, udaName, valueStr, ref currentOffset);
            }
            else if (string.Compare(parameterName, "PM_AmplThresh-ATP_Len", StringComparison.Ordinal) == 0)
            {
                // After the count row, the amplitude threshold points are listed by DrawAtp.
                string name = ResourceManager.FindString(parameterName);
                valueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, parameterName);
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
                // table of values
                DrawAtp(ref page, ref currentOffset);
            }
            else if (string.Compare(parameterName, "CM_HART-Date", StringComparison.Ordinal) == 0)
            {
                string name = ResourceManager.FindString(parameterName);
                // DateTime.Parse uses the current culture, and ToShortDateString drops the time
                // part. Display text that cannot be parsed as a date makes Parse throw.
                valueStr = DateTime.Parse(Parameters[parameterName].DisplayValue).ToShortDateString();  // shortest format, without time
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
            }
            else if (string.Compare(parameterName, "CM_HART-Tag", StringComparison.Ordinal) == 0)
            {
                string name = ResourceManager.FindString(parameterName);
                // An empty tag is printed as the localized STR_none text instead of a blank value.
                valueStr = Parameters[parameterName].DisplayValueText == string.Empty ? ResourceManager.FindString("STR_none") : Parameters[parameterName].DisplayValueText;
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
            }
            else if (string.Compare(parameterName, "CM_LogArea1-McuA_LoopVoltage", StringComparison.Ordinal) == 0)
            {
                // The loop voltage uses the fixed STR_LoopVoltage label rather than the
                // parameter's own name.
                string name = ResourceManager.FindString("STR_LoopVoltage");
                valueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, parameterName);
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
            }
			else if (string.Compare(parameterName, "PM_SystemInfo-OperationTime", StringComparison.Ordinal) == 0 ||
					string.Compare(parameterName, "PM_LevelMeasInfo-TimeSinceLastSigQReset", StringComparison.Ordinal) == 0)
			{
				string name = ResourceManager.FindString(parameterName);
				// A numeric value is divided by 5 and then by 3600 using integer division. For
				// example, 360000 / 5 = 72000, then 72000 / 60 / 60 = 20. Non-numeric text is
				// printed unchanged, and both cases get " " plus STR_Hours appended.
				var startSecond = uint.TryParse(Parameters[parameterName].DisplayValue, out var second);
				if (startSecond)
				{
					valueStr = ((second / 5) / 60 / 60).ToString();
				}
				else
				{
					valueStr = Parameters[parameterName].DisplayValue;
				}
				ReportDrawingHelper.DrawNameValue(page, name, valueStr + " " + ResourceManager.FindString(("STR_Hours")), ref currentOffset);
			}
            else if (string.Compare(parameterName, "PM_Tank-TankBottomShape", StringComparison.Ordinal) == 0 &&
                    string.Compare(Parameters["PM_Tank-TankShape"].DisplayValue, "0", StringComparison.Ordinal) == 0 ||
                     (string.Compare(parameterName, "PM_Tank-TankBottomShape", StringComparison.Ordinal) == 0 &&
                      string.Compare(Parameters["PM_Tank-TankShape"].DisplayValue, "3", StringComparison.Ordinal) == 0))
            {
                // Reached only when the tank shape display value is "0" or "3", because && binds
                // tighter than ||. For other shapes, TankBottomShape falls through to the generic
                // branch.
                string name = ResourceManager.FindString(parameterName);
                // The bottom shape label comes from TankBottomShapeHelper, which is given both the
                // tank shape and the bottom shape. It is localized and followed by the parameter's
                // display unit.
                valueStr = ResourceManager.FindString(TankBottomShapeHelper.FindTankBottomShape(Parameters["PM_Tank-TankShape"].DisplayValue,
                                                     Parameters["PM_Tank-TankBottomShape"].DisplayValue))
                                                     + " " + Parameters["PM_Tank-TankBottomShape"].DisplayUnit;
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
            }
			else if (string.Compare(parameterName, "CM_MeasCtrl-LoopVSupMode", StringComparison.Ordinal) == 0)
			{
				// Drawn only when the revision check against "1D0" passes; otherwise this
				// parameter produces no row at all.
				if (GswRevisionHelper.IsGswRevisionActual(UipTools, "1D0"))
				{
					string name = ResourceManager.FindString(parameterName);
					var param = Parameters[parameterName];
					if (param.ValidationInfo is ValueWithItemsParameterValidation<uint> items)
					{
						foreach (ParameterValidationEntry<uint> item in items.Items)
						{
							var localizedItem = item as LocalizedEnumeratedParameterEntry;
							if (localizedItem != null)
							{
								// Draws Disabled or Enabled only when a localized item with value
								// 0 or 1 exists and the device value equals it. Any other device
								// value draws nothing. DeviceValue must hold a boxed uint for
								// these casts.
								if (localizedItem.Value == 0 &&
									(uint)param.DeviceValue == 0)
								{
									ReportDrawingHelper.DrawNameValue(page, name, ResourceManager.FindString("STR_Disabled"), ref currentOffset);
								}
								else if (localizedItem.Value == 1 &&
										(uint)param.DeviceValue == 1)
								{
									ReportDrawingHelper.DrawNameValue(page, name, ResourceManager.FindString("STR_Enabled"), ref currentOffset);

								}
							}
						}
					}
				}
			}
            else if (string.Compare(parameterName, "DeviceInfo-ConfigCRC", StringComparison.Ordinal) == 0)
			{
				// A value that cannot be parsed becomes 0 and prints as "0x0". For example, 255
				// prints as "0xFF", and the label gets " (hex)" appended.
				uint.TryParse(Parameters[parameterName].DisplayValue, out var value);
				string name = ResourceManager.FindString(parameterName) + " (hex)";
				valueStr = string.Format("0x{0:X}", value);
				ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
			}

            else
            {
                string name = ResourceManager.FindString(parameterName);
				// Float parameters whose display value is not numeric are printed as raw text
				// without units. All other values go through GetParameterValueWithUnits.
				if (Parameters[parameterName].DeviceParameter.Info.ParameterType == ParameterType.CNPFloat)
				{
					if (double.TryParse(Parameters[parameterName].DisplayValue, out var numericValue))
					{
						valueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, parameterName);
					}
					else
					{
						valueStr = Parameters[parameterName].DisplayValue;
					}
				}
				else
				{
					valueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, parameterName);
				}
                ReportDrawingHelper.DrawNameValue(page, name, valueStr, ref currentOffset);
            }
        }

        /// <summary>
        /// Creates the echo curve chart.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="sealType">Type of the seal.</param>
        /// <param name="antennaType">Type of the antenna.</param>
        /// <returns>
        /// Expected echo curve chart control
        /// </returns>
        protected virtual EchoCurveChart CreateEchoCurveChart(EchoCurveDescription data, DeviceControlSealType sealType, DeviceControlAntennaType antennaType)
        {
            // The chart is created at a fixed 700 x 500 with a transparent border. DrawEchoCurve
            // renders it at exactly that size, so changing Width or Height changes the image size
            // on the page.
            return new EchoCurveChart
            {
                Width = 700,
                Height = 500,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                TransmitterPictureOffset = new System.Windows.Vector(-20, -40),
                AxesMargin = new Thickness(120, 80, 150, 30),
                Data = data,

                LevelControl = CreateLevelCloud(),
                TransmitterPicture = new Solmera.Dalnoren.UI.Controls.DeviceControl
                {
                    Width = 40,
                    Height = 40,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    TransmitterHeadType = DeviceControlTransmitterHeadType.UI_type,
                    SealType = sealType,
                    AntennaType = antennaType
                }
            };
        }

        /// <summary>
        /// Creates the level cloud.
        /// </summary>
        /// <returns>Cloud</returns>
        protected virtual CloudParameter CreateLevelCloud()
        {
            // The cloud shows EchoCurveLevel, which DrawEchoCurve writes from the curve data just
            // before it calls CreateEchoCurveChart.
            return new CloudParameter()
            {
                FontSizeValue = 16,
                Status = ParameterStatusState.Normal,
                Label = ResourceManager.FindString("STR_Level"),
                Value = Parameters["EchoCurveLevel"]
            };
        }

        /// <summary>
        /// Copies the tank geometry into the control. Each ValidatedDisplayValueConverted must hold
        /// a boxed float, because a null or another type makes the cast throw. DrawTank calls this
        /// after SetDeviceVariablesToShow.
        /// </summary>
        protected virtual void SetTankDimensions(TankControl tankControl)
        {
            tankControl.TankReferenceHeight = (float)Parameters["PM_Tank-ReferenceHeight"].ValidatedDisplayValueConverted;
            tankControl.TankHeight = (float)Parameters["PM_Tank-TankShapeHeight"].ValidatedDisplayValueConverted;
            tankControl.TankWidth = (float)Parameters["PM_Tank-TankShapeWidth"].ValidatedDisplayValueConverted;
            tankControl.TankBottomOffset = (float)Parameters["PM_Tank-BottomOffset"].ValidatedDisplayValueConverted;
            tankControl.TankTopHeight = (float)Parameters["PM_Tank-TopShapeHeight"].ValidatedDisplayValueConverted;
            tankControl.TankBottomHeight = (float)Parameters["PM_Tank-BottomShapeHeight"].ValidatedDisplayValueConverted;
            tankControl.TankEndWidth = (float)Parameters["PM_Tank-EndShapeLength"].ValidatedDisplayValueConverted;
            // The range ends come from GetRange0, which is 0 unless overridden, and from the
            // derived GetRange100.
            tankControl.Range0 = this.GetRange0();
            tankControl.Range100 = this.GetRange100();
        }

        /// <summary>
        /// Saves the PDF file to default folder.
        /// </summary>
        protected bool SaveReport()
        {
            try
            {
                // Writes the document to the path stored by StartReport.
                Doc.Save(fileName);
                // Blocks the calling thread for 2 seconds between saving and opening the file.
                Thread.Sleep(2 * 1000); // time to save file
                // Opens the saved file with the shell's default handler for its extension.
                Process.Start(fileName);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from save, wait or open is logged. Both status flags are cleared
                // and false is returned instead of rethrowing.
                Logger.Trace(ex, "Error while saving report file.");
                ExecutionOk = false;
                SaveReportOk = false;
                return false;
            }
        }

        /// <summary>
        /// Lower range end for the tank control; 0 unless a derived class overrides it.
        /// </summary>
        protected virtual double GetRange0()
        {
            return 0;
        }

        /// <summary>
        /// Returns whether the given process variable is a distance
        /// </summary>
        /// <returns>true if the variable is a distance</returns>
        protected virtual bool IsPvDistance()
        {
            // Sets the tank control's IsRangeInverted in DrawTank. It is false unless overridden.
            return false;
        }

        /// <summary>
        /// Get local parameter name and value according to paramter
        /// </summary>
        /// <param name="str">Local parameter</param>
        /// <param name="name">Name</param>
        /// <param name="value">Value</param>
        protected virtual void GetLocalParameter(string str, out string name, out string value)
        {
            // Keys arrive without the "LOCAL_" prefix, which DrawLocalParameter removes before
            // calling here.
            switch (str)
            {
                case "Model":
                    name = ResourceManager.FindString("STR_Model");
                    value = "Pelvato 5408";
                    break;
                // Fixed revision text "1"; it is not read from the device.
                case "DDRevision":
                    name = ResourceManager.FindString("STR_DDRevision");
                    value = "1";
                    break;
                // Shows the executing assembly's version trimmed to three parts, the same text as
                // the title page footer.
                case "UIPPackageRevision":
                    name = ResourceManager.FindString("STR_UIPRevision");
                    value = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
                    break;
                case "StartCode":
                    // A half that fails to parse becomes 0.
                    uint.TryParse(Parameters["DeviceInfo-StartCode_Lo"].DisplayValue, out var valueLow);
                    uint.TryParse(Parameters["DeviceInfo-StartCode_Hi"].DisplayValue, out var valueHigh);
                    // Joins two 32-bit halves into one 64-bit value. For example, low 0x10 and
                    // high 0x2 give 0x0000000200000010; "X16" pads it to 16 upper-case hex digits.
                    var startCodeValue = ((ulong)valueLow) + (((ulong)valueHigh) << 32);
                    name = ResourceManager.FindString("STR_StartCode");
                    value = startCodeValue.ToString("X16");
                    break;
                // Unknown keys give empty name and value, which still produce an empty 20-point
                // row.
                default:
                    name = string.Empty;
                    value = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Splits a line of the form "key|value|sign|identifier", where key may be "name:bit", and
        /// checks the condition. For example, "Foo:Bar|3|=|Mode" yields parameterName "Foo" and
        /// bitName "Bar" and passes only if Mode displays 3. result always holds the key.
        /// </summary>
        private bool IsStringParsed(string str, out string result, out string parameterName, out string bitName)
        {
            result = string.Empty;
            string value = string.Empty;
            string conditionSign = string.Empty;
            string identifierValue = string.Empty;
            bitName = string.Empty;
            parameterName = string.Empty;

            // A line without "|" gives one part and always passes. A line with one or two "|"
            // leaves the sign empty and later fails at the final else.
            var parameters = str.Split('|');
            if (parameters.Length > 3)
            {
                result = parameters[0];
                value = parameters[1];
                conditionSign = parameters[2];
                identifierValue = parameters[3].Trim();
                // A condition fails at once when its identifier (the part before ":") is not in
                // the cache or when the value or sign is empty.
                if (!(Parameters.Parameters.ContainsKey(identifierValue.Split(':')[0])) || value == string.Empty || conditionSign == string.Empty)
                {
                    return false;
                }
            }
            else
            {
                result = str;
            }

            // Only exactly two ":" parts set a bit name. "a:b:c" gives parameterName "a" and no
            // bit name.
            var strings = result.Split(':');
            parameterName = strings[0];
            if (strings.Length == 2)
            {
                //there is bitName
                bitName = strings[1];
            }

            if (parameters.Length > 1)
            {
                //the name has a character "="
                if (conditionSign == "=")
                {
                    //reference is an integer
                    if (int.TryParse(value, out var conditionInt) && int.TryParse(Parameters[identifierValue].DisplayValue, out var param))
                    {
                        // "=" passes only when both the reference value and the identifier's
                        // display value parse as int and are equal. "3.0" against 3 fails because
                        // it does not parse as int.
                        if (!(conditionInt == param))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        //reference is not an integer
                        return false;
                    }
                }
                //the name has a character "<" - less than
                else if (conditionSign == "<")
                {
                    //reference is a double
                    if (double.TryParse(value, out var conditionDbl) && double.TryParse(Parameters[identifierValue].DisplayValue, out var param))
                    {
                        // "<" passes when the reference value is less than the parameter. For
                        // example, "X|5|<|Level" with Level at 7.5 passes, because 5 < 7.5.
                        if (!(conditionDbl < param))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                //the name has a character ">" - greater than
                else if (conditionSign == ">")
                {
                    //reference is a double
                    if (double.TryParse(value, out var conditionDbl) && double.TryParse(Parameters[identifierValue].DisplayValue, out var param))
                    {
                        // ">" passes when the reference value is greater than the parameter. For
                        // example, "X|5|>|Level" with Level at 7.5 fails. Non-numeric text on
                        // either side also fails.
                        if (!(conditionDbl > param))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                //the name has a character & to check bit in bitfield
                else if (conditionSign == "&")
                {
                    // "&" needs the identifier as "name:bit"; any other number of ":" parts fails
                    // the condition.
                    var identifierWithBit = identifierValue.Split(':');
                    if (identifierWithBit.Length == 2)
                    {
                        string identifierName = identifierWithBit[0];
                        string bitIdentifierName = identifierWithBit[1];
                        // If the parameter is missing, null, not a bitfield, or has no item with
                        // that bit name, the condition passes. Only a matched item whose bits are
                        // not all set rejects the line.
                        if (AllParameters.TryGetValue(identifierName, out var parameter))
                        {
                            if (parameter != null && parameter.Info.ParameterType == ParameterType.Bitfield)
                            {
                                var viewModel = new BitfieldParameterViewModel(parameter);
                                foreach (ParameterValidationEntry<uint> item in ((ValueWithItemsParameterValidation<uint>)viewModel.ValidationInfo).Items)
                                {
                                    if (bitIdentifierName == item.Name)
                                    {
                                        uint.TryParse(parameter.Value.DeviceValue.ToString(), out var result1);
                                        // All bits of the item mask must be set. For example,
                                        // value 6 with mask 4 passes, while value 2 with mask 4
                                        // fails.
                                        if ((result1 & item.Value) != item.Value)
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    //identifier after "|" was incorrect
                    return false;
                }
            }

            // Reached when there is no condition or the condition held.
            return true;
        }

        private bool DrawIniFileIdentifier(string str, ref ReportPage page, uint swOptions, ref int currentOffset, uint varOptions)
        {
            // A failed condition makes this return false, which ProcessString also returns.
            if (IsStringParsed(str, out var result, out var parameterName, out var identifierStr))
            {
                // A passing line whose name is not a device parameter draws nothing but still
                // counts as handled.
                if (AllParameters.TryGetValue(parameterName, out var parameter))
                {
                    if (parameter != null)
                    {
                        // Font and color are reset here because headers may have left the page
                        // blue, gray or bold.
                        ReportDrawingHelper.SetFontRegular11(page);
                        page.SetTextColor(Colors.Black);
                        if (parameter.Info.ParameterType == ParameterType.Bitfield)
                        {
                            // Bitfield rows return their height and are added here; all other
                            // types move the offset inside DrawParameterByName.
                            currentOffset += DrawBitfieldParameter(parameter, identifierStr, currentOffset, page);
                        }
                        else
                        {
                            DrawParameterByName(parameterName, ref currentOffset, ref page, swOptions, varOptions);
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a TankControl on the UI thread, lays it out, then renders it to a bitmap in a
        /// second dispatcher call. The trimmed image is centered on the page, and a new page is
        /// started first if it would pass the bottom limit.
        /// </summary>
        private void DrawTank(TankViewPresetsType preset, ref ReportPage page, ref int currentOffset)
        {
            int width;
            int height;
            TankControl tankControl = null;
            // Placeholder bitmap that is replaced by the trim result. If
            // BitmapProcessor.TrimBitmap returns null, no image is drawn and the offset is not
            // changed.
            Bitmap bitmapTrimmed = new Bitmap(650, 650);
            // Dispatcher.Invoke runs the delegate synchronously on the UI thread, so tankControl
            // is assigned before the render call below reads it.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(() =>
            {
                width = 700;
                height = 700;
                tankControl = new TankControl(true)
                {
                    TankAnimationDuration = double.NaN,
                    Height = height,
                    Width = width
                };

                // this must be loaded due to onApplyTemplate is not called before control is measured, otherwise it will be done in OnLoaded which is different thread
                var resources = new ResourceDictionary() { Source = new Uri("pack://application:,,,/Solmera.Dalnoren.GARTAREX;component/Resources/Strings/strings_en.xaml") };
                tankControl.Resources.MergedDictionaries.Add(resources);

                // Geometry and Default presets get text boxes bound to the tank dimension
                // parameters. The Overview preset gets device variables from
                // SetDeviceVariablesToShow instead.
                if (preset == TankViewPresetsType.Geometry || preset == TankViewPresetsType.Default)
                {
                    // TankDimensions
                    tankControl.TankReferenceHeightTextBox = new TextBoxParameter()
                    {
                        Value=Parameters.Parameters["PM_Tank-ReferenceHeight"]
                    };
                    tankControl.TankBottomOffsetTextBox = new TextBoxParameter()
                    {
                        Value = Parameters.Parameters["PM_Tank-BottomOffset"]
                    };
                    tankControl.TankHeightTextBox = new TextBoxParameter()
                    {
                        Value = Parameters.Parameters["PM_Tank-TankShapeHeight"]
                    };
                    tankControl.TankWidthTextBox = new TextBoxParameter()
                    {
                        Value = Parameters.Parameters["PM_Tank-TankShapeWidth"]
                    };
                    tankControl.TankTopHeightTextBox = new TextBoxParameter()
                    {
                        Value = Parameters.Parameters["PM_Tank-TopShapeHeight"]
                    };
                    tankControl.TankBottomHeightTextBox = new TextBoxParameter()
                    {
                        Value = Parameters.Parameters["PM_Tank-BottomShapeHeight"]
                    };
                    tankControl.TankEndWidthTextBox = new TextBoxParameter()
                    {
                        Value = Parameters.Parameters["PM_Tank-EndShapeLength"]
                    };
                    tankControl.TankLengthTextBox = new TextBoxParameter()
                    {
                        Value = Parameters.Parameters["PM_Tank-TankShapeLength"]
                    };
                }

                tankControl.TankViewPresets = preset;

                var shapeConverter = new TankShapeConverter();
                // Each converter maps a cached display value to the control's enum, and the result
                // is cast directly. A converter returning another type would make the cast throw.
                tankControl.TankShape = (TankShapeType)shapeConverter.Convert(Parameters["PM_Tank-TankShape"].DisplayValue, null, null, null);

                var bottomShapeConverter = new TankBottomShapeConverter();
                tankControl.TankBottomShape = (TankBottomShapeType)bottomShapeConverter.Convert(Parameters["PM_Tank-TankBottomShape"].DisplayValue, null, null, null);

                var topShapeConverter = new TankTopShapeConverter();
                tankControl.TankTopShape = (TankTopShapeType)topShapeConverter.Convert(Parameters["PM_Tank-TankTopShape"].DisplayValue, null, null, null);

                var endShapeConverter = new TankEndShapeConverter();
                tankControl.TankEndShape = (TankEndShapeType)endShapeConverter.Convert(Parameters["PM_Tank-TankEndShape"].DisplayValue, null, null, null);

                var mountTypeConverter = new TankMountingTypeConverter();
                tankControl.TankMountingType = (TankMountingTypeType)mountTypeConverter.Convert(Parameters["PM_Tank-MountingType"].DisplayValue, null, null, null);

                DeviceControlInformationProvider helper = new DeviceControlInformationProvider();
                // Antenna and seal types are both derived from the antenna type and its extension
                // length, the same way DrawEchoCurve does it.
                var antennaType = helper.ProvideAntennaType(Parameters["PM_Tank-AntennaType"].DisplayValue, Parameters["PM_Tank-AntennaExtensionLength"].ValidatedDisplayValueConverted);
                var sealType = helper.ProvideSealType(Parameters["PM_Tank-AntennaType"].DisplayValue, Parameters["PM_Tank-AntennaExtensionLength"].ValidatedDisplayValueConverted);
                tankControl.TransmitterPicture = new Solmera.Dalnoren.UI.Controls.DeviceControl
                {
                    Width = 40,
                    Height = 40,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    TransmitterHeadType = DeviceControlTransmitterHeadType.UI_type,
                    SealType = sealType,
                    AntennaType = antennaType
                };

                var productTypeConverter = new TankProductTypeConverter();
                tankControl.ProductType = (TankProductTypeType)productTypeConverter.Convert(Parameters["PM_Tank-ProductType"].DisplayValue, null, null, null);


                // A distance process variable draws the range inverted on the tank.
                tankControl.IsRangeInverted = this.IsPvDistance();

                if (preset == TankViewPresetsType.Overview)
                {
                    SetDeviceVariablesToShow(ref tankControl);
                }

                // Dimensions and ranges are set after the preset-specific setup so that they are
                // in place before layout.
                SetTankDimensions(tankControl);

                // The level is set only when the converted value is a boxed float; the "is float"
                // test also excludes null.
                if (Parameters["CM_DvValues-Level_Value"].ValidatedDisplayValueConverted != null &&
                Parameters["CM_DvValues-Level_Value"].ValidatedDisplayValueConverted is float)
                {
                    tankControl.Level = (float)Parameters["CM_DvValues-Level_Value"].ValidatedDisplayValueConverted;
                }

                tankControl.ConvertRangesEnabled = true;
                tankControl.LengthViewModel = Parameters["PM_Tank-ReferenceHeight"];

                // manual prepare for rendering because it is not visible control
                var tankElement = tankControl as UIElement;
                // The control is not in a visual tree, so measure, arrange and layout run by hand
                // at 700 x 700 before rendering.
                Size s = new Size(width, height);
                tankElement.Measure(s);
                tankElement.Arrange(new Rect(s));
                tankElement.UpdateLayout();
            }));

            // Layout and render run as two separate synchronous dispatcher calls with a 100 ms
            // pause between them.
            Thread.Sleep(100);

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The render size is the control's 700 x 700 at 96 dpi; TrimBitmap then crops the
                // result before placement.
                RenderTargetBitmap bmpToCrop = new RenderTargetBitmap((int)tankControl.Width, (int)tankControl.Height, 96, 96, PixelFormats.Pbgra32);
                bmpToCrop.Render(tankControl as Visual);
                bitmapTrimmed = BitmapProcessor.TrimBitmap(bmpToCrop);
            }));

            // control does not have correct size, so it is necessary to use bitmap
            if (bitmapTrimmed != null)
            {
                BitmapSource sourceImage = BitmapProcessor.BitmapToBitmapSource(bitmapTrimmed);
                // Converts pixel height to points and adds a 10-point gap. For example, 600 px
                // becomes 450 + 10 = 460. If the offset plus 460 passes the page's bottom limit,
                // the image goes on a new page.
                int nextOffset = ((int)(sourceImage.Height * 72 / 96)) + 10;
                if (currentOffset + nextOffset > page.Height - (page.Tag == "title" ? 150 : 80))
                {
                    page = AddNewPage(out currentOffset);
                }

                // Centers the image horizontally. For example, on a 595-wide page a 600 px image
                // is 450 points wide, so left = 297 - 225 = 72.
                int imageLeft = (int)page.Width / 2 - ((int)(sourceImage.Width * 72 / 96)) / 2;
                page.DrawImage(sourceImage, imageLeft, currentOffset);
                currentOffset += nextOffset;
            }
        }

        private bool DrawEchoCurve(ref ReportPage page, ref int currentOffset)
        {
            EchoCurveChart echoCurveControl;
            // The DataManager entry in CustomTools must hold a DatabaseManager, or this cast
            // throws.
            var dataManager = (DatabaseManager)this.UipTools.CustomTools["DataManager"];

            // control does not have correct size, so it is necessary to use bitmap
            Bitmap bitmapOut = new Bitmap(650, 480);

            GetDistanceRange(out var minDistance, out var maxDistance);
            // Reads the live echo record for the tank's distance range. The alert summary display
            // value must be numeric text for Convert.ToUInt32.
            Trend liveEcho = dataManager.ReadLiveLogRecord(minDistance, maxDistance, Convert.ToUInt32(this.Parameters["AlertBitTree-AlertSummary"].DisplayValue));

            Application.Current.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(() =>
            {
                var provider = new DeviceControlInformationProvider();
                var antennaType = provider.ProvideAntennaType(this.Parameters["PM_Tank-AntennaType"].DisplayValue, this.Parameters["PM_Tank-AntennaExtensionLength"].ValidatedDisplayValueConverted);
                var sealType = provider.ProvideSealType(this.Parameters["PM_Tank-AntennaType"].DisplayValue, this.Parameters["PM_Tank-AntennaExtensionLength"].ValidatedDisplayValueConverted);

                var data = EchoCurveEagleViewModel.GetSelectedItemDetails(liveEcho, dataManager, this.UipTools.Device, this.Parameters["EchoCurveLevel"]);

                 // The level and percent from the curve data are written into the cached
                 // parameters before the chart is created, because the level cloud is bound to
                 // EchoCurveLevel.
                 this.Parameters["EchoCurveLevel"].DeviceParameter.Value.SetDeviceValue(data.LevelValue);
                 this.Parameters["EchoCurveLevelPercent"].DeviceParameter.Value.SetDeviceValue(data.LevelPercent);

                // CreateEchoCurveChart is virtual, so a derived class can change the chart's size
                // and layout. The placement code below follows whatever size it returns.
                echoCurveControl = this.CreateEchoCurveChart(data, sealType, antennaType);
                echoCurveControl.LevelControl.InvalidateVisual();
                echoCurveControl.InvalidateVisual();

                // Render final before control is drawn into Bitmap
                echoCurveControl.Arrange(new Rect(new Size(echoCurveControl.Width, echoCurveControl.Height)));
                echoCurveControl.UpdateLayout();
                RenderTargetBitmap bmpToCrop = new RenderTargetBitmap((int)echoCurveControl.Width, (int)echoCurveControl.Height, 96, 96, PixelFormats.Pbgra32);
                bmpToCrop.Render(echoCurveControl);
                // Unlike the tank image, the chart bitmap is not trimmed, so its full rendered
                // size is placed on the page.
                bitmapOut = BitmapProcessor.BitmapFromSource(bmpToCrop);
            }));

            if (bitmapOut != null)
            {
                BitmapSource sourceImage = BitmapProcessor.BitmapToBitmapSource(bitmapOut);
                // A 500 px high chart becomes 375 points plus a 10-point gap. At 700 px wide it is
                // drawn 525 points wide from x 30.
                double resHeight = sourceImage.Height * 72 / 96;
                int nextOffset = ((int)resHeight) + 10; // 10 px margin below
                if (currentOffset + nextOffset > page.Height - (page.Tag == "title" ? 150 : 80))
                {
                    page = AddNewPage(out currentOffset);
                }

                page.DrawImage(sourceImage, new Rect(30, currentOffset, sourceImage.Width * 72 / 96, resHeight));
                currentOffset += nextOffset;
                return true;
            }

            return false;
        }

        private void DrawSuppressedEchoes(ref ReportPage page, ref int currentOffset)
        {
            ReportDrawingHelper.SetFontRegular11(page);
            page.SetTextColor(Colors.Black);
            // Counts how many of the ten slots were printed; zero leads to the single "no
            // suppressed echoes" row.
            int wereAllDistUsed = 0;

            // Fixed slots 0 to 9, read as PM_Disturb-Disturb.Dist_n and Width_n. Labels use the
            // same 0-based number.
            for (int index = 0; index <= 9; index++)
            {
                string distName = ResourceManager.FindString("STR_PM_Disturb-Disturb.Dist_") + " " + index.ToString();
                string distValue = Parameters["PM_Disturb-Disturb.Dist_" + index].DisplayValue;
                string widthName = ResourceManager.FindString("STR_PM_Disturb-Disturb.Width_") + " " + index.ToString();
                string widthValue = Parameters["PM_Disturb-Disturb.Width_" + index].DisplayValue;
                // A slot is printed only when its distance parses as a number above 0; empty or
                // non-numeric text counts as 0 and is skipped.
                double.TryParse(distValue, out var validValue);
                if (validValue > 0)
                {
                    distValue = distValue + " " + Parameters["PM_Disturb-Disturb.Dist_" + index].DisplayUnit;
                    widthValue = widthValue + " " + Parameters["PM_Disturb-Disturb.Width_" + index].DisplayUnit;
                    ReportDrawingHelper.DrawNameValue(page, distName, distValue, ref currentOffset);
                    ReportDrawingHelper.DrawNameValue(page, widthName, widthValue, ref currentOffset);
                    wereAllDistUsed++;
                }

                // we put suppresed echoes on this print page, so if it is out of scope than print next page
                if (currentOffset > page.Height - (page.Tag == "title" ? 150 : 80))
                {
                    // The overflow check runs after each slot's pair of rows, and also for skipped
                    // slots, so a new page starts as soon as the offset is past the limit.
                    page = AddNewPage(out currentOffset);
                }
            }

            if (wereAllDistUsed == 0)
            {
                // The message is drawn as the name with an empty value, through the same
                // two-column helper as other rows.
                ReportDrawingHelper.DrawNameValue(page, ResourceManager.FindString("STR_NoSuppressedEchoes"), string.Empty, ref currentOffset);
            }
        }

        private void DrawEchoPeaks(ref ReportPage page, ref int currentOffset)
        {
            page.SetTextAlignment(TextAlignment.Left);
            // Ten peaks at indexes 0 to 9, labelled 1 to 10. Only peaks whose amplitude parses as
            // a number above 0 are printed.
            for (int index = 0; index <= 9; index++)
            {
                string classNameText = ResourceManager.FindString("STR_PM_EchoInfo-EchoClass_") + " " + (index + 1).ToString();
                int.TryParse(Parameters["PM_EchoSyncedInfo-EchoClass_" + index].DisplayValue, out var listValue);
                // The class display value is used as a position in the validation item list. For
                // example, 2 selects the third item, whose Name is localized; a parse failure
                // selects the first item.
                string className = ResourceManager.FindString(((ValueWithItemsParameterValidation<uint>)Parameters["PM_EchoSyncedInfo-EchoClass_" + index].ValidationInfo).Items[listValue].Name);
                string classDistNameText = ResourceManager.FindString("STR_PM_EchoInfo-EchoDist_") + " " + (index + 1).ToString();
                string classDistValue = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, "PM_EchoSyncedInfo-EchoDist_" + index);
                string ampNameText = ResourceManager.FindString("STR_PM_EchoInfo-EchoAmpl_") + " " + (index + 1).ToString();
                string ampValue = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, "PM_EchoSyncedInfo-EchoAmpl_" + index);

                if (double.TryParse(Parameters["PM_EchoSyncedInfo-EchoAmpl_" + index].DisplayValue, out var strValue))
                {
                    if (strValue > 0)
                    {
                        var echeoNameText = ResourceManager.FindString("STR_EchoPeak") + " " + (index + 1).ToString();

                        // name of group, bold text
                        page.SetTextFont("Arial", 11, FontStyle.Bold);
                        // The bold peak title is drawn in a 5-high rectangle at x 40, followed by
                        // a fixed 20-point step before the three name/value rows.
                        Rect Rect = new Rect(40, currentOffset, 250, 5);
                        page.DrawRectangle(Rect);
                        page.DrawString(echeoNameText, Rect);
                        currentOffset += 20;
                        ReportDrawingHelper.SetFontRegular11(page);
                        ReportDrawingHelper.DrawNameValue(page, classNameText, className, ref currentOffset);
                        ReportDrawingHelper.DrawNameValue(page, classDistNameText, classDistValue, ref currentOffset);
                        ReportDrawingHelper.DrawNameValue(page, ampNameText, ampValue, ref currentOffset);

                        // we put echo peaks on this print page, so if it is out of scope than print next page
                        if (currentOffset > page.Height - (page.Tag == "title" ? 150 : 80))
                        {
                            page = AddNewPage(out currentOffset);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws one local row at the given offset without moving it; ProcessString adds the
        /// 20-point row height.
        /// </summary>
        private void DrawLocalParameter(string parameter, int currentOffset, ReportPage page)
        {
            // Removes the first six characters, the "LOCAL_" prefix, so "LOCAL_StartCode" looks up
            // "StartCode".
            GetLocalParameter(parameter.Remove(0, 6), out string nameStr, out string valueStr);

            ReportDrawingHelper.SetFontRegular11(page);
            page.SetTextColor(Colors.Black);
            ReportDrawingHelper.PutStandardText(page, new Rect(40, currentOffset, 250, 5), nameStr);
            ReportDrawingHelper.PutStandardText(page, new Rect(300, currentOffset, 250, 5), valueStr);
        }

        private void GetDistanceRange(out float minDist, out float maxDist)
        {
            // Defaults apply when the reference height has no converted value: from 0 up to 20 + 0
            // + 0.3 = 20.3.
            minDist = DefaultOffset;
            maxDist = DefaultReferenceHeight + DefaultOffset + AdditionalOffset;

            // Only the reference height is checked for null. The reference offset and bottom
            // offset are cast directly and must hold boxed floats.
            if (Parameters["PM_Tank-ReferenceHeight"].ValidatedDisplayValueConverted != null)
            {
                float value = (float)Parameters["PM_Tank-ReferenceHeight"].ValidatedDisplayValueConverted;
                float distRefHeight = float.IsNaN(value) ? DefaultReferenceHeight : value;

                value = (float)Parameters["PM_Tank-ReferenceOffset"].ValidatedDisplayValueConverted;
                float distRefOffset = float.IsNaN(value) ? DefaultOffset : value;

                value = (float)Parameters["PM_Tank-BottomOffset"].ValidatedDisplayValueConverted;
                float distBottomOffset = float.IsNaN(value) ? DefaultOffset : value;

                minDist = distRefOffset;
                // For example, reference height 10, reference offset 0.5 and bottom offset 1 give
                // a range from 0.5 up to 10 + 1 + 0.3 = 11.3.
                maxDist = (distRefHeight + distBottomOffset + AdditionalOffset);
            }
        }

        private string GetRangeValue(string parameterName)
        {
            // The parameter's own ConstantUnit and DeviceUnit are saved here and put back after
            // formatting, because the steps below overwrite them.
            string defaultConstantUnit = Parameters[parameterName].DeviceParameter.Unit.ConstantUnit;
            IParameter defaultDeviceUnit = Parameters[parameterName].DeviceParameter.Unit.DeviceUnit;

            // Assignments "0", "1" and "4" link the value to the local PV range unit pair. Every
            // other assignment starts with no units.
            if (Parameters["AoutCtrl-PVAssignment"].DisplayValue == "0" ||
                Parameters["AoutCtrl-PVAssignment"].DisplayValue == "1" ||
                Parameters["AoutCtrl-PVAssignment"].DisplayValue == "4")
            {
                Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = Parameters["DevicePvRangeUnit"].DeviceParameter;
                Parameters[parameterName].PresentationUnit = Parameters["PresentationPvRangeUnit"].DeviceParameter;
            }
            else
            {
                Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = null;
                Parameters[parameterName].PresentationUnit = null;
            }

            // Fills the linked unit pair from the length units for "0"/"1" or the volume units for
            // "4". "6" and "9" use the display's scaled or user unit. Any other value, "2" for
            // example, prints with the literal "UOM".
            switch (Parameters["AoutCtrl-PVAssignment"].DisplayValue)
            {
                case "0":
                case "1":
                    Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    break;
                case "4":
                    Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                    break;
                case "6":
                    {
                        Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                        Parameters[parameterName].PresentationUnit = null;
                    }

                    break;
                case "9":
                    {
                        Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                        Parameters[parameterName].PresentationUnit = null;
                    }

                    break;
                default:
                    Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "UOM";
                    Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "UOM";
                    break;
            }

            // The value is formatted while the temporary units are in effect.
            string valueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, parameterName);

            // ConstantUnit and DeviceUnit are put back to the saved values; PresentationUnit stays
            // as set above.
            Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = defaultConstantUnit;
            Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = defaultDeviceUnit;
            return valueStr;
        }

        private string GetAuxRangeValue(string parameterName)
        {
            // Same save, rewire, format and restore pattern as GetRangeValue, driven by
            // PM_MeasVars-POR_SourceDV.
            string defaultConstantUnit = Parameters[parameterName].DeviceParameter.Unit.ConstantUnit;
            IParameter defaultDeviceUnit = Parameters[parameterName].DeviceParameter.Unit.DeviceUnit;

            // Sources "0", "1", "2", "4" and "10" link the local aux unit pair. Others start with
            // no units before the switch below.
            if (Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue == "0" ||
                Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue == "1" ||
                Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue == "2" ||
                Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue == "4" ||
                Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue == "10")
            {
                Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = Parameters["DeviceAuxRangeUnit"].DeviceParameter;
                Parameters[parameterName].PresentationUnit = Parameters["PresentationAuxRangeUnit"].DeviceParameter;
            }
            else
            {
                Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = null;
                Parameters[parameterName].PresentationUnit = null;
            }

            // Length for "0"/"1", velocity for "2", mV for "3", volume for "4", display units for
            // "6"/"9", "%" for "7"/"8", temperature for "10", and no unit for "5"/"11"; any other
            // source prints "UOM".
            switch (Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue)
            {
                case "0":
                case "1":
                    Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    break;
                case "2":
                    Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
                    break;
                case "3":
                    Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                    break;
                case "4":
                    Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                    break;
                case "6":
                    {
                        Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                        Parameters[parameterName].PresentationUnit = null;
                    }

                    break;
                case "7":
                    Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "%";
                    break;
                case "8":
                    Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "%";
                    break;
                case "9":
                    {
                        Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                        Parameters[parameterName].PresentationUnit = null;
                    }

                    break;
                case "10":
                    Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
                    break;
                case "11":
                case "5":
                    {
                        Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                    }

                    break;
                default:
                    Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "UOM";
                    break;
            }

            // ConstantUnit and DeviceUnit are restored right after formatting.
            string valueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, parameterName);
            Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = defaultConstantUnit;
            Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = defaultDeviceUnit;
            return valueStr;
        }

        private void UpdateDielectricRange(out string value)
        {
            value = string.Empty;
            // Only an EnumeratedParameterViewModel is mapped; any other type leaves the value
            // empty.
            if (Parameters["PM_Tank-ProductDielecRange"] is EnumeratedParameterViewModel items)
            {
                switch (items.DisplayValue)
                {
                    case "0":
                        value = ResourceManager.FindString("STR_Default");
                        break;
                    case "1":
                        value = ResourceManager.FindString("Less_than_2_5");
                        break;
                    case "2":
                        value = ResourceManager.FindString("Between_2_5_and_4");
                        break;
                    case "3":
                        value = ResourceManager.FindString("Between_4_and_10");
                        break;
                    case "4":
                        value = ResourceManager.FindString("More_than_10");
                        break;
                    // Display values other than "0" to "4" leave the value empty.
                    default:
                        break;
                }
            }
        }

        private void DrawStrappingTable(ref ReportPage page, ref int currentOffset)
        {
            // A count that does not parse gives 0 rows. Names are 1-based, from StrapPointLevel1
            // up to the count.
            uint.TryParse(Parameters["PM_Volume-NofStrapPoints"].DisplayValueText, out var count);
            // Each row prints a level and a volume. The page check runs after each pair, so a pair
            // is never split by a page break.
            for (int i = 1; i <= count; i++)
            {
                string levelStr = ResourceManager.FindString("STR_PM_Volume-StrapPointLevel") + " " + i.ToString();
                string levelValueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, "PM_Volume-StrapPointLevel" + i.ToString());
                ReportDrawingHelper.DrawNameValue(page, levelStr, levelValueStr, ref currentOffset);

                string volumeStr = ResourceManager.FindString("STR_PM_Volume-StrapPointVolume") + " " + i.ToString();
                string volumeValueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, "PM_Volume-StrapPointVolume" + i.ToString());
                ReportDrawingHelper.DrawNameValue(page, volumeStr, volumeValueStr, ref currentOffset);

                if (currentOffset > page.Height - (page.Tag == "title" ? 150 : 80))
                {
                    page = AddNewPage(out currentOffset);
                }
            }
        }

        private void DrawScaledVarTable(ref ReportPage page, ref int currentOffset)
        {
            // before updating, the unit of ScaledTableVarValue needs to be stored (it is changed in updating by default settings),
            // it will be set back after reading/printing because is used in other pages to show valid unit
            string originalConstantUnit = Parameters["PM_ScaledVar-ScaledTableVarValue1"].DeviceParameter.Unit.ConstantUnit;
            // Both units are saved from entry 1 only; at the end they are written back to all 50
            // entries.
            IParameter defaultDeviceUnit = Parameters["PM_ScaledVar-ScaledTableVarValue1"].DeviceParameter.Unit.DeviceUnit;
            // Sets units on all 50 table entries according to PM_ScaledVar-InputVariable before
            // any value is formatted.
            UpdateUnitsForScaled();
            // A count that does not parse gives 0 rows; entries are 1-based and must exist up to
            // 50 for the restore loop.
            uint.TryParse(Parameters["PM_ScaledVar-NumberOfScaledValues"].DisplayValueText, out var count);
            for (int i = 1; i <= count; i++)
            {
                string valueStr = ResourceManager.FindString("STR_PM_ScaledVar-ScaledTableVarValue") + " " + i.ToString();
                string valueValueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, "PM_ScaledVar-ScaledTableVarValue" + i.ToString());
                ReportDrawingHelper.DrawNameValue(page, valueStr, valueValueStr, ref currentOffset);

                string scaledStr = ResourceManager.FindString("STR_PM_ScaledVar-ScaledTableScaledValue") + " " + i.ToString();
                string scaledValueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, "PM_ScaledVar-ScaledTableScaledValue" + i.ToString());
                ReportDrawingHelper.DrawNameValue(page, scaledStr, scaledValueStr, ref currentOffset);

                if (currentOffset > page.Height - (page.Tag == "title" ? 150 : 80))
                {
                    page = AddNewPage(out currentOffset);
                }
            }

            // Writes the entry-1 units saved above back to every one of the 50 entries, whether or
            // not they were printed.
            for (int i = 1; i <= 50; i++)
            {
                Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].DeviceParameter.Unit.ConstantUnit = originalConstantUnit;
                Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].DeviceParameter.Unit.DeviceUnit = defaultDeviceUnit;
            }
        }

        private void UpdateUnitsForScaled()
        {
            // The first switch links all 50 entries to the local scaled input unit pair for
            // sources "0", "1", "2", "4" and "10", and clears them for any other source.
            switch (Parameters["PM_ScaledVar-InputVariable"].DisplayValue)
            {
                case "0":
                case "1":
                case "2":
                case "4":
                case "10":
                    for (int i = 1; i <= 50; i++)
                    {
                        Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].DeviceParameter.Unit.ConstantUnit = string.Empty;
                        Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].DeviceParameter.Unit.DeviceUnit = Parameters["DeviceScaledInputUnit"].DeviceParameter;
                        Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].PresentationUnit = Parameters["PresentationScaledInputUnit"].DeviceParameter;
                    }

                    break;
                default:
                    for (int i = 1; i <= 50; i++)
                    {
                        Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].DeviceParameter.Unit.ConstantUnit = string.Empty;
                        Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].DeviceParameter.Unit.DeviceUnit = null;
                        Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].PresentationUnit = null;
                    }

                    break;
            }

            // The second switch fills the linked pair, or sets a constant or display unit on each
            // of the 50 entries. The source mapping matches GetAuxRangeValue, except that "6" has
            // no case here and falls to "UOM".
            switch (Parameters["PM_ScaledVar-InputVariable"].DisplayValue)
            {
                case "0":
                case "1":
                    Parameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    break;
                case "2":
                    Parameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
                    break;
                case "3":
                    for (int i = 1; i <= 50; i++)
                    {
                        Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                    }

                    break;
                case "4":
                    Parameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                    break;
                case "7":
                    for (int i = 1; i <= 50; i++)
                    {
                        Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].DeviceParameter.Unit.ConstantUnit = "%";
                    }

                    break;
                case "8":
                    for (int i = 1; i <= 50; i++)
                    {
                        Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].DeviceParameter.Unit.ConstantUnit = "%";
                    }

                    break;
                case "9":
                    {
                        for (int i = 1; i <= 50; i++)
                        {
                            Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                            Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].PresentationUnit = null;
                        }
                    }

                    break;
                case "10":
                    Parameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
                    break;
                case "11":
                case "5":
                    {
                        for (int i = 1; i <= 50; i++)
                        {
                            Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].DeviceParameter.Unit.ConstantUnit = string.Empty;
                        }
                    }

                    break;
                default:
                    for (int i = 1; i <= 50; i++)
                    {
                        Parameters["PM_ScaledVar-ScaledTableVarValue" + i.ToString()].DeviceParameter.Unit.ConstantUnit = "UOM";
                    }

                    break;
            }
        }

        private void UpdateEchoTracking()
        {
            // If the display value is not an unsigned number, the surface tracking value is left
            // as it was and the rest of this method does nothing.
            var parseAutoConfMeasFunc = uint.TryParse(Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue, out var autoConfKbBitFlag);
            if (parseAutoConfMeasFunc)
            {
                // Bit 0x08 set gives 0, and clear gives 1. The value is passed as an int here,
                // while the selections below are written as strings.
                Parameters["SurfaceEchoTrackingLocal"].DeviceParameter.Value.SetDeviceValue(((autoConfKbBitFlag & 0x00000008) == 0x00000008) ? 0 : 1);
            }

            // The remaining selections need both flag words to parse.
            if (parseAutoConfMeasFunc && int.TryParse(Parameters["PM_Echo-EchoConfig"].DisplayValue, out var echoConfigKbBitFlag))
            {
                // Double surface handling
                if ((autoConfKbBitFlag & 0x00000080) == 0x00000080)
                {
                    // With bit 0x80 set, the value is "0". Otherwise echo config bit 0x20 gives
                    // "2" when 0x10000 is also set, or "1" when it is not, and "3" without 0x20.
                    // For example, flags 0 with echo config 0x10020 give "2".
                    Parameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue("0");
                }
                else if ((echoConfigKbBitFlag & 0x00000020) == 0x00000020)
                {
                    // Automatic filling
                    Parameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(((echoConfigKbBitFlag & 0x00010000) == 0x00010000) ? "2" : "1");
                }
                else
                {
                    // Fixed SW distance
                    Parameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue("3");
                }

                // Double bounce handling
                if ((autoConfKbBitFlag & 0x00000100) == 0x00000100)
                {
                    Parameters["DoubleBounceHandlingLocal"].DeviceParameter.Value.SetDeviceValue("0");
                }
                else
                {
                    // Bit 0x100 set gives "0"; otherwise echo config bit 0x08 gives "1" when set
                    // and "2" when clear.
                    Parameters["DoubleBounceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(((echoConfigKbBitFlag & 0x00000008) == 0x00000008) ? "1" : "2");
                }

                // Overfill prevention
                if ((autoConfKbBitFlag & 0x00000040) == 0x00000040)
                {
                    Parameters["OverfillPreventionLocal"].DeviceParameter.Value.SetDeviceValue("0");
                }
                else
                {
                    // Bit 0x40 set gives "0"; otherwise echo config bit 0x800 gives "1" when set
                    // and "2" when clear.
                    Parameters["OverfillPreventionLocal"].DeviceParameter.Value.SetDeviceValue(((echoConfigKbBitFlag & 0x00000800) == 0x00000800) ? "1" : "2");
                }
            }
        }

        private void UpdateEmptyTankHandling()
        {
            var parseAutoConfMeasFunc = uint.TryParse(Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue, out var autoConfKbBitFlag);

            if (parseAutoConfMeasFunc)
            {
                // Bit 0x02 set gives 0, and clear gives 1. A value that does not parse leaves the
                // parameter unchanged.
                Parameters["EmptyTankHandlingLocal"].DeviceParameter.Value.SetDeviceValue(((autoConfKbBitFlag & 0x00000002) == 0x00000002) ? 0 : 1);
            }

            if (parseAutoConfMeasFunc && int.TryParse(Parameters["PM_Echo-EchoConfig"].DisplayValue, out var echoConfigKbBitFlag))
            {
                // Tank Bottom Projection

                if ((autoConfKbBitFlag & 0x00000200) == 0x00000200)
                {
                    // Bit 0x200 set gives "0"; otherwise echo config bit 0x20000 decides between
                    // "1" when set and "2" when clear.
                    Parameters["TankBottomProjectionLocal"].DeviceParameter.Value.SetDeviceValue("0");
                }
                else
                {
                    if ((echoConfigKbBitFlag & 0x00020000) == 0x00020000)
                    {
                        Parameters["TankBottomProjectionLocal"].DeviceParameter.Value.SetDeviceValue("1");
                    }
                    else
                    {
                        Parameters["TankBottomProjectionLocal"].DeviceParameter.Value.SetDeviceValue("2");
                    }
                }
            }
        }

        private void UpdateMeasRecoveryHandling()
        {
            var parseAutoConfMeasFunc = uint.TryParse(Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue, out var autoConfKbBitFlag);

            if (parseAutoConfMeasFunc)
            {
                // Bit 0x400 set gives 0, and clear gives 1. A non-numeric flag word leaves the
                // value unchanged.
                Parameters["MeasRecoveryHandlingLocal"].DeviceParameter.Value.SetDeviceValue(((autoConfKbBitFlag & 0x00000400) == 0x00000400) ? 0 : 1);
            }
        }

        private void GetUdaParameter(string parameterName, string sourceDv, bool isHighAlert, out string name, out string text)
        {
            // isHighAlert selects which local unit pair is linked and filled, so the high and low
            // limits keep separate units.
            string presentationVar = isHighAlert ? "PresentationHighAlertRangeUnit" : "PresentationLowAlertRangeUnit";
            string deviceVar = isHighAlert ? "DeviceHighAlertRangeUnit" : "DeviceLowAlertRangeUnit";
            // The saved units are restored after formatting, in the reverse order of saving.
            IParameter defaultDeviceUnit = Parameters[parameterName].DeviceParameter.Unit.DeviceUnit;
            string defaultConstantUnit = Parameters[parameterName].DeviceParameter.Unit.ConstantUnit;

            // Sources "0", "1", "2", "4" and "10" link the chosen alert unit pair; others start
            // with no units.
            switch (Parameters[sourceDv].DisplayValue)
            {
                case "0":
                case "1":
                case "2":
                case "4":
                case "10":
                    {
                        Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                        Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = Parameters[deviceVar].DeviceParameter;
                        Parameters[parameterName].PresentationUnit = Parameters[presentationVar].DeviceParameter;
                    }

                    break;
                default:
                    {
                        Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                        Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = null;
                        Parameters[parameterName].PresentationUnit = null;
                    }

                    break;
            }

            // Same source-to-unit mapping as GetAuxRangeValue, but written into the high or low
            // alert pair.
            switch (Parameters[sourceDv].DisplayValue)
            {
                case "0":
                case "1":
                    Parameters[presentationVar].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters[deviceVar].DeviceParameter.Value.SetDeviceValue(Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    break;
                case "2":
                    Parameters[presentationVar].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters[deviceVar].DeviceParameter.Value.SetDeviceValue(Parameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
                    break;
                case "3":
                    Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                    break;
                case "4":
                    Parameters[presentationVar].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters[deviceVar].DeviceParameter.Value.SetDeviceValue(Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                    break;
                case "6":
                    {
                        Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                        Parameters[parameterName].PresentationUnit = null;
                    }

                    break;
                case "7":
                    Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "%";
                    break;
                case "8":
                    Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "%";
                    break;
                case "9":
                    {
                        Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                        Parameters[parameterName].PresentationUnit = null;
                    }

                    break;
                case "10":
                    Parameters[presentationVar].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters[deviceVar].DeviceParameter.Value.SetDeviceValue(Parameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
                    break;
                case "11":
                case "5":
                    {
                        Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                    }

                    break;
                default:
                    Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "UOM";
                    break;
            }

            // The label is the localized parameter name; the value text is formatted while the
            // temporary units are in effect.
            name = ResourceManager.FindString(parameterName);
            text = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, parameterName);
            Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = defaultDeviceUnit;
            Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = defaultConstantUnit;
        }

        private void DrawAtp(ref ReportPage page, ref int currentOffset)
        {
            // A count that does not parse gives 0 rows.
            uint.TryParse(Parameters["PM_AmplThresh-ATP_Len"].DisplayValueText, out var count);
            // Points are 0-based here, from ATP_Dist_0 to ATP_Dist_(count-1), with 0-based labels,
            // unlike the 1-based strap and scaled tables. The page check runs after each
            // distance/amplitude pair.
            for (int i = 0; i < count; i++)
            {
                string distanceStr = ResourceManager.FindString("STR_PM_AmplThresh-ATP_Dist_") + " " + i.ToString();
                string distanceValueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, "PM_AmplThresh-ATP_Dist_" + i.ToString());
                ReportDrawingHelper.DrawNameValue(page, distanceStr, distanceValueStr, ref currentOffset);

                string amplitudeStr = ResourceManager.FindString("STR_PM_AmplThresh-ATP_Ampl_") + " " + i.ToString();
                string amplitudeValueStr = ParameterCacheHelper.GetParameterValueWithUnits(Parameters, "PM_AmplThresh-ATP_Ampl_" + i.ToString());
                ReportDrawingHelper.DrawNameValue(page, amplitudeStr, amplitudeValueStr, ref currentOffset);

                if (currentOffset > page.Height - (page.Tag == "title" ? 150 : 80))
                {
                    page = AddNewPage(out currentOffset);
                }
            }
        }
    }
}
