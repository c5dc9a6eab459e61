/*
 * Builds the Feature G proof-test wizard: an analog output check at two loop currents, followed by
 * a summary page. A step container from PtStepsViewModelBuilder holds two triples of pages, each
 * made of a set-output page, a measured-current entry and a deviation page, first for 4 mA and
 * then for 20 mA. Each set-output page forwards its simulation and tank events to the container.
 * The step pages and Results refer to the same six mA LocalParameters entries, which
 * InitLocalParameters registers under the names the constructor looks up.
 */
namespace Solmera.Dalnoren.GARTAREX.Pages
{
  using Solmera.Dalnoren.Framework;
  using Solmera.Dalnoren.UI;
  using Solmera.Dalnoren.UI.Controls;
  using Solmera.Dalnoren.UI.Controls.Tank;
  using Solmera.Dalnoren.UI.Pages;

  /// <summary>
  /// This class contains the view model for Proof Test - Feature G.
  /// </summary>
  public class PtFeatureGViewModel : ProofTestWizardRootPage
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PtFeatureGViewModel" /> class.
    /// </summary>
    /// <param name="uipTools">An structure with the different tools to handle the instruments information.</param>
    /// <param name="parentPage">Parent page.</param>
    /// <param name="variableMapping">The variable mapping provider.</param>
    public PtFeatureGViewModel(UipUiTools uipTools, IPage parentPage, VariableMappingProvider variableMapping)
      : base(uipTools, parentPage)
    {
      // The same reference string is reused as PtFeatureName on the summary page.
      this.Label.Reference = "STR_FeatureG";
      // This type is passed to PtSummaryViewModel with Results at the end of the constructor.
      this.ProofTestType = PtType.AnalogOutputPerCheck;

      // Analog Output Test Flow
      var analogOutputProofTestSteps =
        new PtStepsViewModelBuilder(uipTools, this)
          .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
          .SetDeviceControlInformation(DeviceControlTransmitterHeadType.TwoWire, new DeviceControlInformationProvider())
          .SetBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
          .SetCurrentParameters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status")
          .SetDistanceParameters("CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status")
          .SetHeightParameters("PM_Tank-ReferenceHeight", "PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight")
          .SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status", null, null)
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

      // Only the alert summary is added to Parameters here; the builder receives the level,
      // distance and current parameter names directly.
      Parameters.AddParameter("AlertBitTree-AlertSummary");
      var analogOutputSubTitle = new LocalizedString("STR_AnalogOutputVerification1OutOf2");
      var subTitle = new LocalizedString("STR_ProofTestAnalog1SubTitle");
      var measuredValueSubTitle = new LocalizedString("STR_MeasuredValueViewSubTitle");
      var measuredLoopCurrent = new LocalizedString("STR_MeasuredLoopCurrent");
      var measuredLoopCurrentInfo = new LocalizedString("STR_MeasuredLoopCurrentInfo");
      var calculatedDeviationInfo = new LocalizedString("STR_PtCalculatedDeviationInfo");
      var deviationSubTitle = new LocalizedString("STR_DeviationSubTitle");
      // The first step sets the device output to 4.0 mA and records the target in TargetOutput4mA,
      // which the measured and deviation pages of this triple also use.
      var firstProofTestStepView = new PtSetDeviceOutputViewModel(uipTools, analogOutputProofTestSteps)
      {
        Title = analogOutputSubTitle,
        SubTitle = subTitle,
        DeviceOutput = 4.0f,
        TargetOutputParameter = LocalParameters[TargetOutput4mAParameterName],
        RefreshParametersList = analogOutputProofTestSteps.RefreshParametersList,
        CurrentModeSwitcher = CurrentModeSwitcher
      };
      // The container's handlers receive this page's simulation-complete and tank-update events;
      // the 20 mA set-output page is wired the same way.
      firstProofTestStepView.SimulationSuccessComplete += analogOutputProofTestSteps.SimulationCompletionUpdate;
      firstProofTestStepView.UpdateTankControl += analogOutputProofTestSteps.UpdateTankControl;

      // The user's reading for the 4 mA step goes into MeasuredOutput4mA; unlike Feature F's entry
      // pages, this page sets no dynamic target and no CanMoveBack.
      var firstMeasuredValue = new PtMeasuredValueViewModel(uipTools, analogOutputProofTestSteps)
      {
        Title = analogOutputSubTitle,
        SubTitle = measuredValueSubTitle,
        TargetOutputParameter = LocalParameters[TargetOutput4mAParameterName],
        MeasuredValue = LocalParameters[MeasuredOutput4mAParameterName],
        MeasuredValueLabel = measuredLoopCurrent,
        MeasuredInfo = measuredLoopCurrentInfo
      };

      // ProofTestStepIndex 0 matches the 4 mA row of Results, which reads the same three
      // parameters.
      var firstCalculatedDeviation = new PtCalculatedValueViewModel(uipTools, analogOutputProofTestSteps)
      {
        Title = analogOutputSubTitle,
        SubTitle = deviationSubTitle,
        TargetOutputParameter = LocalParameters[TargetOutput4mAParameterName],
        MeasuredValueParameter = LocalParameters[MeasuredOutput4mAParameterName],
        CalculatedDeviationParameter = LocalParameters[CalculatedDeviation4mAParameterName],
        CalculatedDeviationInfo = calculatedDeviationInfo,
        ProofTestStepIndex = 0
      };
      // The first deviation page raises only step-finished; OnProofTestFinished is attached to the
      // 20 mA deviation page.
      firstCalculatedDeviation.ProofTestStepFinished += OnStepFinished;

      // The 4 mA triple is added before the 20 mA triple, fixing the order of the two checks
      // within the container.
      analogOutputProofTestSteps.Pages.Add(firstProofTestStepView);
      analogOutputProofTestSteps.Pages.Add(firstMeasuredValue);
      analogOutputProofTestSteps.Pages.Add(firstCalculatedDeviation);

      var secondAnalogOutputSubTitle = new LocalizedString("STR_AnalogOutputVerification2OutOf2");
      var secondAnalogOutputStepSubTitle = new LocalizedString("STR_ProofTestAnalog2SubTitle");
      // The second step sets the device output to 20.0 mA and stores the target in
      // TargetOutput20mA. It is the only set-output page with IsWarningAlertNotRequired set to
      // true.
      var secondProofTestStepView = new PtSetDeviceOutputViewModel(uipTools, analogOutputProofTestSteps)
      {
        Title = secondAnalogOutputSubTitle,
        SubTitle = secondAnalogOutputStepSubTitle,
        DeviceOutput = 20.0f,
        TargetOutputParameter = LocalParameters[TargetOutput20mAParameterName],
        RefreshParametersList = analogOutputProofTestSteps.RefreshParametersList,
        CurrentModeSwitcher = CurrentModeSwitcher,
        IsWarningAlertNotRequired = true
      };
      secondProofTestStepView.SimulationSuccessComplete += analogOutputProofTestSteps.SimulationCompletionUpdate;
      secondProofTestStepView.UpdateTankControl += analogOutputProofTestSteps.UpdateTankControl;

      // The 20 mA entry page writes to MeasuredOutput20mA, keeping the two measurements in
      // separate parameters.
      var secondMeasuredValue = new PtMeasuredValueViewModel(uipTools, analogOutputProofTestSteps)
      {
        Title = secondAnalogOutputSubTitle,
        SubTitle = measuredValueSubTitle,
        TargetOutputParameter = LocalParameters[TargetOutput20mAParameterName],
        MeasuredValue = LocalParameters[MeasuredOutput20mAParameterName],
        MeasuredValueLabel = measuredLoopCurrent,
        MeasuredInfo = measuredLoopCurrentInfo
      };

      // Besides step index 1, which matches the 20 mA row of Results, this deviation page gets the
      // CurrentModeSwitcher that the 4 mA deviation page does not.
      var secondCalculatedDeviation = new PtCalculatedValueViewModel(uipTools, analogOutputProofTestSteps)
      {
        Title = secondAnalogOutputSubTitle,
        SubTitle = deviationSubTitle,
        TargetOutputParameter = LocalParameters[TargetOutput20mAParameterName],
        MeasuredValueParameter = LocalParameters[MeasuredOutput20mAParameterName],
        CalculatedDeviationParameter = LocalParameters[CalculatedDeviation20mAParameterName],
        CalculatedDeviationInfo = calculatedDeviationInfo,
        CurrentModeSwitcher = CurrentModeSwitcher,
        ProofTestStepIndex = 1
      };
      secondCalculatedDeviation.ProofTestStepFinished += OnStepFinished;
      // This last deviation page is the only one hooked to OnProofTestFinished.
      secondCalculatedDeviation.ProofTestFinished += OnProofTestFinished;

      analogOutputProofTestSteps.Pages.Add(secondProofTestStepView);
      analogOutputProofTestSteps.Pages.Add(secondMeasuredValue);
      analogOutputProofTestSteps.Pages.Add(secondCalculatedDeviation);

      // The container is added before the summary page, so the summary follows all six step pages.
      base.Pages.Add(analogOutputProofTestSteps);

      // The rows are ordered 4 mA then 20 mA, matching step indexes 0 and 1, and refer to the same
      // parameters the pages use.
      Results = new[]
                {
                  new PtStepResult(new LocalizedString("STR_PTLoopCurrent4mA"))
                      {
                          DeviceValue = LocalParameters[TargetOutput4mAParameterName],
                          MeasuredValue = LocalParameters[MeasuredOutput4mAParameterName],
                          CalculatedDeviation = LocalParameters[CalculatedDeviation4mAParameterName]
                      },
                      new PtStepResult(new LocalizedString("STR_PTLoopCurrent20mA"))
                      {
                          DeviceValue = LocalParameters[TargetOutput20mAParameterName],
                          MeasuredValue = LocalParameters[MeasuredOutput20mAParameterName],
                          CalculatedDeviation = LocalParameters[CalculatedDeviation20mAParameterName]
                      }
                };

      // Results must already be assigned because the summary is constructed with that array and
      // ProofTestType.
      var resultViewModel = new PtSummaryViewModel(base.UipTools, this, false, Results, ProofTestType)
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
    public override string Name => "Proof Test (G)";

    /// <summary>
    /// Initializes the local parameters.
    /// </summary>
    protected override void InitLocalParameters()
    {
      // The target and measured currents are bounded from 0 to 100, with Min also passed as the
      // third validation argument.
      const float Min = 0f; // Minimum Current Value
      const float Max = 100; // Maximum Current Value

      this.LocalParameters.AddParameter(
        ParameterFactory.Create(
          new ParameterInfo(
            TargetOutput4mAParameterName,
            ParameterClass.DeviceClass,
            ParameterType.ValueParameter),
            new ValueParameterValidation<float>(Min, Max, Min)));
      // Each mA parameter gets its fixed unit string right after it is registered, looked up again
      // by the same name.
      this.LocalParameters[TargetOutput4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

      this.LocalParameters.AddParameter(
        ParameterFactory.Create(
          new ParameterInfo(
            TargetOutput20mAParameterName,
            ParameterClass.DeviceClass,
            ParameterType.ValueParameter),
            new ValueParameterValidation<float>(Min, Max, Min)));
      this.LocalParameters[TargetOutput20mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

      this.LocalParameters.AddParameter(
        ParameterFactory.Create(
          new ParameterInfo(
            MeasuredOutput4mAParameterName,
            ParameterClass.DeviceClass,
            ParameterType.ValueParameter),
          new ValueParameterValidation<float>(Min, Max, Min)));
      this.LocalParameters[MeasuredOutput4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

      this.LocalParameters.AddParameter(
        ParameterFactory.Create(
          new ParameterInfo(
            MeasuredOutput20mAParameterName,
            ParameterClass.DeviceClass,
            ParameterType.ValueParameter),
          new ValueParameterValidation<float>(Min, Max, Min)));
      this.LocalParameters[MeasuredOutput20mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

      // Both deviations accept any float value, so a negative result passes validation where the 0
      // to 100 range would not.
      this.LocalParameters.AddParameter(
        ParameterFactory.Create(
          new ParameterInfo(
            CalculatedDeviation4mAParameterName,
            ParameterClass.DeviceClass,
            ParameterType.ValueParameter),
          new ValueParameterValidation<float>(float.MinValue, float.MaxValue, Min)));

      this.LocalParameters[CalculatedDeviation4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

      this.LocalParameters.AddParameter(
        ParameterFactory.Create(
          new ParameterInfo(
            CalculatedDeviation20mAParameterName,
            ParameterClass.DeviceClass,
            ParameterType.ValueParameter),
          new ValueParameterValidation<float>(float.MinValue, float.MaxValue, Min)));

      this.LocalParameters[CalculatedDeviation20mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";


      // The base initialization runs after all six mA parameters of this class are registered.
      base.InitLocalParameters();
    }
  }
}
