/*
 * Drives a wizard page where the user sets the analog output's lower and upper range values for
 * the chosen primary variable, together with tank, limit and unit parameters. The PV assignment
 * parameter's code ("0", "1", "4", "6" or "9") decides, in UpdateSensorLimitsAndUnits, several
 * things at once: which units the two range values use, which pair of sensor limit parameters
 * bounds them, and which header, labels and visibility flags the view binds to. Change handlers on
 * the assignment, the range values and the presentation units keep all of this in step as the user
 * edits or as the device is re-read. CheckRange marks a range value Bad with secondary info when
 * it falls outside the chosen limits. Applying changes writes every parameter and, when a range
 * value was edited, reads the device's range info again. The range values' original units are
 * captured at construction and put back on Dispose.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;

    public class GsMeasurementRangeViewModel : WizardPageBase
    {
        /// <summary>
        /// Constant unit text of the lower range value as found at construction. Dispose writes it
        /// back onto both range parameters, undoing the empty string or "UOM" that
        /// UpdateSensorLimitsAndUnits puts there.
        /// </summary>
        private readonly string savedPvConstantUnit;
        /// <summary>
        /// Device unit parameter of the lower range value at construction. Dispose restores it onto
        /// both range parameters after UpdateSensorLimitsAndUnits has pointed them at other unit
        /// parameters or at null.
        /// </summary>
        private readonly IParameter savedPvDeviceUnit;
        /// <summary>
        /// Set once Dispose has run. The unit and assignment handlers and Unload check it so they
        /// stop touching the parameters, and a second Dispose returns at once.
        /// </summary>
        private bool disposed;
        private string headerText;
        /// <summary>
        /// Holds the enum default, Level, until UpdateSensorLimitsAndUnits first runs. The header,
        /// the visibility properties, IsPvDistance and the unit-sync handler all read it.
        /// </summary>
        private VariableEnum pvAssignment;
        private string upperRangeValueLabel;
        private string lowerRangeValueLabel;
        /// <summary>
        /// Limit parameters chosen for the current assignment. When either is null, CheckRange
        /// applies no bound on that side.
        /// </summary>
        private IParameterViewModel lowerSensorLimit;
        private IParameterViewModel upperSensorLimit;

        /// <summary>
        /// Member values equal the PVAssignment codes that UpdateSensorLimitsAndUnits matches as
        /// strings. The switches there test the text "0", "1", "4", "6" and "9", not this enum.
        /// </summary>
        private enum VariableEnum
        {
            Level = 0,
            Ullage = 1,
            Volume = 4,
            ScaledVariable = 6,
            UserDefined = 9
        }

        // @proxy-page-constructor-start
        public GsMeasurementRangeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            this.Label.Reference = "STR_MeasurementRange";

            // Add parameters to be used on this page.
            // If parameter is already added to some other page with operation type Read Write,
            // it will be linked to that ParameterViewModel.
            this.Parameters.AddParameter("AoutCtrl-PVAssignment", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("AoutCtrl-LowerRangeValue", ParameterHandling.Preserved); // It was recently added to the other pages
            this.Parameters.AddParameter("AoutCtrl-UpperRangeValue", ParameterHandling.Preserved); // It was recently added to the other pages

            this.Parameters.AddParameter("PM_Tank-ReferenceHeight", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-ReferenceOffset", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-BottomOffset", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-AntennaType", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-TankShape", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-TankBottomShape", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-TankTopShape", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-TankEndShape", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-MountingType", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-ProductType", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-TankShapeHeight", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-TankShapeWidth", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-TopShapeHeight", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-BottomShapeHeight", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-EndShapeLength", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PM_Tank-AntennaExtensionLength", ParameterHandling.EditOnPage);

            // Limit pairs for every variable are registered up front, because
            // UpdateSensorLimitsAndUnits only switches between these parameters and never adds new
            // ones.
            this.Parameters.AddParameter("CM_DvLimits-Level_MinLimit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("CM_DvLimits-Level_MaxLimit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("CM_DvLimits-Ullage_MinLimit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("CM_DvLimits-Ullage_MaxLimit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("CM_DvLimits-Volume_MinLimit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("CM_DvLimits-Volume_MaxLimit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("CM_DvLimits-ScaledVariable_MinLimit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("CM_DvLimits-ScaledVariable_MaxLimit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("CM_DvLimits-UserDefVariable_MinLimit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("CM_DvLimits-UserDefVariable_MaxLimit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("CM_Display-ScaledVarUnit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.EditOnPage);
            // Base and presentation unit parameters. UpdateSensorLimitsAndUnits copies the length
            // or volume values into DevicePvRangeUnit and PresentationPvRangeUnit, which the range
            // values then use as their units.
            this.Parameters.AddParameter("LengthUnit_m", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PresentationLengthUnit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PresentationVolumeUnit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("DevicePvRangeUnit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PresentationPvRangeUnit", ParameterHandling.EditOnPage);
            this.Parameters.AddParameter("PresentationPvRangeUnit", ParameterHandling.EditOnPage);
            // @proxy-page-constructor-end

            // Save the current unit
            this.savedPvConstantUnit = this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit;
            // Only the lower range value's units are saved; Dispose applies them to both range
            // parameters.
            this.savedPvDeviceUnit = this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit;

            // Add property changed handlers
            this.Parameters["AoutCtrl-PVAssignment"].PropertyChanged += this.VariableAssignmentChanged;
            // Either range value is checked again against the current limits whenever its
            // displayed value changes.
            this.Parameters["AoutCtrl-UpperRangeValue"].PropertyChanged += this.RangeValueChanged;
            this.Parameters["AoutCtrl-LowerRangeValue"].PropertyChanged += this.RangeValueChanged;
            // A change to the presentation length or volume unit is copied into the range's
            // presentation unit, but only while the assignment uses that kind of unit.
            this.Parameters["PresentationLengthUnit"].PropertyChanged += this.PresentationUnitsChanged;
            this.Parameters["PresentationVolumeUnit"].PropertyChanged += this.PresentationUnitsChanged;

            // Invalidate sensor limits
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
        }

        public override string Name
        {
            get { return "MeasurementRange"; }
        }

        public string HeaderText
        {
            get
            {
                return this.headerText;
            }

            private set
            {
                this.Set("HeaderText", ref this.headerText, value);
            }
        }

        /// <summary>
        /// True only for ullage.
        /// </summary>
        public bool IsPvDistance
        {
            get
            {
                return this.pvAssignment == VariableEnum.Ullage;
            }
        }

        /// <summary>
        /// Visible for level and ullage. SimpleRangeVisibility tests the same condition the other
        /// way round, so exactly one of the two is visible.
        /// </summary>
        public Visibility TankControlVisibility
        {
            get
            {
                Visibility visibility = Visibility.Collapsed;
                if (this.pvAssignment == VariableEnum.Ullage || this.pvAssignment == VariableEnum.Level)
                {
                    visibility = Visibility.Visible;
                }

                return visibility;
            }
        }

        public Visibility SimpleRangeVisibility
        {
            get
            {
                Visibility visibility = Visibility.Visible;
                if (this.pvAssignment == VariableEnum.Ullage || this.pvAssignment == VariableEnum.Level)
                {
                    visibility = Visibility.Collapsed;
                }

                return visibility;
            }
        }

        public string UpperRangeValueLabel
        {
            get
            {
                return this.upperRangeValueLabel;
            }

            private set
            {
                this.Set("UpperRangeValueLabel", ref this.upperRangeValueLabel, value);
            }
        }

        public string LowerRangeValueLabel
        {
            get
            {
                return this.lowerRangeValueLabel;
            }

            private set
            {
                this.Set("LowerRangeValueLabel", ref this.lowerRangeValueLabel, value);
            }
        }

        public IParameterViewModel LowerSensorLimit
        {
            get
            {
                return this.lowerSensorLimit;
            }

            private set
            {
                this.Set("LowerSensorLimit", ref this.lowerSensorLimit, value);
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
                this.Set("UpperSensorLimit", ref this.upperSensorLimit, value);
            }
        }

        public override void Load()
        {
            // Limits set at this point are used. If none has been chosen yet, both bounds stay
            // open, so any parseable value passes and its marking is cleared.
            base.Load();

            // Check the range in case it is out of limit
            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);
        }

        public override void Unload()
        {
            // Removes the out-of-range marking that CheckRange may have set on the range values
            // when the page unloads. This is skipped after disposal.
            if (!this.disposed)
            {
                // Clear secondary info
                this.Parameters["AoutCtrl-UpperRangeValue"].ErrorStatus.Quality.ClearSecondaryInfo();
                this.Parameters["AoutCtrl-LowerRangeValue"].ErrorStatus.Quality.ClearSecondaryInfo();
            }

            base.Unload();
        }

        public override void Translate()
        {
            // Check the range in case the locale changes which is dependent on the variable assignment
            base.Translate();
            // The header and labels depend on the assignment's DisplayValueText, which follows the
            // locale, so they are rebuilt after base.Translate.
            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);

            // Update the header
            this.UpdateHeaderText();

            // Update range labels based on PV Assignment
            this.UpdateRangeLabels();
        }

        protected override void Dispose(bool disposing)
        {
            // A repeat call must not unhook the handlers or restore the units twice.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Remove event handlers
                this.Parameters["AoutCtrl-PVAssignment"].PropertyChanged -= this.VariableAssignmentChanged;
                this.Parameters["AoutCtrl-UpperRangeValue"].PropertyChanged -= this.RangeValueChanged;
                this.Parameters["AoutCtrl-LowerRangeValue"].PropertyChanged -= this.RangeValueChanged;
                this.Parameters["PresentationLengthUnit"].PropertyChanged -= this.PresentationUnitsChanged;
                this.Parameters["PresentationVolumeUnit"].PropertyChanged -= this.PresentationUnitsChanged;

                // Both range parameters get back the units that the constructor read from the
                // lower range value.
                this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit = this.savedPvConstantUnit;
                this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = this.savedPvDeviceUnit;
                this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.ConstantUnit = this.savedPvConstantUnit;
                this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = this.savedPvDeviceUnit;
            }

            // The flag is set on the finalizer path too (disposing false), before the base class
            // runs its own cleanup.
            this.disposed = true;
            base.Dispose(disposing);
        }
        
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // These are hard coded, that is why they should also be invalidated explicitly.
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

            // The limit parameters are invalidated before the base refresh runs, so they are read
            // from the device again along with the rest.
            base.RefreshValuesSync(operationCallback);
        }
        
        protected override void RefreshValuesCallback()
        {
            // Check if the range is out of limit
            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);
            this.UpdateSensorLimitsAndUnits();

            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            // Check if the range is out of limit
            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);
            this.UpdateSensorLimitsAndUnits();

            base.ForceRefreshValuesCallback();
        }
        
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Read before ApplyChanges, so the decision rests on whether either range value was
            // edited. The non-short-circuit OR evaluates both properties.
            bool applyRangeToRangeInfo = this.Parameters["AoutCtrl-LowerRangeValue"].DisplayValueUpdated | this.Parameters["AoutCtrl-UpperRangeValue"].DisplayValueUpdated;

            // Apply parameters to the device
            this.Parameters.ApplyChanges(false);

            //// If user modified level-in, ullage-in or volume-in values, the device will run sensor transformation and update range info [ST#9307].
            if (applyRangeToRangeInfo)
            {
                // Blocks this thread for two seconds, giving the device time to finish its
                // transformation before the range info parameters are invalidated and read back.
                System.Threading.Thread.Sleep(2000);

                var rangeInfoParams = new System.Collections.Generic.List<string>
                                          {
                                              "PM_RangeInfo-LevelAtLRV",
                                              "PM_RangeInfo-LevelAtURV",
                                              "PM_RangeInfo-UllageAtLRV",
                                              "PM_RangeInfo-UllageAtURV"
                                          };

                // Invalidation comes first, so the read that follows does not just keep the values
                // already held for these four parameters.
                this.UipTools.Device.InvalidateParameters(rangeInfoParams);
                this.UipTools.Device.ReadParameters(rangeInfoParams, QueuePriority.Normal);
            }

            // Communication is unlocked whether or not range info was read, and before the
            // callback runs. The callback may be null.
            this.UnlockCommunication();
            if (operationCallback != null)
            {
                operationCallback();
            }
        }

        private void RangeValueChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both text and value notifications trigger a check. A sender that is not a parameter
            // view model is ignored.
            if (e.PropertyName == "DisplayValueText" || e.PropertyName == "DisplayValue")
            {
                IParameterViewModel param = sender as IParameterViewModel;
                if (param != null)
                {
                    this.CheckRange(param);
                }
            }
        }

        private void PresentationUnitsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!this.disposed)
            {
                if (e.PropertyName == "DisplayValueText")
                {
                    // With assignment Level, changing the presentation length unit copies its
                    // device value into PresentationPvRangeUnit, and only when the two differ. For
                    // scaled, user-defined or unknown assignments nothing is synced.
                    switch (this.pvAssignment)
                    {
                        case VariableEnum.Level:
                        case VariableEnum.Ullage:
                            if (!this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue.Equals(this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.DeviceValue))
                            {
                                this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                            }

                            break;
                        case VariableEnum.Volume:
                            if (!this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue.Equals(this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.DeviceValue))
                            {
                                this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                            }

                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the parsed display value with the current sensor limits. It sets Bad secondary
        /// info with localized texts when the value is out of range and clears the info otherwise.
        /// </summary>
        private void CheckRange(IParameterViewModel param)
        {
            // Bounds are open by default. With no limit parameter, or no validated value on one
            // side, that side never fails.
            double upper = double.MaxValue;
            double lower = double.MinValue;

            if (this.upperSensorLimit != null && this.upperSensorLimit.ValidatedDisplayValue != null)
            {
                // The validated value is converted through float before it widens into the double
                // bound.
                upper = (float)this.upperSensorLimit.ValidatedDisplayValue;
            }

            if (this.lowerSensorLimit != null && this.lowerSensorLimit.ValidatedDisplayValue != null)
            {
                lower = (float)this.lowerSensorLimit.ValidatedDisplayValue;
            }

            double value;
            // Parsing follows the current culture. A value that does not parse, such as an empty
            // field, is not flagged, and any earlier marking is cleared.
            if (!double.TryParse(param.DisplayValue, out value))
            {
                param.ErrorStatus.Quality.ClearSecondaryInfo();
                return;
            }

            // Example: with limits 0 and 20, "25" or "-1" is marked Bad, while "0" and "20" pass
            // because both ends are inclusive.
            if (value < lower || value > upper)
            {
                string header = ResourceManager.FindString("STR_RangeOutsideLimitHeader");
                string message = ResourceManager.FindString("STR_RangeOutsideLimitMessage");
                
                param.ErrorStatus.Quality.SetSecondaryInfo(header, message, ErrorDetailsQualityState.Bad);
            }
            else
            {
                param.ErrorStatus.Quality.ClearSecondaryInfo();
            }
        }

        private void VariableAssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayValue changes count, so the work is not repeated for the text
            // notification of the same edit.
            if (this.disposed || e.PropertyName != "DisplayValue")
            {
                return;
            }

            this.UpdateSensorLimitsAndUnits();
        }

        /// <summary>
        /// Runs after the assignment changes and after each refresh. It sets the range values'
        /// units and limits for the current PVAssignment code, rechecks both values, and refreshes
        /// everything the view derives from the assignment.
        /// </summary>
        private void UpdateSensorLimitsAndUnits()
        {
            // Reset the constant units so that the parameter declaration is taken into account.
            this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit = string.Empty;
            this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.ConstantUnit = string.Empty;

            // The first switch routes units. Level, ullage and volume share the DevicePvRangeUnit
            // and PresentationPvRangeUnit pair, while any other code clears both so the next
            // switch can set them.
            switch (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue)
            {
                case "0": // Level
                case "1": // Ullage
                case "4": // Volume
                    this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = this.Parameters["DevicePvRangeUnit"].DeviceParameter;
                    this.Parameters["AoutCtrl-LowerRangeValue"].PresentationUnit = this.Parameters["PresentationPvRangeUnit"].DeviceParameter;
                    this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = this.Parameters["DevicePvRangeUnit"].DeviceParameter;
                    this.Parameters["AoutCtrl-UpperRangeValue"].PresentationUnit = this.Parameters["PresentationPvRangeUnit"].DeviceParameter;
                    break;
                default:
                    this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = null;
                    this.Parameters["AoutCtrl-LowerRangeValue"].PresentationUnit = null;
                    this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = null;
                    this.Parameters["AoutCtrl-UpperRangeValue"].PresentationUnit = null;
                    break;
            }

            // The second switch records the assignment, loads the shared unit pair from the length
            // or volume units, and picks the matching limit pair.
            switch (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue)
            {
                case "0": //// Level
                    this.pvAssignment = VariableEnum.Level;
                    this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    this.LowerSensorLimit = this.Parameters["CM_DvLimits-Level_MinLimit"];
                    this.UpperSensorLimit = this.Parameters["CM_DvLimits-Level_MaxLimit"];
                    break;
                case "1": //// Ullage
                    this.pvAssignment = VariableEnum.Ullage;
                    this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    this.LowerSensorLimit = this.Parameters["CM_DvLimits-Ullage_MinLimit"];
                    this.UpperSensorLimit = this.Parameters["CM_DvLimits-Ullage_MaxLimit"];
                    break;
                case "4": //// Volume
                    this.pvAssignment = VariableEnum.Volume;
                    this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                    this.LowerSensorLimit = this.Parameters["CM_DvLimits-Volume_MinLimit"];
                    this.UpperSensorLimit = this.Parameters["CM_DvLimits-Volume_MaxLimit"];
                    break;
                case "6": //// ScaledVariable
                    this.pvAssignment = VariableEnum.ScaledVariable;
                    // The scaled variable uses its display unit parameter as the device unit and
                    // has no presentation unit. User-defined below follows the same pattern.
                    this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                    this.Parameters["AoutCtrl-LowerRangeValue"].PresentationUnit = null;
                    this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                    this.Parameters["AoutCtrl-UpperRangeValue"].PresentationUnit = null;
                    this.LowerSensorLimit = this.Parameters["CM_DvLimits-ScaledVariable_MinLimit"];
                    this.UpperSensorLimit = this.Parameters["CM_DvLimits-ScaledVariable_MaxLimit"];
                    break;
                case "9": //// UserDefined
                    this.pvAssignment = VariableEnum.UserDefined;
                    this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                    this.Parameters["AoutCtrl-LowerRangeValue"].PresentationUnit = null;
                    this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                    this.Parameters["AoutCtrl-UpperRangeValue"].PresentationUnit = null;
                    this.LowerSensorLimit = this.Parameters["CM_DvLimits-UserDefVariable_MinLimit"];
                    this.UpperSensorLimit = this.Parameters["CM_DvLimits-UserDefVariable_MaxLimit"];
                    break;
                default:
                    // An unknown code counts as user-defined for the header and visibility. It
                    // shows the constant unit "UOM" and drops both limits, so CheckRange imposes
                    // no bound.
                    this.pvAssignment = VariableEnum.UserDefined;
                    this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit = "UOM";
                    this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.ConstantUnit = "UOM";
                    this.LowerSensorLimit = null;
                    this.UpperSensorLimit = null;
                    break;
            }

            // The checks come after the limits are chosen. Run before, they would test against the
            // previous assignment's limits.
            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);
            this.UpdateHeaderText();
            this.UpdateRangeLabels();
            // These three properties are computed from pvAssignment and have no setter, so their
            // change notifications must be raised here.
            this.RaisePropertyChanged("TankControlVisibility");
            this.RaisePropertyChanged("SimpleRangeVisibility");
            this.RaisePropertyChanged("IsPvDistance");
        }

        private void UpdateHeaderText()
        {
            switch (this.pvAssignment)
            {
                case VariableEnum.Level:
                    this.HeaderText = ResourceManager.FindString("STR_EnterLevelMeasurementRange");
                    break;
                case VariableEnum.Ullage:
                    this.HeaderText = ResourceManager.FindString("STR_EnterDistanceMeasurementRange");
                    break;
                case VariableEnum.Volume:
                    this.HeaderText = ResourceManager.FindString("STR_EnterVolumeMeasurementRange");
                    break;
                case VariableEnum.ScaledVariable:
                    this.HeaderText = ResourceManager.FindString("STR_EnterScaledVariableMeasurementRange");
                    break;
                case VariableEnum.UserDefined:
                    this.HeaderText = ResourceManager.FindString("STR_EnterUserDefinedVariableMeasurementRange");
                    break;
                default:
                    this.HeaderText = string.Empty;
                    break;
            }
        }

        private void UpdateRangeLabels()
        {
            // Example: with PVAssignment text "Level", the labels become "100% Level" and "0%
            // Level".
            this.UpperRangeValueLabel = "100% " + this.Parameters["AoutCtrl-PVAssignment"].DisplayValueText;
            this.LowerRangeValueLabel = "0% " + this.Parameters["AoutCtrl-PVAssignment"].DisplayValueText;
        }
    }
}
