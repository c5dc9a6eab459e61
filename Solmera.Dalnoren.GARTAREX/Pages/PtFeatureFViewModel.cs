/*
 * Builds the Feature F proof-test wizard: a smart echo level check, then one independent level or
 * distance check, then a summary page. The constructor gathers device parameters and builds a
 * single step container with PtStepsViewModelBuilder. It fills the container with five pages in
 * this order: smart echo measurement, loop-current entry, loop-current deviation, independent
 * measurement entry and its deviation. The step pages and the two PtStepResult rows point at the
 * same LocalParameters entries. InitLocalParameters registers those entries under the names the
 * constructor later looks up.
 */
namespace Solmera.Dalnoren.GARTAREX.Pages
{
  using Solmera.Dalnoren.Framework;
  using Solmera.Dalnoren.UI;
  using Solmera.Dalnoren.UI.Controls;
  using Solmera.Dalnoren.UI.Controls.Tank;
  using Solmera.Dalnoren.UI.Pages;
  using System;

  /// <summary>
  /// This class contains the view model for Proof Test - Feature F.
  /// </summary>
  public class PtFeatureFViewModel : ProofTestWizardRootPage
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PtFeatureFViewModel"/> class.
    /// </summary>
    /// <param name="uipTools">An structure with the different tools to handle the instruments information.</param>
    /// <param name="parentPage">Parent page.</param>
    /// <param name="variableMapping">The variable mapping provider.</param>
    public PtFeatureFViewModel(UipUiTools uipTools, IPage parentPage, VariableMappingProvider variableMapping)
      : base(uipTools, parentPage)
    {
      // The same reference string is later passed to the summary page as PtFeatureName, so
      // changing it changes both the wizard label and the feature name shown in the summary.
      Label.Reference = "STR_FeatureF";
      // This type is handed to PtSummaryViewModel together with Results at the end of the
      // constructor.
      this.ProofTestType = PtType.TwoIndependentLevelPerCheckSmartEcho;
      // The step container receives the same flag after its pages have been added.
      this.IsSmartEchoTest = true;

      // Proof Test Smart Echo Steps
      var proofTestSmartEchoSteps =
        new PtStepsViewModelBuilder(uipTools, this)
          .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
          .SetDeviceControlInformation(DeviceControlTransmitterHeadType.TwoWire, new DeviceControlInformationProvider())
          .SetBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
          .SetCurrentParameters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status")
          .SetDistanceParameters("CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status")
          .SetHeightParameters("PM_Tank-ReferenceHeight", "PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight")
          .SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status", "SmartEchoLevelLocal", "PM_HLA_Info-ReflLevel")
          .SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
          .SetUllageRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
          .SetPvPercentOfRangeParameters("CM_DvValues-PvPercOfRange_Value", "CM_DvValues-PvPercOfRange_Status")
          .SetShapeAndWidthParameters("PM_Tank-TankShape", "PM_Tank-TankShapeWidth")
          .SetTopEndParameters("PM_Tank-TankTopShape", "PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
          .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
          .SetMappingParameters(variableMapping, new[] { "AoutCtrl-PVAssignment" })
          .AnalogOutputInformation("CM_DvValues-Current_Value", "CM_DvValues-Current_Status", "AoutInfo-AoutStatus")
          .AlertInformation(AlertMap, AlertsCountMask, "AlertBitTree-AlertSummary")
          .SetBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
          .SetTankShapeSizeParameters("PM_Tank-TankShapeWidth", "PM_Tank-EndShapeLength")
          .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
          .TankShape("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankEndShape")
          .SetRangeValueParameters("AoutCtrl-LowerRangeValue", "AoutCtrl-UpperRangeValue")
          .Build();

      // Device parameters read later in this constructor are added first: Level_Value and
      // Ullage_Value feed the level-or-distance branch, and Current_Value feeds the loop-current
      // entry page.
      Parameters.AddParameter("CM_DvValues-Level_Value");
      Parameters.AddParameter("AlertBitTree-AlertSummary");
      Parameters.AddParameter("CM_DvValues-Ullage_Value");
      Parameters.AddParameter("CM_DvValues-Current_Value");
      Parameters.AddParameter("AoutCtrl-PVAssignment");
      // Refreshed here because the branch further down compares its DisplayValue while the pages
      // are built; the choice is made once, during construction, and the pages keep whatever was
      // picked.
      Parameters["AoutCtrl-PVAssignment"].RefreshValue();

      #region SmartEcho Test

      // This title is shared by all three smart echo pages, and the same resource key labels the
      // first row of Results.
      var smartEchoLevelTestTitle = new LocalizedString("STR_SmartEchoLevelTest");
      var smartEchoSubTitle = new LocalizedString("STR_ProofTestSmartEchoSubTitle");
      var deviationSubTitle = new LocalizedString("STR_DeviationSubTitle");
      var measuredValueSubTitle = new LocalizedString("STR_MeasuredValueViewSubTitle");
      var measuredLoopCurrent = new LocalizedString("STR_MeasuredLoopCurrent");
      var measuredLoopCurrentInfo = new LocalizedString("STR_MeasuredLoopCurrentInfo");
      var calculatedDeviationInfo = new LocalizedString("STR_PtCalculatedDeviationInfo");

      // The smart echo measurement page gets the container's refresh list and the root's
      // SmartEchoModeSwitcher; the smart echo deviation page receives the same switcher.
      var proofTestSmartEchoStep = new PtMeasureSmartEchoViewModel(uipTools, proofTestSmartEchoSteps)
      {
        Title = smartEchoLevelTestTitle,
        SubTitle = smartEchoSubTitle,
        RefreshParametersList = proofTestSmartEchoSteps.RefreshParametersList,
        SmartEchoModeSwitcher = SmartEchoModeSwitcher,
        HandledValueType = PtStepHandledValueType.SmartEchoLevel
      };

      // The user's loop-current reading goes into the MeasuredOutput4mA local parameter, and the
      // live Current_Value is passed as the dynamic target. Like the independent measurement page,
      // it is built with CanMoveBack set to false.
      var proofTestMeasuredValue = new PtMeasuredValueViewModel(uipTools, proofTestSmartEchoSteps)
      {
        Title = smartEchoLevelTestTitle,
        SubTitle = measuredValueSubTitle,
        TargetOutputParameter = LocalParameters[TargetOutput4mAParameterName],
        MeasuredValue = LocalParameters[MeasuredOutput4mAParameterName],
        DynamicTargetOutputParameter = Parameters["CM_DvValues-Current_Value"],
        MeasuredValueLabel = measuredLoopCurrent,
        MeasuredInfo = measuredLoopCurrentInfo,
        CanMoveBack = false,
        HandledValueType = PtStepHandledValueType.SmartEchoLevel
      };

      // ProofTestStepIndex 0 matches the position of the smart echo row in Results, which reads
      // the same target, measured and deviation parameters.
      var proofTestCalculatedValue = new PtCalculatedValueViewModel(uipTools, proofTestSmartEchoSteps)
      {
        Title = smartEchoLevelTestTitle,
        SubTitle = deviationSubTitle,
        TargetOutputParameter = LocalParameters[TargetOutput4mAParameterName],
        MeasuredValueParameter = LocalParameters[MeasuredOutput4mAParameterName],
        CalculatedDeviationParameter = LocalParameters[CalculatedDeviation4mAParameterName],
        SmartEchoModeSwitcher = SmartEchoModeSwitcher,
        CalculatedDeviationInfo = calculatedDeviationInfo,
        ProofTestStepIndex = 0,
        HandledValueType = PtStepHandledValueType.SmartEchoLevel
      };
      // Only the step-finished event is hooked here; OnProofTestFinished is attached to the last
      // deviation page instead.
      proofTestCalculatedValue.ProofTestStepFinished += OnStepFinished;
      // These three Add calls place the smart echo pages ahead of the two independent-level pages
      // added further down.
      proofTestSmartEchoSteps.Pages.Add(proofTestSmartEchoStep);
      proofTestSmartEchoSteps.Pages.Add(proofTestMeasuredValue);
      proofTestSmartEchoSteps.Pages.Add(proofTestCalculatedValue);
      proofTestSmartEchoSteps.IsSmartEchoTest = true;
      #endregion

      #region Independent Level

      // The independent check depends on the PV assignment. A DisplayValue of exactly "0" selects
      // the level wording with Level_Value as the live target. Any other text selects the distance
      // wording with Ullage_Value; for example, a DisplayValue of "1" produces the distance
      // verification titles.
      LocalizedString title, subTitle, measuredValue, label, deviationInfo;
      IParameterViewModel dynamicTargetValueParameter;
      // Check if the Analog Output PV is set or not.
      if (Parameters["AoutCtrl-PVAssignment"].DisplayValue.Equals("0"))
      {
        title = new LocalizedString("STR_ProofTest_LevelVerification");
        subTitle = new LocalizedString("STR_IndependentLevelMeasurementMsg");
        measuredValue = new LocalizedString("STR_IndependentLevelMeasurement");
        label = new LocalizedString("STR_IndependentLevelInfo");
        // deviationInfo also labels the second row of Results, so the summary row follows the same
        // level-or-distance choice as the pages.
        deviationInfo = new LocalizedString("STR_LevelVerification");
        dynamicTargetValueParameter = Parameters["CM_DvValues-Level_Value"];
      }
      else
      {
        title = new LocalizedString("STR_ProofTest_DistanceVerification");
        subTitle = new LocalizedString("STR_IndependentDistanceMeasurementMsg");
        measuredValue = new LocalizedString("STR_IndependentDistanceMeasurement");
        label = new LocalizedString("STR_IndependentDistanceInfo");
        deviationInfo = new LocalizedString("STR_PTDistanceVerification");
        dynamicTargetValueParameter = Parameters["CM_DvValues-Ullage_Value"];
      }

      // The independent deviation page uses this info text and, unlike the smart echo deviation
      // page, gets no SmartEchoModeSwitcher.
      var newCalculatedDeviationInfo = new LocalizedString("STR_IndependentLevelCalculatedInfo");

      // Independent measurement entry: LocalLevel1 is the target, the user's reading goes into
      // IndependentLevelMeasured1, and the device value chosen in the branch is passed as the
      // dynamic target. HandledValueType is Level in both branches.
      var firstProofTestMeasuredValue = new PtMeasuredValueViewModel(uipTools, proofTestSmartEchoSteps)
      {
        Title = title,
        SubTitle = subTitle,
        TargetOutputParameter = LocalParameters[LocalLevel1Parameter],
        DynamicTargetOutputParameter = dynamicTargetValueParameter,
        MeasuredValue = LocalParameters[IndependentLevelMeasuredParameterName1],
        MeasuredValueLabel = measuredValue,
        MeasuredInfo = label,
        CanMoveBack = false,
        TankViewPreset = TankViewPresetsType.SmartEctrl,
        HandledValueType = PtStepHandledValueType.Level
      };

      // Step index 1 matches the second row of Results, which reads the same three length
      // parameters.
      var firstProofTestCalculatedValue = new PtCalculatedValueViewModel(uipTools, proofTestSmartEchoSteps)
      {
        Title = title,
        SubTitle = deviationSubTitle,
        TargetOutputParameter = LocalParameters[LocalLevel1Parameter],
        MeasuredValueParameter = LocalParameters[IndependentLevelMeasuredParameterName1],
        CalculatedDeviationParameter = LocalParameters[CalculatedDeviationLevelParameterName1],
        CalculatedDeviationInfo = newCalculatedDeviationInfo,
        ProofTestStepIndex = 1,
        TankViewPreset = TankViewPresetsType.SmartEctrl,
        HandledValueType = PtStepHandledValueType.Level
      };
      firstProofTestCalculatedValue.ProofTestStepFinished += OnStepFinished;
      // This last deviation page is the only one wired to OnProofTestFinished; the smart echo
      // deviation page raises only step-finished.
      firstProofTestCalculatedValue.ProofTestFinished += OnProofTestFinished;
      proofTestSmartEchoSteps.Pages.Add(firstProofTestMeasuredValue);
      proofTestSmartEchoSteps.Pages.Add(firstProofTestCalculatedValue);
      #endregion

      // The single step container goes onto the root's Pages before the summary page, so the
      // summary follows all step pages.
      base.Pages.Add(proofTestSmartEchoSteps);


      // Each row refers to the same LocalParameters entries the step pages read and write. The
      // rows are ordered smart echo first, independent check second, matching step indexes 0 and
      // 1.
      Results = new[]
      {
        new PtStepResult(new LocalizedString("STR_SmartEchoLevelTest")) { DeviceValue = LocalParameters[TargetOutput4mAParameterName], 
          MeasuredValue = LocalParameters[MeasuredOutput4mAParameterName], 
            CalculatedDeviation = LocalParameters[CalculatedDeviation4mAParameterName]},
        new PtStepResult(deviationInfo) { DeviceValue = LocalParameters[LocalLevel1Parameter], MeasuredValue = LocalParameters[IndependentLevelMeasuredParameterName1], CalculatedDeviation = LocalParameters[CalculatedDeviationLevelParameterName1]}
      };

      // Results must be assigned before this point because the summary is constructed with that
      // array and ProofTestType.
      var resultViewModel = new PtSummaryViewModel(UipTools, this, false, Results, ProofTestType)
      {
        SummaryTitle = new LocalizedString("STR_PTSummary"),
        PrintReportInfo = new LocalizedString("STR_PTFinishInfo"),
        InfoHeader = new LocalizedString("STR_PTInfo"),
        ResultHeader = new LocalizedString("STR_PTResults"),
        DeviceInfoHeader = new LocalizedString("STR_DeviceInformation"),
        PtLabel = new LocalizedString("STR_PTProcedure"),
        PtFeatureName = new LocalizedString(Label.Reference),
        PtRunningDate = new LocalizedString("STR_PTPerformedDate")
      };
      this.Pages.Add(resultViewModel);
    }

    /// <summary>
    /// Gets the name of the page.
    /// </summary>
    public override string Name => "Proof Test (F)";

    /// <summary>
    /// Initializes the local parameters.
    /// </summary>
    protected override void InitLocalParameters()
    {
      // The three mA parameters are bounded from 0 to 100, and min is also passed as the third
      // validation argument.
      var min = 0f; // Minimum Current Value
      const float Max = 100f; // Maximum Current Value

      this.LocalParameters.AddParameter(
        ParameterFactory.Create(
          new ParameterInfo(
            TargetOutput4mAParameterName,
            ParameterClass.DeviceClass,
            ParameterType.ValueParameter),
            new ValueParameterValidation<float>(min, Max, min)));

      // Each mA parameter gets a fixed unit string right after it is registered, looked up again
      // by the same name.
      this.LocalParameters[TargetOutput4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

      this.LocalParameters.AddParameter(
        ParameterFactory.Create(
          new ParameterInfo(
            MeasuredOutput4mAParameterName,
            ParameterClass.DeviceClass,
            ParameterType.ValueParameter),
          new ValueParameterValidation<float>(min, Max, min)));

      this.LocalParameters[MeasuredOutput4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

      // The deviation may take any float value, so a negative result passes validation where the 0
      // to 100 range of the other two mA parameters would not.
      this.LocalParameters.AddParameter(
        ParameterFactory.Create(
          new ParameterInfo(
            CalculatedDeviation4mAParameterName,
            ParameterClass.DeviceClass,
            ParameterType.ValueParameter),
          new ValueParameterValidation<float>(float.MinValue, float.MaxValue, min)));

      this.LocalParameters[CalculatedDeviation4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";
      
      
      // These are the bounds for the measured and reference level parameters. For example, a
      // measured level of 1200 lies outside them, while -5 lies inside.
      const float MinLevel = -1000;
      const float MaxLevel = 1000;

      // The three length parameters store values in the LengthUnit_m device unit and show them in
      // PresentationLengthUnit through the device model's converter; all three wrappers share
      // these objects.
      var lengthUnit = UipTools.Device.GetParameter("LengthUnit_m");
      var loopLengthUnit = UipTools.Device.GetParameter("PresentationLengthUnit");
      var deviceUnitConverter = UipTools.Device.Model.UnitConverter;
      // The level deviation is unbounded like the mA deviation, with 0 as the third validation
      // argument.
      var parameter2 = ParameterFactory.Create(
        new ParameterInfo(
          CalculatedDeviationLevelParameterName1,
          ParameterClass.DeviceClass,
          ParameterType.ValueParameter),
        new ValueParameterValidation<float>(float.MinValue, float.MaxValue, 0));

      // The device unit is set before wrapping, so the FloatParameterViewModel is created around a
      // parameter that already carries it.
      parameter2.Unit.DeviceUnit = lengthUnit;
      // Unlike the mA parameters, the length parameters are added as FloatParameterViewModel
      // wrappers with ParameterHandling.Local instead of as the bare created parameter.
      this.LocalParameters.AddParameter(
        new FloatParameterViewModel(parameter2, loopLengthUnit, ParameterHandling.Local, deviceUnitConverter));

      var parameter3 = ParameterFactory.Create(
        new ParameterInfo(
          IndependentLevelMeasuredParameterName1,
          ParameterClass.DeviceClass,
          ParameterType.ValueParameter),
        new ValueParameterValidation<float>(MinLevel, MaxLevel, 0));

      parameter3.Unit.DeviceUnit = lengthUnit;
      this.LocalParameters.AddParameter(
        new FloatParameterViewModel(parameter3, loopLengthUnit, ParameterHandling.Local, deviceUnitConverter));

      // LocalLevel1 is the target for the independent check and uses the same bounds as the
      // measured level.
      var parameter4 = ParameterFactory.Create(
        new ParameterInfo(
          LocalLevel1Parameter,
          ParameterClass.DeviceClass,
          ParameterType.ValueParameter),
        new ValueParameterValidation<float>(MinLevel, MaxLevel, 0));

      parameter4.Unit.DeviceUnit = lengthUnit;
      this.LocalParameters.AddParameter(
        new FloatParameterViewModel(parameter4, loopLengthUnit, ParameterHandling.Local, deviceUnitConverter));

      // The base initialization runs only after all of this class's local parameters are
      // registered.
      base.InitLocalParameters();
    }
  }
}
