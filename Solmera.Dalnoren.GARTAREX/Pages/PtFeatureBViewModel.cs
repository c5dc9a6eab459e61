/*
 * Builds the "Proof Test (B)" wizard: one steps page with seven step view models in order,
 * followed by a summary page. The first six steps drive the analog output to 4 mA and then 20 mA
 * and record the measured loop current and its deviation; the last four check the device level, or
 * the distance when AoutCtrl-PVAssignment shows "1", against two independent measurements. Each
 * deviation step reports to OnStepFinished by its ProofTestStepIndex (0 to 3), which matches the
 * order of the four Results entries passed to the summary. InitLocalParameters creates the local
 * mA and length parameters the constructor looks up. RefreshValuesCallback keeps the minimum
 * required change for the second level step at a tenth of the current range span.
 */
namespace Solmera.Dalnoren.GARTAREX.Pages
{
    using System;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Tank;
    using Solmera.Dalnoren.UI.Pages;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Represents a wizard root page.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors", Justification = "Cannot inherit constructor")]
    public sealed class PtFeatureBViewModel : ProofTestWizardRootPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PtFeatureBViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page to this wizard.</param>
        /// <param name="variableMapping">The variable Mapping.</param>
        public PtFeatureBViewModel(UipUiTools uipTools, IPage parentPage, VariableMappingProvider variableMapping)
            : base(uipTools, parentPage)
        {
            // The label reference is reused at the end of the constructor as the summary's feature
            // name, so both show the same text.
            this.Label.Reference = "STR_FeatureB";
            // ProofTestType is passed to the summary page together with Results.
            this.ProofTestType = PtType.B;

            // The builder maps named device parameters onto the tank, output and alert views of
            // the steps container; Build returns the container that every step page below is added
            // to and that receives their simulation and tank update events.
            PtStepsViewModel ptStepsViewModel = new PtStepsViewModelBuilder(uipTools, this)
                .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.ModelR5, new DeviceControlInformationProvider())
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
                .SetMappingParameters(variableMapping, new string[] { "AoutCtrl-PVAssignment" })
                .AnalogOutputInformation("CM_DvValues-Current_Value", "CM_DvValues-Current_Status", "AoutInfo-AoutStatus")
                .AlertInformation(AlertMap, AlertsCountMask, "AlertBitTree-AlertSummary")
                .SetBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
                .SetTankShapeSizeParameters("PM_Tank-TankShapeWidth", "PM_Tank-EndShapeLength")
                .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
                .TankShape("PM_Tank-TankShape", "PM_Tank-TankTopShape", "PM_Tank-TankEndShape")
                .SetRangeValueParameters("AoutCtrl-LowerRangeValue", "AoutCtrl-UpperRangeValue")
                .Build();

            // These device parameters are registered so they can be looked up by name later in
            // this constructor and in RefreshValuesCallback; any name used there without being
            // added here or by the base would not be found.
            this.Parameters.AddParameter("CM_DvValues-Level_Value");
            this.Parameters.AddParameter("AlertBitTree-AlertSummary");
            this.Parameters.AddParameter("CM_DvValues-Ullage_Value");
            this.Parameters.AddParameter("PM_RangeInfo-LevelAtLRV");
            this.Parameters.AddParameter("PM_RangeInfo-LevelAtURV");
            this.Parameters.AddParameter("PM_RangeInfo-UllageAtLRV");
            this.Parameters.AddParameter("PM_RangeInfo-UllageAtURV");
            this.Parameters.AddParameter("AoutCtrl-PVAssignment");
            // PVAssignment is refreshed before any step is built because its DisplayValue decides
            // below whether the level or the distance texts and parameters are used.
            this.Parameters["AoutCtrl-PVAssignment"].RefreshValue();

