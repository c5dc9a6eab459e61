/*
 * Builds the fieldbus configuration report for the 5408 device and adapts the base report drawing
 * to it. A refresh callback runs CreateConfigurationReport. That method resets the progress and
 * status flags and loads the template lines from the device folder or an embedded resource. It
 * then draws a title block and passes each template line to ProcessString, adding pages as the
 * offset nears the bottom. The overrides hide range percent labels on the echo curve and the tank,
 * take the 100 range from the reference height, add one cloud per fully mapped variable, and draw
 * one parameter's option bitmask as yes/no rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.GARTAREX;
using Solmera.Dalnoren.GARTAREX.Pages;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Chart.EchoCurve;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.UI.Pages.Converters;
using Solmera.Dalnoren.UI.Pages.ServiceTools;
using Solmera.Dalnoren.UI.Pages.ServiceTools;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
  public class ConfigurationReportCreator : ConfigurationReportCreatorBase
  {
    public ConfigurationReportCreator(UipUiTools uipTools, IPage parentPage)
      : base(uipTools,  parentPage)
    {
      // CreateConfigurationReport reads the device tag for the title from this parameter.
      TagParameterName = "RB.PD_TAG";
      // Relabels the entry with value 9 in this parameter's item list to the user-defined variable
      // string. A missing validation list or entry skips the change, because a null entry fails
      // the type test.
      ValueWithItemsParameterValidation<uint> validationData1 =
        Parameters["PM_ScaledVar-InputVariable"].ValidationInfo as ValueWithItemsParameterValidation<uint>;
      if (validationData1 != null)
      {
        ParameterValidationEntry<uint> entry1 = validationData1.Items.Find(t =>
        {
          if (t.Value == 9U)
            return true;
          return false;
        });
        if (entry1 is LocalizedEnumeratedParameterEntry)
        {
          LocalizedEnumeratedParameterEntry parameterEntry1 = entry1 as LocalizedEnumeratedParameterEntry;
          parameterEntry1.Label.Reference = "STR_UserDefinedVariable";
        }
      }
      // Applies the same relabelling to the source parameter. The early returns below are harmless
      // because this is the constructor's last step.
      ValueWithItemsParameterValidation<uint> validationData2 =
        Parameters["PM_MeasVars-POR_SourceDV"].ValidationInfo as ValueWithItemsParameterValidation<uint>;
      if (validationData2 == null)
        return;
      ParameterValidationEntry<uint> entry2 = validationData2.Items.Find(t =>
      {
        if ((int) t.Value == 9)
          return true;
        return false;
      });
      if (!(entry2 is LocalizedEnumeratedParameterEntry))
        return;
      LocalizedEnumeratedParameterEntry parameterEntry2 = entry2 as LocalizedEnumeratedParameterEntry;
      parameterEntry2.Label.Reference = "STR_UserDefinedVariable";
    }

    protected override void RefreshValuesCallback()
    {
      // On success ExecutionOk keeps the true value set at the start of CreateConfigurationReport.
      // A failed template load, a drawing exception or a failed save marks the run failed. A
      // cancelled run returns true and so is not marked failed.
      if (CreateConfigurationReport())
        return;
      ExecutionOk = false;
    }

    protected override EchoCurveChart CreateEchoCurveChart(EchoCurveDescription data, DeviceControlSealType sealType,
      DeviceControlAntennaType antennaType)
    {
      EchoCurveChart echoCurveChart = base.CreateEchoCurveChart(data, sealType, antennaType);
      echoCurveChart.IsRangePercentLabelShown = false;
      return echoCurveChart;
    }

    protected override void SetTankDimensions(TankControl tankControl)
    {
      base.SetTankDimensions(tankControl);
      tankControl.IsRangePercentLabelShown = false;
    }

    protected override double GetRange100()
    {
      // Stays 0.0 when the reference height has no display value or its converted value is not a
      // float.
      double range100 = 0.0;
      IParameterViewModel parameter = Parameters["PM_Tank-ReferenceHeight"];
      if (parameter.DisplayValue != null)
      {
        object value = parameter.ValidatedDisplayValueConverted;
        if (value is float)
          range100 = (float) value;
      }
      return range100;
    }

    protected override void SetDeviceVariablesToShow(ref TankControl ctrl)
    {
      var mappingProvider = new R5408FieldbusVariableMappingProvider(7);
      // Refreshes the variable mapping from this page's parameters before it is read below.
      mappingProvider.UpdateVariableData(Parameters);
      for (int index = 0; index < mappingProvider.Count; ++index)
      {
        // Variables without either a value or a status parameter are skipped, so the tank shows
        // only fully mapped variables.
        if (mappingProvider.Variables[index].ValueParameter != null && mappingProvider.Variables[index].StatusParameter != null)
        {
          CloudParameter cloudParameter = new CloudParameter();
          cloudParameter.FontSizeValue = 16.0;
          cloudParameter.Tag = mappingProvider.Variables[index].MappingType;
          // The label converter gets the variable's own label plus the display names set for the
          // scaled and user-defined variables.
          object[] values = new object[3];
          values[0] = mappingProvider.Variables[index].ValueParameter.Label.Value;
          values[1] = Parameters["CM_Display-ScaledVarName"].DisplayValueText;
          values[2] = Parameters["CM_Display-UserVarName"].DisplayValueText;
          cloudParameter.Label = (string) new ParameterLabelConverter().Convert(values, null, null, null);
          cloudParameter.Value = mappingProvider.Variables[index].ValueParameter;
          // Turns the status parameter's display value into the status state shown on the cloud.
          cloudParameter.Status = (ParameterStatusState) new VariableStatusValueConverter().Convert(mappingProvider.Variables[index].StatusParameter.DisplayValue, null, null, null);
          cloudParameter.SecondaryValue = null;
          cloudParameter.IsEnabled = true;
          cloudParameter.MaxWidth = 168.0;
          ctrl.VariableControlsCollection.Add(cloudParameter);
        }
      }
    }

    protected override void DrawParameterByName(string parameterName, ref int currentOffset, ref ReportPage page,
      uint softwareOptions, uint pvOptions)
    {
      // This parameter holds the option bitmask that CreateConfigurationReport parsed into
      // pvOptions. Every other name uses the base drawing.
      if (parameterName == "CM_HostData-Scratch_49")
      {
        // Rows are drawn in this order, not in mask order. Each mask is a single bit.
        var measVariables = new[]
        {
          new { mask = 1U, name = "SurfaceLevel" },
          new { mask = 2U, name = "SurfaceDistance" },
          new { mask = 16U, name = "Volume" },
          new { mask = 128U, name = "ScaledVariable" },
          new { mask = 64U, name = "SignalQuality" },
          new { mask = 512U, name = "AuxPercOfRange" },
          new { mask = 1024U, name = "STR_UserDefinedVariable" }
        };
        foreach (var t in measVariables)
        {
          // The row reads Yes when the mask's bit is set. For example, pvOptions 19 (1+2+16) gives
          // Yes for SurfaceLevel, SurfaceDistance and Volume and No for the other four.
          string str = ((int) pvOptions & (int) t.mask) == (int) t.mask
            ? ResourceManager.FindString("STR_Yes")
            : ResourceManager.FindString("STR_No");
          ReportDrawingHelper.DrawNameValue(page, ResourceManager.FindString(t.name), str, ref currentOffset);
          // Starts a new page once the offset passes the page height minus 150 on the title page,
          // or minus 80 on other pages. The caller receives the new page and offset through the
          // ref parameters.
          if (currentOffset > page.Height - ((page.Tag == "title") ? 150 : 80))
            page = AddNewPage(out currentOffset);
        }
      }
      else
        base.DrawParameterByName(parameterName, ref currentOffset, ref page, softwareOptions, pvOptions);
    }

    private bool CreateConfigurationReport()
    {
      // Resets the run state so that each refresh starts clean. RefreshValuesCallback relies on
      // ExecutionOk being true unless a failure occurs.
      Progress = 0;
      ExecutionOk = true;
      SaveReportOk = true;
      NeedCancelReport = false;
      ReportStructure = LoadStructure("11515408cfgrpt.txt",
        "Solmera.Dalnoren.GARTAREX.Fieldbus.Pages.ServiceTools.Maintenance.Backup.ConfigurationReport.11515408cfgrpt.txt");
      if (ReportStructure == null)
        return false;
      R5408DisplayMaskHandler.AdjustDisplayMask(Parameters.Parameters.Values);
      UpdateLocalParameters();
      Timestamp = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
      Doc = new ReportDocument("Configuration Report for 5408");
      int currentOffset;
      ReportPage page = AddNewPage(out currentOffset);
      IParameter scratch49Parameter;
      AllParameters.TryGetValue("CM_HostData-Scratch_49", out scratch49Parameter);
      uint pvOptions;
      // A missing parameter, a null device value or unparsable text leaves pvOptions at 0, so
      // every option row reads No.
      uint.TryParse(scratch49Parameter?.Value.DeviceValue?.ToString(), out pvOptions);
      IParameter parameter2;
      AllParameters.TryGetValue(TagParameterName, out parameter2);
      // The title prefix is the device tag, or the localized none string when the tag is empty,
      // followed by a separator.
      var tagText = string.IsNullOrEmpty(parameter2?.Value.DeviceValue?.ToString())
        ? ResourceManager.FindString("STR_none") + " | "
        : parameter2.Value.DeviceValue?.ToString() + " | ";
      AllParameters.TryGetValue("DeviceInfo-SwFuncActive", out parameter2);
      uint softwareOptions;
      // Uses the same fallback: softwareOptions is 0 when the parameter is absent or unparsable.
      uint.TryParse(parameter2?.Value.DeviceValue?.ToString(), out softwareOptions);
      var title = tagText + "Pelvato 5408";
      page.SetTextFont("Arial", 16.0, System.Drawing.FontStyle.Bold);
      page.SetTextColor(XBlue);
      ReportDrawingHelper.PutStandardText(page, new Rect(40.0, currentOffset, 500.0, 5.0), title);
      // The header sits 20 units below the title, and the body starts 40 units below the header.
      int headerOffset = currentOffset + 20;
      page.SetTextFont("Arial", 13.0, System.Drawing.FontStyle.Bold);
      page.SetTextColor(Colors.Gray);
      ReportDrawingHelper.PutStandardText(page, new Rect(40.0, headerOffset, 250.0, 5.0),
        ResourceManager.FindString("STR_ConfigurationReport"));
      int bodyOffset = headerOffset + 40;
      int drawnLineCount = 0;
      foreach (string line in ReportStructure)
      {
        if (NeedCancelReport)
          break;
        try
        {
          // Lines for which ProcessString returns false skip the page check and add nothing to the
          // progress.
          if (!ProcessString(line, ref page, ref bodyOffset, softwareOptions, pvOptions))
            continue;
        }
        catch (ReportDrawingException)
        {
          // A drawing error abandons the whole report without saving it.
          return false;
        }
        if (bodyOffset > page.Height - ((page.Tag == "title") ? 150 : 80))
          page = AddNewPage(out bodyOffset);
        // The post-increment uses the count before this line, so the first drawn line reports 0.
        // For example, the 51st drawn line of a 200-line template gives 25.
        Progress = (int) (drawnLineCount++ / (float) ReportStructure.Count * 100.0);
      }
      // A cancelled report stops without saving but still returns true.
      if (NeedCancelReport)
        return true;
      // Progress goes past 100 just before the save.
      Progress = 101;
      return SaveReport();
    }

    private List<string> LoadStructure(string reportTemplateFileName, string reportResourcePath)
    {
      string deviceFolderPath = ((Solmera.Dalnoren.Framework.UipTools) UipTools).FileAccess.DeviceFolderPath;
      string path = Path.Combine(deviceFolderPath, reportTemplateFileName);
      // An existing template is checked for access directly. Otherwise its folder is checked, with
      // needsAcl set to true.
      string directoryName = File.Exists(path) ? path : Path.GetDirectoryName(path);
      bool needsAcl = !File.Exists(path);
      switch (((Solmera.Dalnoren.Framework.UipTools) UipTools).FileAccess.CheckPathForAccessByACL(directoryName, needsAcl))
      {
        case FileCheckState.Avaliable:
          // With access, an existing file is read. Otherwise the embedded default is loaded and
          // the target path is passed along with it.
          return File.Exists(path)
            ? ReportSerializationHelper.GetConfigTemplateFromFile(path)
            : ReportSerializationHelper.GetConfigTemplateFromRes(reportResourcePath, path);
        case FileCheckState.AvaliableForCreate:
          if (File.Exists(path))
            return ReportSerializationHelper.GetConfigTemplateFromFile(path);
          Logger.Trace(TraceLevel.Info,
            "Access denied to create report template file '{0}'. Trying to use default template.",
            path);
          // When the template file does not exist, the embedded default is loaded with a null
          // path.
          return ReportSerializationHelper.GetConfigTemplateFromRes(reportResourcePath, null);
        default:
          // For any other access state, the embedded default is loaded with a null path.
          Logger.Trace(TraceLevel.Info, "Access denied to report template file '{0}'. Trying to use default template.",
            path);
          return ReportSerializationHelper.GetConfigTemplateFromRes(reportResourcePath, null);
      }
    }
  }
}
