/*
 * Assembles the feature E proof-test wizard page: a smart-echo level test followed by an
 * output-current check. The constructor marks both the page and its steps container as a
 * smart-echo test. It then adds a smart-echo measuring step, a measured-current step and a
 * calculated-deviation step, followed by one result row and a summary. The first and last steps
 * share the page's SmartEchoModeSwitcher, and the first also takes the container's
 * RefreshParametersList. InitLocalParameters creates the same three milliamp local parameters as
 * feature D. Only the last step's finish events reach the page.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Chart;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Root page for proof test E. It declares no fields of its own.
    /// </summary>
    public class PtFeatureEViewModel : ProofTestWizardRootPage
    {
        public PtFeatureEViewModel(UipUiTools uipTools, IPage parentPage, VariableMappingProvider variableMapping) : base(uipTools, parentPage)
        {
            Label.Reference = "STR_FeatureE";
            ProofTestType = PtType.FeatureE;

            // The page is flagged before the builder runs. The steps container is flagged
            // separately, after its pages are added.
            IsSmartEchoTest = true;

            // Unlike features C and D, the level setter receives the local name
            // "SmartEchoLevelLocal" and the device parameter "PM_HLA_Info-ReflLevel" as its last
            // two arguments. The rest of the chain matches the other pages.
            var stepsViewModel = new PtStepsViewModelBuilder(uipTools, this)
                                    .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.Tab, new DeviceControlInformationProvider())
                                    .SetBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
                                    .SetCurrentParameters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status")
                                    .SetDistanceParameters("CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status")
                                    .SetHeightParameters("PM_Tank-ReferenceHeight", "PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight")
                                    .SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status", "SmartEchoLevelLocal", "PM_HLA_Info-ReflLevel")
                                    .SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
                                    .SetUllageRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
                                    .SetPvPercentOfRangeParameters("CM_DvValues-PvPercOfRange_Value", 
                                                                   "CM_DvValues-PvPercOfRange_Status")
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

            // These are registered by name before the steps index them;
            // "CM_DvValues-Current_Value" is needed for the dynamic target below.
            // "AoutCtrl-PVAssignment" is added here but, unlike on features C and D, not
            // refreshed.
            Parameters.AddParameter("CM_DvValues-Level_Value");
            Parameters.AddParameter("AlertBitTree-AlertSummary");
            Parameters.AddParameter("CM_DvValues-Ullage_Value");
            Parameters.AddParameter("CM_DvValues-Current_Value");
            Parameters.AddParameter("AoutCtrl-PVAssignment");

            var title = new LocalizedString("STR_SmartEchoLevelTest");
            var subTitle = new LocalizedString("STR_ProofTestSmartEchoSubTitle");
            var subTitleDeviation = new LocalizedString("STR_DeviationSubTitle");

            var labelTargetOutputCurrentValue = new LocalizedString("STR_MeasuredValueViewSubTitle");
            var labelMeasuredCurrentValue = new LocalizedString("STR_MeasuredLoopCurrent");
            var infoMeasuredCurrentValue = new LocalizedString("STR_MeasuredLoopCurrentInfo");
            var lableCalculatedDeviationInfo = new LocalizedString("STR_PtCalculatedDeviationInfo");

            // Must equal a name added to Parameters above, since the second step indexes
            // Parameters with it.
            const string dynamicAOValueSource = "CM_DvValues-Current_Value";

            // First step takes the container's RefreshParametersList, so it can only be created
            // after Build has returned the container. It also takes the page's
            // SmartEchoModeSwitcher. All three steps declare SmartEchoLevel as their handled value
            // type.
            var ptFeatureE1 = new PtMeasureSmartEchoViewModel(uipTools, stepsViewModel, false)
            {
                Title = title,
                SubTitle = subTitle,
                RefreshParametersList = stepsViewModel.RefreshParametersList,
                SmartEchoModeSwitcher = SmartEchoModeSwitcher,
                HandledValueType = PtStepHandledValueType.SmartEchoLevel
            };

            // Second step matches feature D's first step, and its subtitle uses the string feature
            // D uses as its subtitle. CanMoveBack is false, so this step offers no way back to the
            // smart-echo step before it.
            var ptFeatureE2 = new PtMeasuredValueViewModel(uipTools, stepsViewModel, false)
            {
                Title = title,
                SubTitle = labelTargetOutputCurrentValue,
                TargetOutputParameter = LocalParameters[TargetOutput4mAParameterName],
                MeasuredValue = LocalParameters[MeasuredOutput4mAParameterName],
                DynamicTargetOutputParameter = Parameters[dynamicAOValueSource],
                MeasuredValueLabel = labelMeasuredCurrentValue,
                MeasuredInfo = infoMeasuredCurrentValue,
                CanMoveBack = false,
                HandledValueType = PtStepHandledValueType.SmartEchoLevel
            };

            // Third step receives the same SmartEchoModeSwitcher object as the first step.
            // ProofTestStepIndex 0 is the position of the only entry in Results.
            var ptFeatureE3 = new PtCalculatedValueViewModel(uipTools, stepsViewModel, false)
            {
                Title = title,
                SubTitle = subTitleDeviation,
                TargetOutputParameter = LocalParameters[TargetOutput4mAParameterName],
                MeasuredValueParameter = LocalParameters[MeasuredOutput4mAParameterName],
                CalculatedDeviationParameter = LocalParameters[CalculatedDeviation4mAParameterName],
                SmartEchoModeSwitcher = SmartEchoModeSwitcher,
                CalculatedDeviationInfo = lableCalculatedDeviationInfo,
                ProofTestStepIndex = 0,
                HandledValueType = PtStepHandledValueType.SmartEchoLevel
            };

            // Only this last step's events are routed to the page's handlers.
            ptFeatureE3.ProofTestStepFinished += OnStepFinished;
            ptFeatureE3.ProofTestFinished += OnProofTestFinished;

            stepsViewModel.Pages.Add(ptFeatureE1);
            stepsViewModel.Pages.Add(ptFeatureE2);
            stepsViewModel.Pages.Add(ptFeatureE3);

            // The steps container is flagged as a smart-echo test only after all three pages have
            // been added.
            stepsViewModel.IsSmartEchoTest = true;

            Pages.Add(stepsViewModel);

            // The result row label reuses the title key "STR_SmartEchoLevelTest". Its cells refer
            // only to the three current parameters shared with the second and third steps.
            Results = new[]
            {
                new PtStepResult(new LocalizedString("STR_SmartEchoLevelTest"))
                {
                    DeviceValue = LocalParameters[TargetOutput4mAParameterName],
                    MeasuredValue = LocalParameters[MeasuredOutput4mAParameterName],
                    CalculatedDeviation = LocalParameters[CalculatedDeviation4mAParameterName]
                }
            };

            // PtFeatureName comes from Label.Reference and so carries "STR_FeatureE".
            var summaryViewModel = new PtSummaryViewModel(UipTools, this, false, Results, ProofTestType)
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

            Pages.Add(summaryViewModel);
        }

        public override string Name => "Proof Test (E)";

        /// <summary>
        /// Creates the same three milliamp local parameters as feature D, added directly from
        /// ParameterFactory. Each gets a constant "mA" unit through a lookup that depends on the
        /// preceding AddParameter call.
        /// </summary>
        protected override void InitLocalParameters()
        {
            // Target and measured currents are validated to 0 through 100 with default 0. For
            // example, 20 passes and 120 fails.
            const float minCurrentValue = 0;
            const float maxCurrentValue = 100;

            LocalParameters.AddParameter(ParameterFactory.Create(
                new Framework.ParameterInfo(
                    TargetOutput4mAParameterName,
                    Framework.ParameterClass.Local,
                    Framework.ParameterType.Float,
                    4),
                    new ValueParameterValidation<float>(minCurrentValue, maxCurrentValue, minCurrentValue)));
            LocalParameters[TargetOutput4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            LocalParameters.AddParameter(ParameterFactory.Create(
                new Framework.ParameterInfo(
                    MeasuredOutput4mAParameterName,
                    Framework.ParameterClass.Local,
                    Framework.ParameterType.Float,
                    4),
                    new ValueParameterValidation<float>(minCurrentValue, maxCurrentValue, minCurrentValue)));
            LocalParameters[MeasuredOutput4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            // The deviation uses the full float range, so it is not held to the 0 to 100 bounds of
            // the two inputs.
            LocalParameters.AddParameter(ParameterFactory.Create(
                new Framework.ParameterInfo(
                    CalculatedDeviation4mAParameterName,
                    Framework.ParameterClass.Local,
                    Framework.ParameterType.Float,
                    4),
                    new ValueParameterValidation<float>(float.MinValue, float.MaxValue, minCurrentValue)));
            LocalParameters[CalculatedDeviation4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            // The base implementation runs after the three parameters are added.
            base.InitLocalParameters();
        }
    }
}