            // These strings are shared: the measured-value subtitle, label and info are reused by
            // the 20 mA measure step, and the deviation texts by every deviation step.
            LocalizedString setOutputStep1Title = new LocalizedString("STR_AnalogOutputVerification1OutOf2");
            LocalizedString setOutputStep1SubTitle = new LocalizedString("STR_ProofTestAnalog1SubTitle");
            LocalizedString measureStep1SubTitle = new LocalizedString("STR_MeasuredValueViewSubTitle");
            LocalizedString measureStep1ValueLabel = new LocalizedString("STR_MeasuredLoopCurrent");
            LocalizedString measureStep1Info = new LocalizedString("STR_MeasuredLoopCurrentInfo");
            LocalizedString deviationInformation = new LocalizedString("STR_PtCalculatedDeviationInfo");
            LocalizedString deviationStepSubTitle = new LocalizedString("STR_DeviationSubTitle");

            // First of three pages for the 4 mA check: set the output, enter the measured current,
            // then see the deviation. DeviceOutput 4f is the value this page targets, while
            // TargetOutputParameter points at the local 4 mA parameter created in
            // InitLocalParameters.
            PtSetDeviceOutputViewModel setOutputStep1 = new PtSetDeviceOutputViewModel(uipTools, ptStepsViewModel, false)
            {
                Title = setOutputStep1Title,
                SubTitle = setOutputStep1SubTitle,
                DeviceOutput = 4f,
                TargetOutputParameter = LocalParameters[TargetOutput4mAParameterName],
                RefreshParametersList = ptStepsViewModel.RefreshParametersList,
                CurrentModeSwitcher = this.CurrentModeSwitcher
            };

            // Both events go to the steps container, so a finished simulation and a tank refresh
            // from this page update the shared container rather than this page alone.
            setOutputStep1.SimulationSuccessComplete += ptStepsViewModel.SimulationCompletionUpdate;
            setOutputStep1.UpdateTankControl += ptStepsViewModel.UpdateTankControl;
            // Reads the same target parameter as the set-output page and writes the user's reading
            // into the local 4 mA measured parameter, which the next page then compares.
            PtMeasuredValueViewModel measureOutputStep1 = new PtMeasuredValueViewModel(uipTools, ptStepsViewModel, false)
            {
                Title = setOutputStep1Title,
                SubTitle = measureStep1SubTitle,
                TargetOutputParameter = LocalParameters[TargetOutput4mAParameterName],
                MeasuredValue = LocalParameters[MeasuredOutput4mAParameterName],
                MeasuredValueLabel = measureStep1ValueLabel,
                MeasuredInfo = measureStep1Info
            };

            // Combines the target and measured 4 mA parameters into the deviation parameter; index
            // 0 ties this step to the first Results entry.
            PtCalculatedValueViewModel calculatedOutputStep1 = new PtCalculatedValueViewModel(uipTools, ptStepsViewModel, false)
            {
                Title = setOutputStep1Title,
                SubTitle = deviationStepSubTitle,
                TargetOutputParameter = LocalParameters[TargetOutput4mAParameterName],
                MeasuredValueParameter = LocalParameters[MeasuredOutput4mAParameterName],
                CalculatedDeviationParameter = LocalParameters[CalculatedDeviation4mAParameterName],
                CalculatedDeviationInfo = deviationInformation,
                ProofTestStepIndex = 0
            };
            // OnStepFinished receives each deviation step's completion, so all four calculated
            // pages are wired to it and the plain set and measure pages are not.
            calculatedOutputStep1.ProofTestStepFinished += new ProofTestStepFinishedHandler(this.OnStepFinished);

            // The order of Add sets the order of pages in the wizard: set, measure, then
            // calculate.
            ptStepsViewModel.Pages.Add(setOutputStep1);
            ptStepsViewModel.Pages.Add(measureOutputStep1);
            ptStepsViewModel.Pages.Add(calculatedOutputStep1);

