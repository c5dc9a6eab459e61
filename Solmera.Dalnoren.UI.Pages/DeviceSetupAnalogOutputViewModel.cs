/*
 * Drives an analog-output setup page: it binds the device's range, alarm and saturation current
 * parameters, keeps the unit and sensor limits of the lower and upper range values matched to the
 * chosen primary variable assignment, and flags range values outside those limits. The constructor
 * registers every parameter and subscribes change handlers, and Dispose removes them. Lifecycle
 * overrides (Load, the refresh callbacks, ApplyChangesSync, Translate) rerun range checks and
 * alarm labels. Shared state ties it together: the sensor-limit properties set by the assignment
 * handler feed CheckRange, and the alarm layout state set by SetAlarmLimitsState decides which
 * current parameters UpdateAlarmLabels uses.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Solmera.Dalnoren.UI.Pages
{
    public class DeviceSetupAnalogOutputViewModel : DevicePageBase
    {
        /// <summary>
        /// Helper that checks the primary variable assignment against the device options, on Load
        /// and on every assignment change.
        /// </summary>
        private readonly IPaidParameterHelper paidParameterHelper;

        /// <summary>
        /// Holds LoopCurrentMode apart from the page's main Parameters collection; this page
        /// creates it and disposes it in Dispose.
        /// </summary>
        private ParameterCache localParameters;
        /// <summary>
        /// Minimum limit parameter for the current assignment; CheckRange treats null as no lower
        /// bound.
        /// </summary>
        private IParameterViewModel lowerSensorLimit;
        /// <summary>
        /// Maximum limit parameter for the current assignment; CheckRange treats null as no upper
        /// bound.
        /// </summary>
        private IParameterViewModel upperSensorLimit;
        /// <summary>
        /// Appended to the second upper-range label; empty unless the loop current mode is
        /// non-zero.
        /// </summary>
        private string upperRangeValueSuffix = string.Empty;
        private string lowerRangeValueSuffix = string.Empty;
        /// <summary>
        /// Units the range parameters had at construction; Dispose writes them back because the
        /// assignment handler overwrites them.
        /// </summary>
        private string savedPvConstantUnit;
        private IParameter savedPvDeviceUnit;

        /// <summary>
        /// The two visibility flags below are set only by SetAlarmLimitsState, which never sets
        /// both true.
        /// </summary>
        private bool isEditableAlarmSaturationLimitVisible;
        private bool isReadOnlyAlarmSaturationLimitVisible;

        /// <summary>
        /// Starts as Hidden, the enum's first member, until RefreshAlarmSaturationLimitsLayout
        /// picks a state.
        /// </summary>
        private AlarmLimitsState alarmLimitsState;

        /// <summary>
        /// Set by Dispose; the event handlers check it and the apply path checks it before invoking
        /// its callback.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Builds the parameter set, subscribes the change handlers and captures the original range
        /// units. Null or empty parameter lists fall back to the default names, so the indexer
        /// lookups further down always find those keys.
        /// </summary>
        public DeviceSetupAnalogOutputViewModel(
            UipUiTools uipTools,
            IPage parentPage,
            List<IParameterViewModel> parameters,
            List<IParameterViewModel> localParameters,
            IPaidParameterHelper paidParameterHelper) : base(uipTools, parentPage)
        {
            this.paidParameterHelper = paidParameterHelper;
            Label.Reference = "STR_AnalogOutput";

            // The cache is bound to the same device as the page, reached through a cast of
            // UipTools to UipTools.
            this.localParameters = new ParameterCache(((UipTools)this.UipTools).Device);

            if (parameters == null || parameters.Count <= 0)
            {
                Parameters.AddParameter("AoutCtrl-PVAssignment");
                Parameters.AddParameter("AoutCtrl-LowerRangeValue");
                Parameters.AddParameter("AoutCtrl-UpperRangeValue");
            }
            else
            {
                Parameters.AddParameters(parameters);
            }

            if (localParameters == null || localParameters.Count <= 0)
            {
                this.localParameters.AddParameter("LoopCurrentMode");
            }
            else
            {
                this.localParameters.AddParameters(localParameters);
            }

            // Read-only parameters that supply the units and min/max limits which the assignment
            // handler switches between.
            this.Parameters.AddParameter("CM_Display-ScaledVarUnit", ParameterHandling.Read);
            this.Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.Read);

            this.Parameters.AddParameter("CM_DvLimits-Level_MinLimit", ParameterHandling.Read);
            this.Parameters.AddParameter("CM_DvLimits-Level_MaxLimit", ParameterHandling.Read);
            this.Parameters.AddParameter("CM_DvLimits-Ullage_MinLimit", ParameterHandling.Read);
            this.Parameters.AddParameter("CM_DvLimits-Ullage_MaxLimit", ParameterHandling.Read);
            this.Parameters.AddParameter("CM_DvLimits-Volume_MinLimit", ParameterHandling.Read);
            this.Parameters.AddParameter("CM_DvLimits-Volume_MaxLimit", ParameterHandling.Read);
            this.Parameters.AddParameter("CM_DvLimits-ScaledVariable_MinLimit", ParameterHandling.Read);
            this.Parameters.AddParameter("CM_DvLimits-ScaledVariable_MaxLimit", ParameterHandling.Read);
            this.Parameters.AddParameter("CM_DvLimits-UserDefVariable_MinLimit", ParameterHandling.Read);
            this.Parameters.AddParameter("CM_DvLimits-UserDefVariable_MaxLimit", ParameterHandling.Read);

            // Writable alarm and saturation currents; a pending edit to any of these, or to the
            // saturation config, makes ApplyChangesSync read the AoutInfo values back.
            this.Parameters.AddParameter("AoutCtrl-LowAlarmCurrent");
            this.Parameters.AddParameter("AoutCtrl-HighAlarmCurrent");

            this.Parameters.AddParameter("AoutCtrl-LowSaturationCurrent");
            this.Parameters.AddParameter("AoutCtrl-HighSaturationCurrent");

            this.Parameters.AddParameter("AoutCtrl-AlarmCurrentConfig");
            this.Parameters.AddParameter("AoutCtrl-AlarmSaturationConfig");

            // Read-only current values used for the alarm labels when the layout is ReadOnly.
            this.Parameters.AddParameter("AoutInfo-LowAlarmCurrent", ParameterHandling.Read);
            this.Parameters.AddParameter("AoutInfo-LowSaturationCurrent", ParameterHandling.Read);
            this.Parameters.AddParameter("AoutInfo-HighSaturationCurrent", ParameterHandling.Read);
            this.Parameters.AddParameter("AoutInfo-HighAlarmCurrent", ParameterHandling.Read);

            // Runs after the alarm parameters are registered; as the state is still Hidden, only
            // the simple labels are set here.
            UpdateAlarmLabels();

            // Unit selectors that the assignment handler copies into the range parameters.
            this.Parameters.AddParameter("DevicePvRangeUnit", ParameterHandling.Read);
            this.Parameters.AddParameter("PresentationPvRangeUnit", ParameterHandling.Read);

            this.Parameters.AddParameter("LengthUnit_m", ParameterHandling.Read);
            this.Parameters.AddParameter("PresentationLengthUnit", ParameterHandling.Read);

            this.Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.Read);
            this.Parameters.AddParameter("PresentationVolumeUnit", ParameterHandling.Read);

            // Subscriptions below are mirrored one for one in Dispose; adding a handler here needs
            // a matching removal there.
            this.localParameters["LoopCurrentMode"].PropertyChanged += this.LoopCurrentModeChanged;

            this.Parameters["AoutCtrl-PVAssignment"].PropertyChanged += this.PrimaryVariableAssignmentChanged;
            this.Parameters["AoutCtrl-UpperRangeValue"].PropertyChanged += this.RangeValueChanged;
            this.Parameters["AoutCtrl-LowerRangeValue"].PropertyChanged += this.RangeValueChanged;

            this.Parameters["PresentationLengthUnit"].PropertyChanged += this.PresentationUnitsChanged;
            this.Parameters["PresentationVolumeUnit"].PropertyChanged += this.PresentationUnitsChanged;

            this.Parameters["AoutCtrl-AlarmSaturationConfig"].PropertyChanged += this.AlarmSaturationTypeChanged;

            this.Parameters["AoutCtrl-LowAlarmCurrent"].PropertyChanged += this.AlarmCurrentChanged;
            this.Parameters["AoutCtrl-HighAlarmCurrent"].PropertyChanged += this.AlarmCurrentChanged;

            // Captured before any assignment change can overwrite them; only the lower range
            // parameter's units are saved, and Dispose restores the same values to both range
            // parameters.
            savedPvConstantUnit = this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit;
            savedPvDeviceUnit = this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit;

            // Only a parsed mode of exactly 1 sets the suffixes here, while LoopCurrentModeChanged
            // sets them for any non-zero mode; an unparsable display value leaves both empty.
            int state = -1;
            if (int.TryParse(this.localParameters["LoopCurrentMode"].DisplayValue, out state) && state == 1)
            {
                this.upperRangeValueSuffix = " (20 " + ResourceManager.FindString("STR_mA") + ")";
                this.lowerRangeValueSuffix = " (4 " + ResourceManager.FindString("STR_mA") + ")";
            }
        }

        public override string Name
        {
            get
            {
                return "AnalogOutput";
            }
        }

        /// <summary>
        /// Two label variants: the first is "100% " plus the assignment's display text, the second
        /// adds the 20 mA suffix when one is set, so both are equal while the suffix is empty.
        /// </summary>
        public string[] UpperRangeValueLabels
        {
            get
            {
                return new string[] {
                "100% " + Parameters["AoutCtrl-PVAssignment"].DisplayValueText,
                "100% " + Parameters["AoutCtrl-PVAssignment"].DisplayValueText + UpperRangeValueSuffix,
            };
            }
        }

        /// <summary>
        /// Same scheme as the upper labels, using "0% " and the 4 mA suffix.
        /// </summary>
        public string[] LowerRangeValueLabels
        {
            get
            {
                return new string[] {
                "0% " + Parameters["AoutCtrl-PVAssignment"].DisplayValueText,
                "0% " + Parameters["AoutCtrl-PVAssignment"].DisplayValueText + LowerRangeValueSuffix,
            };
            }
        }

        public string UpperRangeValueSuffix
        {
            get
            {
                return upperRangeValueSuffix;
            }

            // Raises a change for the derived labels array only when Set reports that the suffix
            // changed.
            private set
            {
                if (Set(() => UpperRangeValueSuffix, ref upperRangeValueSuffix, value))
                {
                    this.RaisePropertyChanged("UpperRangeValueLabels");
                }
            }
        }

        public string LowerRangeValueSuffix
        {
            get
            {
                return lowerRangeValueSuffix;
            }

            private set
            {
                if (Set(() => LowerRangeValueSuffix, ref lowerRangeValueSuffix, value))
                {
                    this.RaisePropertyChanged("LowerRangeValueLabels");
                }
            }
        }

        /// <summary>
        /// Assigned by PrimaryVariableAssignmentChanged from the matching min-limit parameter; read
        /// by CheckRange.
        /// </summary>
        public IParameterViewModel LowerSensorLimit
        {
            get
            {
                return this.lowerSensorLimit;
            }

            private set
            {
                Set(() => this.LowerSensorLimit, ref this.lowerSensorLimit, value);
            }
        }

        public IParameterViewModel UpperSensorLimit
        {
            get
            {
                return this.upperSensorLimit;
            }

            private set
            {
                Set(() => this.UpperSensorLimit, ref this.upperSensorLimit, value);
            }
        }

        /// <summary>
        /// True only in the Editable alarm layout.
        /// </summary>
        public bool IsEditableAlarmSaturationLimitVisible
        {
            get
            {
                return this.isEditableAlarmSaturationLimitVisible;
            }

            private set
            {
                Set(() => IsEditableAlarmSaturationLimitVisible, ref isEditableAlarmSaturationLimitVisible, value);
            }
        }

        /// <summary>
        /// True only in the ReadOnly alarm layout.
        /// </summary>
        public bool IsReadOnlyAlarmSaturationLimitVisible
        {
            get
            {
                return this.isReadOnlyAlarmSaturationLimitVisible;
            }

            private set
            {
                Set(() => IsReadOnlyAlarmSaturationLimitVisible, ref isReadOnlyAlarmSaturationLimitVisible, value);
            }
        }

        /// <summary>
        /// After the base load, rechecks the assignment and validates both range values against
        /// whichever sensor limits are set at that point.
        /// </summary>
        public override void Load()
        {
            base.Load();

            paidParameterHelper.CheckVariableAssignment(
                Parameters["AoutCtrl-PVAssignment"],
                ((UipTools)this.UipTools).Device.Options);

            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);
        }

        /// <summary>
        /// Clears the range warnings CheckRange may have left; the Count check skips the indexer
        /// lookups when the collection is empty.
        /// </summary>
        public override void Unload()
        {
            if (Parameters.Parameters.Count > 0)
            {
                this.Parameters["AoutCtrl-PVAssignment"].ErrorStatus.Quality.ClearSecondaryInfo();
                this.Parameters["AoutCtrl-UpperRangeValue"].ErrorStatus.Quality.ClearSecondaryInfo();
                this.Parameters["AoutCtrl-LowerRangeValue"].ErrorStatus.Quality.ClearSecondaryInfo();
            }

            base.Unload();
        }

        /// <summary>
        /// Rebuilds the mA suffixes only when both are already in use, so the unit text follows the
        /// new language without switching the suffixes on.
        /// </summary>
        public override void Translate()
        {
            if (!string.IsNullOrEmpty(UpperRangeValueSuffix) && !string.IsNullOrEmpty(LowerRangeValueSuffix))
            {
                UpperRangeValueSuffix = " (20 " + ResourceManager.FindString("STR_mA") + ")";
                LowerRangeValueSuffix = " (4 " + ResourceManager.FindString("STR_mA") + ")";
            }

            UpdateAlarmLabels();

            base.Translate();
        }

        /// <summary>
        /// Invalidates all ten sensor-limit values before the base refresh runs.
        /// </summary>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            this.Parameters["CM_DvLimits-Level_MinLimit"].DeviceParameter.Value.Invalidate();
            this.Parameters["CM_DvLimits-Level_MaxLimit"].DeviceParameter.Value.Invalidate();
            this.Parameters["CM_DvLimits-Ullage_MinLimit"].DeviceParameter.Value.Invalidate();
            this.Parameters["CM_DvLimits-Ullage_MaxLimit"].DeviceParameter.Value.Invalidate();
            this.Parameters["CM_DvLimits-Volume_MinLimit"].DeviceParameter.Value.Invalidate();
            this.Parameters["CM_DvLimits-Volume_MaxLimit"].DeviceParameter.Value.Invalidate();
            this.Parameters["CM_DvLimits-ScaledVariable_MinLimit"].DeviceParameter.Value.Invalidate();
            this.Parameters["CM_DvLimits-ScaledVariable_MaxLimit"].DeviceParameter.Value.Invalidate();
            this.Parameters["CM_DvLimits-UserDefVariable_MinLimit"].DeviceParameter.Value.Invalidate();
            this.Parameters["CM_DvLimits-UserDefVariable_MaxLimit"].DeviceParameter.Value.Invalidate();

            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// With refreshed values, range checks and alarm labels are recomputed against the new
        /// limits and currents.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);

            UpdateAlarmLabels();

            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);

            UpdateAlarmLabels();

            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Decides whether alarm or saturation settings are being written, applies all changes,
        /// and, if so, reads back the informational currents and rebuilds the layout and labels.
        /// </summary>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            bool modeChanged = false;

            // The flags are sampled before ApplyChanges runs, so the decision reflects the edits
            // pending when the apply began.
            if (Parameters["AoutCtrl-LowAlarmCurrent"].DisplayValueUpdated ||
                Parameters["AoutCtrl-HighAlarmCurrent"].DisplayValueUpdated ||
                Parameters["AoutCtrl-LowSaturationCurrent"].DisplayValueUpdated ||
                Parameters["AoutCtrl-HighSaturationCurrent"].DisplayValueUpdated ||
                Parameters["AoutCtrl-AlarmSaturationConfig"].DisplayValueUpdated)
            {
                modeChanged = true;
            }

            Parameters.ApplyChanges(false);

            // The four read-back values feed the ReadOnly labels in UpdateAlarmLabels.
            if (modeChanged)
            {
                ((UipTools)this.UipTools).Device.ReadParameters(
                    new List<string>() {
                        "AoutInfo-LowAlarmCurrent",
                        "AoutInfo-LowSaturationCurrent",
                        "AoutInfo-HighSaturationCurrent",
                        "AoutInfo-HighAlarmCurrent"
                    },
                    QueuePriority.High);

                RefreshAlarmSaturationLimitsLayout();

                UpdateAlarmLabels();
            }

            // Communication is unlocked on every path before the callback; the callback is skipped
            // once the page is disposed or when none is given.
            UnlockCommunication();

            if (!disposed && operationCallback != null)
            {
                operationCallback();
            }
        }

        /// <summary>
        /// Runs once; a second call returns at the disposed check. Handlers are removed before the
        /// local cache is disposed, and units are restored so the range parameters keep the units
        /// they had when the page was built.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                this.Parameters["AoutCtrl-PVAssignment"].PropertyChanged -= this.PrimaryVariableAssignmentChanged;
                this.Parameters["AoutCtrl-UpperRangeValue"].PropertyChanged -= this.RangeValueChanged;
                this.Parameters["AoutCtrl-LowerRangeValue"].PropertyChanged -= this.RangeValueChanged;

                this.Parameters["PresentationLengthUnit"].PropertyChanged -= this.PresentationUnitsChanged;
                this.Parameters["PresentationVolumeUnit"].PropertyChanged -= this.PresentationUnitsChanged;

                this.Parameters["AoutCtrl-AlarmSaturationConfig"].PropertyChanged -= this.AlarmSaturationTypeChanged;
                this.Parameters["AoutCtrl-LowAlarmCurrent"].PropertyChanged -= this.AlarmCurrentChanged;
                this.Parameters["AoutCtrl-HighAlarmCurrent"].PropertyChanged -= this.AlarmCurrentChanged;

                this.localParameters["LoopCurrentMode"].PropertyChanged -= this.LoopCurrentModeChanged;
                this.localParameters.Dispose();

                // Both range parameters get the units saved from the lower range parameter in the
                // constructor.
                this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit = savedPvConstantUnit;
                this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = savedPvDeviceUnit;
                this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.ConstantUnit = savedPvConstantUnit;
                this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = savedPvDeviceUnit;
            }

            disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Switches the mA suffixes with the loop current mode: 0 clears both, any other parsed
        /// integer sets " (20 mA)" and " (4 mA)" using the translated mA text, and unparsable
        /// values change nothing.
        /// </summary>
        private void LoopCurrentModeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!disposed && e.PropertyName != "DisplayValue")
            {
                return;
            }

            if (sender != null)
            {
                IParameterViewModel parameter = sender as IParameterViewModel;
                if (parameter != null)
                {
                    int state = -1;
                    if (!int.TryParse(parameter.DisplayValue, out state))
                    {
                        return;
                    }

                    if (state == 0)
                    {
                        UpperRangeValueSuffix = string.Empty;
                        LowerRangeValueSuffix = string.Empty;
                    }
                    else
                    {
                        UpperRangeValueSuffix = " (20 " + ResourceManager.FindString("STR_mA") + ")";
                        LowerRangeValueSuffix = " (4 " + ResourceManager.FindString("STR_mA") + ")";
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to a new assignment display text: rechecks the assignment, refreshes labels,
        /// rewires the range units and sensor limits for the selected variable, restores the
        /// displayed range values and revalidates them.
        /// </summary>
        private void PrimaryVariableAssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (disposed || e.PropertyName != "DisplayValueText")
            {
                return;
            }

            IParameterViewModel parameter = sender as IParameterViewModel;
            if (parameter != null)
            {
                this.paidParameterHelper.CheckVariableAssignment(
                    parameter,
                    ((UipTools)this.UipTools).Device.Options);
            }

            this.RaisePropertyChanged("UpperRangeValueLabels");
            this.RaisePropertyChanged("LowerRangeValueLabels");

            // Captured before the units change, since the displayed values are written back after
            // the rewiring below.
            string lowerValue = Parameters["AoutCtrl-LowerRangeValue"].DisplayValue;
            string upperValue = Parameters["AoutCtrl-UpperRangeValue"].DisplayValue;

            Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit = string.Empty;
            Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.ConstantUnit = string.Empty;

            string currentValue = Parameters["AoutCtrl-PVAssignment"].DisplayValue;
            // Assignments "0", "1" and "4" share the PV range unit pair; every other value first
            // clears both units, and "6" and "9" then set their own device unit in the switch.
            if (currentValue == "0" || currentValue == "1" || currentValue == "4")
            {
                Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = Parameters["DevicePvRangeUnit"].DeviceParameter;
                Parameters["AoutCtrl-LowerRangeValue"].PresentationUnit = Parameters["PresentationPvRangeUnit"].DeviceParameter;

                Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = Parameters["DevicePvRangeUnit"].DeviceParameter;
                Parameters["AoutCtrl-UpperRangeValue"].PresentationUnit = Parameters["PresentationPvRangeUnit"].DeviceParameter;
            }
            else
            {
                Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = null;
                Parameters["AoutCtrl-LowerRangeValue"].PresentationUnit = null;

                Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = null;
                Parameters["AoutCtrl-UpperRangeValue"].PresentationUnit = null;
            }

            // Each case loads the matching unit and sets the sensor limits; for example "4" copies
            // the volume unit values into the PV range unit parameters and uses the volume min/max
            // limits, while "6" and "9" use the scaled or user-defined variable unit with no
            // presentation unit.
            switch (Parameters["AoutCtrl-PVAssignment"].DisplayValue)
            {
                case "0":
                    Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);

                    LowerSensorLimit = Parameters["CM_DvLimits-Level_MinLimit"];
                    UpperSensorLimit = Parameters["CM_DvLimits-Level_MaxLimit"];
                    break;
                case "1":
                    Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);

                    LowerSensorLimit = Parameters["CM_DvLimits-Ullage_MinLimit"];
                    UpperSensorLimit = Parameters["CM_DvLimits-Ullage_MaxLimit"];
                    break;
                case "4":
                    Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);

                    LowerSensorLimit = Parameters["CM_DvLimits-Volume_MinLimit"];
                    UpperSensorLimit = Parameters["CM_DvLimits-Volume_MaxLimit"];
                    break;
                case "6":
                    Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                    Parameters["AoutCtrl-LowerRangeValue"].PresentationUnit = null;

                    Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                    Parameters["AoutCtrl-UpperRangeValue"].PresentationUnit = null;

                    LowerSensorLimit = Parameters["CM_DvLimits-ScaledVariable_MinLimit"];
                    UpperSensorLimit = Parameters["CM_DvLimits-ScaledVariable_MaxLimit"];
                    break;
                case "9":
                    Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                    Parameters["AoutCtrl-LowerRangeValue"].PresentationUnit = null;

                    Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                    Parameters["AoutCtrl-UpperRangeValue"].PresentationUnit = null;

                    LowerSensorLimit = Parameters["CM_DvLimits-UserDefVariable_MinLimit"];
                    UpperSensorLimit = Parameters["CM_DvLimits-UserDefVariable_MaxLimit"];
                    break;
                // Any other assignment gets the constant "UOM" unit and no limits, so CheckRange
                // then compares against float.MinValue and float.MaxValue.
                default:
                    Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit = "UOM";
                    Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.ConstantUnit = "UOM";

                    LowerSensorLimit = null;
                    UpperSensorLimit = null;
                    break;
            }

            // A saved value of "..." is not written back, so that text is never pushed into the
            // range value.
            if (lowerValue != "...")
            {
                Parameters["AoutCtrl-LowerRangeValue"].DisplayValue = lowerValue;
            }

            if (upperValue != "...")
            {
                Parameters["AoutCtrl-UpperRangeValue"].DisplayValue = upperValue;
            }

            // Revalidates both values against the limits just chosen.
            CheckRange(Parameters["AoutCtrl-UpperRangeValue"]);
            CheckRange(Parameters["AoutCtrl-LowerRangeValue"]);
        }

        /// <summary>
        /// Validates the range parameter that raised a display value or display text change; other
        /// property names are ignored.
        /// </summary>
        private void RangeValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (disposed)
            {
                return;
            }

            if (e.PropertyName == "DisplayValueText" ||
                e.PropertyName == "DisplayValue")
            {
                if (sender != null)
                {
                    IParameterViewModel parameter = sender as IParameterViewModel;
                    if (parameter != null)
                    {
                        CheckRange(parameter);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the PV presentation unit in step with the length unit for assignments "0" and "1"
        /// and with the volume unit for "4"; the equality check avoids a write when they already
        /// match, and other assignments are ignored.
        /// </summary>
        private void PresentationUnitsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (disposed || e.PropertyName != "DisplayValueText")
            {
                return;
            }

            switch (Parameters["AoutCtrl-PVAssignment"].DisplayValue)
            {
                case "0":
                case "1":
                    if (!object.Equals(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue,
                        Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.DeviceValue))
                    {
                        Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(
                            Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    }

                    break;
                case "4":
                    if (!object.Equals(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue,
                        Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.DeviceValue))
                    {
                        Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(
                            Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    }

                    break;
            }
        }

        /// <summary>
        /// A new saturation configuration text switches the limits layout first, because
        /// UpdateAlarmLabels picks its source parameters from the resulting state.
        /// </summary>
        private void AlarmSaturationTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (disposed || e.PropertyName != "DisplayValueText")
            {
                return;
            }

            RefreshAlarmSaturationLimitsLayout();

            UpdateAlarmLabels();
        }

        /// <summary>
        /// Relabels whenever an editable alarm current value changes.
        /// </summary>
        private void AlarmCurrentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (disposed || e.PropertyName != "DisplayValue")
            {
                return;
            }

            UpdateAlarmLabels();
        }

        /// <summary>
        /// Maps the saturation config to a layout: "2" is Editable and unknown values are Hidden.
        /// For "0" and "1" a pending edit hides the limits, e.g. device value 0 with display "1"
        /// gives Hidden, while a matching or null device value gives ReadOnly.
        /// </summary>
        private void RefreshAlarmSaturationLimitsLayout()
        {
            IParameterViewModel parameter = Parameters["AoutCtrl-AlarmSaturationConfig"];

            switch (parameter.DisplayValue)
            {
                case "0":
                case "1":
                    bool isStateUpdated = false;
                    if (parameter.DeviceValue != null)
                    {
                        isStateUpdated = !parameter.DisplayValue.Equals(parameter.DeviceValue.ToString());
                    }

                    SetAlarmLimitsState(isStateUpdated ? AlarmLimitsState.Hidden : AlarmLimitsState.ReadOnly);

                    break;
                case "2":
                    SetAlarmLimitsState(AlarmLimitsState.Editable);

                    break;
                default:
                    SetAlarmLimitsState(AlarmLimitsState.Hidden);

                    break;
            }
        }

        /// <summary>
        /// Flags a range value outside the current sensor limits with a warning and clears the
        /// warning otherwise. A missing limit or limit value leaves that side open.
        /// </summary>
        private void CheckRange(IParameterViewModel parameter)
        {
            float maximum = float.MaxValue;
            float minimum = float.MinValue;

            if (this.UpperSensorLimit != null && this.UpperSensorLimit.ValidatedDisplayValue != null)
            {
                maximum = (float)this.UpperSensorLimit.ValidatedDisplayValue;
            }

            if (this.LowerSensorLimit != null && this.LowerSensorLimit.ValidatedDisplayValue != null)
            {
                minimum = (float)this.LowerSensorLimit.ValidatedDisplayValue;
            }

            float rangeValue;
            // Non-numeric text such as "..." clears any earlier warning instead of flagging it.
            if (!float.TryParse(parameter.DisplayValue, out rangeValue))
            {
                parameter.ErrorStatus.Quality.ClearSecondaryInfo();
                return;
            }

            // With limits 0 and 20, "25" and "-1" raise the warning, while "20" and "0" pass since
            // the bounds are inclusive.
            if (rangeValue < minimum || rangeValue > maximum)
            {
                string header = ResourceManager.FindString("STR_ValidationRangeOutsideLimitHeader");
                string message = ResourceManager.FindString("STR_ValidationRangeOutsideLimitMessage");

                parameter.ErrorStatus.Quality.SetSecondaryInfo(header, message, ErrorDetailsQualityState.Warning);
            }
            else
            {
                parameter.ErrorStatus.Quality.ClearSecondaryInfo();
            }
        }

        /// <summary>
        /// Stores the state that UpdateAlarmLabels reads and sets the two visibility flags to
        /// match.
        /// </summary>
        private void SetAlarmLimitsState(AlarmLimitsState state)
        {
            this.alarmLimitsState = state;

            switch (state)
            {
                case AlarmLimitsState.Hidden:
                    this.IsEditableAlarmSaturationLimitVisible = false;
                    this.IsReadOnlyAlarmSaturationLimitVisible = false;

                    break;
                case AlarmLimitsState.ReadOnly:
                    this.IsEditableAlarmSaturationLimitVisible = false;
                    this.IsReadOnlyAlarmSaturationLimitVisible = true;

                    break;
                case AlarmLimitsState.Editable:
                    this.IsEditableAlarmSaturationLimitVisible = true;
                    this.IsReadOnlyAlarmSaturationLimitVisible = false;

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ReadOnly labels use the AoutInfo read-back currents, Editable labels use the writable
        /// AoutCtrl currents, and Hidden sets only the simple labels from the alarm current config.
        /// </summary>
        private void UpdateAlarmLabels()
        {
            switch (this.alarmLimitsState)
            {
                case AlarmLimitsState.ReadOnly:
                    AlarmSaturationDataHandler.SetAlarmModeItemLabels(
                        Parameters["AoutCtrl-AlarmCurrentConfig"],
                        Parameters["AoutInfo-HighAlarmCurrent"],
                        Parameters["AoutInfo-LowAlarmCurrent"]);

                    break;
                case AlarmLimitsState.Editable:
                    AlarmSaturationDataHandler.SetAlarmModeItemLabels(
                        Parameters["AoutCtrl-AlarmCurrentConfig"],
                        Parameters["AoutCtrl-HighAlarmCurrent"],
                        Parameters["AoutCtrl-LowAlarmCurrent"]);

                    break;
                default:
                    AlarmSaturationDataHandler.SetSimpleAlarmModeItemLabels(
                        Parameters["AoutCtrl-AlarmCurrentConfig"]);

                    break;
            }
        }

        /// <summary>
        /// Alarm and saturation limit layout; Hidden is the default value of the field.
        /// </summary>
        private enum AlarmLimitsState
        {
            Hidden,
            ReadOnly,
            Editable
        }
    }
}
