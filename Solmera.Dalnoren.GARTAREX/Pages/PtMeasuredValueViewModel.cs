/*
 * Backs a step page where the user enters a measured value and, while IsFeatureCClicked is true, a
 * second independent value. The two parameter setters hook change events into handlers that record
 * whether each entry currently passes validation, and CanMoveToNextPage reads only those recorded
 * flags. Translate refreshes only the strings of the sections in use. MoveToNextPage can copy a
 * dynamic target value to the device before the base step advances.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using System.ComponentModel;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    public class PtMeasuredValueViewModel : PtStepViewModelBase
    {
        private LocalizedString title;
        private LocalizedString subTitle;
        private bool isFeatureCClicked;

        private LocalizedString measuredValueLabel;
        private LocalizedString measuredInfo;

        private LocalizedString independentMeasuredValueLabel;
        private LocalizedString independentMeasuredInfo;

        private LocalizedString previousLevelMeasurementTitle;
        private LocalizedString minimumRequiredLevelChangeTitle;

        private IParameterViewModel measuredValue;
        private IParameterViewModel independentMeasuredValue;

        /// <summary>
        /// These flags are kept up to date by the change handlers rather than computed on demand.
        /// Both start false, so Next stays blocked until the parameter raises a DisplayValue or
        /// IsSet change that leaves its validation flag clear.
        /// </summary>
        private bool isMeasuredValueEntered;
        private bool isIndependentMeasuredValueEntered;

        /// <summary>
        /// Combined with the base rule in CanMoveToPreviousPage. It defaults to true, so back
        /// navigation is blocked only when a caller sets it to false.
        /// </summary>
        public bool CanMoveBack { get; set; } = true;

        public PtMeasuredValueViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional = false) : base(uipTools, parentPage, isOptional)
        {
        }

        public override string Name { get { return "PtMeasuredValue"; } }

        public IParameterViewModel MeasuredValue
        {
            get { return measuredValue; }
            set
            {
                // Set stores the new parameter before its events are hooked. The parameter and its
                // validation status both report to one handler, so either a value edit or a
                // validation change recomputes isMeasuredValueEntered.
                Set("MeasuredValue", ref measuredValue, value);
                measuredValue.PropertyChanged += OnMeasuredDisplayValueChanged;
                measuredValue.ErrorStatus.Validation.PropertyChanged += OnMeasuredDisplayValueChanged;
            }
        }

        public IParameterViewModel IndependentMeasuredValue
        {
            get { return independentMeasuredValue; }
            set
            {
                // Same wiring as MeasuredValue, but the handler records validity only while
                // IsFeatureCClicked is true.
                Set("IndependentMeasuredValue", ref independentMeasuredValue, value);
                independentMeasuredValue.PropertyChanged += OnIndependentMeasuredDisplayValueChanged;
                independentMeasuredValue.ErrorStatus.Validation.PropertyChanged += OnIndependentMeasuredDisplayValueChanged;
            }
        }

        /// <summary>
        /// When assigned, MoveToNextPage writes its validated, converted value into the base
        /// TargetOutputParameter on the device. When null, the device target is left unchanged.
        /// </summary>
        public IParameterViewModel DynamicTargetOutputParameter
        {
            get; set;
        }

        /// <summary>
        /// Only its presence is used in this class: IsPreviousMeasuredValueVisible is true exactly
        /// when this is non-null.
        /// </summary>
        public IParameterViewModel PreviousMeasuredValue
        {
            get; set;
        }

        public IParameterViewModel MinimumRequiredLevelChange
        {
            get; set;
        }

        public LocalizedString Title
        {
            get { return title; }
            set { Set("Title", ref title, value); }
        }

        public LocalizedString SubTitle
        {
            get { return subTitle; }
            set { Set("SubTitle", ref subTitle, value); }
        }

        public bool IsFeatureCClicked
        {
            get { return isFeatureCClicked; }
            set { Set("IsFeatureCClicked", ref isFeatureCClicked, value); }
        }

        public LocalizedString MeasuredValueLabel
        {
            get { return measuredValueLabel; }
            set { Set("MeasuredValueLabel", ref measuredValueLabel, value); }
        }

        public LocalizedString MeasuredInfo
        {
            get { return measuredInfo; }
            set { Set("MeasuredInfo", ref measuredInfo, value); }
        }

        public LocalizedString IndependentMeasuredValueLabel
        {
            get { return independentMeasuredValueLabel; }
            set { Set("IndependentMeasuredValueLabel", ref independentMeasuredValueLabel, value); }
        }

        public LocalizedString IndependentMeasuredInfo
        {
            get { return independentMeasuredInfo; }
            set { Set("IndependentMeasuredInfo", ref independentMeasuredInfo, value); }
        }

        public LocalizedString PreviousMeasurementTitle
        {
            get { return previousLevelMeasurementTitle; }
            set { Set("PreviousMeasurementTitle", ref previousLevelMeasurementTitle, value); }
        }

        public LocalizedString MinimumRequiredChangeTitle
        {
            get { return minimumRequiredLevelChangeTitle; }
            set { Set("MinimumRequiredChangeTitle", ref minimumRequiredLevelChangeTitle, value); }
        }

        public bool IsPreviousMeasuredValueVisible
        {
            get { return PreviousMeasuredValue != null; }
        }

        /// <summary>
        /// The title, subtitle and main measured strings are always translated. The independent
        /// pair is translated only while the feature is on. The previous and minimum titles are
        /// translated only when PreviousMeasurementTitle is set. The base translation runs last.
        /// </summary>
        public override void Translate()
        {
            Title.Translate();
            SubTitle.Translate();

            MeasuredInfo.Translate();
            MeasuredValueLabel.Translate();

            if (IsFeatureCClicked)
            {
                IndependentMeasuredInfo.Translate();
                IndependentMeasuredValueLabel.Translate();
            }

            if (PreviousMeasurementTitle != null)
            {
                PreviousMeasurementTitle.Translate();
                MinimumRequiredChangeTitle.Translate();
            }

            base.Translate();
        }

        /// <summary>
        /// With the feature on, both entries must be valid. For example, a valid measured value
        /// with no valid independent value gives false. With the feature off, only the measured
        /// entry counts.
        /// </summary>
        public override bool CanMoveToNextPage()
        {
            if (IsFeatureCClicked)
            {
                return isMeasuredValueEntered && isIndependentMeasuredValueEntered;
            }

            return isMeasuredValueEntered;
        }

        public override bool CanMoveToPreviousPage()
        {
            return CanMoveBack && base.CanMoveToPreviousPage();
        }

        public override bool MoveToNextPage()
        {
            if (DynamicTargetOutputParameter != null)
            {
                // Runs before base.MoveToNextPage, so the device value is written before the step
                // advances.
                TargetOutputParameter.DeviceParameter.Value.SetDeviceValue(DynamicTargetOutputParameter.ValidatedDisplayValueConverted);
            }

            return base.MoveToNextPage();
        }

        private void OnMeasuredDisplayValueChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayValue and IsSet notifications matter, from either the parameter or its
            // validation status. The entry counts as entered while Validation.IsSet is false.
            if (e.PropertyName == "DisplayValue" || e.PropertyName == "IsSet")
            {
                isMeasuredValueEntered = !MeasuredValue.ErrorStatus.Validation.IsSet;
            }
        }

        private void OnIndependentMeasuredDisplayValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayValue" || e.PropertyName == "IsSet")
            {
                // While the feature is off, the independent flag keeps its last value. After the
                // feature is switched on, the flag changes only on the next matching event.
                if (IsFeatureCClicked)
                {
                    isIndependentMeasuredValueEntered = !IndependentMeasuredValue.ErrorStatus.Validation.IsSet;
                }
            }
        }
    }
}