            // The 20 mA block repeats the 4 mA one with the 20 mA local parameters and titles,
            // reusing the measure and deviation texts from above.
            LocalizedString setOutputStep2Title = new LocalizedString("STR_AnalogOutputVerification2OutOf2");
            LocalizedString setOutputStep2SubTitle = new LocalizedString("STR_ProofTestAnalog2SubTitle");

            // Only this set-output page sets IsWarningAlertNotRequired, so the 4 mA page keeps the
            // default value of that flag.
            PtSetDeviceOutputViewModel setOutputStep2 = new PtSetDeviceOutputViewModel(uipTools, ptStepsViewModel, false)
            {
                Title = setOutputStep2Title,
                SubTitle = setOutputStep2SubTitle,
                DeviceOutput = 20f,
                TargetOutputParameter = LocalParameters[TargetOutput20mAParameterName],
                RefreshParametersList = ptStepsViewModel.RefreshParametersList,
                CurrentModeSwitcher = this.CurrentModeSwitcher,
                IsWarningAlertNotRequired = true
            };

            // Same event wiring as the 4 mA set-output page, to the same container handlers.
            setOutputStep2.SimulationSuccessComplete += ptStepsViewModel.SimulationCompletionUpdate;
            setOutputStep2.UpdateTankControl += ptStepsViewModel.UpdateTankControl;

            // The subtitle, label and info come from the 4 mA strings, so only the title tells the
            // two measure pages apart.
            PtMeasuredValueViewModel measureOutputStep2 = new PtMeasuredValueViewModel(uipTools, ptStepsViewModel, false)
            {
                Title = setOutputStep2Title,
                SubTitle = measureStep1SubTitle,
                TargetOutputParameter = LocalParameters[TargetOutput20mAParameterName],
                MeasuredValue = LocalParameters[MeasuredOutput20mAParameterName],
                MeasuredValueLabel = measureStep1ValueLabel,
                MeasuredInfo = measureStep1Info,
            };

            // Unlike the 4 mA deviation page, this one also receives CurrentModeSwitcher; index 1
            // matches the second Results entry.
            PtCalculatedValueViewModel calculatedOutputStep2 = new PtCalculatedValueViewModel(uipTools, ptStepsViewModel, false)
            {
                Title = setOutputStep2Title,
                SubTitle = deviationStepSubTitle,
                TargetOutputParameter = LocalParameters[TargetOutput20mAParameterName],
                MeasuredValueParameter = LocalParameters[MeasuredOutput20mAParameterName],
                CalculatedDeviationParameter = LocalParameters[CalculatedDeviation20mAParameterName],
                CalculatedDeviationInfo = deviationInformation,
                CurrentModeSwitcher = this.CurrentModeSwitcher,
                ProofTestStepIndex = 1
            };
            calculatedOutputStep2.ProofTestStepFinished += new ProofTestStepFinishedHandler(this.OnStepFinished);

            ptStepsViewModel.Pages.Add(setOutputStep2);
            ptStepsViewModel.Pages.Add(measureOutputStep2);
            ptStepsViewModel.Pages.Add(calculatedOutputStep2);

            // These level texts are the defaults; the branch below replaces each of them with its
            // distance text when PVAssignment shows "1".
            LocalizedString pTWLevelVerificationTitle1 = new LocalizedString("STR_PTWLevelVerificationTitle1");
            LocalizedString independentLevelMeasurementMsg1 = new LocalizedString("STR_IndependentLevelMeasurementMsg");
            LocalizedString independentLevelMeasurement1 = new LocalizedString("STR_IndependentLevelMeasurement");
            LocalizedString independentLevelInfo1 = new LocalizedString("STR_IndependentLevelInfo");
            LocalizedString pTLevelVerification1 = new LocalizedString("STR_PTLevelVerification1");
            LocalizedString pTLevelVerification2 = new LocalizedString("STR_PTLevelVerification2");
            LocalizedString previousLevelMeasurement = new LocalizedString("STR_PreviousLevelMeasurement");
            LocalizedString minimumRequiredLevelChange = new LocalizedString("STR_MinimumRequiredLevelChange");

