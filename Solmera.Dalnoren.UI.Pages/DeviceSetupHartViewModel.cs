/*
 * Backs a HART setup page. It gathers device parameters for the analog output range, the three
 * variable maps and the percent-of-range source, plus a separate local cache holding
 * LoopCurrentMode and AddressLocal, which are read and written by direct HART commands rather than
 * through the base page's parameter set. Change handlers subscribed in the constructor keep units,
 * sensor limits, range-label suffixes and range warnings in step with the selected assignments.
 * The refresh overrides read the loop configuration before the base refresh, ApplyChangesSync
 * writes it before the base apply, and every status or change check asks the local cache first.
 * Dispose unsubscribes all handlers and writes back the range units captured at construction.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.Hart;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// HART device setup view model.
    /// </summary>
    public class DeviceSetupHartViewModel : DevicePageBase
    {
        /// <summary>
        /// The parameter cache.
        /// </summary>
        private ParameterCache localParameters;

        /// <summary>
        /// The paid parameter helper
        /// </summary>
        private readonly IPaidParameterHelper paidParameterHelper;

        /// <summary>
        /// Gives whether the device options enable the calculated response time.
        /// </summary>
        private readonly Func<IFieldDeviceOptions, bool> isResponseTimeOption;

        /// <summary>
        /// Flag used to check if the LoopCurrentMode parameter has been read for the first time.
        /// </summary>
        private bool isInitialRead = true;

        /// <summary>
        /// Is response time enabled:
        /// </summary>
        private bool isResponseTimeEnabled;

        /// <summary>
        /// Lower sensor limit.
        /// </summary>
        private IParameterViewModel lowerSensorLimit;

        /// <summary>
        /// Upper sensor limit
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
        /// Saved PV range unitconstant.
        /// </summary>
        private string savedPvConstantUnit;

        /// <summary>
        /// Saved pv range unit.
        /// </summary>
        private IParameter savedPvDeviceUnit;

        /// <summary>
        /// Saved Aux constant unit
        /// </summary>
        private string savedAuxConstantUnit;

        /// <summary>
        /// Saved Aux device unit.
        /// </summary>
        private IParameter savedAuxDeviceUnit;

        /// <summary>
        /// Is polling address enabled:
        /// </summary>
        private bool isPollingAddressEnabled = true;

        /// <summary>
        /// True if object is disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSetupHartViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">
        /// The UIP tools.
        /// </param>
        /// <param name="parentPage">
        /// The parent page.
        /// </param>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <param name="localParameters">
        /// The local parameters.
        /// </param>
        /// <param name="paidParameterHelper">
        /// The device's paid parameter helper.
        /// </param>
        /// <param name="isResponseTimeOption">
        /// Gives whether the device options enable the calculated response time.
        /// </param>
        /// <param name="deviceParameters">
        /// The device's own parameters of the page.
        /// </param>
        public DeviceSetupHartViewModel(UipUiTools uipTools, IPage parentPage, List<IParameterViewModel> parameters, List<IParameterViewModel> localParameters, IPaidParameterHelper paidParameterHelper, Func<IFieldDeviceOptions, bool> isResponseTimeOption, params string[] deviceParameters)
            : base(uipTools, parentPage)
        {
            // The helper checks each variable assignment against the device options in Load and in
            // the assignment handlers. The delegate is evaluated only by UpdateSoftwareOptions.
            this.paidParameterHelper = paidParameterHelper;
            this.isResponseTimeOption = isResponseTimeOption;
            this.Label.Reference = "STR_HART";
            // The field is replaced by a fresh cache over the same device. The constructor
            // argument of the same name is only a list whose entries are copied in below, so this.
            // is what tells the two apart.
            this.localParameters = new ParameterCache(this.UipTools.Device);
            // A null or empty caller list falls back to the three analog output parameters. A
            // caller list must still contain AoutCtrl-PVAssignment, AoutCtrl-LowerRangeValue and
            // AoutCtrl-UpperRangeValue, because the rest of the class indexes them by name.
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

            // Same fallback for the local cache: null or empty gives just LoopCurrentMode. Any
            // caller list must include LoopCurrentMode, since its change handler is attached to it
            // by name further down.
            if (localParameters != null && localParameters.Count > 0)
            {
                this.localParameters.AddParameters(localParameters);
            }
            else
            {
                this.localParameters.AddParameter("LoopCurrentMode");
            }

            // AddressLocal is added in every case because the HART read and write of the loop
            // configuration always carry the address and the loop current mode together in one
            // command.
            this.localParameters.AddParameter("AddressLocal");
            // These unit and sensor-limit parameters are added with Ignore handling. The handlers
            // below only borrow them as unit sources and as the bounds that CheckRange compares
            // against.
            this.Parameters.AddParameter("CM_Display-ScaledVarUnit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("CM_DvLimits-Level_MinLimit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("CM_DvLimits-Level_MaxLimit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("CM_DvLimits-Ullage_MinLimit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("CM_DvLimits-Ullage_MaxLimit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("CM_DvLimits-Volume_MinLimit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("CM_DvLimits-Volume_MaxLimit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("CM_DvLimits-ScaledVariable_MinLimit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("CM_DvLimits-ScaledVariable_MaxLimit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("CM_DvLimits-UserDefVariable_MinLimit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("CM_DvLimits-UserDefVariable_MaxLimit", ParameterHandling.Ignore);
            // The three variable maps and the percent-of-range parameters are added with default
            // handling; the validation info of the maps and the source is cast and given fixed
            // item lists just below.
            this.Parameters.AddParameter("CM_VarMap-V1");
            this.Parameters.AddParameter("CM_VarMap-V2");
            this.Parameters.AddParameter("CM_VarMap-V3");
            this.Parameters.AddParameter("PM_MeasVars-POR_SourceDV");
            this.Parameters.AddParameter("PM_MeasVars-POR_ValueAt_0_percent");
            this.Parameters.AddParameter("PM_MeasVars-POR_ValueAt_100_percent");
            // Extra device-specific names come after the fixed ones. With no trailing arguments
            // the params array is empty and the loop does nothing.
            foreach (string deviceParameter in deviceParameters)
            {
                this.Parameters.AddParameter(deviceParameter);
            }

            // Its DisplayValue changes drive OptionsChanged, which re-evaluates the response-time
            // option.
            this.Parameters.AddParameter("DeviceInfo-SwFuncActive");
            // The Pv and Aux range-unit parameters receive copies of the fixed unit values
            // (length, volume, velocity, temperature) whenever an assignment or presentation unit
            // changes, so each range value can point at one stable unit parameter.
            this.Parameters.AddParameter("DevicePvRangeUnit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("PresentationPvRangeUnit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("DeviceAuxRangeUnit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("PresentationAuxRangeUnit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("LengthUnit_m", ParameterHandling.Ignore);
            this.Parameters.AddParameter("PresentationLengthUnit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.Ignore);
            this.Parameters.AddParameter("PresentationVolumeUnit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("VelocityUnit_m/s", ParameterHandling.Ignore);
            this.Parameters.AddParameter("PresentationVelocityUnit", ParameterHandling.Ignore);
            this.Parameters.AddParameter("TemperatureUnit_C", ParameterHandling.Ignore);
            this.Parameters.AddParameter("PresentationTemperatureUnit", ParameterHandling.Ignore);

            // Each entry maps a stored numeric value to a resource key for display. The order here
            // is the display order, so 11 is listed first although it is the largest value.
            List<ParameterValidationEntry<uint>> items = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(11, "STR_none"),
                new LocalizedEnumeratedParameterEntry(0, "STR_Level"),
                new LocalizedEnumeratedParameterEntry(1, "STR_Ullage"),
                new LocalizedEnumeratedParameterEntry(4, "STR_Volume"),
                new LocalizedEnumeratedParameterEntry(6, "STR_ScaledVariable"),
                new LocalizedEnumeratedParameterEntry(10, "STR_ElectronicsTemperature"),
                new LocalizedEnumeratedParameterEntry(5, "STR_SignalQuality"),
                new LocalizedEnumeratedParameterEntry(2, "STR_LevelRate"),
                new LocalizedEnumeratedParameterEntry(3, "STR_SignalStrength"),
                new LocalizedEnumeratedParameterEntry(7, "STR_PvPercentOfRange"),
                new LocalizedEnumeratedParameterEntry(8, "STR_AuxPercentOfRange"),
                new LocalizedEnumeratedParameterEntry(9, "STR_UserDefinedVariable")
            };

            // The explicit casts require these parameters to carry
            // ValueWithItemsParameterValidation<uint>; any other validation type throws
            // InvalidCastException during construction. All three maps receive the same list
            // instance, so a later change to that list would show in every one of them.
            ValueWithItemsParameterValidation<uint> validationPrimary = (ValueWithItemsParameterValidation<uint>)this.Parameters["CM_VarMap-V1"].ValidationInfo;
            validationPrimary.Items = items;

            ValueWithItemsParameterValidation<uint> validationSecondary = (ValueWithItemsParameterValidation<uint>)this.Parameters["CM_VarMap-V2"].ValidationInfo;
            validationSecondary.Items = items;

            ValueWithItemsParameterValidation<uint> validationTertiary = (ValueWithItemsParameterValidation<uint>)this.Parameters["CM_VarMap-V3"].ValidationInfo;
            validationTertiary.Items = items;

            // A separate list for the percent-of-range source. It shows value 1 with the
            // STR_Distance key instead of STR_Ullage and has no entry for value 8, so 8 is not
            // offered as a choice here.
            items = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry(11, "STR_none"),
                new LocalizedEnumeratedParameterEntry(0, "STR_Level"),
                new LocalizedEnumeratedParameterEntry(1, "STR_Distance"),
                new LocalizedEnumeratedParameterEntry(4, "STR_Volume"),
                new LocalizedEnumeratedParameterEntry(6, "STR_ScaledVariable"),
                new LocalizedEnumeratedParameterEntry(10, "STR_ElectronicsTemperature"),
                new LocalizedEnumeratedParameterEntry(5, "STR_SignalQuality"),
                new LocalizedEnumeratedParameterEntry(2, "STR_LevelRate"),
                new LocalizedEnumeratedParameterEntry(3, "STR_SignalStrength"),
                new LocalizedEnumeratedParameterEntry(7, "STR_PvPercentOfRange"),
                new LocalizedEnumeratedParameterEntry(9, "STR_UserDefinedVariable")
            };

            // Same cast requirement as for the variable maps; a different validation type throws
            // during construction.
            ValueWithItemsParameterValidation<uint> validationPorSourceDv = (ValueWithItemsParameterValidation<uint>)this.Parameters["PM_MeasVars-POR_SourceDV"].ValidationInfo;
            validationPorSourceDv.Items = items;

            // Each subscription here is matched by an unsubscribe in Dispose. A handler added here
            // without a matching removal there stays attached to the parameter after this page is
            // disposed.
            this.localParameters["LoopCurrentMode"].PropertyChanged += this.LoopCurrentModeChanged;
            this.Parameters["AoutCtrl-PVAssignment"].PropertyChanged += this.PrimaryVariableAssignmentChanged;
            this.Parameters["CM_VarMap-V1"].PropertyChanged += this.VariableAssignmentChanged;
            this.Parameters["CM_VarMap-V2"].PropertyChanged += this.VariableAssignmentChanged;
            this.Parameters["CM_VarMap-V3"].PropertyChanged += this.VariableAssignmentChanged;
            this.Parameters["AoutCtrl-UpperRangeValue"].PropertyChanged += this.RangeValueChanged;
            this.Parameters["AoutCtrl-LowerRangeValue"].PropertyChanged += this.RangeValueChanged;
            this.Parameters["PM_MeasVars-POR_SourceDV"].PropertyChanged += this.AuxiliaryAssignmentChanged;
            this.Parameters["DeviceInfo-SwFuncActive"].PropertyChanged += this.OptionsChanged;
            this.Parameters["PresentationLengthUnit"].PropertyChanged += this.PresentationUnitsChanged;
            this.Parameters["PresentationVolumeUnit"].PropertyChanged += this.PresentationUnitsChanged;
            this.Parameters["PresentationVelocityUnit"].PropertyChanged += this.PresentationUnitsChanged;
            this.Parameters["PresentationTemperatureUnit"].PropertyChanged += this.PresentationUnitsChanged;

            // The units of the lower range and 0% values are captured before any handler rewrites
            // them. The assignment handlers change the unit objects of these device parameters,
            // and Dispose writes these snapshots back to both the lower and upper, and both the 0%
            // and 100%, parameters.
            this.savedPvConstantUnit = this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit;
            this.savedPvDeviceUnit = this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit;
            this.savedAuxConstantUnit = this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit;
            this.savedAuxDeviceUnit = this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit;
            // Only a parsed value of exactly 1 marks the range labels with the 4 and 20 mA
            // endpoints and disables the polling address here; an unparsable value keeps the empty
            // suffixes and the enabled default. Later changes go through LoopCurrentModeChanged,
            // which treats any value other than 0 this way.
            int loopCurrentMode = -1;
            if (int.TryParse(this.localParameters["LoopCurrentMode"].DisplayValue, out loopCurrentMode) && loopCurrentMode == 1)
            {
                // The mA text comes from the STR_mA resource; Translate rebuilds it when the
                // language changes.
                this.upperRangeValueSuffix = " (20 " + ResourceManager.FindString("STR_mA") + ")";
                this.lowerRangeValueSuffix = " (4 " + ResourceManager.FindString("STR_mA") + ")";
                this.isPollingAddressEnabled = false;
            }

            // Sets IsResponseTimeEnabled from the current device options before the page is first
            // shown.
            this.UpdateSoftwareOptions();
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public override string Name
        {
            get { return "Hart"; }
        }

        /// <summary>
        /// Gets the local parameters.
        /// </summary>
        public ParameterCache LocalParameters
        {
            get { return this.localParameters; }
        }

        /// <summary>
        /// Gets the upper range value label.
        /// </summary>
        /// <value>The upper range value label.</value>
        public string UpperRangeValueLabel
        {
            // Built on each read from the current PV assignment text and the suffix. For example,
            // with assignment text Level and loop current mode 1, the label reads 100% Level (20
            // mA), with mA taken from STR_mA. Nothing caches it, so the suffix setter and the PV
            // assignment handler raise its change themselves.
            get { return "100% " + this.Parameters["AoutCtrl-PVAssignment"].DisplayValueText + this.UpperRangeValueSuffix; }
        }

        /// <summary>
        /// Gets the lower range value label.
        /// </summary>
        /// <value>The lower range value label.</value>
        public string LowerRangeValueLabel
        {
            // Same composition as the upper label, with the 0% prefix and the 4 mA suffix.
            get { return "0% " + this.Parameters["AoutCtrl-PVAssignment"].DisplayValueText + this.LowerRangeValueSuffix; }
        }

        /// <summary>
        /// Gets the upper range value suffix.
        /// </summary>
        /// <value>The upper range value suffix.</value>
        public string UpperRangeValueSuffix
        {
            get { return this.upperRangeValueSuffix; }
            private set
            {
                // The label is computed, so its change is raised only when Set reports that the
                // suffix really changed. Assigning an equal suffix again raises nothing.
                if (this.Set("UpperRangeValueSuffix", ref this.upperRangeValueSuffix, value))
                {
                    this.RaisePropertyChanged("UpperRangeValueLabel");
                }
            }
        }

        /// <summary>
        /// Gets the lower range value suffix.
        /// </summary>
        /// <value>The lower range value suffix.</value>
        public string LowerRangeValueSuffix
        {
            get { return this.lowerRangeValueSuffix; }
            private set
            {
                // Same pattern as the upper suffix: only a real change raises
                // LowerRangeValueLabel.
                if (this.Set("LowerRangeValueSuffix", ref this.lowerRangeValueSuffix, value))
                {
                    this.RaisePropertyChanged("LowerRangeValueLabel");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the polling address is enabled.
        /// </summary>
        public bool IsPollingAddressEnabled
        {
            get { return this.isPollingAddressEnabled; }
            // Set to false while the loop current mode is non-zero and to true when it is 0, by
            // the constructor and by LoopCurrentModeChanged.
            private set { this.Set("IsPollingAddressEnabled", ref this.isPollingAddressEnabled, value); }
        }

        /// <summary>
        /// Gets a value indicating whether response time is enabled.
        /// </summary>
        public bool IsResponseTimeEnabled
        {
            get { return this.isResponseTimeEnabled; }
            // Only UpdateSoftwareOptions writes this, from the response-time delegate.
            private set { this.Set("IsResponseTimeEnabled", ref this.isResponseTimeEnabled, value); }
        }

        /// <summary>
        /// Gets the lower sensor limit.
        /// </summary>
        /// <value>
        /// The lower sensor limit.
        /// </value>
        public IParameterViewModel LowerSensorLimit
        {
            get
            {
                return this.lowerSensorLimit;
            }

            private set
            {
                // Only PrimaryVariableAssignmentChanged assigns this. It chooses the minimum-limit
                // parameter matching the PV assignment, or null for an assignment without limits,
                // and CheckRange reads its validated value as the lower bound.
                this.Set("LowerSensorLimit", ref this.lowerSensorLimit, value);
            }
        }

        /// <summary>
        /// Gets the upper sensor limit.
        /// </summary>
        /// <value>
        /// The upper sensor limit.
        /// </value>
        public IParameterViewModel UpperSensorLimit
        {
            get
            {
                return this.upperSensorLimit;
            }

            private set
            {
                // Assigned together with LowerSensorLimit. Null means CheckRange uses
                // float.MaxValue, so no upper bound applies.
                this.Set("UpperSensorLimit", ref this.upperSensorLimit, value);
            }
        }

        /// <summary>
        /// Loads the values for parameters shown in this UI when entering this page.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // Each of the five assignment parameters is checked against the current device
            // options, and then both range values are checked against the sensor limits. Until the
            // PV assignment handler has run, both limits are null and no range warning can be set.
            this.paidParameterHelper.CheckVariableAssignment(
                this.Parameters["AoutCtrl-PVAssignment"], this.UipTools.Device.Options);
            this.paidParameterHelper.CheckVariableAssignment(
                this.Parameters["CM_VarMap-V1"], this.UipTools.Device.Options);
            this.paidParameterHelper.CheckVariableAssignment(
                this.Parameters["CM_VarMap-V2"], this.UipTools.Device.Options);
            this.paidParameterHelper.CheckVariableAssignment(
               this.Parameters["CM_VarMap-V3"], this.UipTools.Device.Options);
            this.paidParameterHelper.CheckVariableAssignment(
                this.Parameters["PM_MeasVars-POR_SourceDV"], this.UipTools.Device.Options);

            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);
        }

        /// <summary>
        /// Unloads the detail page context.
        /// </summary>
        public override void Unload()
        {
            // If the status error status wasn't cleared initially, clear it now to not hold on to reverted
            // InConfiguration values for variable assignment and ranges
            if (this.Parameters.Parameters.Count > 0)
            {
                // Covers the five assignment parameters and the two range values, the same set
                // whose warnings Load and the handlers update. The Count check skips the clearing
                // when the page cache holds no parameters.
                this.Parameters["AoutCtrl-PVAssignment"].ErrorStatus.Quality.ClearSecondaryInfo();
                this.Parameters["CM_VarMap-V1"].ErrorStatus.Quality.ClearSecondaryInfo();
                this.Parameters["CM_VarMap-V2"].ErrorStatus.Quality.ClearSecondaryInfo();
                this.Parameters["CM_VarMap-V3"].ErrorStatus.Quality.ClearSecondaryInfo();
                this.Parameters["PM_MeasVars-POR_SourceDV"].ErrorStatus.Quality.ClearSecondaryInfo();
                this.Parameters["AoutCtrl-UpperRangeValue"].ErrorStatus.Quality.ClearSecondaryInfo();
                this.Parameters["AoutCtrl-LowerRangeValue"].ErrorStatus.Quality.ClearSecondaryInfo();
            }

            base.Unload();
        }

        /// <summary>
        /// Translates any and all strings that can't be translated in the view's XAML, or that would
        /// otherwise not be properly used in bindings.
        /// </summary>
        public override void Translate()
        {
            // The local cache is not part of the base parameter set, so it is translated
            // separately before base.Translate.
            this.LocalParameters.Translate();
            // Both suffixes are non-empty only while a non-zero loop current mode is shown.
            // Rebuilding them here picks up the STR_mA text in the new language, while empty
            // suffixes stay empty.
            if (!string.IsNullOrEmpty(this.UpperRangeValueSuffix) && !string.IsNullOrEmpty(this.LowerRangeValueSuffix))
            {
                this.UpperRangeValueSuffix = " (20 " + ResourceManager.FindString("STR_mA") + ")";
                this.LowerRangeValueSuffix = " (4 " + ResourceManager.FindString("STR_mA") + ")";
            }

            base.Translate();
        }

        /// <summary>
        /// Checks the specified status error.
        /// </summary>
        /// <param name="errorStatus">The error status.</param>
        /// <returns>True, if there is a status error; otherwise, false.</returns>
        public override bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            // The local cache is asked first. A status error there short-circuits the answer to
            // true and base.CheckStatusError is not called; only when the local cache reports none
            // does the base check decide.
            bool hasStatusError = this.localParameters.CheckStatusError(errorStatus);
            return !hasStatusError ? base.CheckStatusError(errorStatus) : hasStatusError;
        }

        /// <summary>
        /// Checks the status error.
        /// </summary>
        /// <returns>True, if there is a validation error; otherwise, false.</returns>
        protected override bool CheckStatusError()
        {
            // Same order for the parameterless check: the local cache's HasStatusError wins,
            // otherwise the base result is returned.
            bool hasStatusError = this.localParameters.HasStatusError;
            return !hasStatusError ? base.CheckStatusError() : hasStatusError;
        }

        /// <summary>
        /// Refreshes the GUI with values from the field device or host.
        /// </summary>
        /// <param name="operationCallback">Called when parameter operation is done.</param>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Parameters are disabled and the loop configuration is read, without a forced cache
            // age, before base.RefreshValuesSync is called, so the local values are handled ahead
            // of the base refresh.
            this.Parameters.DisableParameters();
            this.ReadLoopConfiguration(false);

            // Based on speced requirement, these parameters need to be invalidated at new db load.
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
        /// Refreshes the GUI with values from the field device or host, possibly calling IUipHandler.DataUpdateAll API if configured.
        /// </summary>
        /// <param name="operationCallback">Called when parameter operation is done.</param>
        protected override void ForceRefreshValuesSync(Action operationCallback)
        {
            // The forced variant passes true, which makes ReadLoopConfiguration treat cached loop
            // values older than 100 ms as stale.
            this.Parameters.DisableParameters();
            this.ReadLoopConfiguration(true);
            base.ForceRefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Update GUI after parameters have been refreshed.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // After a refresh the options, the sensor limits and the range values may all be new,
            // so the response-time flag and both range warnings are recomputed before the base
            // callback.
            this.UpdateSoftwareOptions();
            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Update GUI after parameters have been refreshed.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            // Same recomputation as RefreshValuesCallback, for the forced refresh path.
            this.UpdateSoftwareOptions();
            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Applies the changes done in the detail page to the database.
        /// </summary>
        /// <param name="operationCallback">Called when parameter operation is done.</param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // The loop configuration is written by its own HART command before the base apply.
            // WriteLoopConfiguration returns early when neither local value was edited.
            this.WriteLoopConfiguration();
            base.ApplyChangesSync(operationCallback);
        }

        /// <summary>
        /// Checks if there is a validation error for a parameter on this page.
        /// </summary>
        /// <returns>True, if there is a validation error, otherwise false.</returns>
        protected override bool CheckValidationError()
        {
            // The local cache is checked first; base validation runs only when it has no
            // validation error.
            bool hasValidationError = this.localParameters.HasValidationError;
            return !hasValidationError ? base.CheckValidationError() : hasValidationError;
        }

        /// <summary>
        /// Checks if values have been has been updated on this page.
        /// </summary>
        /// <returns>True if the values have been updated, otherwise false.</returns>
        protected override bool CheckValuesUpdated()
        {
            // An update in the local cache answers true without asking the base.
            bool hasValuesUpdated = this.localParameters.HasValuesUpdated;
            return !hasValuesUpdated ? base.CheckValuesUpdated() : hasValuesUpdated;
        }

        /// <summary>
        /// Checks if there are unsaved changes.
        /// </summary>
        /// <returns>True unsaved changes exist, otherwise false.</returns>
        protected override bool CheckUnsavedChanges()
        {
            // Unsaved changes in the local cache are detected by the same HasValuesUpdated flag
            // used in CheckValuesUpdated. An edited loop mode or address therefore counts as
            // unsaved even when the base check finds nothing.
            bool hasValuesUpdated = this.localParameters.HasValuesUpdated;
            return !hasValuesUpdated ? base.CheckUnsavedChanges() : hasValuesUpdated;
        }

        /// <summary>
        /// Cleans up the resources used by this object.
        /// </summary>
        /// <param name="disposing">True if disposing; false if not.</param>
        protected override void Dispose(bool disposing)
        {
            // A second call returns at once, so the handlers are not removed twice and the units
            // are not restored again over later changes.
            if (disposed)
            {
                return;
            }

            // Managed clean-up runs only when disposing is true. The disposed flag is still set
            // and base.Dispose still called on the other path.
            if (disposing)
            {
                // Remove property changed handlers.
                this.Parameters["AoutCtrl-PVAssignment"].PropertyChanged -= this.PrimaryVariableAssignmentChanged;
                this.Parameters["CM_VarMap-V1"].PropertyChanged -= this.VariableAssignmentChanged;
                this.Parameters["CM_VarMap-V2"].PropertyChanged -= this.VariableAssignmentChanged;
                this.Parameters["CM_VarMap-V3"].PropertyChanged -= this.VariableAssignmentChanged;
                this.Parameters["AoutCtrl-UpperRangeValue"].PropertyChanged -= this.RangeValueChanged;
                this.Parameters["AoutCtrl-LowerRangeValue"].PropertyChanged -= this.RangeValueChanged;
                this.Parameters["PM_MeasVars-POR_SourceDV"].PropertyChanged -= this.AuxiliaryAssignmentChanged;
                this.Parameters["DeviceInfo-SwFuncActive"].PropertyChanged -= this.OptionsChanged;
                this.Parameters["PresentationLengthUnit"].PropertyChanged -= this.PresentationUnitsChanged;
                this.Parameters["PresentationVolumeUnit"].PropertyChanged -= this.PresentationUnitsChanged;
                this.Parameters["PresentationVelocityUnit"].PropertyChanged -= this.PresentationUnitsChanged;
                this.Parameters["PresentationTemperatureUnit"].PropertyChanged -= this.PresentationUnitsChanged;
                this.localParameters["LoopCurrentMode"].PropertyChanged -= this.LoopCurrentModeChanged;
                // The cache is disposed only after its LoopCurrentMode handler is removed, because
                // the handler is reached through the cache's indexer.
                this.localParameters.Dispose();

                // The snapshot taken at construction from the lower range value is written to both
                // range values, and the 0% snapshot to both percent-of-range values. This undoes
                // the unit rewrites that the assignment handlers made on these device parameters.
                this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit = this.savedPvConstantUnit;
                this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = this.savedPvDeviceUnit;
                this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.ConstantUnit = this.savedPvConstantUnit;
                this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = this.savedPvDeviceUnit;
                this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = this.savedAuxConstantUnit;
                this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = this.savedAuxDeviceUnit;
                this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = this.savedAuxConstantUnit;
                this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = this.savedAuxDeviceUnit;
            }

            // Set before base.Dispose, so any handler call from here on returns at once.
            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Loop current mode changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void LoopCurrentModeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Do nothing if disposed.
            if (this.disposed || e.PropertyName != "DisplayValue")
            {
                return;
            }

            if (sender == null)
            {
                return;
            }

            // The handler is attached only to LoopCurrentMode, so the sender is that parameter.
            // Any sender that is not an IParameterViewModel is ignored.
            IParameterViewModel parameter = sender as IParameterViewModel;
            if (parameter is null)
            {
                return;
            }

            // AddressLocal is parsed first. If either value fails to parse, the handler returns
            // without touching the suffixes, the polling flag or isInitialRead.
            int loopCurrentMode = -1, addressLocal = -1;
            if (!int.TryParse(this.localParameters["AddressLocal"].DisplayValue, out addressLocal))
            {
                return;
            }

            if (!int.TryParse(parameter.DisplayValue, out loopCurrentMode))
            {
                return;
            }

            // For mode 0, the address is moved off 0 only after the first read, so a device read
            // with mode 0 and address 0 is shown as it is. For example, if the user then switches
            // the mode from 1 to 0 while the address is 0, AddressLocal becomes 1, both suffixes
            // are cleared and the polling address is enabled.
            if (loopCurrentMode == 0)
            {
                if (addressLocal == 0 && !this.isInitialRead)
                {
                    this.localParameters["AddressLocal"].DisplayValue = "1";
                }

                this.UpperRangeValueSuffix = string.Empty;
                this.LowerRangeValueSuffix = string.Empty;
                this.IsPollingAddressEnabled = true;
            }
            else
            {
                // For any non-zero mode, the address is forced to 0 after the first read. The
                // range labels get the 4 and 20 mA suffixes and the polling address is disabled.
                if (!this.isInitialRead)
                {
                    this.localParameters["AddressLocal"].DisplayValue = "0";
                }

                this.UpperRangeValueSuffix = " (20 " + ResourceManager.FindString("STR_mA") + ")";
                this.LowerRangeValueSuffix = " (4 " + ResourceManager.FindString("STR_mA") + ")";
                this.IsPollingAddressEnabled = false;
            }

            // The first fully parsed change is treated as the initial device read. From the second
            // change on, the address is rewritten as above.
            if (this.isInitialRead == true)
            {
                this.isInitialRead = false;
            }
        }

        /// <summary>
        /// Read Loop configuration.
        /// </summary>
        /// <param name="forceRefresh">True if forced.</param>
        private void ReadLoopConfiguration(bool forceRefresh)
        {
            // Local parameters are disabled first. Only the branch where both values are
            // initialized with Good quality and no force is requested re-enables them here; the
            // other branches do not.
            bool dataUpdateRequired = false;
            this.localParameters.DisableParameters();
            if (!this.localParameters["LoopCurrentMode"].IsInitialized
                || this.localParameters["LoopCurrentMode"].DeviceParameter.Value.DataQuality != ParameterDataQuality.Good
                || !this.localParameters["AddressLocal"].IsInitialized
                || this.localParameters["AddressLocal"].DeviceParameter.Value.DataQuality != ParameterDataQuality.Good
                || forceRefresh)
            {
                // Bad quality on either value always triggers a device read, whether or not
                // forceRefresh is set.
                if (this.localParameters["LoopCurrentMode"].DeviceParameter.Value.DataQuality != ParameterDataQuality.Good
                    || this.localParameters["AddressLocal"].DeviceParameter.Value.DataQuality != ParameterDataQuality.Good)
                {
                    dataUpdateRequired = true;
                }
                else
                {
                    // A forced refresh accepts cached values only up to 100 ms old. Otherwise the
                    // limit is uint.MaxValue milliseconds, about 49.7 days, so any timestamped
                    // value counts as fresh. For example, a value stamped 250 ms ago is read again
                    // when forced and kept from cache when not.
                    uint cacheAgeMs = forceRefresh ? 100 : uint.MaxValue;
                    IParameter parameter = this.localParameters["AddressLocal"].DeviceParameter;
                    if (parameter.Value.DeviceValue == null
                        || (DateTime.Now - parameter.Value.Timestamp).TotalMilliseconds > cacheAgeMs)
                    {
                        dataUpdateRequired = true;
                    }
                    else
                    {
                        // A fresh cached value is refreshed from the cache instead of being read
                        // from the device.
                        parameter.Value.Refresh();
                    }

                    if (!dataUpdateRequired)
                    {
                        // LoopCurrentMode is checked only when AddressLocal was fresh, because
                        // once a read is needed, both values come from the same command.
                        parameter = this.localParameters["LoopCurrentMode"].DeviceParameter;
                        if (parameter.Value.DeviceValue == null
                            || (DateTime.Now - parameter.Value.Timestamp).TotalMilliseconds > cacheAgeMs)
                        {
                            dataUpdateRequired = true;
                        }
                        else
                        {
                            parameter.Value.Refresh();
                        }
                    }
                }
            }
            else
            {
                this.localParameters.EnableParameters();
            }

            if (dataUpdateRequired)
            {
                // The read command carries no request data. One request is sent, and its reply
                // provides both values.
                HartCommandData readLoopConfigurationCommand = new HartCommandData((ushort)HartCommandData.KnownCommand.ReadLoopConfiguration, new byte[0]);
                List<HartDataRequest> requests = new List<HartDataRequest>();
                List<HartDataResponse> responses = new List<HartDataResponse>();
                requests.Add(new HartDataRequest(readLoopConfigurationCommand));
                // The casts require the device to be a FieldDevice whose DataService is a
                // HartDeviceDataService; otherwise InvalidCastException is thrown. The call's
                // result replaces the empty list created just above.
                responses = ((HartDeviceDataService)((FieldDevice)this.UipTools.Device).DataService).SendHartData(requests, QueuePriority.Normal, int.MaxValue);

                // Parse for result.
                ReadResult loopCurrentModeReadResult = new ReadResult("LoopCurrentMode");
                ReadResult addressLocalReadResult = new ReadResult("AddressLocal");
                // A reply is accepted only when there is at least one response, the first one
                // echoes the read command number, and it carries exactly four data bytes. Byte 2
                // is taken as the address and byte 3 as the loop current mode.
                if (responses.Count > 0
                  && responses[0].CommandData.CommandNumber == (int)HartCommandData.KnownCommand.ReadLoopConfiguration
                  && responses[0].CommandData.Data.Length == 4)
                {
                    addressLocalReadResult.SetResult(responses[0].CommandData.Data[2], ReadStatus.Ok, responses[0].Timestamp);
                    // Any non-zero mode byte is stored as 1, so the page only ever sees 0 or 1
                    // from a read.
                    loopCurrentModeReadResult.SetResult(responses[0].CommandData.Data[3] == 0 ? 0 : 1, ReadStatus.Ok, responses[0].Timestamp);
                }
                else
                {
                    // With no reply, a different command number or a different length, both values
                    // get an Error result stamped with the local time, so one bad reply marks
                    // both.
                    DateTime timeStamp = DateTime.Now;
                    addressLocalReadResult.SetResult(null, ReadStatus.Error, timeStamp);
                    loopCurrentModeReadResult.SetResult(null, ReadStatus.Error, timeStamp);
                }
                // Both results are passed to SetDeviceValue in every case, success or Error.
                this.localParameters["AddressLocal"].DeviceParameter.Value.SetDeviceValue(addressLocalReadResult);
                this.localParameters["LoopCurrentMode"].DeviceParameter.Value.SetDeviceValue(loopCurrentModeReadResult);
            }
        }

        /// <summary>
        /// Write Loop configuration.
        /// </summary>
        private void WriteLoopConfiguration()
        {
            // Nothing is sent unless the user changed at least one of the two local values. Both
            // are sent together even if only one changed.
            if (!this.localParameters["LoopCurrentMode"].DisplayValueUpdated && !this.localParameters["AddressLocal"].DisplayValueUpdated)
            {
                return;
            }

            // Command number 6 with two data bytes: byte 0 holds the address and byte 1 the loop
            // current mode.
            HartCommandData writeLoopConfigurationCommand = new HartCommandData(6, new byte[2]);
            // Only the exact text 0 writes mode 0; any other display value, including an empty
            // one, writes 1.
            writeLoopConfigurationCommand.Data[1] = this.localParameters["LoopCurrentMode"].DisplayValue == "0" ? (byte)0 : (byte)1;
            WriteResult loopCurrentModeWriteResult = new WriteResult("LoopCurrentMode", writeLoopConfigurationCommand.Data[1]);

            WriteResult addressLocalWriteResult;
            // The address is parsed straight into byte 0, so it must be a whole number from 0 to
            // 255; for example, 300 or 1.5 fails. On failure both results are marked Error and no
            // command is sent, even when the mode itself was valid.
            if (!byte.TryParse(this.localParameters["AddressLocal"].DisplayValue, out writeLoopConfigurationCommand.Data[0]))
            {
                DateTime timeStamp = DateTime.Now;
                addressLocalWriteResult = new WriteResult("AddressLocal", null);
                addressLocalWriteResult.SetResult(null, WriteStatus.Error, timeStamp);
                loopCurrentModeWriteResult = new WriteResult("LoopCurrentMode", null);
                loopCurrentModeWriteResult.SetResult(null, WriteStatus.Error, timeStamp);
            }
            else
            {
                addressLocalWriteResult = new WriteResult("AddressLocal", writeLoopConfigurationCommand.Data[0]);
            }

            // The Error status here can come only from the parse failure above.
            if (addressLocalWriteResult.Status != WriteStatus.Error)
            {
                List<HartDataRequest> requests = new List<HartDataRequest>();
                List<HartDataResponse> responses = new List<HartDataResponse>();
                requests.Add(new HartDataRequest(writeLoopConfigurationCommand));
                // Sent through the same HART data service, with the same cast requirement, as in
                // ReadLoopConfiguration.
                responses = ((HartDeviceDataService)((FieldDevice)this.UipTools.Device).DataService).SendHartData(requests, QueuePriority.Normal, int.MaxValue);
                DateTime timeStamp = DateTime.Now;

                // The reply must echo command 6 with exactly four data bytes. Bytes 2 and 3 are
                // the address and mode that the device now holds.
                if (responses.Count > 0
                  && responses[0].CommandData.CommandNumber == 6
                  && responses[0].CommandData.Data.Length == 4)
                {
                    // Each value is confirmed separately by comparing the echoed byte with the
                    // byte that was sent. For example, sending address 5 and receiving 0 marks the
                    // address Error while the mode can still be Ok. Ok results carry the response
                    // timestamp, and Error results carry the local time.
                    if (responses[0].CommandData.Data[2] == writeLoopConfigurationCommand.Data[0])
                    {
                        addressLocalWriteResult.SetResult(writeLoopConfigurationCommand.Data[0], WriteStatus.Ok, responses[0].Timestamp);
                    }
                    else
                    {
                        addressLocalWriteResult.SetResult(null, WriteStatus.Error, timeStamp);
                    }

                    if (responses[0].CommandData.Data[3] == writeLoopConfigurationCommand.Data[1])
                    {
                        loopCurrentModeWriteResult.SetResult(writeLoopConfigurationCommand.Data[1], WriteStatus.Ok, responses[0].Timestamp);
                    }
                    else
                    {
                        loopCurrentModeWriteResult.SetResult(null, WriteStatus.Error, timeStamp);
                    }
                }
                else
                {
                    // A missing or malformed reply fails both writes.
                    addressLocalWriteResult.SetResult(null, WriteStatus.Error, timeStamp);
                    loopCurrentModeWriteResult.SetResult(null, WriteStatus.Error, timeStamp);
                }
            }

            // Both results go to SetDeviceValue whether the write succeeded, failed or was never
            // sent.
            this.localParameters["LoopCurrentMode"].DeviceParameter.Value.SetDeviceValue(loopCurrentModeWriteResult);
            this.localParameters["AddressLocal"].DeviceParameter.Value.SetDeviceValue(addressLocalWriteResult);
        }

        /// <summary>
        /// Primary variable assignment has been changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void PrimaryVariableAssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            // Do nothing if disposed.
            if (this.disposed || e.PropertyName != "DisplayValueText")
            {
                return;
            }

            // The paid-assignment check runs first. Both range labels are then raised because they
            // embed the PV assignment text.
            IParameterViewModel parameter = sender as IParameterViewModel;
            if (parameter != null)
            {
                this.paidParameterHelper.CheckVariableAssignment(
                    parameter, this.UipTools.Device.Options);
            }

            this.RaisePropertyChanged("UpperRangeValueLabel");
            this.RaisePropertyChanged("LowerRangeValueLabel");
            // The range display values are captured before the units change, so they can be
            // written back once the new units are in place.
            string lowerRangeDisplayValueBeforeChange = this.Parameters["AoutCtrl-LowerRangeValue"].DisplayValue;
            string upperRangeDisplayValueBeforeChange = this.Parameters["AoutCtrl-UpperRangeValue"].DisplayValue;
            // Constant units are cleared first, so only the default case's UOM text, set below,
            // survives.
            this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit = string.Empty;
            this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.ConstantUnit = string.Empty;

            string primaryVariableAssignment = this.Parameters["AoutCtrl-PVAssignment"].DisplayValue;
            // Values 0, 1 and 4 point both range values at the shared Pv range unit parameters,
            // whose values the switch fills in. Every other value starts with no device or
            // presentation unit, which cases 6 and 9 then override.
            if (primaryVariableAssignment == "0" || primaryVariableAssignment == "1" || primaryVariableAssignment == "4")
            {
                this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = this.Parameters["DevicePvRangeUnit"].DeviceParameter;
                this.Parameters["AoutCtrl-LowerRangeValue"].PresentationUnit = this.Parameters["PresentationPvRangeUnit"].DeviceParameter;
                this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = this.Parameters["DevicePvRangeUnit"].DeviceParameter;
                this.Parameters["AoutCtrl-UpperRangeValue"].PresentationUnit = this.Parameters["PresentationPvRangeUnit"].DeviceParameter;
            }
            else
            {
                this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = null;
                this.Parameters["AoutCtrl-LowerRangeValue"].PresentationUnit = null;
                this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = null;
                this.Parameters["AoutCtrl-UpperRangeValue"].PresentationUnit = null;
            }

            // Each case chooses the unit source and the matching sensor-limit pair that CheckRange
            // will use for both range values.
            switch (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue)
            {
                // LEVEL
                case "0":
                    // The presentation unit is copied from the general length unit and the device
                    // unit from the fixed metre unit, so the range is converted as a length.
                    this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    this.LowerSensorLimit = this.Parameters["CM_DvLimits-Level_MinLimit"];
                    this.UpperSensorLimit = this.Parameters["CM_DvLimits-Level_MaxLimit"];
                    break;

                    // ULLAGE
                case "1":
                    this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    this.LowerSensorLimit = this.Parameters["CM_DvLimits-Ullage_MinLimit"];
                    this.UpperSensorLimit = this.Parameters["CM_DvLimits-Ullage_MaxLimit"];
                    break;

                    // VOLUME
                case "4":
                    // Same as the length cases, but with the volume presentation unit and the
                    // fixed cubic-metre unit.
                    this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DevicePvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                    this.LowerSensorLimit = this.Parameters["CM_DvLimits-Volume_MinLimit"];
                    this.UpperSensorLimit = this.Parameters["CM_DvLimits-Volume_MaxLimit"];
                    break;

                    // VSR: SCALED VARIABLE
                case "6":
                    // The scaled variable's own unit becomes the device unit, and no presentation
                    // unit is set.
                    this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                    this.Parameters["AoutCtrl-LowerRangeValue"].PresentationUnit = null;
                    this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                    this.Parameters["AoutCtrl-UpperRangeValue"].PresentationUnit = null;
                    this.LowerSensorLimit = this.Parameters["CM_DvLimits-ScaledVariable_MinLimit"];
                    this.UpperSensorLimit = this.Parameters["CM_DvLimits-ScaledVariable_MaxLimit"];
                    break;

                    // VSR: USER DEFINED
                case "9":
                    // Same as case 6, but with the user-defined variable's own unit.
                    this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                    this.Parameters["AoutCtrl-LowerRangeValue"].PresentationUnit = null;
                    this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                    this.Parameters["AoutCtrl-UpperRangeValue"].PresentationUnit = null;
                    this.LowerSensorLimit = this.Parameters["CM_DvLimits-UserDefVariable_MinLimit"];
                    this.UpperSensorLimit = this.Parameters["CM_DvLimits-UserDefVariable_MaxLimit"];
                    break;

                    // NONE.
                default:
                    // For values with no case, including 11, UOM is shown as a constant unit and
                    // both limits are cleared, so CheckRange applies no bounds.
                    this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Unit.ConstantUnit = "UOM";
                    this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Unit.ConstantUnit = "UOM";
                    this.LowerSensorLimit = null;
                    this.UpperSensorLimit = null;
                    break;
            }

            // A captured display value of ... is not written back. Any other text is restored, so
            // the number the user saw stays in place under the new unit.
            if (lowerRangeDisplayValueBeforeChange != "...")
            {
                this.Parameters["AoutCtrl-LowerRangeValue"].DisplayValue = lowerRangeDisplayValueBeforeChange;
            }

            if (upperRangeDisplayValueBeforeChange != "...")
            {
                this.Parameters["AoutCtrl-UpperRangeValue"].DisplayValue = upperRangeDisplayValueBeforeChange;
            }

            // Recheck range after changing variable assignment.
            this.CheckRange(this.Parameters["AoutCtrl-UpperRangeValue"]);
            this.CheckRange(this.Parameters["AoutCtrl-LowerRangeValue"]);
        }

        /// <summary>
        /// Variable map has changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void VariableAssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            // Do nothing if disposed.
            if (this.disposed || e.PropertyName != "DisplayValueText")
            {
                return;
            }

            IParameterViewModel parameter = sender as IParameterViewModel;
            if (parameter != null)
            {
                // The variable maps only need the paid-assignment check; they do not affect units
                // or ranges.
                this.paidParameterHelper.CheckVariableAssignment(parameter, this.UipTools.Device.Options);
            }
        }

        /// <summary>
        /// Range values has changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void RangeValueChanged(object sender, PropertyChangedEventArgs e)
        {
            // Do nothing if disposed.
            if (!this.disposed
                && (e.PropertyName == "DisplayValueText"
                || e.PropertyName == "DisplayValue"))
            {
                // Both DisplayValue and DisplayValueText changes recheck the changed range value
                // against the current sensor limits.
                IParameterViewModel parameter = sender as IParameterViewModel;
                if (parameter != null)
                {
                    this.CheckRange(parameter);
                }
            }
        }

        /// <summary>
        /// Auxiliary assignment has been changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void AuxiliaryAssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            // Do nothing if disposed.
            if (this.disposed || e.PropertyName != "DisplayValueText")
            {
                return;
            }

            IParameterViewModel parameter = sender as IParameterViewModel;
            if (parameter != null)
            {
                // Handled like the PV assignment, but for the 0% and 100% values, and without
                // sensor limits or range checks.
                this.paidParameterHelper.CheckVariableAssignment(parameter, this.UipTools.Device.Options);
            }

            // The 0% and 100% display values are captured before the units change and written back
            // at the end, except when they read ....
            string porValueAt0BeforeChange = this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DisplayValue;
            string porValueAt100BeforeChange = this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DisplayValue;
            this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
            this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;

            string porSourceDv = this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue;
            // Values 0, 1, 2, 4 and 10 use the shared Aux range unit parameters, whose values the
            // switch fills in. The other values start with no unit and may get a constant unit or
            // their own unit in the switch.
            if (porSourceDv == "0" || porSourceDv == "1" || porSourceDv == "2" || porSourceDv == "4" || porSourceDv == "10")
            {
                this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = this.Parameters["DeviceAuxRangeUnit"].DeviceParameter;
                this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = this.Parameters["PresentationAuxRangeUnit"].DeviceParameter;
                this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = this.Parameters["DeviceAuxRangeUnit"].DeviceParameter;
                this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = this.Parameters["PresentationAuxRangeUnit"].DeviceParameter;
            }
            else
            {
                this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = null;
                this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = null;
                this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = null;
                this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = null;
            }

            // Values 3, 7 and 8 use fixed text units (the STR_mV resource or %), 5 and 11 use an
            // empty unit, 6 and 9 take the scaled or user unit, and unlisted values show UOM.
            switch (this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue)
            {
                // LEVEL.
                case "0":
                // DISTANCE.
                case "1":
                    // Level and distance share the length units, copied from the general
                    // presentation length unit and the fixed metre unit.
                    this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    break;

                    // LEVEL RATE.
                case "2":
                    this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
                    break;

                    // SIGNAL STRENGTH.
                case "3":
                    // FindString gives the localized unit text at the moment of selection;
                    // Translate does not rebuild it.
                    this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                    this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                    break;

                    // VOLUME.
                case "4":
                    this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                    break;

                    // SQS OR POR TO MAINTAIN_PVS OR TO INIT_DV_MULT.
                case "5":
                    this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                    this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                    break;

                    // VSR: SCALED VARIABLE.
                case "6":
                    this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                    this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = null;
                    this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                    this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = null;
                    break;

                    // AIN # 6 FROM PRIMARY TO POR VALUE.
                case "7":
                    // The percent unit is written as a literal, not as a resource.
                    this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = "%";
                    this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = "%";
                    break;

                    // AIN # 7 FROM SECONDARY TO POR VALUE.
                case "8":
                    this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = "%";
                    this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = "%";
                    break;

                    // VSR: USER DEFINED.
                case "9":
                    this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                    this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = null;
                    this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                    this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = null;
                    break;

                    // ELECTRONICS TEMPERATURE.
                case "10":
                    this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                    this.Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
                    break;

                    // COMMS: OFF.
                case "11":
                    this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                    this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                    break;

                    // NONE.
                default:
                    this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = "UOM";
                    this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = "UOM";
                    break;
            }

            // Restoring the captured values keeps the numbers the user saw under the new units;
            // the text ... is skipped.
            if (porValueAt0BeforeChange != "...")
            {
                this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DisplayValue = porValueAt0BeforeChange;
            }

            if (porValueAt100BeforeChange != "...")
            {
                this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DisplayValue = porValueAt100BeforeChange;
            }
        }

        /// <summary>
        /// Presentation Units have been changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void PresentationUnitsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Do nothing if disposed.
            if (this.disposed || e.PropertyName != "DisplayValueText")
            {
                return;
            }

            // Only PV assignments that use the shared range unit parameters are kept in step here.
            // Each case compares before writing, so an equal unit is not written again.
            switch (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue)
            {
                // LEVEL and ULLAGE.
                case "0":
                case "1":
                    // object.Equals compares the raw device values and also handles the case where
                    // either value is null.
                    if (!object.Equals(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue, this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.DeviceValue))
                    {
                        this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    }

                    break;

                    // VOLUME.
                case "4":
                    if (!object.Equals(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue, this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.DeviceValue))
                    {
                        this.Parameters["PresentationPvRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    }

                    break;
            }

            // Same synchronisation for the percent-of-range source. It also covers the velocity
            // and temperature cases, which the PV assignment does not use.
            switch (this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue)
            {
                // LEVEL or DISTANCE.
                case "0":
                case "1":
                    if (!object.Equals(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue, this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.DeviceValue))
                    {
                        this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    }

                    break;

                    // LEVEL RATE.
                case "2":
                    if (!object.Equals(this.Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue, this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.DeviceValue))
                    {
                        this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                    }

                    break;

                    // VOLUME.
                case "4":
                    if (!object.Equals(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue, this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.DeviceValue))
                    {
                        this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    }

                    break;

                    // ELECTRONICS TEMPERATURE.
                case "10":
                    if (!object.Equals(this.Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue, this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.DeviceValue))
                    {
                        this.Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                    }

                    break;
            }
        }

        /// <summary>
        /// Check Range values.
        /// </summary>
        /// <param name="parameter">The IParameterViewModel containing the range.</param>
        private void CheckRange(IParameterViewModel parameter)
        {
            // The defaults leave a side unbounded when its limit parameter is missing or has no
            // validated value.
            float upperSensorLimitValue = float.MaxValue;
            float lowerSensorLimitValue = float.MinValue;

            if (UpperSensorLimit != null && UpperSensorLimit.ValidatedDisplayValue != null)
            {
                // The validated value is unboxed as a float, so it must hold a float; a boxed
                // double or int throws InvalidCastException.
                upperSensorLimitValue = (float)UpperSensorLimit.ValidatedDisplayValue;
            }

            if (LowerSensorLimit != null && LowerSensorLimit.ValidatedDisplayValue != null)
            {
                lowerSensorLimitValue = (float)LowerSensorLimit.ValidatedDisplayValue;
            }

            // float.TryParse uses the current culture. Text that does not parse clears any
            // previous warning instead of setting one.
            if (!float.TryParse(parameter.DisplayValue, out float result))
            {
                parameter.ErrorStatus.Quality.ClearSecondaryInfo();
                return;
            }

            // Both bounds are inclusive. For example, with limits 0.5 and 30, a value of 35 or 0.2
            // sets the warning, and a value of 30 clears it.
            if (result < lowerSensorLimitValue || result > upperSensorLimitValue)
            {
                string messageHeader = ResourceManager.FindString("STR_ValidationRangeOutsideLimitHeader");
                string displayMessage = ResourceManager.FindString("STR_ValidationRangeOutsideLimitMessage");
                parameter.ErrorStatus.Quality.SetSecondaryInfo(messageHeader, displayMessage, ErrorDetailsQualityState.Warning);
                return;
            }

            // A value within bounds removes a warning left by an earlier out-of-range value.
            parameter.ErrorStatus.Quality.ClearSecondaryInfo();
        }

        /// <summary>
        /// Options has changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void OptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Do nothing if disposed.
            if (this.disposed || e.PropertyName != "DisplayValue")
            {
                return;
            }

            // Any DisplayValue change of the options parameter recomputes IsResponseTimeEnabled.
            this.UpdateSoftwareOptions();
        }

        /// <summary>
        /// Update software options.
        /// </summary>
        private void UpdateSoftwareOptions()
        {
            // The delegate decides from the current device options on each call; nothing here
            // caches its result.
            this.IsResponseTimeEnabled = this.isResponseTimeOption(this.UipTools.Device.Options);
        }
    }
}
