/*
 * Builds a proof test wizard that runs three checks and then shows a summary. The first two checks
 * drive the analog output to 4 mA and then to 20 mA. The third check compares a level or a
 * distance, chosen by the device's PV assignment. The constructor fills one shared step container
 * with pages in a fixed order: for each check, a set-output or measured-value page followed by a
 * calculated-deviation page. It then adds that container and a summary page to this wizard. The
 * pages, the Results array and the summary all read the same local parameters, which
 * InitLocalParameters creates by name.
 */
using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// PT Feature A Proof Test
    /// </summary>
    /// <seealso cref="ProofTestWizardRootPage" />
    public sealed class PtFeatureAViewModel : ProofTestWizardRootPage
    {
        #region Private Member
        /// <summary>
        /// Holds either the device level or the device ullage parameter, depending on the PV
        /// assignment read in the constructor. The level check's measured-value page uses it as its
        /// dynamic target.
        /// </summary>
        private IParameterViewModel deviceLevel1Parameter;
        #endregion Private Member

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="PtFeatureAViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">A bundle of user interface objects to be passed to the page.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="variableMapping">PV variable mapping provider</param>
        public PtFeatureAViewModel(UipUiTools uipTools, IPage parentPage, VariableMappingProvider variableMapping)
            : base(uipTools, parentPage)
        {
            // The summary page later reuses this reference as its feature name, so changing it
            // changes both the wizard label and the summary text.
            Label.Reference = "STR_FeatureA";

            // Set proof test to PT feature A
            ProofTestType = PtType.FeatureA;

            // Init featureA proof test steps.
            var proofTestSteps = new PtStepsViewModelBuilder(uipTools, this)
                  .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                  .SetDeviceControlInformation(DeviceControlTransmitterHeadType.TW, new DeviceControlInformationProvider())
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

            // These device parameters are registered so that the indexer lookups further down can
            // find them by the same names. They are the PV assignment used for the branch, and the
            // level or ullage value chosen as the dynamic target.
            Parameters.AddParameter("CM_DvValues-Level_Value");
            Parameters.AddParameter("AlertBitTree-AlertSummary");
            Parameters.AddParameter("CM_DvValues-Ullage_Value");
            Parameters.AddParameter("AoutCtrl-PVAssignment");

            // A fresh read of the PV assignment is requested here, before the branch below
            // compares its DisplayValue, rather than relying on whatever value the parameter held
            // when it was added.
            Parameters["AoutCtrl-PVAssignment"].RefreshValue();

            // Create setDeviceOutput (4mA) page

            var output4mASetDeviceOutputViewModel = new PtSetDeviceOutputViewModel(uipTools, proofTestSteps, false)
            {
                Title = new LocalizedString("STR_AnalogOutputVerification1OutOf2"),
                SubTitle = new LocalizedString("STR_ProofTestAnalog1SubTitle"),
                DeviceOutput = 4f,
                TargetOutputParameter = LocalParameters[TargetOutput4mAParameterName],
                RefreshParametersList = proofTestSteps.RefreshParametersList,
                CurrentModeSwitcher = CurrentModeSwitcher
            };
            // Subscribing the shared step container to both events lets it react when the 4 mA
            // simulation completes and when the tank view needs updating. The 20 mA page is wired
            // the same way.
            output4mASetDeviceOutputViewModel.SimulationSuccessComplete += proofTestSteps.SimulationCompletionUpdate;
            // Without this handler, the tank control in the step container would not follow
            // changes raised by this output page.
            output4mASetDeviceOutputViewModel.UpdateTankControl += proofTestSteps.UpdateTankControl;

            // Create measuredValue page

            var output4mAMeasuredValueViewModel = new PtMeasuredValueViewModel(uipTools, proofTestSteps, false)
            {
                Title = new LocalizedString("STR_AnalogOutputVerification1OutOf2"),
                SubTitle = new LocalizedString("STR_MeasuredValueViewSubTitle"),
                TargetOutputParameter = LocalParameters[TargetOutput4mAParameterName],
                MeasuredValue = LocalParameters[MeasuredOutput4mAParameterName],
                MeasuredValueLabel = new LocalizedString("STR_MeasuredLoopCurrent"),
                MeasuredInfo = new LocalizedString("STR_MeasuredLoopCurrentInfo")
            };

            // Create ProofTestStepViewModel for Deviation

            var output4mACalculatedValueViewModel = new PtCalculatedValueViewModel(uipTools, proofTestSteps, false)
            {
                Title = new LocalizedString("STR_AnalogOutputVerification1OutOf2"),
                SubTitle = new LocalizedString("STR_DeviationSubTitle"),
                TargetOutputParameter = LocalParameters[TargetOutput4mAParameterName],
                MeasuredValueParameter = LocalParameters[MeasuredOutput4mAParameterName],
                CalculatedDeviationParameter = LocalParameters[CalculatedDeviation4mAParameterName],
                CalculatedDeviationInfo = new LocalizedString("STR_PtCalculatedDeviationInfo"),
                ProofTestStepIndex = 0
            };

            // Add eventhandler to page
            output4mACalculatedValueViewModel.ProofTestStepFinished +=
                  OnStepFinished;

            // Add page to list
            proofTestSteps.Pages.Add(output4mASetDeviceOutputViewModel);
            // The order of these three adds fixes the page sequence for the first check: set the
            // output, enter the measured current, then show the deviation.
            proofTestSteps.Pages.Add(output4mAMeasuredValueViewModel);
            proofTestSteps.Pages.Add(output4mACalculatedValueViewModel);


            // Create setDeviceOutput(20mA) page

            var output20mASetDeviceOutputViewModel = new PtSetDeviceOutputViewModel(uipTools, proofTestSteps, false)
            {
                Title = new LocalizedString("STR_AnalogOutputVerification2OutOf2"),
                SubTitle = new LocalizedString("STR_ProofTestAnalog2SubTitle"),
                DeviceOutput = 20f,
                TargetOutputParameter = LocalParameters[TargetOutput20mAParameterName],
                RefreshParametersList = proofTestSteps.RefreshParametersList,
                CurrentModeSwitcher = CurrentModeSwitcher,
                IsWarningAlertNotRequired = true
            };
            // The 20 mA set-output page differs from the 4 mA one only in its texts, its target
            // parameter, the 20 mA output and IsWarningAlertNotRequired being true.
            output20mASetDeviceOutputViewModel.SimulationSuccessComplete += proofTestSteps.SimulationCompletionUpdate;
            output20mASetDeviceOutputViewModel.UpdateTankControl += proofTestSteps.UpdateTankControl;

            // Create measuredValue page

            var output20mAMeasuredValueViewModel = new PtMeasuredValueViewModel(uipTools, proofTestSteps, false)
            {
                Title = new LocalizedString("STR_AnalogOutputVerification2OutOf2"),
                SubTitle = new LocalizedString("STR_MeasuredValueViewSubTitle"),
                TargetOutputParameter = LocalParameters[TargetOutput20mAParameterName],
                MeasuredValue = LocalParameters[MeasuredOutput20mAParameterName],
                MeasuredValueLabel = new LocalizedString("STR_MeasuredLoopCurrent"),
                MeasuredInfo = new LocalizedString("STR_MeasuredLoopCurrentInfo")
            };

            // Create ProofTestStepViewModel for calculated deviation
            var output20mACalculatedValueViewModel = new PtCalculatedValueViewModel(uipTools, proofTestSteps, false)
            {
                Title = new LocalizedString("STR_AnalogOutputVerification2OutOf2"),
                SubTitle = new LocalizedString("STR_DeviationSubTitle"),
                TargetOutputParameter = LocalParameters[TargetOutput20mAParameterName],
                MeasuredValueParameter = LocalParameters[MeasuredOutput20mAParameterName],
                CalculatedDeviationParameter = LocalParameters[CalculatedDeviation20mAParameterName],
                CalculatedDeviationInfo = new LocalizedString("STR_PtCalculatedDeviationInfo"),
                CurrentModeSwitcher = CurrentModeSwitcher,
                ProofTestStepIndex = 1
            };

            // Add eventhandler to page
            output20mACalculatedValueViewModel.ProofTestStepFinished +=
                  OnStepFinished;

            // Add page to list
            proofTestSteps.Pages.Add(output20mASetDeviceOutputViewModel);
            // The second check repeats the set, measure and deviation pattern after the first
            // three pages. Its deviation page also receives CurrentModeSwitcher and uses step
            // index 1.
            proofTestSteps.Pages.Add(output20mAMeasuredValueViewModel);
            proofTestSteps.Pages.Add(output20mACalculatedValueViewModel);

            // Both branches below assign all five texts, so each one is definitely set before the
            // level or distance pages are created.
            LocalizedString title, measuredSubTitle, measuredValueTileText, measuredValueInfoText, resultHeader;
            // Create Measured Value page

            if (Parameters["AoutCtrl-PVAssignment"].DisplayValue.Equals("0"))
            {
                // Only a DisplayValue exactly equal to "0" takes the level path. Any other text,
                // including an empty one, takes the distance path. For example, "0" gives the
                // level verification titles and the level value, while "1" gives the distance
                // titles and the ullage value.
                title = new LocalizedString("STR_ProofTest_LevelVerification");
                measuredSubTitle = new LocalizedString("STR_IndependentLevelMeasurementMsg");
                measuredValueTileText = new LocalizedString("STR_IndependentLevelMeasurement");
                measuredValueInfoText = new LocalizedString("STR_IndependentLevelInfo");
                resultHeader = new LocalizedString("STR_LevelVerification");

                // Storing the choice in the field keeps the dynamic target consistent with the
                // titles picked in this same branch.
                deviceLevel1Parameter = Parameters["CM_DvValues-Level_Value"];
            }
            else
            {
                // On the distance path, the texts switch to distance wording, but the local
                // parameter names stay the same as on the level path.
                title = new LocalizedString("STR_ProofTest_DistanceVerification");
                measuredSubTitle = new LocalizedString("STR_IndependentDistanceMeasurementMsg");
                measuredValueTileText = new LocalizedString("STR_IndependentDistanceMeasurement");
                measuredValueInfoText = new LocalizedString("STR_IndependentDistanceInfo");
                resultHeader = new LocalizedString("STR_PTDistanceVerification");

                // The ullage value replaces the level value as the device reading that the
                // independent measurement is compared against.
                deviceLevel1Parameter = Parameters["CM_DvValues-Ullage_Value"];
            }

            // This deviation info text is shared by both branches. Only the titles and the device
            // parameter differ between level and distance.
            var indPV_calculatedInfo = new LocalizedString("STR_IndependentLevelCalculatedInfo");

            // The third check compares the local level parameter with the independent measurement.
            // The chosen device level or ullage parameter is passed as
            // DynamicTargetOutputParameter. CanMoveBack is false, so the user cannot step back
            // from this page to the current checks.
            var level1MeasuredValueViewModel = new PtMeasuredValueViewModel(uipTools, proofTestSteps, false)
            {
                Title = title,
                SubTitle = measuredSubTitle,
                TargetOutputParameter = LocalParameters[LocalLevel1Parameter],
                DynamicTargetOutputParameter = deviceLevel1Parameter,
                MeasuredValue = LocalParameters[IndependentLevelMeasuredParameterName1],
                MeasuredValueLabel = measuredValueTileText,
                MeasuredInfo = measuredValueInfoText,
                CanMoveBack = false,
                TankViewPreset = TankViewPresetsType.LevelCalibrationMeasuredValue,
                HandledValueType = PtStepHandledValueType.Level
            };

            // Create ProofTestStepViewModel for calculated deviation
            var level1CalculatedValueViewModel = new PtCalculatedValueViewModel(uipTools, proofTestSteps, false)
            {
                Title = title,
                SubTitle = new LocalizedString("STR_DeviationSubTitle"),
                TargetOutputParameter = LocalParameters[LocalLevel1Parameter],
                MeasuredValueParameter = LocalParameters[IndependentLevelMeasuredParameterName1],
                CalculatedDeviationParameter = LocalParameters[CalculatedDeviationLevelParameterName1],
                CalculatedDeviationInfo = indPV_calculatedInfo,
                ProofTestStepIndex = 2,
                TankViewPreset = TankViewPresetsType.LevelCalibrationMeasuredValue,
                HandledValueType = PtStepHandledValueType.Level
            };

            // Add eventhandler to page
            level1CalculatedValueViewModel.ProofTestStepFinished += OnStepFinished;
            // Only this last deviation page, with step index 2, also raises ProofTestFinished to
            // this wizard. The two current checks report only ProofTestStepFinished.
            level1CalculatedValueViewModel.ProofTestFinished += OnProofTestFinished;

            // Add page to list
            proofTestSteps.Pages.Add(level1MeasuredValueViewModel);
            // After this add, the step container holds eight pages: three per current check and
            // two for the level or distance check.
            proofTestSteps.Pages.Add(level1CalculatedValueViewModel);

            // All step pages sit inside one container page, which is added to this wizard before
            // the summary page at the end of the constructor.
            Pages.Add(proofTestSteps);

            // Create Results
            Results = new PtStepResult[3]
            {
                new PtStepResult(new LocalizedString("STR_PTLoopCurrent4mA"), false)
                {
                    // The three results follow the step indices 0, 1 and 2. Each result reads the
                    // same local target, measured and deviation parameters as the pages of its
                    // check, so the values entered during the steps appear in the summary.
                    DeviceValue = LocalParameters[TargetOutput4mAParameterName],
                    MeasuredValue = LocalParameters[MeasuredOutput4mAParameterName],
                    CalculatedDeviation = LocalParameters[CalculatedDeviation4mAParameterName]
                },
                new PtStepResult(new LocalizedString("STR_PTLoopCurrent20mA"), false)
                {
                    DeviceValue = LocalParameters[TargetOutput20mAParameterName],
                    MeasuredValue = LocalParameters[MeasuredOutput20mAParameterName],
                    CalculatedDeviation = LocalParameters[CalculatedDeviation20mAParameterName]
                },
                new PtStepResult(resultHeader, false)
                {
                    DeviceValue = LocalParameters[LocalLevel1Parameter],
                    MeasuredValue = LocalParameters[IndependentLevelMeasuredParameterName1],
                    CalculatedDeviation = LocalParameters[CalculatedDeviationLevelParameterName1]
                }
            };

            // The summary gets the Results array and ProofTestType set earlier in the constructor.
            // Both must therefore be assigned before this page is created.
            var proofTestSummaryViewModel = new PtSummaryViewModel(base.UipTools, this, false, Results, ProofTestType)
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

            // The summary is added after the step container, so it comes last in the wizard.
            Pages.Add(proofTestSummaryViewModel);
        }
        #endregion Construction

        /// <summary>
        /// Gets the name of the page.
        /// </summary>
        /// <value>The name of the page.</value>
        public override string Name => "Proof Test (A)";

        /// <summary>
        /// Initializes local parameters.
        /// </summary>
        protected override void InitLocalParameters()
        {
            // These bounds and this default apply to the four target and measured current
            // parameters. The deviation parameters instead get the full float range, so a negative
            // deviation fits within them.
            float min = 0;
            float max = 100;
            float defaultValue = 0;

            // Each parameter is created from a ParameterInfo and a validation, then added to
            // LocalParameters under its name. The constructor looks them up by these same names,
            // so they must exist before those lookups run.
            LocalParameters.AddParameter(ParameterFactory.Create(
                  new ParameterInfo(TargetOutput4mAParameterName, ParameterClass.Device, ParameterType.ReadOnly, 4),
                  new ValueParameterValidation<float>(min, max, defaultValue)));
            // The current parameters get a constant "mA" unit. Unlike the level parameters below,
            // they are not given a device unit, a presentation unit or a unit converter.
            LocalParameters[TargetOutput4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            LocalParameters.AddParameter(ParameterFactory.Create(
                  new ParameterInfo(TargetOutput20mAParameterName, ParameterClass.Device, ParameterType.ReadOnly, 4),
                  new ValueParameterValidation<float>(min, max, defaultValue)));
            LocalParameters[TargetOutput20mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            LocalParameters.AddParameter(ParameterFactory.Create(
                  new ParameterInfo(MeasuredOutput4mAParameterName, ParameterClass.Device, ParameterType.ReadOnly, 4),
                  new ValueParameterValidation<float>(min, max, defaultValue)));
            LocalParameters[MeasuredOutput4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            LocalParameters.AddParameter(ParameterFactory.Create(
                  new ParameterInfo(MeasuredOutput20mAParameterName, ParameterClass.Device, ParameterType.ReadOnly, 4),
                  new ValueParameterValidation<float>(min, max, defaultValue)));
            LocalParameters[MeasuredOutput20mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            // The deviation parameters use float.MinValue to float.MaxValue with a default of 0,
            // so the validation bounds do not limit any float deviation.
            LocalParameters.AddParameter(ParameterFactory.Create(
                  new ParameterInfo(CalculatedDeviation4mAParameterName, ParameterClass.Device, ParameterType.ReadOnly,
                        4),
                  new ValueParameterValidation<float>(float.MinValue, float.MaxValue, defaultValue)));
            LocalParameters[CalculatedDeviation4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            LocalParameters.AddParameter(ParameterFactory.Create(
                  new ParameterInfo(CalculatedDeviation20mAParameterName, ParameterClass.Device, ParameterType.ReadOnly,
                        4),
                  new ValueParameterValidation<float>(float.MinValue, float.MaxValue, defaultValue)));
            LocalParameters[CalculatedDeviation20mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            // Bounds from -1000 to 1000 apply to the independent and local level parameters. The
            // level deviation, like the current deviations, uses the full float range.
            float levelLowerLimit = -1000;
            float levelUpperLimit = 1000;
            // Both units and the converter come from the device. Each of the three level
            // parameters records deviceLevelUnit as its device unit and is wrapped together with
            // presentationLevelUnit and this converter.
            IParameter deviceLevelUnit = UipTools.Device.GetParameter("LengthUnit_m");
            IParameter presentationLevelUnit = UipTools.Device.GetParameter("PresentationLengthUnit");
            IUnitConverter unitConverter = UipTools.Device.Model.UnitConverter;

            // The level deviation is built as a raw IParameter first, because its device unit has
            // to be set before it is wrapped in a FloatParameterViewModel.
            IParameter Level_Calculated_Deviation_Level_1 = ParameterFactory.Create(
                  new ParameterInfo(CalculatedDeviationLevelParameterName1, ParameterClass.Device, ParameterType.ReadOnly,
                        4),
                  new ValueParameterValidation<float>(float.MinValue, float.MaxValue, 0f));
            // Setting the device unit on the raw parameter gives the wrapper the unit it pairs
            // with the presentation unit and the converter.
            Level_Calculated_Deviation_Level_1.Unit.DeviceUnit = deviceLevelUnit;

            // DisplayOnly and ReadOnly are combined into one ParameterHandling value for the
            // wrapper. The same combination is used for all three level parameters.
            LocalParameters.AddParameter(new FloatParameterViewModel(Level_Calculated_Deviation_Level_1, presentationLevelUnit,
                  (ParameterHandling)(ParameterHandling.DisplayOnly | ParameterHandling.ReadOnly), unitConverter));

            // The independent level parameter is the page entry that gets compared with the local
            // level. It uses the same -1000 to 1000 bounds and units as the local level.
            IParameter Level_Independent_Level_Parameter_1 = ParameterFactory.Create(
                  new ParameterInfo(IndependentLevelMeasuredParameterName1, ParameterClass.Device, ParameterType.ReadOnly, 4),
                  new ValueParameterValidation<float>(levelLowerLimit, levelUpperLimit, 0f));
            Level_Independent_Level_Parameter_1.Unit.DeviceUnit = deviceLevelUnit;

            LocalParameters.AddParameter(new FloatParameterViewModel(Level_Independent_Level_Parameter_1, presentationLevelUnit,
                  (ParameterHandling)(ParameterHandling.DisplayOnly | ParameterHandling.ReadOnly), unitConverter));

            // The local level parameter is the target on both level-check pages and the device
            // value in the third result.
            IParameter Level_Local_Level_Parameter_1 = ParameterFactory.Create(
                  new ParameterInfo(LocalLevel1Parameter, ParameterClass.Device, ParameterType.ReadOnly, 4),
                  new ValueParameterValidation<float>(levelLowerLimit, levelUpperLimit, 0f));
            Level_Local_Level_Parameter_1.Unit.DeviceUnit = deviceLevelUnit;

            LocalParameters.AddParameter(new FloatParameterViewModel(Level_Local_Level_Parameter_1, presentationLevelUnit,
                  (ParameterHandling)(ParameterHandling.DisplayOnly | ParameterHandling.ReadOnly), unitConverter));

            // The base initialization runs only after all nine local parameters have been added
            // here, so any base handling of LocalParameters sees the complete set.
            base.InitLocalParameters();
        }
    }
}