            // Both independent steps watch the same live device value, the level by default or the
            // ullage in the distance case.
            IParameterViewModel dynamicTargetOutputParameterLevel1 = Parameters["CM_DvValues-Level_Value"];
            IParameterViewModel dynamicTargetOutputParameterLevel2 = Parameters["CM_DvValues-Level_Value"];
            IParameterViewModel atRangePointParameterLRV = Parameters["PM_RangeInfo-LevelAtLRV"];
            IParameterViewModel atRangePointParameterURV = Parameters["PM_RangeInfo-LevelAtURV"];

            // The comparison is an exact string match on the display value, so any display value
            // other than "1" keeps the level texts and parameters.
            if (Parameters["AoutCtrl-PVAssignment"].DisplayValue.Equals("1"))
            { // This is making the step level ones into distance ones
                pTWLevelVerificationTitle1 = new LocalizedString("STR_PTWDistanceVerificationTitle1");
                independentLevelMeasurementMsg1 = new LocalizedString("STR_IndependentDistanceMeasurementMsg");
                independentLevelMeasurement1 = new LocalizedString("STR_IndependentDistanceMeasurement");
                independentLevelInfo1 = new LocalizedString("STR_IndependentDistanceInfo");
                pTLevelVerification1 = new LocalizedString("STR_PTDistanceVerification1");
                pTLevelVerification2 = new LocalizedString("STR_PTDistanceVerification2");
                dynamicTargetOutputParameterLevel1 = Parameters["CM_DvValues-Ullage_Value"];
                dynamicTargetOutputParameterLevel2 = Parameters["CM_DvValues-Ullage_Value"];
                atRangePointParameterLRV = Parameters["PM_RangeInfo-UllageAtLRV"];
                atRangePointParameterURV = Parameters["PM_RangeInfo-UllageAtURV"];
                previousLevelMeasurement = new LocalizedString("STR_PreviousDistanceMeasurement");
                minimumRequiredLevelChange = new LocalizedString("STR_MinimumRequiredDistanceChange");
            }

            // This info text is not switched by the branch above, so both deviation pages of the
            // independent checks show the level wording in either case.
            LocalizedString independentLevelCalculatedInfo1 = new LocalizedString("STR_IndependentLevelCalculatedInfo");

            // First independent check: the user enters an independently measured value next to the
            // live device value, and it is stored in the first independent measured local
            // parameter.
            PtMeasuredValueViewModel independentLevelMeasurement = new PtMeasuredValueViewModel(uipTools, ptStepsViewModel, false)
            {
                Title = pTWLevelVerificationTitle1,
                SubTitle = independentLevelMeasurementMsg1,
                TargetOutputParameter = LocalParameters[LocalLevel1Parameter],
                DynamicTargetOutputParameter = dynamicTargetOutputParameterLevel1,
                MeasuredValue = LocalParameters[IndependentLevelMeasuredParameterName1],
                MeasuredValueLabel = independentLevelMeasurement1,
                MeasuredInfo = independentLevelInfo1,
                CanMoveBack = false, // To not be able to set and calculate level 2 before level 1
                TankViewPreset = TankViewPresetsType.ProofTestIndependentOne,
                HandledValueType = PtStepHandledValueType.Level
            };

