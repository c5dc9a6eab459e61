/*
 * Builds a multi-page configuration report for a HART level device from a line-based text
 * template, then saves the document and opens it. StartReport requests a refresh of the cached
 * parameters, and the refresh callback runs CreateConfigurationReport. That method loads the
 * template, derives local parameters from raw device bits and writes the title block. It then
 * passes each template line to ProcessString, which routes it to header, text, page-break,
 * echo-curve, tank, local-value or parameter drawers. Every drawer shares one page reference and
 * one vertical offset, passed by ref, and calls AddNewPage when content passes the bottom margin.
 * WPF charts are built and rendered to bitmaps through the application dispatcher. Several helpers
 * temporarily point a cached parameter at other unit parameters so its value is formatted with the
 * right unit, then restore its constant and device unit.
 */
namespace Solmera.Dalnoren.FENVANOR.Hart
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.Hart;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Chart.EchoCurve;
    using Solmera.Dalnoren.UI.Controls.Tank;
    using Solmera.Dalnoren.UI.Converters;
    using Solmera.Dalnoren.UI.Pages;
    using Solmera.Dalnoren.UI.Pages.Converters;
    using Solmera.Dalnoren.UI.Pages.ServiceTools;
    using Solmera.Dalnoren.Database.GARTAREX;

    /// <summary>
    /// Reuses the device-page base for its parameter cache and refresh cycle, and exposes progress,
    /// status flags, cancellation and start through IConfigurationReportCreator. The fields doc,
    /// fileName, timestamp, reportStructure and needCancelReport hold the state of one run and are
    /// overwritten by the next, so runs on one instance must not overlap.
    /// </summary>
    public class ConfigurationReportCreator : DevicePageBase, IConfigurationReportCreator
    {
        /// <summary>
        /// Offset on pages that do not contain title.
        /// </summary>
        private const int PageStartOffset = 90;

        /// <summary>
        /// Default echo curve values of tank reference height parameter.
        /// </summary>
        private const float DefaultReferenceHeight = 20f;


        /// <summary>
        /// Default echo curve values of reference offset and bottom offset.
        /// </summary>
        private const float DefaultOffset = 0f;

        /// <summary>
        /// Offset added to chart so the draw line would be visible.
        /// </summary>
        private const float AdditionalOffset = 0.3f;

        /// <summary>
        /// Key of the HART tag parameter, used by the tag branch of DrawParameterByName; AddNewPage
        /// and CreateConfigurationReport read the same key through their own literal.
        /// </summary>
        private const string TagParameterName = "CM_HART-Tag";

        /// <summary>
        /// Echo curve color.
        /// </summary>
        private readonly System.Windows.Media.Color xBlue = System.Windows.Media.Color.FromArgb(255, 0, 75, 142);
        /// <summary>
        /// Every device parameter keyed by name, captured once in the constructor. It supplies raw
        /// device values (bitfields, tag, software function bits) and decides whether a template
        /// identifier names a real device parameter, while this.Parameters holds the view models
        /// that give display values and units.
        /// </summary>
        private readonly Dictionary<string, IParameter> allParameters;
        /// <summary>
        /// Target path received by StartReport; SaveReport writes the document to it and then
        /// passes the same path to Process.Start.
        /// </summary>
        private string fileName;
        /// <summary>
        /// Document of the current run, created anew in CreateConfigurationReport. AddNewPage
        /// appends pages to it and prints its PageCount as the page number.
        /// </summary>
        private ReportDocument doc;
        /// <summary>
        /// Template lines in file order, as returned by LoadStructure; null makes the run fail
        /// before any page is made, and Count scales the Progress value.
        /// </summary>
        private List<string> reportStructure;
        /// <summary>
        /// Date and time formatted once per run so that every page header shows the same stamp,
        /// even when the report takes time to draw.
        /// </summary>
        private string timestamp;
        /// <summary>
        /// Set by CancelReport and cleared at the start of each run; the template loop tests it
        /// before each line and, once set, stops drawing and skips saving.
        /// </summary>
        private bool needCancelReport;

        /// <summary>
        /// Constructor of the instance.
        /// </summary>
        /// <param name="uipTools">Uip tools used in the framework.</param>
        /// <param name="parentPage">Parent page, which created the page.</param>
        public ConfigurationReportCreator(UipUiTools uipTools, IPage parentPage)
: base(uipTools, parentPage)
        {
            // Unit parameters are polled so the range, auxiliary-range, alert-limit and
            // scaled-table helpers can copy current length, volume, velocity and temperature units
            // into the Device*Unit and Presentation*Unit entries before formatting a value.
            this.Parameters.AddParameter("LengthUnit_m", ParameterHandling.Poll);
            this.Parameters.AddParameter("PresentationLengthUnit", ParameterHandling.Poll);
            this.Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.Poll);
            this.Parameters.AddParameter("PresentationVolumeUnit", ParameterHandling.Poll);
            this.Parameters.AddParameter("VelocityUnit_m/s", ParameterHandling.Poll);
            this.Parameters.AddParameter("PresentationVelocityUnit", ParameterHandling.Poll);
            this.Parameters.AddParameter("TemperatureUnit_C", ParameterHandling.Poll);
            this.Parameters.AddParameter("DevicePvRangeUnit", ParameterHandling.Poll);
            this.Parameters.AddParameter("PresentationPvRangeUnit", ParameterHandling.Poll);
            this.Parameters.AddParameter("DeviceAuxRangeUnit", ParameterHandling.Poll);
            this.Parameters.AddParameter("PresentationAuxRangeUnit", ParameterHandling.Poll);
            this.Parameters.AddParameter("PresentationTemperatureUnit", ParameterHandling.Poll);
            this.Parameters.AddParameter("DeviceHighAlertRangeUnit", ParameterHandling.Poll);
            this.Parameters.AddParameter("PresentationHighAlertRangeUnit", ParameterHandling.Poll);
            this.Parameters.AddParameter("DeviceLowAlertRangeUnit", ParameterHandling.Poll);
            this.Parameters.AddParameter("PresentationLowAlertRangeUnit", ParameterHandling.Poll);
            this.Parameters.AddParameter("DeviceScaledInputUnit", ParameterHandling.Poll);
            this.Parameters.AddParameter("PresentationScaledInputUnit", ParameterHandling.Poll);
            // Each device parameter is added as cached so later lookups by name return display
            // values without a device read. A template line whose condition names a parameter
            // missing from this cache is rejected by IsStringParsed.
            this.allParameters = this.UipTools.Device.GetAllParameters();
            foreach (var key in this.allParameters.Keys)
            {
                this.Parameters.AddParameter(this.allParameters[key], ParameterHandling.UpdatableCached);
            }

            // Both flags start true so a caller reading them before the first run sees success;
            // CreateConfigurationReport sets them true again at the start of every run.
            this.ExecutionOk = true;
            this.SaveReportOk = true;
        }

        public override string Name
        {
            get
            {
                return "pdf";
            }
        }

        /// <summary>
        /// Percentage shown to the caller. During the template loop it stays below 90 because each
        /// step is scaled by PageStartOffset, and it jumps to 100 only when the loop ends without
        /// cancellation.
        /// </summary>
        public int Progress { get; private set; }

        /// <summary>
        /// Turned false when the template cannot be loaded, the echo curve cannot be drawn, or
        /// saving and opening throw.
        /// </summary>
        public bool ExecutionOk { get; private set; }

        /// <summary>
        /// Turned false only by SaveReport, when saving or opening the file throws; a failed
        /// template load or echo curve leaves it true.
        /// </summary>
        public bool SaveReportOk { get; private set; }

        /// <summary>
        /// Only raises a flag; the template line being drawn still finishes, and the loop stops at
        /// the next line. A cancelled run returns true and writes no file.
        /// </summary>
        public void CancelReport()
        {
            this.needCancelReport = true;
        }

        /// <summary>
        /// Starts report generation process.
        /// </summary>
        /// <param name="reportFileName">Filename where the report will be written.</param>
        public void StartReport(string reportFileName)
        {
            // The callback passed here is where the whole report is built, so it runs only after
            // the base page has refreshed the cached parameter values.
            this.RefreshValues(this.RefreshValuesCallback);
            this.fileName = reportFileName;
        }

        /// <summary>
        /// Method for values refreshing.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // CreateConfigurationReport returns false for a missing template, an echo-curve
            // drawing failure or a save failure; a cancelled run returns true, so it leaves
            // ExecutionOk untouched.
            if (!this.CreateConfigurationReport())
            {
                this.ExecutionOk = false;
            }
        }

        /// <summary>
        /// Picks the template source: a copy in the device folder when one exists and access
        /// allows, otherwise the embedded resource. The resource helper gets the folder path only
        /// in the OK case and null in the fallback cases. A null result makes
        /// CreateConfigurationReport fail.
        /// </summary>
        private List<string> LoadStructure(string reportTemplateFileName, string reportResourcePath)
        {
            var folderPath = this.UipTools.FileAccess.DeviceFolderPath;
            var path = System.IO.Path.Combine(folderPath, reportTemplateFileName);
            // When the template file is absent, the access check targets its directory instead,
            // and the flag passed with it is true exactly in that case.
            var filePath = File.Exists(path) ? path : System.IO.Path.GetDirectoryName(path);
            var isFilePath = !File.Exists(path);

            switch (this.UipTools.FileAccess.CheckPathForAccessByACL(filePath, isFilePath))
            {
                case FileCheckState.OK:
                    // With access granted, an existing file is read directly; otherwise the
                    // embedded resource is read and the device-folder path is passed along with
                    // it.
                    return File.Exists(path) ? ReportSerializationHelper.GetConfigTemplateFromFile(path)
                                             : ReportSerializationHelper.GetConfigTemplateFromRes(reportResourcePath, path);

                case FileCheckState.NotExist:
                    // Existence is tested again because the check state alone does not say whether
                    // the file is there; an existing file is still preferred over the resource.
                    if (File.Exists(path))
                    {
                        return ReportSerializationHelper.GetConfigTemplateFromFile(path);
                    }
                    // Falls back to the embedded template with no target path and logs a warning,
                    // so the report is still produced.
                    Logger.Trace(TraceLevel.Warning, "Access denied to create report template file '{0}'. Trying to use default template.", path);
                    return ReportSerializationHelper.GetConfigTemplateFromRes(reportResourcePath, null);

                case FileCheckState.AccessDenied:
                // AccessDenied and any unlisted check state take the same fallback: embedded
                // template, null target path, warning logged.
                default:
                    Logger.Trace(TraceLevel.Warning, "Access denied to report template file '{0}'. Trying to use default template.", path);
                    return ReportSerializationHelper.GetConfigTemplateFromRes(reportResourcePath, null);
            }
        }

        /// <summary>
        /// Draws one bitfield row, with its label at x 40 and value at x 300 on the given y, and
        /// returns the row height that the caller adds to its offset. An empty bit name shows the
        /// whole parameter value. Two named bits use BitfieldValueHelper, HLA_Support gets a fixed
        /// label, and any other bit shows Yes or No for its mask.
        /// </summary>
        private int DrawBitfieldParameter(IParameter parameter, string bitName, int yCoordinate, ReportPage page)
        {
            // Default row height in points. Only the HLA_Support branch and the generic bit branch
            // replace it, with the height that PutTextWithWrapping reports for a wrapped label.
            var size = 20;

            page.SetTextAlignment(TextAlignment.Left);
            // An empty bit name means the template line named the parameter with no ":bit" suffix,
            // so one row with the localized parameter name and its display value is drawn.
            if (bitName == string.Empty)
            {
                var name = ResourceManager.FindString(parameter.Info.Name);
                ReportDrawingHelper.PutStandardText(page, new Rect(40, yCoordinate, 250, 5), name);
                var value = this.Parameters[parameter.Info.Name].DisplayValue;
                ReportDrawingHelper.PutStandardText(page, new Rect(300, yCoordinate, 250, 5), value);
            }
            else if (bitName == "UsedBottomEchoVisibleWhenTankIsEmpty" || bitName == "UsedTrackFirstEcho")
            {
                string name;
                string value;
                // BitfieldValueHelper produces both texts for these two bits; the label may wrap
                // within a 25-point box, but the returned height stays 20.
                BitfieldValueHelper.Parse(parameter, bitName, parameter.Info.Name, out name, out value);
                ReportDrawingHelper.PutTextWithWrapping(page, new Rect(40, yCoordinate, 250, 25), name, size);
                ReportDrawingHelper.PutStandardText(page, new Rect(300, yCoordinate, 250, 5), value);
            }
            else if (bitName == "HLA_Support")
            {
                string name = ResourceManager.FindString("STR_SmartProofTest");
                page.SetTextAlignment(TextAlignment.Left);
                ReportDrawingHelper.SetFontRegular11(page);
                page.SetTextColor(Colors.Black);
                // The wrapped label height becomes the row height, so a label spanning two lines
                // pushes the next row further down the page.
                size = (int)ReportDrawingHelper.PutTextWithWrapping(page, new Rect(40, yCoordinate, 250, 25), name, size);

                // The view model exposes the bit items with their masks; the cast assumes a uint
                // item validation and throws InvalidCastException for any other validation type.
                var vm = new BitfieldParameterViewModel(parameter);
                foreach (var item in ((ValueWithItemsParameterValidation<uint>)vm.ValidationInfo).Items)
                {
                    if (bitName == item.Name)
                    {
                        // Unparsable device values leave value at 0, so every mask reads No. Each
                        // bit of the mask must be set: with value 5 and mask 4 the row shows Yes,
                        // and with mask 6 it shows No, because 5 & 6 is 4.
                        uint.TryParse(parameter.Value.DeviceValue.ToString(), out uint value);
                        string valueToDisplay = ((uint)(value & item.Value) == item.Value)
                            ? ResourceManager.FindString("STR_Yes") : ResourceManager.FindString("STR_No");
                        ReportDrawingHelper.PutStandardText(page, new Rect(300, yCoordinate, 250, 5), valueToDisplay);
                        // Stops at the first item whose name matches. If no item matches, no value
                        // text is drawn, but the row height is still returned and consumed.
                        break;
                    }
                }
            }
            else
            {
                var name = ResourceManager.FindString(bitName);
                // This one bit of the display-items parameter gets a different localized label;
                // every other bit uses its own name as the resource key.
                if (bitName == "UserDefined" && parameter.Info.Name == "CM_Display-LCDDisplayItems")
                {
                    name = ResourceManager.FindString("STR_UserDefinedVariable");
                }

                size = (int)ReportDrawingHelper.PutTextWithWrapping(page, new Rect(40, yCoordinate, 250, 25), name, size);

                var vm = new BitfieldParameterViewModel(parameter);
                foreach (var item in ((ValueWithItemsParameterValidation<uint>)vm.ValidationInfo).Items)
                {
                    if (bitName == item.Name)
                    {
                        uint.TryParse(parameter.Value.DeviceValue.ToString(), out uint value);
                        // Same rule as above: all bits of the item mask must be set in the parsed
                        // device value for Yes, and a failed parse yields No.
                        string valueToDisplay = (((uint)value & item.Value) == item.Value)
                            ? ResourceManager.FindString("STR_Yes")
                            : ResourceManager.FindString("STR_No");
                        ReportDrawingHelper.PutStandardText(page, new Rect(300, yCoordinate, 250, 5), valueToDisplay);
                        break;
                    }
                }
            }

            return size;
        }

        /// <summary>
        /// Draws the name/value row for one non-bitfield parameter. Names that need special
        /// formatting, unit handling, gating or a following table get their own branch, and every
        /// other name takes the generic branch at the end. DrawNameValue advances currentOffset by
        /// ref, and page is by ref because the table branches may start a new page.
        /// </summary>
        private void DrawParameterByName(string parameterName, ref int currentOffset, ref ReportPage page, uint softwareOptions, uint pvOptions)
        {
            string text;
            if (parameterName == "AoutCtrl-UpperRangeValue" || parameterName == "AoutCtrl-LowerRangeValue")
            {
                var name = ResourceManager.FindString(parameterName);
                // Range values take their unit from the primary-variable assignment, which
                // GetRangeValue applies temporarily before formatting.
                text = this.GetRangeValue(parameterName);
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else if (parameterName == "PM_MeasVars-POR_ValueAt_0_percent" || parameterName == "PM_MeasVars-POR_ValueAt_100_percent")
            {
                var name = ResourceManager.FindString(parameterName);
                // Values at 0 and 100 percent take their unit from the source device variable
                // chosen in POR_SourceDV; see GetAuxRangeValue.
                text = this.GetAuxRangeValue(parameterName);
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else if (parameterName == "DeviceInfo-ApplSWVerNum")
            {
                var name = ResourceManager.FindString("STR_SoftwareRevision");
                var converter = new GswRevisionConverter();
                // Shown under the software-revision label rather than the parameter's own name,
                // with the display value reformatted by GswRevisionConverter.
                text = (string)converter.Convert(this.Parameters[parameterName].DisplayValue, null, null, null);
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else if (parameterName == "CM_HART-HartVersion")
            { 
                var name = ResourceManager.FindString(parameterName);
                text = "HART " + this.Parameters[parameterName].DisplayValue;
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else if (parameterName == "AoutCtrl-AlarmCurrentConfig")
            {
                var name = ResourceManager.FindString(parameterName);
                // The label combines the alarm configuration with the high and low alarm currents,
                // so all three cached values take part.
                text = AlarmSaturationDataHandler.GetAlarmModeItemLabel(this.Parameters["AoutCtrl-AlarmCurrentConfig"], this.Parameters["AoutInfo-HighAlarmCurrent"], this.Parameters["AoutInfo-LowAlarmCurrent"]);
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else if (parameterName == "PM_Tank-ProductDielecRange")
            {
                var name = ResourceManager.FindString(parameterName);
                this.UpdateDielectricRange(out text);
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else if (parameterName == "OperationalMode" || parameterName == "SafetyMode" || parameterName == "PM_SystemInfo-SISModeCounter" || parameterName == "CM_HostData-Scratch_0")
            {
                // These four rows appear only when bit 0x40 of softwareOptions is set;
                // CreateConfigurationReport passes the DeviceInfo-SwFuncActive value here.
                // Otherwise nothing is drawn and the offset does not change.
                bool isSISDevice = (softwareOptions & 0x40) == 0x40;
                if (isSISDevice)
                {
                    var name = ResourceManager.FindString(parameterName);
                    text = this.Parameters[parameterName].DisplayValueText;
                    ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
                }
            }
            else if (parameterName == "PM_Volume-NofStrapPoints")
            {
                var name = ResourceManager.FindString(parameterName);
                text = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, parameterName);
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
                // The count row is followed straight away by one level row and one volume row per
                // strap point.
                this.DrawStrappingTable(ref page, ref currentOffset);
            }
            else if (parameterName == "PM_ScaledVar-NumberOfScaledValues")
            {
                var name = ResourceManager.FindString(parameterName);
                text = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, parameterName);
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
                // The count row is followed by the scaled table, whose input-value units are set
                // from the selected input variable.
                this.DrawScaledVarTable(ref page, ref currentOffset);
            }
            else if (parameterName == "PM_MeasVars-UDA_High_Limit" || parameterName == "PM_MeasVars-UDA_High_Deadband")
            {
                string name;
                // High limit and deadband are formatted with the unit of the high alert's source
                // device variable; the low pair below uses the low source and low unit parameters.
                this.GetUdaParameter(parameterName, "PM_MeasVars-UDA_High_SourceDV", true, out name, out text);
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else if (parameterName == "PM_MeasVars-UDA_Low_Limit" || parameterName == "PM_MeasVars-UDA_Low_Deadband")
            {
                string name;
                this.GetUdaParameter(parameterName, "PM_MeasVars-UDA_Low_SourceDV", false, out name, out text);
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else if (parameterName == "PM_AmplThresh-ATP_Len")
            {
                var name = ResourceManager.FindString(parameterName);
                text = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, parameterName);
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
                // The length row is followed by one distance row and one amplitude row per
                // threshold point.
                this.DrawAtp(ref page, ref currentOffset);
            }
            else if (parameterName == "CM_HART-Date")
            {
                var name = ResourceManager.FindString(parameterName);
                // DateTime.Parse reads the display text with the current culture and throws on
                // text it cannot parse; only the date part is printed.
                text = DateTime.Parse(this.Parameters[parameterName].DisplayValue).ToShortDateString();
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else if (parameterName == TagParameterName)
            {
                var name = ResourceManager.FindString(parameterName);
                // An empty tag is shown as the localized "none" text instead of a blank value.
                text = this.Parameters[parameterName].DisplayValueText == string.Empty
                    ? ResourceManager.FindString("STR_none") : this.Parameters[parameterName].DisplayValueText;
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else if (parameterName == "CM_LogArea1-McuA_LoopVoltage")
            {
                var name = ResourceManager.FindString("STR_LoopVoltage");
                text = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, parameterName);
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else if (parameterName == "PM_SystemInfo-OperationTime" || parameterName == "PM_LevelMeasInfo-TimeSinceLastSigQReset")
            {
                // Hardcoded dividing by 5 because normal units for time are not given
                var name = ResourceManager.FindString(parameterName);
                if (uint.TryParse(this.Parameters[parameterName].DisplayValue, out uint value))
                {
                    // Integer division truncates toward whole hours. For example, a raw value of
                    // 36000 becomes 36000 / 5 = 7200, then / 60 = 120, then / 60 = 2 hours.
                    text = (value / 5 / 60 / 60).ToString();
                }
                else
                {
                    text = this.Parameters[parameterName].DisplayValue;
                }

                // The hours suffix is appended in both cases, including when the raw display text
                // could not be parsed as a number.
                ReportDrawingHelper.DrawNameValue(page, name, text + " " + ResourceManager.FindString("STR_Hours"), ref currentOffset);
            }
            else if (parameterName == "PM_Tank-TankBottomShape" && this.Parameters["PM_Tank-TankShape"].DisplayValue == "0")
            {
                var name = ResourceManager.FindString(parameterName);
                text = ResourceManager.FindString(TankBottomShapeHelper.FindTankBottomShape(this.Parameters["PM_Tank-TankShape"].DisplayValue, this.Parameters["PM_Tank-TankBottomShape"].DisplayValue))
                           + " " + this.Parameters["PM_Tank-TankBottomShape"].DisplayUnit;
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else if (parameterName == "PM_Tank-TankBottomShape" && this.Parameters["PM_Tank-TankShape"].DisplayValue == "3")
            {
                var name = ResourceManager.FindString(parameterName);
                text = ResourceManager.FindString(TankBottomShapeHelper.FindTankBottomShape(this.Parameters["PM_Tank-TankShape"].DisplayValue, this.Parameters["PM_Tank-TankBottomShape"].DisplayValue))
                    + " " + this.Parameters["PM_Tank-TankBottomShape"].DisplayUnit;
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else if (parameterName == "CM_MeasCtrl-PowerSupMode")
            { 
                var name = ResourceManager.FindString(parameterName);
                IParameterViewModel powerSupplyParameter = this.Parameters[parameterName];
                // A row is drawn only when an item of value 0 or 1 matches the device value. Any
                // other value draws nothing, and the unboxing cast throws if DeviceValue is not a
                // boxed uint.
                if (powerSupplyParameter.ValidationInfo is ValueWithItemsParameterValidation<uint> validationInfo)
                {
                    foreach (var item in validationInfo.Items)
                    {
                        if (item is LocalizedEnumeratedParameterEntry locItem)
                        {
                            if (locItem.Value == 0 && (uint)powerSupplyParameter.DeviceValue == 0)
                            {
                                ReportDrawingHelper.DrawNameValue(page, name, ResourceManager.FindString("STR_Disabled"), ref currentOffset);
                            }
                            else if (locItem.Value == 1 && (uint)powerSupplyParameter.DeviceValue == 1)
                            {
                                ReportDrawingHelper.DrawNameValue(page, name, ResourceManager.FindString("STR_Enabled"), ref currentOffset);
                            }
                        }
                    }
                }
            }
            else if (parameterName == "DeviceInfo-ConfigCRC")
            {
                // A failed parse leaves 0, printed as "0x0". A display value of 255 prints as
                // "0xFF", in hex with no leading zeros.
                uint.TryParse(this.Parameters[parameterName].DisplayValue, out uint value);
                var name = ResourceManager.FindString(parameterName) + " (hex)";
                text = string.Format("0x{0:X}", value);
                ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
            }
            else
            {
                var name = ResourceManager.FindString(parameterName);
                // Float parameters get their unit only when the display text parses as a number;
                // non-numeric text is printed as is, without a unit. Every other parameter type is
                // formatted with its unit.
                if (this.Parameters[parameterName].DeviceParameter.Info.ParameterType == ParameterType.Float)
                {
                    if (double.TryParse(this.Parameters[parameterName].DisplayValue, out double number))
                    {
                        text = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, parameterName);
                    }
                    else
                    {
                        text = this.Parameters[parameterName].DisplayValue;
                    }

                    ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
                }
                else
                {
                    text = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, parameterName);
                    ReportDrawingHelper.DrawNameValue(page, name, text, ref currentOffset);
                }
            }
        }

        /// <summary>
        /// Builds a 700 by 500 chart with a transmitter picture and a level value cloud. It creates
        /// WPF controls, so it has to run on the dispatcher thread, which is where DrawEchoCurve
        /// calls it.
        /// </summary>
        private EchoCurveChart CreateEchoCurveChart(EchoCurveDescription data, DeviceControlSealType sealType, DeviceControlAntennaType antennaType)
        {
            return new EchoCurveChart
            {
                Width = 700,
                Height = 500,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                TransmitterPictureOffset = new Vector(-20, -40),
                AxesMargin = new Thickness(120, 80, 150, 30),
                Data = data,
                LevelControl = this.CreateLevelCloud(),
                TransmitterPicture = new DeviceControl()
                {
                    Width = 40,
                    Height = 40,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    TransmitterHeadType = DeviceControlTransmitterHeadType.Report,
                    SealType = sealType,
                    AntennaType = antennaType,
                },
            };
        }

        /// <summary>
        /// Derives the local, non-device parameters that template rows show (operational and safety
        /// mode, echo tracking, empty-tank and recovery handling) from raw bitfields. It runs once
        /// per report, before the first page is drawn.
        /// </summary>
        private void UpdateLocalParameters()
        {
            this.UpdateOperationalMode();
            this.UpdateEchoTracking();
            this.UpdateEmptyTankHandling();
            this.UpdateMeasRecoveryHandling();
        }

        /// <summary>
        /// Appends a page and draws its header (tag, model text, report title, run timestamp,
        /// separator line) and its footer page number. On a title page it also adds the generator
        /// version and an image. Every new page in this class is created here, and it sets the
        /// offset to PageStartOffset for the caller.
        /// </summary>
        private ReportPage AddNewPage(out int currentOffset)
        {
            var page = this.doc.AddPage();

            this.allParameters.TryGetValue("CM_HART-Tag", out IParameter tagParameter);
            // Uses the raw device value of the tag; a missing parameter or empty value shows the
            // localized "none".
            string tagValue = string.IsNullOrEmpty(tagParameter?.Value.DeviceValue?.ToString())
                ? ResourceManager.FindString("STR_none") : tagParameter.Value.DeviceValue.ToString();
            string nameValue = "Pelvato 3408";
            string configurationReportValue = ResourceManager.FindString("STR_ConfigurationReport");

            var rectangle = new Rect(40, 20, 100, 20);
            page.DrawRectangle(rectangle);
            page.DrawString(tagValue, rectangle);

            rectangle = new Rect(40, 35, 100, 20);
            page.DrawRectangle(rectangle);
            // The tag above is drawn with whatever font the page already has; the 9-point font set
            // here applies from the model text on.
            page.SetTextFont("Arial", 9, System.Drawing.FontStyle.Regular);
            page.DrawString(nameValue, rectangle);

            // Anchored 245 points from the right edge and right-aligned, so the title ends 45
            // points from the edge, the same as the separator line.
            rectangle = new Rect(page.Width - 245, 20, 200, 20);
            page.DrawRectangle(rectangle);
            page.SetTextAlignment(TextAlignment.Right);
            page.SetTextFont("Arial", 11, System.Drawing.FontStyle.Bold);
            page.DrawString(configurationReportValue, rectangle);

            rectangle = new Rect(page.Width - 145, 35, 100, 20);
            page.DrawRectangle(rectangle);
            page.SetTextFont("Arial", 9, System.Drawing.FontStyle.Regular);
            page.DrawString(this.timestamp, rectangle);

            page.DrawLine(new Point(40, 54), new Point(page.Width - 45, 54));

            // page.Tag is set by the document, not here. The same "title" test chooses the bottom
            // margin everywhere in this class: 150 points on a title page, 80 otherwise.
            if ((string)page.Tag == "title")
            {
                // Version formatted with three fields (major.minor.build) from the executing
                // assembly.
                var assemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
                string uipVersionString = ResourceManager.FindString("STR_GeneratedByRRM") + " " + assemblyVersion;

                rectangle = new Rect(40, page.Height - 42, 300, 20);
                page.DrawRectangle(rectangle);
                page.SetTextAlignment(TextAlignment.Left);
                page.DrawString(uipVersionString, rectangle);

                string pathStr = "pack://application:,,,/Solmera.Dalnoren.UI;component/Resources/Images/Velledex_Logo.png";
                var bitmap = new BitmapImage(new Uri(pathStr));
                // Image pixels at 96 dpi are converted to 72-point units and then shrunk by 2.2.
                // For example, 440 pixels wide becomes 440 * 72 / 96 = 330, then 330 / 2.2 = 150
                // points.
                page.DrawImage(bitmap, new Rect(page.Width - 145, page.Height - 122, bitmap.Width * 72 / 96 / 2.2, bitmap.Height * 72 / 96 / 2.2));
            }

            rectangle = new Rect(page.Width - 145, page.Height - 42, 100, 20);
            page.DrawRectangle(rectangle);
            page.SetTextAlignment(TextAlignment.Right);
            ReportDrawingHelper.SetFontRegular11(page);
            // PageCount already includes the page just added, so the first page prints 1.
            page.DrawString(this.doc.PageCount.ToString(), rectangle);

            currentOffset = PageStartOffset;

            return page;
        }

        /// <summary>
        /// Value cloud shown on the echo curve. It shows EchoCurveLevel and EchoCurveLevelPercent,
        /// which DrawEchoCurve writes just before building the chart.
        /// </summary>
        private CloudParameter CreateLevelCloud()
        {
            return new CloudParameter
            {
                FontSizeValue = 16,
                Status = ParameterStatusState.Ok,
                Label = ResourceManager.FindString("STR_Level"),
                Value = this.Parameters["EchoCurveLevel"],
                SecondaryValue = this.Parameters["EchoCurveLevelPercent"],
            };
        }

        private void SetTankDimensions(TankControl tankControl)
        {
            tankControl.TankReferenceHeight = Convert.ToDouble(this.Parameters["PM_Tank-ReferenceHeight"].ValidatedDisplayValueConverted);
            tankControl.TankHeight = Convert.ToDouble(this.Parameters["PM_Tank-TankShapeHeight"].ValidatedDisplayValueConverted);
            tankControl.TankWidth = Convert.ToDouble(this.Parameters["PM_Tank-TankShapeWidth"].ValidatedDisplayValueConverted);
            tankControl.TankBottomOffset = Convert.ToDouble(this.Parameters["PM_Tank-BottomOffset"].ValidatedDisplayValueConverted);
            tankControl.TankTopHeight = Convert.ToDouble(this.Parameters["PM_Tank-TopShapeHeight"].ValidatedDisplayValueConverted);
            tankControl.TankBottomHeight = Convert.ToDouble(this.Parameters["PM_Tank-BottomShapeHeight"].ValidatedDisplayValueConverted);
            tankControl.TankEndWidth = Convert.ToDouble(this.Parameters["PM_Tank-EndShapeLength"].ValidatedDisplayValueConverted);
            // Range ends come from the level or ullage parameters, depending on whether the
            // primary variable is distance; see GetRange0 and GetRange100.
            tankControl.Range0 = this.GetRange0();
            tankControl.Range100 = this.GetRange100();
        }

         /// <summary>
          /// Saves report and opens saved report as default pdf viewer.
          /// </summary>
          /// <returns>True if saving and opening file is processed successfully, otherwise false is returned.</returns>
        private bool SaveReport()
        {
            // Any exception from saving, waiting or opening is logged and turns both status flags
            // false.
            try
            {
                this.doc.Save(this.fileName);
                // Blocks the report thread for two seconds between writing the file and handing
                // its path to Process.Start.
                Thread.Sleep(2000);
                System.Diagnostics.Process.Start(this.fileName);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Trace(ex, "Error while saving report file.");
                this.ExecutionOk = false;
                this.SaveReportOk = false;
                return false;
            }
        }

        /// <summary>
        /// Handles one template line, chosen by its prefix, and returns whether the caller should
        /// run its overflow check and count the line for progress. It returns false for comments,
        /// unrecognized or failed-condition lines, and a page break that created a page. It throws
        /// ReportDrawingException when the echo curve cannot be drawn.
        /// </summary>
        private bool ProcessString(string str, ref ReportPage page, ref int currentOffset, uint softwareOptions, uint pvOptions)
        {
            string formattedString;
            // Space left above the bottom margin, used as the height of text boxes and clamped to
            // at least 5. For example, with a page height of 842 and offset 700, a normal page
            // leaves 842 - 80 - 700 = 62, and a title page leaves -8, which becomes 5.
            double tmpPageHeight = page.Height - ((string)page.Tag == "title" ? 150 : 80) - currentOffset;

            if (str.StartsWith(";"))
            {
                // comment
                return false;
            }
            else if (str.StartsWith("HEADER1_"))
            {
                string label;
                string parameterName;
                string bitName;

                // Headers may carry a condition like parameter lines do. The label passed to
                // DrawHeader is the first '|' part, prefix included, and a failed condition draws
                // nothing but still returns true.
                if (this.IsStringParsed(str, out label, out parameterName, out bitName))
                {
                    page.SetTextFont("Arial", 16, System.Drawing.FontStyle.Bold);
                    page.SetTextColor(this.xBlue);
                    currentOffset += ReportDrawingHelper.DrawHeader(page, label, new Rect(40, currentOffset, page.Width - 80, tmpPageHeight < 5 ? 5 : tmpPageHeight));
                }
            }
            else if (str.StartsWith("HEADER2_"))
            {
                string label;
                string parameterName;
                string bitName;

                if (this.IsStringParsed(str, out label, out parameterName, out bitName))
                {
                    page.SetTextFont("Arial", 13, System.Drawing.FontStyle.Bold);
                    page.SetTextColor(this.xBlue);
                    currentOffset += ReportDrawingHelper.DrawHeader(page, label, new Rect(40, currentOffset, page.Width - 80, tmpPageHeight < 5 ? 5 : tmpPageHeight));
                }
            }
            else if (str.StartsWith("HEADER3_"))
            {
                string label;
                string parameterName;
                string bitName;

                if (this.IsStringParsed(str, out label, out parameterName, out bitName))
                {
                    page.SetTextFont("Arial", 11, System.Drawing.FontStyle.Bold);
                    page.SetTextColor(Colors.Gray);
                    currentOffset += ReportDrawingHelper.DrawHeader(page, label, new Rect(40, currentOffset, page.Width - 80, tmpPageHeight < 5 ? 5 : tmpPageHeight));
                }
            }
            else if (str.StartsWith("TEXT_"))
            {
                // Strips the five-character prefix. A bare "TEXT_" line leaves empty text and a
                // 10-point-wide box, so its height depends only on what PutLocalizedText returns
                // for empty text.
                formattedString = str.Remove(0, 5);
                ReportDrawingHelper.SetFontRegular11(page);
                currentOffset += ReportDrawingHelper.PutLocalizedText(page, formattedString, new Rect(40, currentOffset, str.Equals("TEXT_") ? 10 : page.Width - 80, tmpPageHeight < 5 ? 5 : tmpPageHeight));
            }
            else if (str.StartsWith("TEXTBOLD_"))
            {
                string label;
                string parameterName;
                string bitName;

                if (this.IsStringParsed(str, out label, out parameterName, out bitName))
                {
                    // Strips the nine-character prefix from the label, meaning the first '|' part,
                    // so a bold line can carry a condition like the headers.
                    formattedString = label.Remove(0, 9);
                    page.SetTextFont("Arial", 11, System.Drawing.FontStyle.Bold);
                    currentOffset += ReportDrawingHelper.PutLocalizedText(page, formattedString, new Rect(40, currentOffset, page.Width - 80, tmpPageHeight < 5 ? 5 : tmpPageHeight));
                }
            }
            else if (str.StartsWith("PAGEBREAK_"))
            {
                // A page break on a page with nothing drawn yet is ignored, which avoids empty
                // pages. Returning false after a break skips the overflow test, which would
                // otherwise look at the fresh page.
                if (currentOffset != PageStartOffset)
                {
                    page = this.AddNewPage(out currentOffset);
                    return false;
                }
            }
            else if (str.StartsWith("CTL_ECHO"))
            {
                // A failed echo curve aborts the whole report, because CreateConfigurationReport
                // turns this exception into a false result.
                if (!this.DrawEchoCurve(ref page, ref currentOffset))
                {
                    throw new ReportDrawingException();
                }
            }
            else if (str.StartsWith("CTL_TANK_OVERVIEW"))
            {
                this.DrawTank(TankViewPresetsType.OverView, ref page, ref currentOffset);
            }
            else if (str.StartsWith("CTL_TANK_GEOMETRY"))
            {
                this.DrawTank(TankViewPresetsType.EditView, ref page, ref currentOffset);
            }
            else if (str.StartsWith("LOCAL_"))
            {
                // Two fixed names draw multi-row tables. Any other LOCAL_ line becomes a single
                // 20-point row through GetLocalParameter, with the six-character prefix stripped
                // by DrawLocalParameter.
                if (str == "LOCAL_SuppressedEchoes")
                {
                    this.DrawSuppressedEchoes(ref page, ref currentOffset);
                }
                else if (str == "LOCAL_EchoPeaks")
                {
                    this.DrawEchoPeaks(ref page, ref currentOffset);
                }
                else
                {
                    string label;
                    string parameterName;
                    string bitName;

                    if (this.IsStringParsed(str, out label, out parameterName, out bitName))
                    {
                        this.DrawLocalParameter(label, currentOffset, page);
                        currentOffset += 20;
                    }
                }
            }
            else
            {
                // Everything else is treated as a parameter identifier. A line whose condition
                // fails, or that has two or three '|' parts, is skipped without advancing
                // progress.
                if (!this.DrawIniFileIdentifier(str, ref page, softwareOptions, ref currentOffset, pvOptions))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Value at the lower range value, read from the ullage parameter when the primary variable
        /// is distance and from the level parameter otherwise. It returns 0 when the display value
        /// is null or the converted value is not a float.
        /// </summary>
        private double GetRange0()
        {
            double result = 0;
            var parameter = this.Parameters["PM_RangeInfo-LevelAtLRV"];
            if (this.IsPvDistance())
            {
                parameter = this.Parameters["PM_RangeInfo-UllageAtLRV"];
            }

            if (parameter.DisplayValue != null)
            {
                if (parameter.ValidatedDisplayValueConverted is float convResult)
                {
                    result = convResult;
                }
            }

            return result;
        }

        /// <summary>
        /// Same selection as GetRange0, at the upper range value: ullage when the primary variable
        /// is distance, level otherwise, and 0 when no float is available.
        /// </summary>
        private double GetRange100()
        {
            double result = 0;
            var parameter = this.Parameters["PM_RangeInfo-LevelAtURV"];
            if (this.IsPvDistance())
            {
                parameter = this.Parameters["PM_RangeInfo-UllageAtURV"];
            }

            if (parameter.DisplayValue != null)
            {
                if (parameter.ValidatedDisplayValueConverted is float convResult)
                {
                    result = convResult;
                }
            }

            return result;
        }

        /// <summary>
        /// True only when the primary-variable assignment display value parses to 1; a null or
        /// non-numeric value counts as not distance.
        /// </summary>
        private bool IsPvDistance()
        {
            if ((this.Parameters["AoutCtrl-PVAssignment"].DisplayValue != null)
                && int.TryParse(this.Parameters["AoutCtrl-PVAssignment"].DisplayValue, out var parameterValue)
                && (parameterValue == 1))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds one value cloud per mapped device variable that has both a value and a status
        /// parameter. The label comes from the variable label plus the scaled and user variable
        /// names, and only the first variable gets the percent-of-range secondary value. Called
        /// only for the overview preset, on the dispatcher thread.
        /// </summary>
        private void SetDeviceVariablesToShow(ref TankControl ctrl)
        {
            var variableMappingProvider = new R3408HartVariableMappingProvider();
            variableMappingProvider.UpdateVariableData(this.Parameters);

            for (int i = 0; i < variableMappingProvider.Count; i++)
            {
                if (variableMappingProvider.Variables[i].ValueParameter != null && variableMappingProvider.Variables[i].StatusParameter != null)
                {
                    object[] data = new object[3];
                    data[0] = variableMappingProvider.Variables[i].ValueParameter.Label.Value;
                    data[1] = this.Parameters["CM_Display-ScaledVarName"].DisplayValueText;
                    data[2] = this.Parameters["CM_Display-UserVarName"].DisplayValueText;

                    var cloudParameter = new CloudParameter
                    {
                        FontSizeValue = 16,
                        Tag = variableMappingProvider.Variables[i].MappingType,
                        Label =
                            (string)new ParameterLabelConverter().Convert(data, null, null, null),
                        Value = variableMappingProvider.Variables[i].ValueParameter,
                        Status =
                            (ParameterStatusState)
                            new VariableStatusValueConverter().Convert(
                                variableMappingProvider.Variables[i].StatusParameter.DisplayValue,
                                null,
                                null,
                                null),
                        SecondaryValue = (i == 0) ? this.Parameters["CM_DvValues-PvPercOfRange_Value"] : null,
                        IsEnabled = true,
                        MaxWidth = 168,
                    };
                    ctrl.VariableControlsCollection.Add(cloudParameter);
                }
            }
        }

        /// <summary>
        /// Resolves the name and value of a LOCAL_ row. An unknown key yields empty name and value,
        /// which still produces a blank 20-point row.
        /// </summary>
        private void GetLocalParameter(string str, out string name, out string value)
        {
            switch (str)
            {
                case "Model":
                    name = ResourceManager.FindString("STR_Model");
                    value = "Pelvato 3408";
                    break;
                case "DDRevision":
                    name = ResourceManager.FindString("STR_DDRevision");
                    value = "1";
                    break;
                case "UIPPackageRevision":
                    name = ResourceManager.FindString("STR_UIPRevision");
                    value = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
                    break;
                case "StartCode":
                    {
                        uint.TryParse(this.Parameters["DeviceInfo-StartCode_Lo"].DisplayValue, out uint deviceInfoStartCodeLo);
                        uint.TryParse(this.Parameters["DeviceInfo-StartCode_Hi"].DisplayValue, out uint deviceInfoStartCodeHi);
                        // The high word is shifted into the upper 32 bits and printed as 16 hex
                        // digits. For example, Lo 1 and Hi 2 give 0000000200000001; a failed parse
                        // contributes 0 for that half.
                        ulong startCode = deviceInfoStartCodeLo + ((ulong)deviceInfoStartCodeHi << 32);
                        name = ResourceManager.FindString("STR_StartCode");
                        value = startCode.ToString("X16");
                        break;
                    }

                case "Communication Interface":
                    name = ResourceManager.FindString("STR_CommunicationInterface");
                    // This row sends a HART command to the device while the report is drawn,
                    // instead of reading the cache.
                    value = this.ReadLoopConfiguration();
                    break;
                default:
                    name = string.Empty;
                    value = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Runs the whole report in a fixed order: reset the flags, load the template, adjust the
        /// display mask, derive local parameters, create the document and title block, draw each
        /// template line, then save. Returns false for a missing template, an echo-curve failure or
        /// a save failure, and true when cancelled.
        /// </summary>
        private bool CreateConfigurationReport()
        {
            this.Progress = 0;
            this.ExecutionOk = true;
            this.SaveReportOk = true;
            this.needCancelReport = false;

            this.reportStructure = this.LoadStructure("2693cfgrpt.txt", "Solmera.Dalnoren.FENVANOR.Hart.Pages.ServiceTools.Maintenance.Backup.ConfigurationReport.2693cfgrpt.txt");
            if (this.reportStructure == null)
            {
                return false;
            }

            // Adjusts the display mask on all cached view models before any value is read, so
            // later display values reflect it.
            new R3408DisplayMaskHandler().AdjustDisplayMask(this.Parameters.Parameters.Values);

            this.UpdateLocalParameters();

            // Fixed once here so that pages added later in the run carry the same stamp.
            this.timestamp = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
            this.doc = new ReportDocument("Configuration Report for 3408");
            // The first page starts drawing at PageStartOffset, 90 points.
            ReportPage page = this.AddNewPage(out int topOffset);
            this.allParameters.TryGetValue("CM_HART-Tag", out IParameter tagParameter);
            string tagValue = string.IsNullOrEmpty(tagParameter?.Value.DeviceValue?.ToString())
                ? ResourceManager.FindString("STR_none") + " | " : tagParameter.Value.DeviceValue?.ToString() + " | ";
            this.allParameters.TryGetValue("DeviceInfo-SwFuncActive", out IParameter swFuncActiveParameter);
            uint.TryParse(swFuncActiveParameter?.Value.DeviceValue?.ToString(), out uint swFuncActiveValue);
            // Title text is the tag, or "none", then " | " and the model text, with ":SIS"
            // appended when bit 0x01 of DeviceInfo-SwFuncActive is set. A missing or unparsable
            // value counts as 0, so there is no suffix.
            tagValue = tagValue + ((swFuncActiveValue & 0x01) == 0x01 ? "Pelvato 3408:SIS" : "Pelvato 3408");

            page.SetTextFont("Arial", 16, System.Drawing.FontStyle.Bold);
            page.SetTextColor(this.xBlue);
            ReportDrawingHelper.PutStandardText(page, new Rect(40, topOffset, 500, 5), tagValue);
            topOffset += 20;
            page.SetTextFont("Arial", 13, System.Drawing.FontStyle.Bold);
            page.SetTextColor(Colors.Gray);
            ReportDrawingHelper.PutStandardText(page, new Rect(40, topOffset, 250, 5), ResourceManager.FindString("STR_ConfigurationReport"));
            topOffset += 40;

            int i = 0;
            foreach (var str in this.reportStructure)
            {
                if (this.needCancelReport)
                {
                    break;
                }

                // Lines containing this phrase are dropped unless bit 0x40 of the same
                // software-function value is set; the title suffix above tests bit 0x01 instead.
                if (str.Contains("Safety Instrumented Systems") && (swFuncActiveValue & 0x40) != 0x40)
                {
                    continue;
                }

                try
                {
                    // The software-function value is passed on as softwareOptions, and 0 as
                    // pvOptions. A false result skips both the overflow check and the progress
                    // update for this line.
                    if (!this.ProcessString(str, ref page, ref topOffset, swFuncActiveValue, 0))
                    {
                        continue;
                    }
                }
                catch(ReportDrawingException)
                {
                    return false;
                }

                // The check runs after the line is drawn, so content that crossed the margin stays
                // on this page and the next line starts on a new one.
                if (topOffset > page.Height - (((string)page.Tag == "title") ? 150 : 80))
                {
                    page = this.AddNewPage(out topOffset);
                }

                // Counts only lines that returned true. For example, with 200 template lines, the
                // 101st counted line sets 100 / 200 * 90 = 45.
                this.Progress = (int)((float)i++ / (float)this.reportStructure.Count * PageStartOffset);
            }

            // A cancelled run writes no file and reports success to the callback.
            if (!this.needCancelReport)
            {
                this.Progress = 100;

                // Report should be saved.
                return this.SaveReport();
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Sends HART command ReadLoopConfiguration with an empty payload at high priority. A reply
        /// is accepted only if the first response has the same command number and exactly four data
        /// bytes. Byte 3 becomes the loop current mode, 0 or 1, and any other reply marks both
        /// results Unallowed with a null value.
        /// </summary>
        private string ReadLoopConfiguration()
        {
            var result = string.Empty;

            // Reads CM_HOST-LoopConfig, but using HART directly.
            var hartCommand = new HartDataRequest(new HartCommandData((ushort)HartCommandData.KnownCommand.ReadLoopConfiguration, new byte[0]));
            var hartRequests = new List<HartDataRequest>();
            hartRequests.Add(hartCommand);

            // Both casts throw InvalidCastException when the device or its data service is not of
            // the HART types named here.
            var response = (HartDeviceDataService)((FieldDevice)this.UipTools.Device).DataService;
            var hartResponse = response.SendHartData(hartRequests, QueuePriority.High, 5000);

            var address = new ReadResult("AddressLocal");
            var lcm = new ReadResult("LoopCurrentMode");
            if (hartResponse.Count > 0 && hartResponse[0].CommandData.CommandNumber == (int)HartCommandData.KnownCommand.ReadLoopConfiguration && hartResponse[0].CommandData.Data.Length == 4)
            {
                address.SetResult(hartResponse[0].CommandData.Data[2], ReadStatus.Ok, hartResponse[0].Timestamp);
                lcm.SetResult(hartResponse[0].CommandData.Data[3] == 0 ? 0 : 1, ReadStatus.Ok, hartResponse[0].Timestamp);
            }
            else
            {
                var timestamp = DateTime.Now;
                address.SetResult(null, ReadStatus.Unallowed, timestamp);
                lcm.SetResult(null, ReadStatus.Unallowed, timestamp);
            }

            // The mode is stored in the local LoopCurrentMode parameter even when the read failed,
            // with Unallowed status in that case.
            this.Parameters["LoopCurrentMode"].DeviceParameter.Value.SetDeviceValue(lcm);

            if (lcm.Status == ReadStatus.Ok)
            {
                // A nonzero byte 3 was normalized to 1 and selects the 4–20 mA with HART text,
                // while 0 selects the multidrop text. Without an Ok status the result stays empty.
                result = ResourceManager.FindString(lcm.Value.ToString() == "1" ? "STR_4_20maWithHart" : "STR_HartMultidrop");
            }

            return result;
        }

        /// <summary>
        /// OperationalMode becomes 0 only for raw value 0, and SafetyMode becomes 1 only for raw
        /// value 2. For example, raw 2 sets 1 and 1, and raw 1 sets 1 and 0. An unparsable value
        /// leaves both untouched.
        /// </summary>
        private void UpdateOperationalMode()
        {
            if (int.TryParse(this.Parameters["PM_SystemInfo-OperationalMode"].DisplayValue, out int result))
            {
                this.Parameters["OperationalMode"].DeviceParameter.Value.SetDeviceValue(result == 0 ? 0 : 1);
                this.Parameters["SafetyMode"].DeviceParameter.Value.SetDeviceValue(result == 2 ? 1 : 0);
            }
        }

        /// <summary>
        /// Parses a template line of the form "name[:bit]" or
        /// "name[:bit]|condition|comparator|parameter[:bit]" and tests its condition. It returns
        /// false when the condition fails, the condition parameter is not cached, the condition or
        /// comparator is empty, or the comparator is unknown. A line with two or three '|' parts
        /// always returns false.
        /// </summary>
        private bool IsStringParsed(string str, out string result, out string parameterName, out string bitName)
        {
            result = string.Empty;
            string condition = string.Empty;
            string comparator = string.Empty;
            string parameterWithBit = string.Empty;
            bitName = string.Empty;
            parameterName = string.Empty;

            string[] components = str.Split('|');
            if (components.Length > 3)
            {
                result = components[0];
                condition = components[1];
                comparator = components[2];
                parameterWithBit = components[3].Trim();
                // Only the part before ':' has to be cached; the full "parameter:bit" text is what
                // the numeric comparators below look up.
                if (!this.Parameters.Parameters.ContainsKey(parameterWithBit.Split(':')[0]) || condition == string.Empty || comparator == string.Empty)
                {
                    return false;
                }
            }
            else
            {
                result = str;
            }

            // Only a split into exactly two parts sets bitName; "a:b:c" yields parameter "a" and
            // no bit name.
            string[] resultParts = result.Split(':');
            parameterName = resultParts[0];

            if (resultParts.Length == 2)
            {
                bitName = resultParts[1];
            }

            if (components.Length > 1)
            {
                if (comparator == "=")
                {
                    // Integer equality between the condition and the parameter's display value.
                    // For example, "X|2|=|PM_Tank-TankShape" passes only when the shape display
                    // value is 2, and a non-integer on either side fails.
                    if (int.TryParse(condition, out int val1) && int.TryParse(this.Parameters[parameterWithBit].DisplayValue, out int val2))
                    {
                        if (val1 != val2)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (comparator == "<")
                {
                    // With "<" the line passes when the condition is less than the parameter
                    // value. For example, condition 5 passes for value 7 and fails for 5 or 3.
                    if (double.TryParse(condition, out double dVal1) && double.TryParse(this.Parameters[parameterWithBit].DisplayValue, out double dVal2))
                    {
                        if (dVal1 >= dVal2)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (comparator == ">")
                {
                    // With ">" the line passes when the condition is greater than the parameter
                    // value. For example, condition 5 passes for value 3 and fails for 5 or 7.
                    if (double.TryParse(condition, out double dVal1) && double.TryParse(this.Parameters[parameterWithBit].DisplayValue, out double dVal2))
                    {
                        if (dVal1 <= dVal2)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (comparator == "&")
                {
                    // "&" requires a "parameter:bit" form and fails every mask bit that is not set
                    // in the raw device value. If the parameter is missing or not a bitfield, or
                    // no item has that name, the condition passes.
                    string[] bitParts = parameterWithBit.Split(':');
                    if (bitParts.Length == 2)
                    {
                        string parameterNameTmp = bitParts[0];
                        string bitNameTmp = bitParts[1];
                        if (this.allParameters.TryGetValue(parameterNameTmp, out IParameter param) && param != null && param.Info.ParameterType == ParameterType.Bitfield)
                        {
                            var vm = new BitfieldParameterViewModel(param);
                            foreach (var item in ((ValueWithItemsParameterValidation<uint>)vm.ValidationInfo).Items)
                            {
                                if (bitNameTmp == item.Name)
                                {
                                    uint.TryParse(param.Value.DeviceValue.ToString(), out uint value);
                                    if ((value & item.Value) != item.Value)
                                    {
                                        return false;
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
                    return false;
                }
            }

            return true;
        }

        // returns true if some kind of section type is matched and performed, false otherwise
        private bool DrawIniFileIdentifier(string str, ref ReportPage page, uint swOptions, ref int currentOffset, uint varOptions)
        {
            string label;
            string parameterName;
            string bitName;

            // check if str is an identifier, abort if it is not
            if (this.IsStringParsed(str, out label, out parameterName, out bitName))
            {
                // A parsed identifier that is not a device parameter draws nothing but still
                // returns true, so it counts toward progress and the overflow check.
                this.allParameters.TryGetValue(parameterName, out IParameter param);
                if (param != null)
                {
                    ReportDrawingHelper.SetFontRegular11(page);
                    page.SetTextColor(Colors.Black);
                    if (param.Info.ParameterType == ParameterType.Bitfield)
                    {
                        // Bitfield rows report their own height; other parameters advance the
                        // offset inside DrawParameterByName.
                        currentOffset += this.DrawBitfieldParameter(param, bitName, currentOffset, page);
                    }
                    else
                    {
                        this.DrawParameterByName(parameterName, ref currentOffset, ref page, swOptions, varOptions);
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a 700 by 700 tank control on the dispatcher thread and lays it out. After a 100
        /// ms pause it renders the control into a bitmap in a second dispatcher call and trims the
        /// result. The trimmed image is centered on the page, and a new page is started first if it
        /// would cross the bottom margin.
        /// </summary>
        private void DrawTank(TankViewPresetsType preset, ref ReportPage page, ref int currentOffset)
        {
            int width;
            int height;
            // This placeholder bitmap is replaced by the trimmed render; if trimming returns null,
            // nothing is drawn and the offset stays.
            System.Drawing.Bitmap bitmapTrimmed = new System.Drawing.Bitmap(650, 650); // needs init
            TankControl tankControl = null;

            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.DataBind,
                new Action(() =>
                {
                    width = 700;
                    height = 700;
                    // A NaN animation duration is set so the control does not animate before it is
                    // captured.
                    tankControl = new TankControl(true)
                    {
                        TankAnimationDuration = double.NaN,
                        Height = height,
                        Width = width,
                    };

                    // The strings_en dictionary is merged into the control's own resources so its
                    // texts resolve when the control is rendered outside the visual tree.
                    var translationSource = new ResourceDictionary() { Source = new Uri("pack://application:,,,/Solmera.Dalnoren.FENVANOR;component/Resources/Strings/strings_en.xaml") };
                    tankControl.Resources.MergedDictionaries.Add(translationSource);
                    // Dimension text boxes are attached only in the edit and empty presets; the
                    // overview shows variable clouds instead.
                    if (preset == TankViewPresetsType.EditView || preset == TankViewPresetsType.Empty)
                    {
                        tankControl.TankReferenceHeightTextBox = new TextBoxParameter { Value = this.Parameters.Parameters["PM_Tank-ReferenceHeight"] };
                        tankControl.TankBottomOffsetTextBox = new TextBoxParameter { Value = this.Parameters.Parameters["PM_Tank-BottomOffset"] };
                        tankControl.TankHeightTextBox = new TextBoxParameter { Value = this.Parameters.Parameters["PM_Tank-TankShapeHeight"] };
                        tankControl.TankWidthTextBox = new TextBoxParameter { Value = this.Parameters.Parameters["PM_Tank-TankShapeWidth"] };
                        tankControl.TankTopHeightTextBox = new TextBoxParameter { Value = this.Parameters.Parameters["PM_Tank-TopShapeHeight"] };
                        tankControl.TankBottomHeightTextBox = new TextBoxParameter { Value = this.Parameters.Parameters["PM_Tank-BottomShapeHeight"] };
                        tankControl.TankEndWidthTextBox = new TextBoxParameter { Value = this.Parameters.Parameters["PM_Tank-EndShapeLength"] };
                        tankControl.TankLengthTextBox = new TextBoxParameter { Value = this.Parameters.Parameters["PM_Tank-TankShapeLength"] };
                    }

                    tankControl.TankViewPresets = preset;
                    var shapeConverter = new TankShapeConverter();
                    // Each shape converter maps a display value to the control's enum; the
                    // converter results are cast directly, so their return types must match these
                    // enums.
                    tankControl.TankShape = (TankShapeType)shapeConverter.Convert(this.Parameters["PM_Tank-TankShape"].DisplayValue, null, null, null);
                    var bottomConverter = new TankBottomShapeConverter();
                    tankControl.TankBottomShape = (TankBottomShapeType)bottomConverter.Convert(this.Parameters["PM_Tank-TankBottomShape"].DisplayValue, null, null, null);
                    var topConverter = new TankTopShapeConverter();
                    tankControl.TankTopShape = (TankTopShapeType)topConverter.Convert(this.Parameters["PM_Tank-TankTopShape"].DisplayValue, null, null, null);
                    var endConverter = new TankEndShapeConverter();
                    tankControl.TankEndShape = (TankEndShapeType)endConverter.Convert(this.Parameters["PM_Tank-TankEndShape"].DisplayValue, null, null, null);
                    var mountingConverter = new TankMountingTypeConverter();

                    var deviceControlInformationProvider = new DeviceControlInformationProvider();
                    DeviceControlAntennaType antennaType = deviceControlInformationProvider.ProvideAntennaType(this.Parameters["PM_Tank-AntennaType"].DisplayValue, null);
                    DeviceControlSealType sealType = deviceControlInformationProvider.ProvideSealType(this.Parameters["PM_Tank-AntennaType"].DisplayValue, null);
                    tankControl.TransmitterPicture = new DeviceControl()
                    {
                        Width = 40,
                        Height = 40,
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        TransmitterHeadType = DeviceControlTransmitterHeadType.Report,
                        SealType = sealType,
                        AntennaType = antennaType,
                    };

                    var tankProductConverter = new TankProductTypeConverter();
                    tankControl.ProductType = (TankProductTypeType)tankProductConverter.Convert(this.Parameters["PM_Tank-ProductType"].DisplayValue, null, null, null);
                    // Drawn inverted when the primary variable is distance, which matches the
                    // range ends taken from ullage parameters.
                    tankControl.IsRangeInverted = this.IsPvDistance();

                    if (preset == TankViewPresetsType.OverView)
                    {
                        this.SetDeviceVariablesToShow(ref tankControl);
                    }

                    this.SetTankDimensions(tankControl);
                    // The level is set only when the converted value is a float; otherwise the
                    // control keeps its default level.
                    if ((this.Parameters["CM_DvValues-Level_Value"].ValidatedDisplayValueConverted != null)
                        && (this.Parameters["CM_DvValues-Level_Value"].ValidatedDisplayValueConverted is float))
                    {
                        tankControl.Level = Convert.ToDouble(this.Parameters["CM_DvValues-Level_Value"].ValidatedDisplayValueConverted);
                    }

                    tankControl.ConvertRangesEnabled = true;
                    tankControl.LengthViewModel = this.Parameters["PM_Tank-ReferenceHeight"];

                    // Calling Measure(), Arrange() and UpdateLayout() are needed to ensure control rendering
                    Size tankControlSize = new Size(width, height);
                    tankControl.Measure(tankControlSize);
                    tankControl.Arrange(new Rect(tankControlSize));
                    tankControl.UpdateLayout();
                }));
            // Sleeps the report thread for 100 ms between the layout pass and the render pass.
            Thread.Sleep(100);
            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                new Action(() =>
                {
                    var bitmap = new RenderTargetBitmap((int)tankControl.Width, (int)tankControl.Height, 96, 96, PixelFormats.Pbgra32);
                    bitmap.Render(tankControl);

                    bitmapTrimmed = BitmapProcessor.TrimBitmap(bitmap);
                }));

            if (bitmapTrimmed != null)
            {
                var bitmapSource = BitmapProcessor.BitmapToBitmapSource(bitmapTrimmed);
                // Height in points plus 10 points of spacing. For example, a 400-pixel-tall image
                // takes 400 * 72 / 96 + 10 = 310.
                var size = (int)((bitmapSource.Height * 72 / 96) + 10);

                if (currentOffset + size > page.Height - (((string)page.Tag == "title") ? 150 : 80))
                {
                    page = this.AddNewPage(out currentOffset);
                }

                // Despite the name, this is the x position that centers the image. For example, on
                // a page 595 wide an image 500 pixels wide (375 points) starts at 297 - 187 = 110.
                var topOffset1 = ((int)page.Width / 2) - ((int)((bitmapSource.Width * 72 / 96) / 2));
                page.DrawImage(bitmapSource, topOffset1, currentOffset);
                currentOffset += size;
            }
        }

        /// <summary>
        /// Reads the live echo record for the tank distance window and the current alert summary,
        /// then builds the chart on the dispatcher thread and renders it to a bitmap. It places the
        /// bitmap on the page, or on a new page when it would not fit. Returns false only when no
        /// bitmap was produced, and Convert.ToUInt32 throws on a non-numeric alert summary.
        /// </summary>
        private bool DrawEchoCurve(ref ReportPage page, ref int currentOffset)
        {
            EchoCurveChart echoCurveControl;
            var databaseManager = (DatabaseManager)this.UipTools.CustomTools["DataManager"];

            var bitmapOut = new System.Drawing.Bitmap(650, 480);

            // Window from the reference offset to the reference height plus bottom offset plus
            // 0.3; see GetDistanceRange.
            this.GetDistanceRange(out float minDist, out float maxDist);
            Trend liveEcho = databaseManager.ReadLiveLogRecord(minDist, maxDist, Convert.ToUInt32(this.Parameters["AlertBitTree-AlertSummary"].DisplayValue));

            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.DataBind,
                new Action(() =>
                {
                    var deviceControlInformationProvider = new DeviceControlInformationProvider();
                    DeviceControlAntennaType antennaType = deviceControlInformationProvider.ProvideAntennaType(this.Parameters["PM_Tank-AntennaType"].DisplayValue, null);
                    DeviceControlSealType sealType = deviceControlInformationProvider.ProvideSealType(this.Parameters["PM_Tank-AntennaType"].DisplayValue, null);

                    var data = EchoCurveEagleViewModel.GetSelectedItemDetails(liveEcho, databaseManager, this.UipTools.Device, this.Parameters["EchoCurveLevel"]);
                    // Level values are written into the local echo-curve parameters before the
                    // chart is created, so the level cloud built in CreateEchoCurveChart shows
                    // this record's values.
                    this.Parameters["EchoCurveLevel"].DeviceParameter.Value.SetDeviceValue(data.LevelValue);
                    this.Parameters["EchoCurveLevelPercent"].DeviceParameter.Value.SetDeviceValue(data.LevelPercent);
                    echoCurveControl = this.CreateEchoCurveChart(data, sealType, antennaType);
                    echoCurveControl.LevelControl.InvalidateVisual();
                    echoCurveControl.InvalidateVisual();

                    // The chart is arranged at its fixed size and updated so it has a layout
                    // before RenderTargetBitmap captures it.
                    echoCurveControl.Arrange(new Rect(new Size(echoCurveControl.Width, echoCurveControl.Height)));
                    echoCurveControl.UpdateLayout();

                    var bitmap = new RenderTargetBitmap(
                        (int)echoCurveControl.Width,
                        (int)echoCurveControl.Height,
                        96,
                        96,
                        PixelFormats.Pbgra32);
                    bitmap.Render(echoCurveControl);

                    bitmapOut = BitmapProcessor.BitmapFromSource(bitmap);
                }));

            if (bitmapOut != null)
            {
                var bitmapSource = BitmapProcessor.BitmapToBitmapSource(bitmapOut);
                var height1 = bitmapSource.Height * 72 / 96;
                var size = (int)height1 + 10;

                if (currentOffset + size > page.Height - (((string)page.Tag == "title") ? 150 : 80))
                {
                    page = this.AddNewPage(out currentOffset);
                }

                // Placed at x 30 and scaled from pixels to points. For example, 700 pixels becomes
                // 525 points wide.
                page.DrawImage(bitmapSource, new Rect(30, currentOffset, bitmapSource.Width * 72 / 96, height1));
                currentOffset += size;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the ten suppressed-echo slots, 0 through 9, and draws a distance and width pair
        /// only for slots whose distance parses above 0; unparsable distances count as 0 and are
        /// skipped. If no slot qualifies, one "no suppressed echoes" row is drawn instead.
        /// </summary>
        private void DrawSuppressedEchoes(ref ReportPage page, ref int currentOffset)
        {
            ReportDrawingHelper.SetFontRegular11(page);
            page.SetTextColor(Colors.Black);
            var n = 0;
            for (int i = 0; i <= 9; i++)
            {
                var echoDistName = ResourceManager.FindString("STR_PM_Disturb-Disturb.Dist_") + " " + i;
                string echoDistValue = this.Parameters["PM_Disturb-Disturb.Dist_" + i].DisplayValue;
                var echoWidthName = ResourceManager.FindString("STR_PM_Disturb-Disturb.Width_") + " " + i;
                string echoWidthValue = this.Parameters["PM_Disturb-Disturb.Width_" + i].DisplayValue;
                double.TryParse(echoDistValue, out double result);

                if (result > 0)
                {
                    echoDistValue = echoDistValue + " " + this.Parameters["PM_Disturb-Disturb.Dist_" + i].DisplayUnit;
                    echoWidthValue = echoWidthValue + " " + this.Parameters["PM_Disturb-Disturb.Width_" + i].DisplayUnit;

                    ReportDrawingHelper.DrawNameValue(page, echoDistName, echoDistValue, ref currentOffset);
                    ReportDrawingHelper.DrawNameValue(page, echoWidthName, echoWidthValue, ref currentOffset);
                    n++;
                }

                // Checked after every slot, drawn or not, so a row that crossed the margin stays
                // and the next slot starts on a new page.
                if (currentOffset > page.Height - (((string)page.Tag == "title") ? 150 : 80))
                {
                    page = this.AddNewPage(out currentOffset);
                }
            }

            if (n == 0)
            {
                ReportDrawingHelper.DrawNameValue(page, ResourceManager.FindString("STR_NoSuppressedEchoes"), string.Empty, ref currentOffset);
            }
        }

        /// <summary>
        /// Checks echo slots 0 through 9, labelled 1 through 10, and draws a bold heading plus
        /// class, position and amplitude rows only when the amplitude parses above 0. The class
        /// text is found by using the parsed class as an index into the item list, which is done
        /// for every slot and must stay within that list.
        /// </summary>
        private void DrawEchoPeaks(ref ReportPage page, ref int currentOffset)
        {
            page.SetTextAlignment(TextAlignment.Left);
            for (int i = 0; i <= 9; i++)
            {
                var echoPeakName = ResourceManager.FindString("STR_PM_EchoInfo-EchoClass_") + " " + (i + 1);
                int.TryParse(this.Parameters["PM_EchoSyncedInfo-EchoClass_" + i].DisplayValue, out int ecValue);
                var echoPeakValue = ResourceManager.FindString(((ValueWithItemsParameterValidation<uint>)this.Parameters["PM_EchoSyncedInfo-EchoClass_" + i].ValidationInfo).Items[ecValue].Name);
                var echoPositionName = ResourceManager.FindString("STR_PM_EchoInfo-EchoDist_") + " " + (i + 1);
                var echoPositionValue = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, "PM_EchoSyncedInfo-EchoDist_" + i);
                var amplitudeName = ResourceManager.FindString("STR_PM_EchoInfo-EchoAmpl_") + " " + (i + 1);
                var amplitudeValue = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, "PM_EchoSyncedInfo-EchoAmpl_" + i);

                double.TryParse(this.Parameters["PM_EchoSyncedInfo-EchoAmpl_" + i].DisplayValue, out double au);
                if (au > 0)
                {
                    var echoPeakVal = ResourceManager.FindString("STR_EchoPeak") + " " + (i + 1);
                    page.SetTextFont("Arial", 11, System.Drawing.FontStyle.Bold);
                    Rect rectangle = new Rect(40, currentOffset, 250, 5);
                    page.DrawRectangle(rectangle);
                    page.DrawString(echoPeakVal, rectangle);
                    currentOffset += 20;
                    ReportDrawingHelper.SetFontRegular11(page);
                    ReportDrawingHelper.DrawNameValue(page, echoPeakName, echoPeakValue, ref currentOffset);
                    ReportDrawingHelper.DrawNameValue(page, echoPositionName, echoPositionValue, ref currentOffset);
                    ReportDrawingHelper.DrawNameValue(page, amplitudeName, amplitudeValue, ref currentOffset);

                    // The overflow check runs only after a peak was drawn, since skipped slots do
                    // not move the offset.
                    if (currentOffset > page.Height - (((string)page.Tag == "title") ? 150 : 80))
                    {
                        page = this.AddNewPage(out currentOffset);
                    }
                }
            }
        }

        /// <summary>
        /// Draws at the given offset without moving it; ProcessString adds the fixed 20-point row
        /// height afterwards.
        /// </summary>
        private void DrawLocalParameter(string parameter, int currentOffset, ReportPage page)
        {
            this.GetLocalParameter(parameter.Remove(0, 6), out string name, out string value);
            ReportDrawingHelper.SetFontRegular11(page);
            page.SetTextColor(Colors.Black);
            ReportDrawingHelper.PutStandardText(page, new Rect(40, currentOffset, 250, 5), name);
            ReportDrawingHelper.PutStandardText(page, new Rect(300, currentOffset, 250, 5), value);
        }

        /// <summary>
        /// Defaults to a window from 0 to 20.3. When the reference height has a value, min becomes
        /// the reference offset and max becomes height + bottom offset + 0.3, with any NaN replaced
        /// by its default. For example, height 10, reference offset 0.5 and bottom offset 1 give
        /// 0.5 to 11.3.
        /// </summary>
        private void GetDistanceRange(out float minDist, out float maxDist)
        {
            minDist = DefaultOffset;
            maxDist = DefaultReferenceHeight + DefaultOffset + AdditionalOffset; // Additional offset so the draw line would be visible.
            if (this.Parameters["PM_Tank-ReferenceHeight"].ValidatedDisplayValueConverted != null)
            {
                var referenceHeight = (float)this.Parameters["PM_Tank-ReferenceHeight"].ValidatedDisplayValueConverted;
                var tmpRefHeight = float.IsNaN(referenceHeight) ? DefaultReferenceHeight : referenceHeight;

                var referenceOffset = (float)this.Parameters["PM_Tank-ReferenceOffset"].ValidatedDisplayValueConverted;
                var tmpRefOffset = float.IsNaN(referenceOffset) ? DefaultOffset : referenceOffset;

                var bottomOffset = (float)this.Parameters["PM_Tank-BottomOffset"].ValidatedDisplayValueConverted;
                var tmpBottomOffset = float.IsNaN(bottomOffset) ? DefaultOffset : bottomOffset;
                minDist = tmpRefOffset;
                maxDist = tmpRefHeight + tmpBottomOffset + AdditionalOffset; // Additional offset so the draw line would be visible.
            }
        }

        /// <summary>
        /// Formats an analog-output range value with the unit of the primary variable. It first
        /// points the parameter at the PV range unit parameters, or clears its units, then copies
        /// the current length or volume unit into them, or picks the scaled or user unit.
        /// Afterwards it restores the parameter's previous constant and device unit.
        /// </summary>
        private string GetRangeValue(string parameterName)
        {
            string tmpConstantUnit = this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit;
            IParameter tmpUnit = this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit;
            if (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue == "0"
                || this.Parameters["AoutCtrl-PVAssignment"].DisplayValue == "1"
                || this.Parameters["AoutCtrl-PVAssignment"].DisplayValue == "4")
            {
                // Level, distance and volume use the shared PV range unit pair, which the switch
                // below fills from the current presentation and device units.
                this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = this.Parameters["DevicePvRangeUnit"].DeviceParameter;
                this.Parameters[parameterName].PresentationUnit = this.Parameters["PresentationPvRangeUnit"].DeviceParameter;
            }
            else
            {
                this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = null;
                this.Parameters[parameterName].PresentationUnit = null;
            }

            switch (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue)
            {
                case "0": // Level
                case "1": // Distance (Ullage)
                    this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    break;
                case "4": // Volume
                    this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                    break;
                case "6": // Scaled Variable
                    this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                    this.Parameters[parameterName].PresentationUnit = null;
                    break;
                case "9": // User defined
                    this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                    this.Parameters[parameterName].PresentationUnit = null;
                    break;
                // Any other assignment is labelled with the constant unit text "UOM".
                default:
                    this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "UOM";
                    this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "UOM";
                    break;
            }

            var result = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, parameterName);
            this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = tmpConstantUnit;
            this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = tmpUnit;
            return result;
        }

        /// <summary>
        /// Same pattern as GetRangeValue, keyed on the source device variable of the 0 and 100
        /// percent values. It uses the auxiliary range unit pair for level, distance, velocity,
        /// volume and temperature, and constant units for the remaining sources. The constant and
        /// device unit are restored after formatting.
        /// </summary>
        private string GetAuxRangeValue(string parameterName)
        {
            string tmpConstantUnit = this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit;
            IParameter tmpUnit = this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit;
            if (this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue == "0"
                || this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue == "1"
                || this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue == "2"
                || this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue == "4"
                || this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue == "10")
            {
                this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = this.Parameters["DeviceAuxRangeUnit"].DeviceParameter;
                this.Parameters[parameterName].PresentationUnit = this.Parameters["PresentationAuxRangeUnit"].DeviceParameter;
            }
            else
            {
                this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = null;
                this.Parameters[parameterName].PresentationUnit = null;
            }

            switch (this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue)
            {
                case "0": // Level
                case "1": // Distance (Ullage)
                    this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    break;
                case "2": // Velocity
                    this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
                    break;
                case "3": // EchoMargin
                    // Echo margin gets the localized millivolt text as a constant unit instead of
                    // a device unit.
                    this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                    break;
                case "4": // Volume
                    this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                    break;
                case "6": // Scaled Variable
                    this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                    this.Parameters[parameterName].PresentationUnit = null;
                    break;
                case "7": // Percent of Range
                    this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "%";
                    break;
                case "8": // Loop Current
                    this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "%";
                    break;
                case "9": // User defined
                    this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                    this.Parameters[parameterName].PresentationUnit = null;
                    break;
                case "10": // Temperature
                    this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
                    break;
                case "11": // Loop current in reverse units
                case "5": // Percent of Alarm Setting
                    // These two sources are printed with no unit at all.
                    this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                    break;
                default:
                    this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "UOM";
                    break;
            }

            var result = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, parameterName);
            this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = tmpConstantUnit;
            this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = tmpUnit;
            return result;
        }

        /// <summary>
        /// Leaves the value empty unless the cached view model is enumerated and its display value
        /// is one of "0" through "4", each mapped to a localized range text.
        /// </summary>
        private void UpdateDielectricRange(out string value)
        {
            value = string.Empty;
            if (this.Parameters["PM_Tank-ProductDielecRange"] is EnumeratedParameterViewModel vm)
            {
                var productDielecRange = vm.DisplayValue;

                switch (productDielecRange)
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
                }
            }
        }

        /// <summary>
        /// Draws level and volume rows for strap points 1 through the configured count; an
        /// unparsable count gives 0 and no rows. It checks the bottom margin after each point.
        /// </summary>
        private void DrawStrappingTable(ref ReportPage page, ref int currentOffset)
        {
            uint.TryParse(this.Parameters["PM_Volume-NofStrapPoints"].DisplayValueText, out uint strapPointsCount);
            for (int i = 1; i <= strapPointsCount; i++)
            {
                var levelName = ResourceManager.FindString("STR_PM_Volume-StrapPointLevel") + " " + i;
                var levelValue = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, "PM_Volume-StrapPointLevel" + i);
                ReportDrawingHelper.DrawNameValue(page, levelName, levelValue, ref currentOffset);

                var volumeName = ResourceManager.FindString("STR_PM_Volume-StrapPointVolume") + " " + i;
                var volumeValue = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, "PM_Volume-StrapPointVolume" + i);
                ReportDrawingHelper.DrawNameValue(page, volumeName, volumeValue, ref currentOffset);

                if (currentOffset > page.Height - (((string)page.Tag == "title") ? 150 : 80))
                {
                    page = this.AddNewPage(out currentOffset);
                }
            }
        }

        /// <summary>
        /// Saves the units of table entry 1 and sets all 50 input entries to units matching the
        /// input variable before drawing the configured number of rows. It then writes entry 1's
        /// saved units back into all 50 entries.
        /// </summary>
        private void DrawScaledVarTable(ref ReportPage page, ref int currentOffset)
        {
            string tmpConstantUnit = this.Parameters["PM_ScaledVar-ScaledTableVarValue1"].DeviceParameter.Unit.ConstantUnit;
            var tmpUnit = this.Parameters["PM_ScaledVar-ScaledTableVarValue1"].DeviceParameter.Unit.DeviceUnit;
            this.UpdateUnitsForScaled();
            // An unparsable count leaves 0, so only the units are adjusted and restored and no
            // rows are drawn.
            uint.TryParse(this.Parameters["PM_ScaledVar-NumberOfScaledValues"].DisplayValueText, out uint strapPointsCount);
            for (int i = 1; i <= strapPointsCount; i++)
            {
                var inputName = ResourceManager.FindString("STR_PM_ScaledVar-ScaledTableVarValue") + " " + i;
                var inputValue = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, "PM_ScaledVar-ScaledTableVarValue" + i);
                ReportDrawingHelper.DrawNameValue(page, inputName, inputValue, ref currentOffset);

                var outputName = ResourceManager.FindString("STR_PM_ScaledVar-ScaledTableScaledValue") + " " + i;
                var outputValue = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, "PM_ScaledVar-ScaledTableScaledValue" + i);
                ReportDrawingHelper.DrawNameValue(page, outputName, outputValue, ref currentOffset);

                if (currentOffset > page.Height - (((string)page.Tag == "title") ? 150 : 80))
                {
                    page = this.AddNewPage(out currentOffset);
                }
            }

            for (int i = 1; i <= 50; i++)
            {
                this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = tmpConstantUnit;
                this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.DeviceUnit = tmpUnit;
            }
        }

        /// <summary>
        /// Applies the input variable's unit to all 50 scaled-table input entries. Level, distance,
        /// velocity, volume and temperature go through the shared scaled-input unit pair, which the
        /// switch fills from current units. Other inputs get a constant unit or a display-variable
        /// unit.
        /// </summary>
        private void UpdateUnitsForScaled()
        {
            var scaledInputVariable = this.Parameters["PM_ScaledVar-InputVariable"].DisplayValue;
            if (scaledInputVariable == "0" || scaledInputVariable == "1" || scaledInputVariable == "2" || scaledInputVariable == "4" || scaledInputVariable == "10")
            {
                for (int i = 1; i <= 50; i++)
                {
                    this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = string.Empty;
                    this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.DeviceUnit = this.Parameters["DeviceScaledInputUnit"].DeviceParameter;
                    this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].PresentationUnit = this.Parameters["PresentationScaledInputUnit"].DeviceParameter;
                }
            }
            else
            {
                for (int i = 1; i <= 50; i++)
                {
                    this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = string.Empty;
                    this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.DeviceUnit = null;
                    this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].PresentationUnit = null;
                }
            }

            switch (this.Parameters["PM_ScaledVar-InputVariable"].DisplayValue)
            {
                case "0":
                case "1":
                    this.Parameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    break;
                case "2":
                    this.Parameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
                    break;
                case "3":
                    for (int i = 1; i <= 50; i++)
                    {
                        this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                    }

                    break;
                case "4":
                    this.Parameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                    break;
                case "7":
                    for (int i = 1; i <= 50; i++)
                    {
                        this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = "%";
                    }

                    break;
                case "8":
                    for (int i = 1; i <= 50; i++)
                    {
                        this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = "%";
                    }

                    break;
                case "9":
                    for (int i = 1; i <= 50; i++)
                    {
                        this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                        this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].PresentationUnit = null;
                    }

                    break;
                case "10":
                    this.Parameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
                    break;
                case "11":
                case "5":
                    for (int i = 1; i <= 50; i++)
                    {
                        this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = string.Empty;
                    }

                    break;
                default:
                    for (int i = 1; i <= 50; i++)
                    {
                        this.Parameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = "UOM";
                    }

                    break;
            }
        }

        /// <summary>
        /// Derives local echo-handling choices from the auto-config bits and the echo
        /// configuration. A set auto-config bit (0x8, 0x80, 0x100 or 0x40) forces the matching
        /// choice to its "not used" value, or 0 for surface tracking. Otherwise the echo
        /// configuration bits decide. The first value is written whenever the auto-config value
        /// parses, and the rest need both values to parse.
        /// </summary>
        private void UpdateEchoTracking()
        {
            bool checkS = uint.TryParse(this.Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue, out uint intPmSip);

            if (checkS)
            {
                this.Parameters["SurfaceEchoTrackingLocal"].DeviceParameter.Value.SetDeviceValue(
                    (intPmSip & 0x8) == 0x8 ? 0 : 1);
            }

            if (checkS && int.TryParse(this.Parameters["PM_Echo-EchoConfig"].DisplayValue, out int intPmEcho))
            {
                // The auto-config bit wins over the echo configuration. With bit 0x80 clear, echo
                // bit 0x20 selects between 2 and 1 through bit 0x10000, and without 0x20 the value
                // is 3.
                if ((intPmSip & 0x80) == 0x80)
                {
                    this.Parameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(
                        "0"); // NotUsed
                }
                else if ((intPmEcho & 0x20) == 0x20)
                {
                    this.Parameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(
                        (intPmEcho & 0x10000) == 0x10000 ? "2" : "1");
                    // FirstEcho : 2 - WeakSurface : 1
                }
                else
                {
                    this.Parameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue("3");
                    // Manual
                }

                if ((intPmSip & 0x100) == 0x100)
                {
                    this.Parameters["DoubleBounceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(
                        "0"); // NotUsed
                }
                else
                {
                    // For example, an echo configuration of 0x8 gives "1", and a value without
                    // that bit gives "2".
                    this.Parameters["DoubleBounceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(
                        (intPmEcho & 0x8) == 0x8 ? "1" : "2"); // StrongEcho : LastEcho
                }

                if ((intPmSip & 0x40) == 0x40)
                {
                    this.Parameters["OverfillPreventionLocal"].DeviceParameter.Value.SetDeviceValue(
                        "0"); // NotUsed
                }
                else
                {
                    this.Parameters["OverfillPreventionLocal"].DeviceParameter.Value.SetDeviceValue(
                        (intPmEcho & 0x800) == 0x800
                            ? "1"
                            : "2"); // KeepMeasuring : MeasureLastValidSurface
                }
            }
        }

        /// <summary>
        /// Empty-tank handling follows auto-config bit 0x2: 0 when set, 1 otherwise. Bottom
        /// projection is "0" when auto-config bit 0x200 is set, else "1" when echo bit 0x20000 is
        /// set, else "2", and is written only when both raw values parse.
        /// </summary>
        private void UpdateEmptyTankHandling()
        {
            bool checkS = uint.TryParse(this.Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue, out uint intPmSip);

            if (checkS)
            {
                this.Parameters["EmptyTankHandlingLocal"].DeviceParameter.Value.SetDeviceValue(
                    (intPmSip & 0x2) == 0x2 ? 0 : 1);
            }

            if (checkS && int.TryParse(this.Parameters["PM_Echo-EchoConfig"].DisplayValue, out int intPmEcho))
            {
                if ((intPmSip & 0x200) == 0x200)
                {
                    this.Parameters["TankBottomProjectionLocal"].DeviceParameter.Value.SetDeviceValue(
                        "0"); // FixedLevel
                }
                else if ((intPmEcho & 0x20000) == 0x20000)
                {
                    this.Parameters["TankBottomProjectionLocal"].DeviceParameter.Value.SetDeviceValue(
                        "1"); // Range (MeasureToEmpty)
                }
                else
                {
                    this.Parameters["TankBottomProjectionLocal"].DeviceParameter.Value.SetDeviceValue(
                        "2"); // ConfiguredEmptyLevel
                }
            }
        }

        /// <summary>
        /// Recovery handling is 0 when auto-config bit 0x400 is set and 1 otherwise; an unparsable
        /// value leaves it untouched.
        /// </summary>
        private void UpdateMeasRecoveryHandling()
        {
            bool checkS = uint.TryParse(this.Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue, out uint intPmSip);

            if (checkS)
            {
                this.Parameters["MeasRecoveryHandlingLocal"].DeviceParameter.Value.SetDeviceValue(
                    (intPmSip & 0x400) == 0x400 ? 0 : 1); // None : Range
            }
        }

        /// <summary>
        /// Formats one alert limit or deadband with the unit of the alert's source device variable,
        /// using the high or low alert unit pair chosen by isHighAlert. The parameter's device and
        /// constant unit are saved first and restored after formatting, and the localized name is
        /// returned with the text.
        /// </summary>
        private void GetUdaParameter(string parameterName, string sourceDv, bool isHighAlert, out string name, out string text)
        {
            var rangeUnitPresentationParameter = isHighAlert ? "PresentationHighAlertRangeUnit" : "PresentationLowAlertRangeUnit";
            var rangeUnitDeviceParameter = isHighAlert ? "DeviceHighAlertRangeUnit" : "DeviceLowAlertRangeUnit";
            var tmpIParam = this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit;
            string tmpConstantUnit = this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit;

            var dvName = this.Parameters[sourceDv].DisplayValue;
            // Level, distance, velocity, volume and temperature sources use the alert's unit pair,
            // which the switch below fills from current units; other sources start with no unit.
            if (dvName == "0" || dvName == "1" || dvName == "2" || dvName == "4" || dvName == "10")
            {
                this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = this.Parameters[rangeUnitDeviceParameter].DeviceParameter;
                this.Parameters[parameterName].PresentationUnit = this.Parameters[rangeUnitPresentationParameter].DeviceParameter;
            }
            else
            {
                this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = null;
                this.Parameters[parameterName].PresentationUnit = null;
            }

            switch (this.Parameters[sourceDv].DisplayValue)
            {
                case "0": // Level
                case "1": // Distance (Ullage)
                    this.Parameters[rangeUnitPresentationParameter].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters[rangeUnitDeviceParameter].DeviceParameter.Value.SetDeviceValue(this.Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    break;
                case "2": // Velocity
                    this.Parameters[rangeUnitPresentationParameter].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters[rangeUnitDeviceParameter].DeviceParameter.Value.SetDeviceValue(this.Parameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
                    break;
                case "3": // EchoMargin
                    this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                    break;
                case "4": // Volume
                    this.Parameters[rangeUnitPresentationParameter].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters[rangeUnitDeviceParameter].DeviceParameter.Value.SetDeviceValue(this.Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                    break;
                case "6": // Scaled Variable
                    this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                    this.Parameters[parameterName].PresentationUnit = null;
                    break;
                case "7": // Percent of Range
                    this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "%";
                    break;
                case "8": // Loop Current
                    this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "%";
                    break;
                case "9": // User defined
                    this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                    this.Parameters[parameterName].PresentationUnit = null;
                    break;
                case "10": // Temperature
                    this.Parameters[rangeUnitPresentationParameter].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters[rangeUnitDeviceParameter].DeviceParameter.Value.SetDeviceValue(this.Parameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
                    break;
                case "11": // Loop current in reverse units
                case "5": // Percent of Alarm Setting
                    this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = string.Empty;
                    break;
                default:
                    this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = "UOM";
                    break;
            }

            name = ResourceManager.FindString(parameterName);
            text = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, parameterName);
            this.Parameters[parameterName].DeviceParameter.Unit.DeviceUnit = tmpIParam;
            this.Parameters[parameterName].DeviceParameter.Unit.ConstantUnit = tmpConstantUnit;
        }

        /// <summary>
        /// Draws distance and amplitude rows for threshold points 0 through count - 1, labelled
        /// from 0, unlike the strapping and scaled tables, which start at 1. An unparsable count
        /// gives 0 and no rows, and the bottom margin is checked after each point.
        /// </summary>
        private void DrawAtp(ref ReportPage page, ref int currentOffset)
        {
            uint.TryParse(this.Parameters["PM_AmplThresh-ATP_Len"].DisplayValueText, out uint atpCount);
            for (int i = 0; i < atpCount; i++)
            {
                var distanceName = ResourceManager.FindString("STR_PM_AmplThresh-ATP_Dist_") + " " + i;
                var distanceValue = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, "PM_AmplThresh-ATP_Dist_" + i);
                ReportDrawingHelper.DrawNameValue(page, distanceName, distanceValue, ref currentOffset);

                var amplitudeName = ResourceManager.FindString("STR_PM_AmplThresh-ATP_Ampl_") + " " + i;
                var amplitudeValue = ParameterCacheHelper.GetParameterValueWithUnits(this.Parameters, "PM_AmplThresh-ATP_Ampl_" + i);
                ReportDrawingHelper.DrawNameValue(page, amplitudeName, amplitudeValue, ref currentOffset);

                if (currentOffset > page.Height - (((string)page.Tag == "title") ? 150 : 80))
                {
                    page = this.AddNewPage(out currentOffset);
                }
            }
        }
    }
}
