namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Pages;

    /// <summary>
    /// GARTAREX HART device setup view model: the analog output tab of the device setup page (PV assignment and
    /// range, alarm and saturation currents).
    /// </summary>
    public class DeviceSetupAnalogOutputViewModel : DevicePageBase
    {
        /// <summary>
        /// The paid parameter helper (checks the PV assignment against the R5408 software options).
        /// </summary>
        private readonly IPaidParameterHelper paidParameterHelper = new PaidParameterHelper();

        /// <summary>
        /// The local parameters (loop current mode).
        /// </summary>
        private ParameterCache localParameters;

        /// <summary>
        /// Lower sensor limit.
        /// </summary>
        private IParameterViewModel lowerSensorLimit;

        /// <summary>
        /// Upper sensor limit.
        /// </summary>
        private IParameterViewModel upperSensorLimit;

        /// <summary>
        /// Upper range value suffix.
        /// </summary>
        private string upperRangeValueSuffix = string.Empty;

        /// <summary>
        /// Lower range value suffix.
        /// </summary>
        private string lowerRangeValueSuffix = string.Empty;

        /// <summary>
        /// Saved PV range constant unit.
        /// </summary>
        private string savedPvConstantUnit;

        /// <summary>
        /// Saved PV range device unit.
        /// </summary>
        private IParameter savedPvDeviceUnit;

        /// <summary>
        /// True if object is disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSetupAnalogOutputViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="parameters">The PV assignment and range parameters shared with the HART tab (added here when empty).</param>
        /// <param name="localParameters">The loop current mode parameter shared with the HART tab (added here when empty).</param>
        public DeviceSetupAnalogOutputViewModel(UipUiTools uipTools, IPage parentPage, List<IParameterViewModel> parameters, List<IParameterViewModel> localParameters)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_AnalogOutput";
            this.localParameters = new ParameterCache(this.UipTools.Device);

            if (parameters != null && parameters.Count > 0)
            {
                this.Parameters.AddParameters(parameters);
            }
            else
            {
                this.Parameters.AddParameter("AoutCtrl-PVAssignment");
                this.Parameters.AddParameter("AoutCtrl-LowerRangeValue");
                this.Parameters.AddParameter("AoutCtrl-UpperRangeValue");
            }

            if (localParameters != null && localParameters.Count > 0)
            {
                this.localParameters.AddParameters(localParameters);
            }
            else
            {
                this.localParameters.AddParameter("LoopCurrentMode");
            }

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

            this.Parameters.AddParameter("AoutCtrl-AlarmCurrentConfig");
            this.Parameters.AddParameter("AoutCtrl-LowAlarmCurrent");
            this.Parameters.AddParameter("AoutCtrl-HighAlarmCurrent");
            this.Parameters.AddParameter("AoutCtrl-LowSaturationCurrent");
            this.Parameters.AddParameter("AoutCtrl-HighSaturationCurrent");

            this.Parameters.AddParameter("DevicePvRangeUnit", ParameterHandling.Read);
            this.Parameters.AddParameter("PresentationPvRangeUnit", ParameterHandling.Read);
            this.Parameters.AddParameter("LengthUnit_m", ParameterHandling.Read);
            this.Parameters.AddParameter("PresentationLengthUnit", ParameterHandling.Read);
            this.Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.Read);
            this.Parameters.AddParameter("PresentationVolumeUnit", ParameterHandling.Read);

            this.UpdateAlarmLabels();

            this.localParameters["LoopCurrentMode"].PropertyChanged += this.LoopCurrentModeChanged;
            this.Parameters["AoutCtrl-PVAssignment"].PropertyChanged += this.PrimaryVariableAssignmentChanged;
            this.Parameters["AoutCtrl-UpperRangeValue"].PropertyChanged += this.RangeValueChanged;
            this.Parameters["AoutCtrl-LowerRangeValue"].PropertyChanged += this.RangeValueChanged;
            this.Parameters["PresentationLengthUnit"].PropertyChanged += this.PresentationUnitsChanged;
            this.Parameters["PresentationVolumeUnit"].PropertyChanged += this.PresentationUnitsChanged;
            this.Parameters["AoutCtrl-LowAlarmCurrent"].PropertyChanged += this.AlarmCurrentChanged;
            this.Parameters["AoutCtrl-HighAlarmCurrent"].PropertyChanged += this.AlarmCurrentChanged;

            this.savedPvConstantUnit = this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit;
            this.savedPvDeviceUnit = this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit;

            int loopCurrentMode = -1;
            if (int.TryParse(this.localParameters["LoopCurrentMode"].DisplayValue, out loopCurrentMode) && loopCurrentMode == 1)
            {
                this.upperRangeValueSuffix = " (20 " + ResourceManager.FindString("STR_mA") + ")";
                this.lowerRangeValueSuffix = " (4 " + ResourceManager.FindString("STR_mA") + ")";
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "AnalogOutput"; }
        }

        /// <summary>
        /// Gets the labels of the upper range value (without and with the loop current suffix).
        /// </summary>
        public string[] UpperRangeValueLabels
        {
            get
            {
                return new string[]
                {
                    "100% " + this.Parameters["AoutCtrl-PVAssignment"].DisplayValueText,
                    "100% " + this.Parameters["AoutCtrl-PVAssignment"].DisplayValueText + this.UpperRangeValueSuffix,
                };
            }
        }

        /// <summary>
        /// Gets the labels of the lower range value (without and with the loop current suffix).
        /// </summary>
        public string[] LowerRangeValueLabels
        {
            get
            {
                return new string[]
                {
                    "0% " + this.Parameters["AoutCtrl-PVAssignment"].DisplayValueText,
                    "0% " + this.Parameters["AoutCtrl-PVAssignment"].DisplayValueText + this.LowerRangeValueSuffix,
                };
            }
        }

        /// <summary>
        /// Gets the upper range value suffix.
        /// </summary>
        public string UpperRangeValueSuffix
        {
            get { return this.upperRangeValueSuffix; }
            private set
            {
                if (this.Set("UpperRangeValueSuffix", ref this.upperRangeValueSuffix, value))
                {
                    this.RaisePropertyChanged("UpperRangeValueLabels");
                }
            }
        }

        /// <summary>
        /// Gets the lower range value suffix.
        /// </summary>
        public string LowerRangeValueSuffix
        {
            get { return this.lowerRangeValueSuffix; }
            private set
            {
                if (this.Set("LowerRangeValueSuffix", ref this.lowerRangeValueSuffix, value))
                {
                    this.RaisePropertyChanged("LowerRangeValueLabels");
                }
            }
        }

        /// <summary>
        /// Gets the lower sensor limit of the assigned primary variable.
        /// </summary>
        public IParameterViewModel LowerSensorLimit
        {
            get { return this.lowerSensorLimit; }
            private set { this.Set("LowerSensorLimit", ref this.lowerSensorLimit, value); }
        }

        /// <summary>
        /// Gets the upper sensor limit of the assigned primary variable.
        /// </summary>
        public IParameterViewModel UpperSensorLimit
        {
            get { return this.upperSensorLimit; }
            private set { this.Set("UpperSensorLimit", ref this.upperSensorLimit, value); }
        }

        /// <summary>
        /// Loads the values for parameters shown in this UI when entering this page.
        /// </summary>
        public override void Load()
        {
            base.Load();

            this.paidParameterHelper.CheckVariableAssignment(this.Parameters["AoutCtrl-PVAssignment"], this.UipTools.Device.Options);
            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);
        }

        /// <summary>
        /// Unloads the detail page context.
        /// </summary>
        public override void Unload()
        {
            if (this.Parameters.Parameters.Count > 0)
            {
                this.Parameters["AoutCtrl-PVAssignment"].ErrorStatus.Quality.ClearSecondaryInfo();
                this.Parameters["AoutCtrl-UpperRangeValue"].ErrorStatus.Quality.ClearSecondaryInfo();
                this.Parameters["AoutCtrl-LowerRangeValue"].ErrorStatus.Quality.ClearSecondaryInfo();
            }

            base.Unload();
        }

        /// <summary>
        /// Translates the strings that are not translated in the view's XAML.
        /// </summary>
        public override void Translate()
        {
            if (!string.IsNullOrEmpty(this.UpperRangeValueSuffix) && !string.IsNullOrEmpty(this.LowerRangeValueSuffix))
            {
                this.UpperRangeValueSuffix = " (20 " + ResourceManager.FindString("STR_mA") + ")";
                this.LowerRangeValueSuffix = " (4 " + ResourceManager.FindString("STR_mA") + ")";
            }

            this.UpdateAlarmLabels();
            base.Translate();
        }

        /// <summary>
        /// Refreshes the GUI with values from the field device or host.
        /// </summary>
        /// <param name="operationCallback">Called when parameter operation is done.</param>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // The sensor limits follow the device configuration: read them anew.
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
        /// Updates the GUI after parameters have been refreshed.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);
            this.UpdateAlarmLabels();
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Updates the GUI after parameters have been refreshed.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);
            this.UpdateAlarmLabels();
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Cleans up the resources used by this object.
        /// </summary>
        /// <param name="disposing">True if disposing; false if not.</param>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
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
                this.Parameters["AoutCtrl-LowAlarmCurrent"].PropertyChanged -= this.AlarmCurrentChanged;
                this.Parameters["AoutCtrl-HighAlarmCurrent"].PropertyChanged -= this.AlarmCurrentChanged;
                this.localParameters["LoopCurrentMode"].PropertyChanged -= this.LoopCurrentModeChanged;
                this.localParameters.Dispose();

                this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit = this.savedPvConstantUnit;
                this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = this.savedPvDeviceUnit;
                this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.ConstantUnit = this.savedPvConstantUnit;
                this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = this.savedPvDeviceUnit;
            }

            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Loop current mode changed: the range labels name the loop currents while the loop current is on.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void LoopCurrentModeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.disposed || e.PropertyName != "DisplayValue")
            {
                return;
            }

            IParameterViewModel parameter = sender as IParameterViewModel;
            int loopCurrentMode;
            if (parameter == null || !int.TryParse(parameter.DisplayValue, out loopCurrentMode))
            {
                return;
            }

            if (loopCurrentMode == 0)
            {
                this.UpperRangeValueSuffix = string.Empty;
                this.LowerRangeValueSuffix = string.Empty;
            }
            else
            {
                this.UpperRangeValueSuffix = " (20 " + ResourceManager.FindString("STR_mA") + ")";
                this.LowerRangeValueSuffix = " (4 " + ResourceManager.FindString("STR_mA") + ")";
            }
        }

        /// <summary>
        /// Primary variable assignment has been changed: sets the range units and sensor limits of the new variable.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void PrimaryVariableAssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.disposed || e.PropertyName != "DisplayValueText")
            {
                return;
            }

            IParameterViewModel parameter = sender as IParameterViewModel;
            if (parameter != null)
            {
                this.paidParameterHelper.CheckVariableAssignment(parameter, this.UipTools.Device.Options);
            }

            this.RaisePropertyChanged("UpperRangeValueLabels");
            this.RaisePropertyChanged("LowerRangeValueLabels");

            string lowerValue = this.Parameters["AoutCtrl-LowerRangeValue"].DisplayValue;
            string upperValue = this.Parameters["AoutCtrl-UpperRangeValue"].DisplayValue;
            this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit = string.Empty;
            this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.ConstantUnit = string.Empty;

            string primaryVariableAssignment = this.Parameters["AoutCtrl-PVAssignment"].DisplayValue;
            if (primaryVariableAssignment == "0" || primaryVariableAssignment == "1" || primaryVariableAssignment == "4")
            {
                this.SetRangeUnits(this.Parameters["DevicePvRangeUnit"].DeviceParameter, this.Parameters["PresentationPvRangeUnit"].DeviceParameter);
            }
            else
            {
                this.SetRangeUnits(null, null);
            }

            switch (primaryVariableAssignment)
            {
                // LEVEL.
                case "0":
                    this.SetPvRangeUnit("PresentationLengthUnit", "LengthUnit_m");
                    this.SetSensorLimits("CM_DvLimits-Level_MinLimit", "CM_DvLimits-Level_MaxLimit");
                    break;

                // ULLAGE.
                case "1":
                    this.SetPvRangeUnit("PresentationLengthUnit", "LengthUnit_m");
                    this.SetSensorLimits("CM_DvLimits-Ullage_MinLimit", "CM_DvLimits-Ullage_MaxLimit");
                    break;

                // VOLUME.
                case "4":
                    this.SetPvRangeUnit("PresentationVolumeUnit", "VolumeUnit_m3");
                    this.SetSensorLimits("CM_DvLimits-Volume_MinLimit", "CM_DvLimits-Volume_MaxLimit");
                    break;

                // SCALED VARIABLE.
                case "6":
                    this.SetRangeUnits(this.Parameters["CM_Display-ScaledVarUnit"].DeviceParameter, null);
                    this.SetSensorLimits("CM_DvLimits-ScaledVariable_MinLimit", "CM_DvLimits-ScaledVariable_MaxLimit");
                    break;

                // USER DEFINED VARIABLE.
                case "9":
                    this.SetRangeUnits(this.Parameters["CM_Display-UserVarUnit"].DeviceParameter, null);
                    this.SetSensorLimits("CM_DvLimits-UserDefVariable_MinLimit", "CM_DvLimits-UserDefVariable_MaxLimit");
                    break;

                // NONE.
                default:
                    this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit = "UOM";
                    this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.ConstantUnit = "UOM";
                    this.LowerSensorLimit = null;
                    this.UpperSensorLimit = null;
                    break;
            }

            if (lowerValue != "...")
            {
                this.Parameters["AoutCtrl-LowerRangeValue"].DisplayValue = lowerValue;
            }

            if (upperValue != "...")
            {
                this.Parameters["AoutCtrl-UpperRangeValue"].DisplayValue = upperValue;
            }

            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);
        }

        /// <summary>
        /// Sets the device unit and presentation unit of both range values.
        /// </summary>
        /// <param name="deviceUnit">The device unit parameter, or null.</param>
        /// <param name="presentationUnit">The presentation unit parameter, or null.</param>
        private void SetRangeUnits(IParameter deviceUnit, IParameter presentationUnit)
        {
            this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = deviceUnit;
            this.Parameters["AoutCtrl-LowerRangeValue"].PresentationUnit = presentationUnit;
            this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = deviceUnit;
            this.Parameters["AoutCtrl-UpperRangeValue"].PresentationUnit = presentationUnit;
        }

        /// <summary>
        /// Sets the PV range units to the unit of the assigned variable's kind.
        /// </summary>
        /// <param name="presentationUnitName">The presentation unit parameter of the kind.</param>
        /// <param name="deviceUnitName">The device unit parameter of the kind.</param>
        private void SetPvRangeUnit(string presentationUnitName, string deviceUnitName)
        {
            this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters[presentationUnitName].DeviceParameter.Value.DeviceValue);
            this.Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters[deviceUnitName].DeviceParameter.Value.DeviceValue);
        }

        /// <summary>
        /// Sets the sensor limits the range values are checked against.
        /// </summary>
        /// <param name="lowerLimitName">The lower limit parameter.</param>
        /// <param name="upperLimitName">The upper limit parameter.</param>
        private void SetSensorLimits(string lowerLimitName, string upperLimitName)
        {
            this.LowerSensorLimit = this.Parameters[lowerLimitName];
            this.UpperSensorLimit = this.Parameters[upperLimitName];
        }

        /// <summary>
        /// Range value has changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void RangeValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!this.disposed && (e.PropertyName == "DisplayValueText" || e.PropertyName == "DisplayValue"))
            {
                IParameterViewModel parameter = sender as IParameterViewModel;
                if (parameter != null)
                {
                    this.CheckRange(parameter);
                }
            }
        }

        /// <summary>
        /// Presentation units have been changed: the PV range follows the unit of its variable's kind.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void PresentationUnitsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.disposed || e.PropertyName != "DisplayValueText")
            {
                return;
            }

            string presentationUnitName;
            switch (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue)
            {
                case "0":
                case "1":
                    presentationUnitName = "PresentationLengthUnit";
                    break;
                case "4":
                    presentationUnitName = "PresentationVolumeUnit";
                    break;
                default:
                    return;
            }

            object presentationUnit = this.Parameters[presentationUnitName].DeviceParameter.Value.DeviceValue;
            if (!presentationUnit.Equals(this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.DeviceValue))
            {
                this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(presentationUnit);
            }
        }

        /// <summary>
        /// An alarm current has changed: the alarm mode items name the currents.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void AlarmCurrentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.disposed || e.PropertyName != "DisplayValue")
            {
                return;
            }

            this.UpdateAlarmLabels();
        }

        /// <summary>
        /// Checks a range value against the sensor limits of the assigned variable.
        /// </summary>
        /// <param name="parameter">The range value.</param>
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
            if (!float.TryParse(parameter.DisplayValue, out rangeValue))
            {
                parameter.ErrorStatus.Quality.ClearSecondaryInfo();
                return;
            }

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
        /// Names the alarm currents in the items of the alarm mode.
        /// </summary>
        private void UpdateAlarmLabels()
        {
            AlarmSaturationDataHandler.SetAlarmModeItemLabels(
                this.Parameters["AoutCtrl-AlarmCurrentConfig"],
                this.Parameters["AoutCtrl-HighAlarmCurrent"],
                this.Parameters["AoutCtrl-LowAlarmCurrent"]);
        }
    }
}