            // Compares LocalLevel1Parameter with the first independent measurement; index 2 ties
            // it to the third Results entry, whose title is pTLevelVerification1 as chosen by the
            // branch.
            PtCalculatedValueViewModel independentLevelCalculated = new PtCalculatedValueViewModel(uipTools, ptStepsViewModel, false)
            {
                Title = pTWLevelVerificationTitle1,
                SubTitle = deviationStepSubTitle,
                TargetOutputParameter = LocalParameters[LocalLevel1Parameter],
                MeasuredValueParameter = LocalParameters[IndependentLevelMeasuredParameterName1],
                CalculatedDeviationParameter = LocalParameters[CalculatedDeviationLevelParameterName1],
                CalculatedDeviationInfo = independentLevelCalculatedInfo1,
                ProofTestStepIndex = 2,
                TankViewPreset = TankViewPresetsType.ProofTestIndependentOne,
                HandledValueType = PtStepHandledValueType.Level
            };
            independentLevelCalculated.ProofTestStepFinished += new ProofTestStepFinishedHandler(this.OnStepFinished);

            ptStepsViewModel.Pages.Add(independentLevelMeasurement);
            ptStepsViewModel.Pages.Add(independentLevelCalculated);

            // Second-step titles use the same PVAssignment test as above, so the two independent
            // checks always show matching level or distance wording.
            LocalizedString pTWLevelVerificationTitle2 = new LocalizedString("STR_PTWLevelVerificationTitle2");
            LocalizedString pTWLevelVerificationSubTitle2 = new LocalizedString("STR_PTWLevelVerificationSubTitle2");
            if (Parameters["AoutCtrl-PVAssignment"].DisplayValue.Equals("1"))
            {
                pTWLevelVerificationTitle2 = new LocalizedString("STR_PTWDistanceVerificationTitle2");
                pTWLevelVerificationSubTitle2 = new LocalizedString("STR_PTWDistanceVerificationSubTitle2");
            }

            // Second independent check: besides the new measurement it shows the first step's
            // target as the previous value and the minimum required change, which
            // RefreshValuesCallback keeps at a tenth of the range span.
            PtMeasuredValueViewModel independentLevelMeasurement2 = new PtMeasuredValueViewModel(uipTools, ptStepsViewModel, false)
            {
                Title = pTWLevelVerificationTitle2,
                SubTitle = pTWLevelVerificationSubTitle2,
                TargetOutputParameter = LocalParameters[LocalLevel2Parameter],
                DynamicTargetOutputParameter = dynamicTargetOutputParameterLevel2,
                MeasuredValue = LocalParameters[IndependentLevelMeasuredParameterName2],
                PreviousMeasuredValue = LocalParameters[LocalLevel1Parameter],
                MinimumRequiredLevelChange = LocalParameters[LocalMinimumLevelChangeParameter],
                MeasuredValueLabel = independentLevelMeasurement1,
                MeasuredInfo = independentLevelInfo1,
                CanMoveBack = false,
                TankViewPreset = TankViewPresetsType.ProofTestIndependentTwo,
                HandledValueType = PtStepHandledValueType.Level,
                PreviousMeasurementTitle = previousLevelMeasurement,
                MinimumRequiredChangeTitle = minimumRequiredLevelChange
            };

            // Index 3 ties this step to the last Results entry; it reuses the first step's
            // deviation info text.
            PtCalculatedValueViewModel independentLevelCalculated2 = new PtCalculatedValueViewModel(uipTools, ptStepsViewModel, false)
            {
                Title = pTWLevelVerificationTitle2,
                SubTitle = deviationStepSubTitle,
                TargetOutputParameter = LocalParameters[LocalLevel2Parameter],
                MeasuredValueParameter = LocalParameters[IndependentLevelMeasuredParameterName2],
                CalculatedDeviationParameter = LocalParameters[CalculatedDeviationLevelParameterName2],
                CalculatedDeviationInfo = independentLevelCalculatedInfo1,
                ProofTestStepIndex = 3,
                TankViewPreset = TankViewPresetsType.ProofTestIndependentOne,
                HandledValueType = PtStepHandledValueType.Level
            };
            independentLevelCalculated2.ProofTestStepFinished += new ProofTestStepFinishedHandler(this.OnStepFinished);
            // Only this last deviation page raises ProofTestFinished to this wizard, so the test
            // is reported finished after all four step indices.
            independentLevelCalculated2.ProofTestFinished += new Action(this.OnProofTestFinished);

