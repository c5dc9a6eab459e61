/*
 * Assembles the feature C proof-test wizard page. The constructor builds a steps container from
 * device parameter names, adds a measured-value step and a calculated-deviation step, and wires
 * one result row and a summary page. InitLocalParameters creates the three local float parameters
 * that the steps and the result row look up by name. The title and label texts are chosen once, at
 * construction, from the display value of "AoutCtrl-PVAssignment", which switches between level
 * and distance wording. Only the last step's finish events are routed to the page. The steps
 * container enters Pages before the summary, which is added last.
 */
using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Chart;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Sealed root page for proof test C. It declares no fields, so all set-up happens in the
    /// constructor and in InitLocalParameters.
    /// </summary>
    public sealed class PtFeatureCViewModel : ProofTestWizardRootPage
    {
        public PtFeatureCViewModel(UipUiTools uipTools, IPage parentPage, VariableMappingProvider variableMapping)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_FeatureC";
            ProofTestType = PtType.FeatureC;

            // The builder maps each role in the tank and output views to a device parameter name.
            // The level setter gets null for its last two arguments here, where the feature E page
            // passes a local smart-echo name and a reflection-level name.
            var stepsViewModel = new PtStepsViewModelBuilder(uipTools, this)
                                    .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                                    .SetDeviceControlInformation(DeviceControlTransmitterHeadType.Tab, new DeviceControlInformationProvider())
                                    .SetBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
                                    .SetCurrentParameters("CM_DvValues-Current_Value", "CM_DvValues-Current_Status")
                                    .SetDistanceParameters("CM_DvValues-Ullage_Value", "CM_DvValues-Ullage_Status")
                                    .SetHeightParameters("PM_Tank-ReferenceHeight", "PM_Tank-TankShapeHeight", "PM_Tank-TopShapeHeight")
                                    .SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status", null, null)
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

            // These device parameters are registered on the page so they can be indexed by name
            // below. "AoutCtrl-PVAssignment" must be added before it is refreshed and read on the
            // next lines.
            Parameters.AddParameter("CM_DvValues-Level_Value");
            Parameters.AddParameter("AlertBitTree-AlertSummary");
            Parameters.AddParameter("CM_DvValues-Ullage_Value");
            Parameters.AddParameter("AoutCtrl-PVAssignment");
            // The value is refreshed before the branch reads its DisplayValue. The branch runs
            // once, inside the constructor.
            Parameters["AoutCtrl-PVAssignment"].RefreshValue();

            LocalizedString title;
            LocalizedString subTitle;
            LocalizedString labelMeasured;
            LocalizedString infoMeasured;
            LocalizedString infoDevice;
            LocalizedString labelDervationOut;
            LocalizedString proofTestLevelVerification;

            // Only the exact display text "0" selects the level wording. Any other text, even a
            // differently formatted zero such as "0.0", selects the distance wording. Both
            // branches leave HandledValueType at Level on the steps, so only the strings differ.
            if (Parameters["AoutCtrl-PVAssignment"].DisplayValue.Equals("0"))
            {
                title = new LocalizedString("STR_ProofTest_LevelVerification");
                subTitle = new LocalizedString("STR_Level_DerivedAnalogOutputSubTitle");
                labelMeasured = new LocalizedString("STR_IndependentLevelMeasurement");
                infoMeasured = new LocalizedString("STR_IndependentLevelInfo");
                infoDevice = new LocalizedString("STR_LevelMeasuredInfo");
                labelDervationOut = new LocalizedString("STR_Level_DerivedAnalogOutputLable");
                proofTestLevelVerification = new LocalizedString("STR_LevelVerification");
            }
            else
            {
                title = new LocalizedString("STR_ProofTest_DistanceVerification");
                subTitle = new LocalizedString("STR_Distance_DerivedAnalogOutputSubTitle");
                labelMeasured = new LocalizedString("STR_IndependentDistanceMeasurement");
                infoMeasured = new LocalizedString("STR_IndependentDistanceInfo");
                infoDevice = new LocalizedString("STR_DistanceMeasuredInfo");
                labelDervationOut = new LocalizedString("STR_Distance_DerivedAnalogOutputLable");
                proofTestLevelVerification = new LocalizedString("STR_PTDistanceVerification");
            }

            var subTitleDeviation = new LocalizedString("STR_DeviationSubTitle");

            var labelCalculatedDeviation = new LocalizedString("STR_IndependentLevelCalculatedInfo");

            // First step. MeasuredValue is bound to the independent-measurement local parameter
            // with the independent label, while IndependentMeasuredValue is bound to
            // LocalLevel1Parameter with the derived-output label. CanMoveBack is false, so this
            // opening step offers no way back.
            var ptStep1 = new PtMeasuredValueViewModel(uipTools, stepsViewModel, false)
            {
                Title = title,
                SubTitle = subTitle,
                MeasuredValue = LocalParameters[IndependentLevelMeasuredParameterName1],
                IndependentMeasuredValue = LocalParameters[LocalLevel1Parameter],
                IndependentMeasuredValueLabel = labelDervationOut,
                MeasuredValueLabel = labelMeasured,
                MeasuredInfo = infoMeasured,
                IndependentMeasuredInfo = infoDevice,
                CanMoveBack = false,
                IsFeatureCClicked = true,
                TankViewPreset = TankViewPresetsType.MeasurementVerificationFeatureC_Case5,
                HandledValueType = PtStepHandledValueType.Level
            };

            // Second step reuses the same two local parameters as the first and adds the deviation
            // parameter. ProofTestStepIndex 0 is also the position of the only entry in Results
            // below.
            var ptStep2 = new PtCalculatedValueViewModel(uipTools, stepsViewModel, false)
            {
                Title = title,
                SubTitle = subTitleDeviation,
                MeasuredValueParameter = LocalParameters[IndependentLevelMeasuredParameterName1],
                LevelValueDerivedAnalogOutputParameter = LocalParameters[LocalLevel1Parameter],
                CalculatedDeviationParameter = LocalParameters[CalculatedDeviationLevelParameterName1],
                CalculatedDeviationInfo = labelCalculatedDeviation,
                ProofTestStepIndex = 0,
                TankViewPreset = TankViewPresetsType.MeasurementVerificationFeatureC_Case5,
                HandledValueType = PtStepHandledValueType.Level
            };

            // Only this last step is subscribed to the page's step-finished and test-finished
            // handlers. The first step gets no subscription here.
            ptStep2.ProofTestStepFinished += OnStepFinished;
            ptStep2.ProofTestFinished += OnProofTestFinished;

            stepsViewModel.Pages.Add(ptStep1);
            stepsViewModel.Pages.Add(ptStep2);

            // The steps container goes into Pages ahead of the summary page, which is appended at
            // the end of the constructor.
            Pages.Add(stepsViewModel);

            // The single result row refers to the same named local parameters the steps are bound
            // to. It is assigned before the summary is created because the summary takes Results
            // as a constructor argument.
            Results = new[]
{
                new PtStepResult(proofTestLevelVerification)
                {
                    DeviceValue = LocalParameters[LocalLevel1Parameter],
                    MeasuredValue = LocalParameters[IndependentLevelMeasuredParameterName1],
                    CalculatedDeviation =
                        LocalParameters[CalculatedDeviationLevelParameterName1]
                }
            };

            // PtFeatureName is built from Label.Reference, so it carries the "STR_FeatureC" key
            // set at the top of the constructor.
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

        public override string Name => "Proof Test (C)";

        /// <summary>
        /// Creates the three local float parameters the constructor reads through LocalParameters.
        /// Their names come from inherited constants and must match the ones used by the steps and
        /// Results. Each is wrapped read-only, with the device unit from "LengthUnit_m", the
        /// presentation unit from "PresentationLengthUnit" and the device model's unit converter
        /// between them.
        /// </summary>
        protected override void InitLocalParameters()
        {
            // Bounds for the measured and derived values: a float such as 1000.5 or -1200 fails
            // validation, and both parameters start at 0.
            const float minValueParameter = -1000;
            const float maxValueParameter = 1000;

            var lengthUnit = UipTools.Device.GetParameter("LengthUnit_m");
            var presentationLength = UipTools.Device.GetParameter("PresentationLengthUnit");
            var unitConverter = UipTools.Device.Model.UnitConverter;

            // The deviation is validated over the whole float range with default 0, so it is not
            // capped by the ±1000 limits the two input parameters carry.
            var calculatedDeviationParameter = ParameterFactory.Create(
                new Framework.ParameterInfo(
                    CalculatedDeviationLevelParameterName1,
                    Framework.ParameterClass.Local,
                    Framework.ParameterType.Float,
                    4),
                new ValueParameterValidation<float>(float.MinValue, float.MaxValue, 0f));
            // The device unit is set before the parameter is wrapped, so the view model is built
            // around a parameter that already has its unit.
            calculatedDeviationParameter.Unit.DeviceUnit = lengthUnit;
            LocalParameters.AddParameter(new FloatParameterViewModel(
                calculatedDeviationParameter,
                presentationLength,
                ParameterHandling.ReadOnly,
                unitConverter));

            var independentMeasuredValueParameter = ParameterFactory.Create(
                new Framework.ParameterInfo(
                    IndependentLevelMeasuredParameterName1,
                    Framework.ParameterClass.Local,
                    Framework.ParameterType.Float,
                    4),
                new ValueParameterValidation<float>(minValueParameter, maxValueParameter, 0f));
            independentMeasuredValueParameter.Unit.DeviceUnit = lengthUnit;
            LocalParameters.AddParameter(new FloatParameterViewModel(
                independentMeasuredValueParameter,
                presentationLength,
                ParameterHandling.ReadOnly,
                unitConverter));

            var derivationOutParameter = ParameterFactory.Create(
                new Framework.ParameterInfo(
                    LocalLevel1Parameter,
                    Framework.ParameterClass.Local,
                    Framework.ParameterType.Float,
                    4),
                new ValueParameterValidation<float>(minValueParameter, maxValueParameter, 0f));
            derivationOutParameter.Unit.DeviceUnit = lengthUnit;

            LocalParameters.AddParameter(new FloatParameterViewModel(
                derivationOutParameter,
                presentationLength,
                ParameterHandling.ReadOnly,
                unitConverter));

            // The base implementation runs only after all three parameters have been added.
            base.InitLocalParameters();
        }
    }
}
