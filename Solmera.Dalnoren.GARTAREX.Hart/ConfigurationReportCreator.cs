/*
 * Builds the device's configuration report. A structure template is loaded from the device folder
 * or from an embedded resource, and each template line is drawn onto report pages, which are then
 * saved. RefreshValuesCallback starts the run through CreateConfigurationReport. That method
 * corrects display masks and local parameters, writes the header and walks the template lines,
 * adding pages and updating Progress as it goes. The overrides adjust how the base drawing works
 * for this device: the range ends, whether the PV is a distance, the tank variable clouds, the
 * bitfield row for HLA_Support, and the live HART read behind the "Communication Interface" row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Hart;
using Solmera.Dalnoren.GARTAREX.Pages;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.UI.Pages.Converters;
using Solmera.Dalnoren.UI.Pages.ServiceTools;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Report view model class
    /// </summary>
    public class ConfigurationReportCreator : ConfigurationReportCreatorBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationReportCreator"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public ConfigurationReportCreator(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // CreateConfigurationReport looks up this name in AllParameters to get the tag text
            // for the report subheader.
            TagParameterName = "CM_HART-Tag";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Bitfield parameter (HLA_Support) draw additional information
        /// </summary>
        protected override int DrawBitfieldParameter(IParameter parameter, string bitName, int yCoordinate, ReportPage page)
        {
            // Only the HLA_Support bit gets a custom row, with a label and a yes/no answer; every
            // other bit is drawn by the base class.
            if (bitName == "HLA_Support")
            {
                // Write proof test name
                string proofTestLabel = ResourceManager.FindString("STR_SmartProofTest");
                page.SetTextAlignment(TextAlignment.Left);
                ReportDrawingHelper.SetFontRegular11(page);
                page.SetTextColor(Colors.Black);

                // The label wraps inside a 250-wide box at x 40, and the coordinate this returns
                // becomes the method's result. The yes/no text at x 300 does not move the cursor
                // further.
                int resultCoordinate = (int)ReportDrawingHelper.PutTextWithWrapping(page,
                    new Rect(40, yCoordinate, 250, 25),
                    proofTestLabel, 20);

                // Draw yes/no
                BitfieldParameterViewModel param = new BitfieldParameterViewModel(parameter);
                // Searches the validation items for the one whose name matches the bit, so its
                // Value can be used as the bit mask.
                foreach (var item in ((ValueWithItemsParameterValidation<uint>)param.ValidationInfo).Items)
                {
                    if (bitName == item.Name)
                    {
                        uint val;
                        // The parse result is ignored, so an unparsable device value leaves val at
                        // 0, and any bit with a nonzero mask then reads as No.
                        uint.TryParse(parameter.Value.DeviceValue.ToString(), out val);
                        // The test needs every bit in the mask to be set. For example, with val
                        // 0x6 and mask 0x2 the masked value equals the mask, so the answer is Yes.
                        bool bitvalue = (val & item.Value) == item.Value;
                        string yesno = bitvalue ? ResourceManager.FindString("STR_Yes") : ResourceManager.FindString("STR_No");

                        ReportDrawingHelper.PutStandardText(page,
                            new Rect(300, yCoordinate, 250, 5),
                            yesno);
                        break;
                    }
                }

                return resultCoordinate;
            }
            else
            {
                return base.DrawBitfieldParameter(parameter, bitName, yCoordinate, page);
            }
        }

        /// <summary>
        /// Updates the local parameters.
        /// </summary>
        protected override void UpdateLocalParameters()
        {
            // The operational and safety mode values are derived first, so the base refresh and
            // the later drawing see the mapped values.
            UpdateOperationalMode();
            base.UpdateLocalParameters();
        }

        /// <summary>
        /// Refreshes values.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Only failure is recorded here. CreateConfigurationReport sets ExecutionOk to true at
            // its start, so a successful run leaves it true.
            if (!CreateConfigurationReport())
            {
                ExecutionOk = false;
            }
        }

        /// <summary>
        /// Creates the level cloud.
        /// </summary>
        /// <returns>cloud level parameter</returns>
        protected override CloudParameter CreateLevelCloud()
        {
            CloudParameter levelCloudParameter = base.CreateLevelCloud();
            // The level cloud also shows the echo curve level percentage as its secondary value.
            levelCloudParameter.SecondaryValue = Parameters["EchoCurveLevelPercent"];
            return levelCloudParameter;
        }

        /// <summary>
        /// Gets the start range
        /// </summary>
        /// <returns>start range</returns>
        protected override double GetRange0()
        {
            double range0 = base.GetRange0();
            IParameterViewModel param = Parameters["PM_RangeInfo-LevelAtLRV"];
            // When the PV is a distance, the range start comes from ullage at LRV rather than
            // level at LRV.
            if (IsPvDistance()) // if PV is distance
            {
                param = Parameters["PM_RangeInfo-UllageAtLRV"];
            }
            if (param.DisplayValue != null)
            {
                // The value replaces the base range only when the converted value is boxed as a
                // float. Any other type keeps the base value.
                object val = param.ValidatedDisplayValueConverted;
                if (val is float)
                {
                    range0 = (float)val;
                }
            }
            return range0;
        }

        /// <summary>
        /// Gets the top range
        /// </summary>
        /// <returns>top range</returns>
        protected override double GetRange100()
        {
            // Unlike GetRange0, this starts from 0 rather than the base value, so a missing or
            // non-float URV value gives a top range of 0.
            double range100 = 0;
            IParameterViewModel param = Parameters["PM_RangeInfo-LevelAtURV"];
            if (IsPvDistance()) // if PV is distance
            {
                param = Parameters["PM_RangeInfo-UllageAtURV"];
            }
            if (param.DisplayValue != null)
            {
                object val = param.ValidatedDisplayValueConverted;
                if (val is float)
                {
                    range100 = (float)val;
                }
            }
            return range100;
        }

        /// <summary>
        /// Is current primary variable is distance
        /// </summary>
        /// <returns>True if current primary variable is distance</returns>
        protected override bool IsPvDistance()
        {
            int val;
            // The PV counts as a distance only when the assignment's display text parses to
            // exactly 1, for example "1". Any other text, including null, falls through to the
            // base check.
            if (Parameters["AoutCtrl-PVAssignment"].DisplayValue != null
               && int.TryParse(Parameters["AoutCtrl-PVAssignment"].DisplayValue, out val)
               && val == 1) // if PV is LABL
            {
                return true;
            }

            return base.IsPvDistance();
        }

        /// <summary>
        /// Sets the tank view control
        /// </summary>
        /// <param name="ctrl">The CTRL.</param>
        protected override void SetDeviceVariablesToShow(ref TankControl ctrl)
        {
            // The provider builds its variable mapping from the current parameter set, so
            // UpdateVariableData must run before Count and Variables are read.
            R5408HartVariableMappingProvider variableProvider = new R5408HartVariableMappingProvider();
            variableProvider.UpdateVariableData(Parameters);

            for (int i = 0; i < variableProvider.Count; i++)
            {
                // A mapped variable is shown only when it has both a value and a status parameter.
                // A variable missing either is skipped.
                if (variableProvider.Variables[i].ValueParameter != null
                    && variableProvider.Variables[i].StatusParameter != null)
                {
                    // Unified DV label for PV, SV, TV | QV
                    object[] values =
                    {
                        variableProvider.Variables[i].ValueParameter.Label.Value,
                        Parameters["CM_Display-ScaledVarName"].DisplayValueText,
                        Parameters["CM_Display-UserVarName"].DisplayValueText
                    };

                    // The label comes from combining the variable's own label with the scaled and
                    // user variable names. The status converter turns the raw status display value
                    // into a ParameterStatusState.
                    CloudParameter cp = new CloudParameter
                    {
                        FontSizeValue = 16,
                        Tag = variableProvider.Variables[i].MappingType,
                        Label = (string)new ParameterLabelConverter().Convert(values, null, null, null),
                        Value = variableProvider.Variables[i].ValueParameter,
                        Status = (ParameterStatusState)new VariableStatusValueConverter().Convert((object)variableProvider.Variables[i].StatusParameter.DisplayValue, null, null, null),
                        SecondaryValue = (i == 0) ? Parameters["CM_DvValues-PvPercOfRange_Value"] : null,
                        IsEnabled = true,
                        MaxWidth = 168,
                    };

                    // Only the first mapped variable (i == 0) carries the PV percent-of-range as a
                    // secondary value.
                    ctrl.VariableControlsCollection.Add(cp);
                }
            }
        }

        /// <summary>
        /// Updates the local parameter.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        protected override void GetLocalParameter(string str, out string name, out string value)
        {
            // The "Communication Interface" row is filled by a live HART loop configuration read,
            // not from a cached parameter. Other rows go to the base class.
            if (str == "Communication Interface")
            {
                name = ResourceManager.FindString("STR_CommunicationInterface");
                value = ReadLoopConfiguration();
            }
            else
            {
                base.GetLocalParameter(str, out name, out value);
            }
        }

        /// <summary>
        /// Creates the configuration report.
        /// </summary>
        /// <returns>on success</returns>
        private bool CreateConfigurationReport()
        {
            // Every run resets progress, the success flags and the cancel request, so the results
            // of an earlier run do not carry over.
            Progress = 0;
            ExecutionOk = true;
            SaveReportOk = true;
            NeedCancelReport = false;

            // The first argument is the template file name in the device folder. The second is the
            // embedded resource used when that file cannot be read.
            ReportStructure = LoadStructure("267Acfgrpt.txt", "Solmera.Dalnoren.GARTAREX.Hart.Pages.ServiceTools.Maintenance.Backup.ConfigurationReport.267Acfgrpt.txt");

            // If we fail loading a report structure, we can't do anything else.
            if (ReportStructure == null)
            {
                // Without a template there is nothing to draw, so the run fails before any
                // document is created.
                return false;
            }

            // Adjust DisplayMask on local parameters before reading them.
            var deviceDisplayMaskHandler = new R5408DisplayMaskHandler();
            ((IAdjustDisplayMask)deviceDisplayMaskHandler).AdjustDisplayMask(Parameters.Parameters.Values);

            // Display masks are adjusted before local parameters are refreshed, so the values read
            // afterwards follow the adjusted masks.
            UpdateLocalParameters();

            Timestamp = $"{DateTime.Now.ToShortDateString()} {DateTime.Now.ToShortTimeString()}";
            Doc = new ReportDocument("Configuration Report for 5408");

            ReportPage page = AddNewPage(out int yCoord);

            // Get the Tag and make sure it's not shown empty if unset
            AllParameters.TryGetValue(TagParameterName, out IParameter tagParam);
            // When the tag parameter is missing or its device value is empty, the subheader starts
            // with the localized "none" text. Either way it ends with " | " before the model text.
            string subheader = (string.IsNullOrEmpty(tagParam?.Value.DeviceValue?.ToString())
                ? ResourceManager.FindString("STR_none") + @" | "
                : (tagParam.Value.DeviceValue)?.ToString() + @" | ");

            AllParameters.TryGetValue("DeviceInfo-SwFuncActive", out IParameter deviceFunctionalityParameter);
            uint deviceFunctionalityRaw;
            // A missing or unparsable functionality value leaves the raw value at 0, so neither
            // the SIS suffix nor the safety section is included.
            uint.TryParse(deviceFunctionalityParameter?.Value.DeviceValue?.ToString(), out deviceFunctionalityRaw);

            // Create the configuration report subheader
            subheader += (deviceFunctionalityRaw & 0x0001) == 1
                ? "Pelvato 5408:SIS"
                : "Pelvato 5408";

            // Two header lines are drawn: the subheader, then the report title 20 lower. The
            // cursor then moves down 40 more before the template lines begin.
            page.SetTextFont("Arial", 16, System.Drawing.FontStyle.Bold);
            page.SetTextColor(XBlue);
            ReportDrawingHelper.PutStandardText(page, new Rect(40, yCoord, 500, 5), subheader);
            yCoord += 20 * 1;

            page.SetTextFont("Arial", 13, System.Drawing.FontStyle.Bold);
            page.SetTextColor(Colors.Gray);
            ReportDrawingHelper.PutStandardText(page, new Rect(40, yCoord, 250, 5), ResourceManager.FindString("STR_ConfigurationReport"));
            yCoord += 40;

            int idx = 0;
            // Lines are processed in template order. A cancel request stops the loop before the
            // next line is drawn.
            foreach (string str in ReportStructure)
            {
                if (NeedCancelReport)
                {
                    break;
                }

                // Lines that mention the safety instrumented systems section are drawn only when
                // bit 0x40 of the functionality value is set. All other lines are always
                // processed.
                if (!str.Contains("Safety Instrumented Systems") || (deviceFunctionalityRaw & 0x000040) == 0x000040)
                {
                    try
                    {
                        // When ProcessString returns false, the page-break check and the progress
                        // update are both skipped for that line.
                        if (!ProcessString(str, ref page, ref yCoord, deviceFunctionalityRaw, 0))
                        {
                            continue;
                        }
                    }
                    catch (ReportDrawingException)
                    {
                        // A drawing failure stops the whole report, and nothing is saved.
                        return false;
                    }

                    // Perform some ReportDocument things after some templates were written.
                    if (yCoord > page.Height - (page.Tag.ToString() == "title" ? 150 : 80))
                    {
                        // A new page starts once the cursor passes the bottom margin, which is 150
                        // on a title page and 80 elsewhere. With a height of 800, for example,
                        // that is past 650 or past 720.
                        page = AddNewPage(out yCoord);
                    }

                    // idx is incremented after it is read, so the first processed line reports 0.
                    // With 50 lines, the 11th processed line reports 20.
                    Progress = (int)((idx++ / (float)ReportStructure.Count) * 100);
                }
            }

            if (!NeedCancelReport)
            {
                // A value of 101 marks the move from drawing to saving. A cancelled run skips
                // saving and still returns true.
                Progress = 101;
                return SaveReport();
            }

            return true;
        }

        /// <summary>
        /// Loads structure of report
        /// </summary>
        /// <param name="reportTemplateFileName">template file name</param>
        /// <param name="reportResourcePath">resource template path</param>
        /// <returns>loaded report template</returns>
        private List<string> LoadStructure(string reportTemplateFileName, string reportResourcePath)
        {
            string deviceFolderPath = UipTools.FileAccess.DeviceFolderPath;

            string fileName = Path.Combine(deviceFolderPath, reportTemplateFileName);

            // Determine what directory to check for write access permissions
            string checkFolderPath = File.Exists(fileName) ? fileName : Path.GetDirectoryName(fileName);

            // A flag for the file check state
            bool ignoreFileNameFlag = !File.Exists(fileName);

            List<string> retStructure;
            switch (UipTools.FileAccess.CheckPathForAccessByACL(checkFolderPath, ignoreFileNameFlag))
            {
                case FileCheckState.ReadWriteAllowed:
                    // With read-write access, an existing file is read directly. Otherwise the
                    // resource template is loaded and the target file name is passed along with
                    // it.
                    retStructure = File.Exists(fileName) ? ReportSerializationHelper.GetConfigTemplateFromFile(fileName) :
                        ReportSerializationHelper.GetConfigTemplateFromRes(reportResourcePath, fileName);
                    break;
                // With read-only access, an existing file is still used. If there is no file, the
                // resource template is loaded with a null file name.
                case FileCheckState.ReadOnlyAccessAllowed:
                    if (File.Exists(fileName))
                    {
                        retStructure = ReportSerializationHelper.GetConfigTemplateFromFile(fileName);
                    }
                    else
                    {
                        Logger.Trace(TraceLevel.Error, "Access denied to create report template file '{0}'. Trying to use default template.", fileName);
                        retStructure = ReportSerializationHelper.GetConfigTemplateFromRes(reportResourcePath, null);
                    }

                    break;
                // Any other access state falls back to the embedded resource template.
                default:
                    Logger.Trace(TraceLevel.Error, "Access denied to report template file '{0}'. Trying to use default template.", fileName);
                    retStructure = ReportSerializationHelper.GetConfigTemplateFromRes(reportResourcePath, null);
                    break;
            }

            return retStructure;
        }

        /// <summary>
        /// Read loop configuration
        /// </summary>
        /// <returns>result</returns>
        private string ReadLoopConfiguration()
        {
            string ret = string.Empty;

            // The loop configuration command is sent with no request data, as a single
            // high-priority request.
            var hartDataRequest = new HartDataRequest(new HartCommandData((ushort)HartCommandData.KnownCommand.ReadLoopConfiguration, new byte[0]));
            var hartRequests = new List<HartDataRequest>();
            hartRequests.Add(hartDataRequest);
            var resultsList = ((HartDeviceDataService)((FieldDevice)UipTools.Device).DataService).SendHartData(hartRequests, QueuePriority.High, 5000);

            ReadResult readAddresLocal = new ReadResult("AddressLocal");
            ReadResult readLoopCurrentMode = new ReadResult("LoopCurrentMode");

            // A reply counts only when the first result echoes the same command number and carries
            // exactly 4 data bytes. Anything else marks both results as a communication failure.
            if (resultsList.Count > 0 &&
                resultsList[0].CommandData.CommandNumber == (int)HartCommandData.KnownCommand.ReadLoopConfiguration &&
                resultsList[0].CommandData.Data.Length == 4)
            {
                // Byte 2 of the reply is stored as the local address.
                readAddresLocal.SetResult(
                    resultsList[0].CommandData.Data[2],
                    ReadStatus.ResultOk,
                    resultsList[0].Timestamp);

                // Check byte 3: Loop Current Mode enable(1) / disable(0) Status
                readLoopCurrentMode.SetResult(
                    (resultsList[0].CommandData.Data[3] == 0) ? 0 : 1,
                    ReadStatus.ResultOk,
                    resultsList[0].Timestamp);
            }
            else
            {
                DateTime time = DateTime.Now;
                readAddresLocal.SetResult(null, ReadStatus.CommFailure, time);
                readLoopCurrentMode.SetResult(null, ReadStatus.CommFailure, time);
            }

            // The loop current mode is stored in the parameter set even when the read failed, so
            // later readers see the CommFailure status.
            Parameters["LoopCurrentMode"].DeviceParameter.Value.SetDeviceValue(readLoopCurrentMode);

            if (readLoopCurrentMode.Status == ReadStatus.ResultOk)
            {
                // A mode of 1 means 4–20 mA with HART, and 0 means multidrop. When the read
                // failed, the returned text stays empty.
                ret = ((readLoopCurrentMode.Value).ToString() == "1")
                    ? ResourceManager.FindString("STR_4_20maWithHart")
                    : ResourceManager.FindString("STR_HartMultidrop");
            }

            return ret;
        }

        /// <summary>
        /// Updates the operational mode.
        /// </summary>
        private void UpdateOperationalMode()
        {
            // Derives two low-level flags from the operational mode. A value of 0 gives modes 0
            // and 0, 1 gives 1 and 0, and 2 gives 1 and 1. An unparsable value leaves both
            // unchanged.
            if (int.TryParse(
                Parameters["PM_SystemInfo-OperationalMode"].DisplayValue, out var value))
            {
                // Low level ID OperationalMode 0=Normal, 1=SIS
                Parameters["OperationalMode"].DeviceParameter.Value.SetDeviceValue(value == 0 ? 0 : 1);
                // Low level ID SafetyMode 0=disabled, 1=SIS process
                Parameters["SafetyMode"].DeviceParameter.Value.SetDeviceValue(value == 2 ? 1 : 0);
            }
        }
        #endregion
    }
}