            // These two pages close the steps container; no page is added to it after this point.
            ptStepsViewModel.Pages.Add(independentLevelMeasurement2);
            ptStepsViewModel.Pages.Add(independentLevelCalculated2);

            // The filled steps container becomes a page of this wizard root and comes before the
            // summary added at the end.
            this.Pages.Add(ptStepsViewModel);
            // Results are built from the same LocalParameters entries the steps read and write, in
            // step index order 0 to 3, so a change to that index order must be mirrored here.
            this.Results = new PtStepResult[]
            {
                new PtStepResult(new LocalizedString("STR_PTLoopCurrent4mA"), false)
                {
                    // Each result row takes the device-side, measured and deviation parameters of
                    // one check; the two current rows use the mA parameters, the two level rows
                    // the length parameters.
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
                new PtStepResult(pTLevelVerification1, false)
                {
                    DeviceValue = LocalParameters[LocalLevel1Parameter],
                    MeasuredValue = LocalParameters[IndependentLevelMeasuredParameterName1],
                    CalculatedDeviation = LocalParameters[CalculatedDeviationLevelParameterName1],
                },
                new PtStepResult(pTLevelVerification2, false)
                {
                    DeviceValue = LocalParameters[LocalLevel2Parameter],
                    MeasuredValue = LocalParameters[IndependentLevelMeasuredParameterName2],
                    CalculatedDeviation = LocalParameters[CalculatedDeviationLevelParameterName2],
                }
            };

            // The summary receives the Results array and the proof test type set at the top; only
            // its header and info texts are fixed here.
            PtSummaryViewModel summary = new PtSummaryViewModel(UipTools, this, false, Results, ProofTestType)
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
            // The summary is added last, so it follows the steps container.
            this.Pages.Add(summary);
        }

        /// <inheritdoc/>
        public override string Name
        {
            get
            {
                // The name is a fixed string and does not change with the PV assignment or the
                // label.
                return "Proof Test (B)";
            }
        }

        /// <inheritdoc/>
        protected override void RefreshValuesCallback()
        {
            // These hold the range points used for the minimum required change and are chosen
            // fresh on every refresh, so a change of PVAssignment is picked up here without
            // rebuilding the pages.
            IParameterViewModel atRangePointParameterLRV;
            IParameterViewModel atRangePointParameterURV;

            // Only "0" selects the level range points; any other display value, not just "1",
            // selects the ullage range points.
            if (Parameters["AoutCtrl-PVAssignment"].DisplayValue.Equals("0"))
            {
                atRangePointParameterLRV = Parameters["PM_RangeInfo-LevelAtLRV"];
                atRangePointParameterURV = Parameters["PM_RangeInfo-LevelAtURV"];
            }
            else
            {
                atRangePointParameterLRV = Parameters["PM_RangeInfo-UllageAtLRV"];
                atRangePointParameterURV = Parameters["PM_RangeInfo-UllageAtURV"];
            }

            // When either range point has no validated value the minimum change is left as it was,
            // so the step keeps its previous value or the default 0.
            if (atRangePointParameterURV.ValidatedDisplayValueConverted != null && atRangePointParameterLRV.ValidatedDisplayValueConverted != null)
            {
                // The minimum change is 10% of the span: for example URV 12.5 and LRV 2.5 give
                // (12.5 - 2.5) * 0.1 = 1.0. The 0.1 literal makes the product a double, and a
                // reversed range (URV below LRV) gives a negative value.
                LocalParameters[LocalMinimumLevelChangeParameter].DeviceParameter.Value.SetDeviceValue(((float)atRangePointParameterURV.ValidatedDisplayValueConverted - (float)atRangePointParameterLRV.ValidatedDisplayValueConverted) * 0.1);
            }
            // The base refresh runs after the minimum change has been updated.
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Initializes Local Parameters and select the correct tank control type.
        /// </summary>
        protected override void InitLocalParameters()
        {
            // for setting the analog output
            float deviceOutputMin = 0;
            // All mA parameters accept 0 to 100 and start at 0, so 4 and 20 are not defaults; they
            // reach the targets only through the set-output pages.
            float deviceOutputMax = 100;

            // Each local parameter is created from a name, class, float type and a validation with
            // min, max and default, then added to LocalParameters for lookup by name.
            LocalParameters.AddParameter(ParameterFactory.Create(
            new ParameterInfo(TargetOutput4mAParameterName, ParameterClass.Class3, ParameterType.Float, 4),
            new ValueParameterValidation<float>(deviceOutputMin, deviceOutputMax, deviceOutputMin)));
            // The unit is a fixed text, so these current values are never converted to another
            // unit.
            LocalParameters[TargetOutput4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            LocalParameters.AddParameter(ParameterFactory.Create(
               new ParameterInfo(TargetOutput20mAParameterName, ParameterClass.Class3, ParameterType.Float, 4),
               new ValueParameterValidation<float>(deviceOutputMin, deviceOutputMax, deviceOutputMin)));
            LocalParameters[TargetOutput20mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            // For result output
            LocalParameters.AddParameter(ParameterFactory.Create(
               new ParameterInfo(MeasuredOutput4mAParameterName, ParameterClass.Class3, ParameterType.Float, 4),
                new ValueParameterValidation<float>(deviceOutputMin, deviceOutputMax, deviceOutputMin)));
            LocalParameters[MeasuredOutput4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            LocalParameters.AddParameter(ParameterFactory.Create(
               new ParameterInfo(MeasuredOutput20mAParameterName, ParameterClass.Class3, ParameterType.Float, 4),
                new ValueParameterValidation<float>(deviceOutputMin, deviceOutputMax, deviceOutputMin)));
            LocalParameters[MeasuredOutput20mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            // Deviation parameters accept the full float range because a deviation can be negative
            // or exceed the 0 to 100 input range; their default is still 0.
            LocalParameters.AddParameter(ParameterFactory.Create(
               new ParameterInfo(CalculatedDeviation4mAParameterName, ParameterClass.Class3, ParameterType.Float, 4),
                new ValueParameterValidation<float>(float.MinValue, float.MaxValue, deviceOutputMin)));
            LocalParameters[CalculatedDeviation4mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            LocalParameters.AddParameter(ParameterFactory.Create(
               new ParameterInfo(CalculatedDeviation20mAParameterName, ParameterClass.Class3, ParameterType.Float, 4),
                new ValueParameterValidation<float>(float.MinValue, float.MaxValue, deviceOutputMin)));
            LocalParameters[CalculatedDeviation20mAParameterName].DeviceParameter.Unit.ConstantUnit = "mA";

            // Local parameters for the tank levels
            float localLevelMin = -1000f;
            // Measured and target length values accept -1000 to 1000 in device units; the
            // deviation lengths below keep the full float range instead.
            float localLevelMax = 1000f;
            // The cast reaches the device parameter that gives the device's length unit; it is set
            // as the device unit of each length parameter.
            var deviceDisplayUnit = ((Solmera.Dalnoren.Framework.UipTools)UipTools).Device.GetParameter("LengthUnit_m");
            // The presentation unit parameter decides which unit the length values are shown in,
            // and is given to every FloatParameterViewModel below.
            var uiParameter = ((Solmera.Dalnoren.Framework.UipTools)UipTools).Device.GetParameter("PresentationLengthUnit");
            // The same converter is shared by all length parameters so values are converted
            // consistently between device and presentation units.
            var unitConversion = UipTools.Device.Model.UnitConverter;

            // The update variable is reused for each length parameter; each one gets the device
            // unit before being wrapped and added, and changing the order would add a parameter
            // without its device unit.
            var update = ParameterFactory.Create(
                new ParameterInfo(CalculatedDeviationLevelParameterName1, ParameterClass.Class3, ParameterType.Float, 4),
                new ValueParameterValidation<float>(float.MinValue, float.MaxValue, 0f));
            update.Unit.DeviceUnit = deviceDisplayUnit;
            // Wrapping in FloatParameterViewModel with UserConvertedValue makes user input go
            // through the unit converter, unlike the mA parameters added directly.
            LocalParameters.AddParameter(new FloatParameterViewModel(update, uiParameter, ParameterHandling.UserConvertedValue, unitConversion));

            update = ParameterFactory.Create(
                new ParameterInfo(IndependentLevelMeasuredParameterName1, ParameterClass.Class3, ParameterType.Float, 4),
                new ValueParameterValidation<float>(localLevelMin, localLevelMax, 0f));
            update.Unit.DeviceUnit = deviceDisplayUnit;
            LocalParameters.AddParameter(new FloatParameterViewModel(update, uiParameter, ParameterHandling.UserConvertedValue, unitConversion));

            update = ParameterFactory.Create(
                new ParameterInfo(CalculatedDeviationLevelParameterName2, ParameterClass.Class3, ParameterType.Float, 4),
                new ValueParameterValidation<float>(float.MinValue, float.MaxValue, 0f));
            update.Unit.DeviceUnit = deviceDisplayUnit;
            LocalParameters.AddParameter(new FloatParameterViewModel(update, uiParameter, ParameterHandling.UserConvertedValue, unitConversion));

            update = ParameterFactory.Create(
                new ParameterInfo(IndependentLevelMeasuredParameterName2, ParameterClass.Class3, ParameterType.Float, 4),
                new ValueParameterValidation<float>(localLevelMin, localLevelMax, 0f));
            update.Unit.DeviceUnit = deviceDisplayUnit;
            LocalParameters.AddParameter(new FloatParameterViewModel(update, uiParameter, ParameterHandling.UserConvertedValue, unitConversion));

            // Target level on native unit, will be converted if metric is selected
            update = ParameterFactory.Create(
                new ParameterInfo(LocalLevel1Parameter, ParameterClass.Class3, ParameterType.Float, 4),
                new ValueParameterValidation<float>(localLevelMin, localLevelMax, 0f));
            // LocalLevel1Parameter is the first step's target and also the previous measured value
            // shown in the second step.
            update.Unit.DeviceUnit = deviceDisplayUnit;
            LocalParameters.AddParameter(new FloatParameterViewModel(update, uiParameter, ParameterHandling.UserConvertedValue, unitConversion));

            // Target level on native unit, will be converted if metric is selected
            update = ParameterFactory.Create(
                new ParameterInfo(LocalLevel2Parameter, ParameterClass.Class3, ParameterType.Float, 4),
                new ValueParameterValidation<float>(localLevelMin, localLevelMax, 0f));
            update.Unit.DeviceUnit = deviceDisplayUnit;
            LocalParameters.AddParameter(new FloatParameterViewModel(update, uiParameter, ParameterHandling.UserConvertedValue, unitConversion));

            // Minimum required level change on native unit, will be converted if metric is selected
            update = ParameterFactory.Create(
                new ParameterInfo(LocalMinimumLevelChangeParameter, ParameterClass.Class3, ParameterType.Float, 4),
                new ValueParameterValidation<float>(localLevelMin, localLevelMax, 0f));
            // This parameter holds the value written by RefreshValuesCallback, so it must exist
            // before the first refresh.
            update.Unit.DeviceUnit = deviceDisplayUnit;
            LocalParameters.AddParameter(new FloatParameterViewModel(update, uiParameter, ParameterHandling.UserConvertedValue, unitConversion));

            base.InitLocalParameters();  // Call base init to be sure all parameter classes are available
        }
    }
}
