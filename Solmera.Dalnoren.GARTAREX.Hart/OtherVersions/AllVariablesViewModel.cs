/*
 * Backs the all-variables page with live device values, their visibility flags, the PV range and a
 * tank drawing. The constructor registers the parameters, and Load adds a single device
 * subscription for the value and status pairs. On each refresh, RefreshValuesSync invalidates the
 * four range parameters before the base refresh. The callbacks then recompute the option flags,
 * pick the level or ullage range, and hand the parameters to the mapping provider, in that order,
 * before enabling tank rendering. A disposed flag makes Dispose run once and stops the refresh
 * helpers from touching device data afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    public class AllVariablesViewModel : DevicePageBase
    {
        #region Fields

        /// <summary>
        /// Visibility flags recomputed by CheckOptions on every refresh callback.
        /// </summary>
        private bool isScaledEnabled;
        private bool isUserDefinedEnabled;
        private bool isVolumeEnabled;
        private bool isSignalQualityEnabled;
        private bool isAuxiliaryEnabled;
        /// <summary>
        /// True when the PV assignment is ullage; it selects which range pair fills Range0 and
        /// Range100.
        /// </summary>
        private bool isPvDistance;
        /// <summary>
        /// Range ends chosen by UpdatePvRangeInfo; each is 0 when the device value is not a float.
        /// </summary>
        private double range0;
        private double range100;
        /// <summary>
        /// False until the first refresh callback; nothing shown sets it back to false.
        /// </summary>
        private bool tankControlRenderEnabled;
        /// <summary>
        /// Set once by Dispose. After that the refresh helpers skip their device work.
        /// </summary>
        private bool disposed;

        #endregion

        #region Constructors 

        public AllVariablesViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_AllVariables";

            // Dynamic parameters feed the values, statuses, names, mapping and option checks. The
            // tank and range parameters further down are registered without that handling.
            this.Parameters.AddParameter("CM_DvValues-Current_Value", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-Current_Status", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-Level_Value", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-Level_Status", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-Ullage_Value", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-Ullage_Status", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-LevelRate_Value", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-LevelRate_Status", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-SignalStrength_Value", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-SignalStrength_Status", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-Volume_Value", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-Volume_Status", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-SignalQuality_Value", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-SignalQuality_Status", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_Display-ScaledVarName", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-ScaledVariable_Value", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-ScaledVariable_Status", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-PvPercOfRange_Value", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-PvPercOfRange_Status", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Value", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Status", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_Display-UserVarName", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-UserDefVariable_Value", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-UserDefVariable_Status", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-ElecTemperature_Value", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_DvValues-ElecTemperature_Status", ParameterHandling.Dynamic);

            this.Parameters.AddParameter("PM_LevelMeasInfo-SurfaceSNR", ParameterHandling.Dynamic);

            this.Parameters.AddParameter("AoutCtrl-PVAssignment", ParameterHandling.Dynamic);

            //Mapping for AllVariables values
            this.Parameters.AddParameter("CM_VarMap-V1", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_VarMap-V2", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_VarMap-V3", ParameterHandling.Dynamic);

            //Device tag for allvariablesview
            this.Parameters.AddParameter("CM_HART-Tag", ParameterHandling.Dynamic);
            this.Parameters.AddParameter("CM_HART-LongTag", ParameterHandling.Dynamic);

            //Volume calc method
            this.Parameters.AddParameter("PM_Volume-VolCalcMethod", ParameterHandling.Dynamic);
            //ScaledVariable calc method
            this.Parameters.AddParameter("PM_ScaledVar-CalcMethod", ParameterHandling.Dynamic);

            this.Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.Dynamic);

            //Auxiliary variable source
            this.Parameters.AddParameter("PM_MeasVars-POR_SourceDV", ParameterHandling.Dynamic);

            this.Parameters.AddParameter("PM_Tank-ReferenceHeight");
            this.Parameters.AddParameter("PM_Tank-ReferenceOffset");
            this.Parameters.AddParameter("PM_Tank-BottomOffset");
            this.Parameters.AddParameter("PM_Tank-AntennaType");
            this.Parameters.AddParameter("PM_Tank-MountingType");
            this.Parameters.AddParameter("PM_Tank-ProductType");
            this.Parameters.AddParameter("PM_Tank-TankShape");
            this.Parameters.AddParameter("PM_Tank-TankTopShape");
            this.Parameters.AddParameter("PM_Tank-TankBottomShape");
            this.Parameters.AddParameter("PM_Tank-TankEndShape");
            this.Parameters.AddParameter("PM_Tank-TankShapeHeight");
            this.Parameters.AddParameter("PM_Tank-TankShapeWidth");
            this.Parameters.AddParameter("PM_Tank-TankShapeLength");
            this.Parameters.AddParameter("PM_Tank-TopShapeHeight");
            this.Parameters.AddParameter("PM_Tank-BottomShapeHeight");
            this.Parameters.AddParameter("PM_Tank-EndShapeLength");
            this.Parameters.AddParameter("PM_Tank-AntennaExtensionLength");
            this.Parameters.AddParameter("PM_RangeInfo-LevelAtLRV");
            this.Parameters.AddParameter("PM_RangeInfo-LevelAtURV");
            this.Parameters.AddParameter("PM_RangeInfo-UllageAtLRV");
            this.Parameters.AddParameter("PM_RangeInfo-UllageAtURV");
            this.Parameters.AddParameter("AlertBitTree-AlertSummary");

            // Created once; UpdateVariables passes it the whole parameter collection on every
            // refresh.
            this.MappingProvider = new R5408HartVariableMappingProvider();
        }

        #endregion

        #region Public Properties

        public override string Name
        {
            get { return "AllVariables"; }
        }

        public bool IsScaledEnabled
        {
            get { return this.isScaledEnabled; }
            private set { this.Set(ref this.isScaledEnabled, value); }
        }

        public bool IsUserDefinedEnabled
        {
            get { return this.isUserDefinedEnabled; }
            private set { this.Set(ref this.isUserDefinedEnabled, value); }
        }

        public bool IsVolumeEnabled
        {
            get { return this.isVolumeEnabled; }
            private set { this.Set(ref this.isVolumeEnabled, value); }
        }

        public bool IsSignalQualityEnabled
        {
            get { return this.isSignalQualityEnabled; }
            private set { this.Set(ref this.isSignalQualityEnabled, value); }
        }

        public bool IsAuxiliaryEnabled
        {
            get { return this.isAuxiliaryEnabled; }
            private set { this.Set(ref this.isAuxiliaryEnabled, value); }
        }

        public bool IsPvDistance
        {
            get { return this.isPvDistance; }
            private set { this.Set(ref this.isPvDistance, value); }
        }

        /// <summary>
        /// Level at LRV or Ullage at LRV
        /// </summary>
        public double Range0
        {
            get { return this.range0; }
            private set { this.Set(ref this.range0, value); }
        }

        /// <summary>
        /// Level at URV or Ullage at URV
        /// </summary>
        public double Range100
        {
            get { return this.range100; }
            private set { this.Set(ref this.range100, value); }
        }

        /// <summary>
        /// Bound by the view to delay drawing the tank until data has been refreshed.
        /// </summary>
        public bool TankControlRenderEnabled
        {
            get
            {
                return this.tankControlRenderEnabled;
            }
            private set
            {
                this.Set(ref this.tankControlRenderEnabled, value);
            }
        }

        public VariableMappingProvider MappingProvider { get; }

        #endregion

        #region Public Methods

        public override void Load()
        {
            // The subscription is created only when none exists, so calling Load again does not
            // add a second one.
            if (this.Subscriptions.Count == 0)
            {
                List<string> parameterList = new List<string>()
                {
                    "CM_DvValues-Current_Value",
                    "CM_DvValues-Current_Status",
                    "CM_DvValues-Level_Value",
                    "CM_DvValues-Level_Status",
                    "CM_DvValues-Ullage_Value",
                    "CM_DvValues-Ullage_Status",
                    "CM_DvValues-LevelRate_Value",
                    "CM_DvValues-LevelRate_Status",
                    "CM_DvValues-SignalStrength_Value",
                    "CM_DvValues-SignalStrength_Status",
                    "CM_DvValues-Volume_Value",
                    "CM_DvValues-Volume_Status",
                    "CM_DvValues-SignalQuality_Value",
                    "CM_DvValues-SignalQuality_Status",
                    "CM_DvValues-ScaledVariable_Value",
                    "CM_DvValues-ScaledVariable_Status",
                    "CM_DvValues-PvPercOfRange_Value",
                    "CM_DvValues-PvPercOfRange_Status",
                    "CM_DvValues-AuxPercOfRange_Value",
                    "CM_DvValues-AuxPercOfRange_Status",
                    "CM_DvValues-UserDefVariable_Value",
                    "CM_DvValues-UserDefVariable_Status",
                    "CM_DvValues-ElecTemperature_Value",
                    "CM_DvValues-ElecTemperature_Status",
                    "PM_LevelMeasInfo-SurfaceSNR"
                };

                // The returned id is stored in Subscriptions, the collection the count check above
                // reads.
                var id = this.UipTools.Device.CreateSubscription(parameterList, 5000, SubscriptionMode.ValueStatus);
                this.Subscriptions.Add(id);
            }

            base.Load();
        }

        /// <summary>
        /// Raises change notifications for four parameters, two on DisplayValue and two on
        /// DisplayValueText, so bindings re-read their text before the base translation runs.
        /// </summary>
        public override void Translate()
        {
            (this.Parameters["PM_MeasVars-POR_SourceDV"]).RaisePropertyChanged("DisplayValue");
            (this.Parameters["CM_HART-Tag"]).RaisePropertyChanged("DisplayValue");
            (this.Parameters["CM_Display-ScaledVarName"]).RaisePropertyChanged("DisplayValueText");
            (this.Parameters["CM_Display-UserVarName"]).RaisePropertyChanged("DisplayValueText");

            base.Translate();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Repeated calls return early and never reach the base Dispose again; the flag is set
        /// before the base call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        protected override void RefreshValuesSync(Action operationCallback)
        {
            // After disposal the range values are not invalidated, but the base refresh still
            // runs.
            if (!this.disposed)
            {
                //Range values are cached; invalidate them so they are read again from the device
                this.Parameters["PM_RangeInfo-LevelAtLRV"].DeviceParameter.Value.Invalidate();
                this.Parameters["PM_RangeInfo-LevelAtURV"].DeviceParameter.Value.Invalidate();
                this.Parameters["PM_RangeInfo-UllageAtLRV"].DeviceParameter.Value.Invalidate();
                this.Parameters["PM_RangeInfo-UllageAtURV"].DeviceParameter.Value.Invalidate();
            }

            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// The order is options, then range, then mapped variables, then tank rendering, and last
        /// the base callback.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.CheckOptions();
            this.UpdatePvRangeInfo();
            this.UpdateVariables();
            //Tank control rendered after subscription occurs. This is to speed up loading of the uip
            this.TankControlRenderEnabled = true;
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// The same steps as RefreshValuesCallback, run for a forced refresh.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.CheckOptions();
            this.UpdatePvRangeInfo();
            this.UpdateVariables();
            this.TankControlRenderEnabled = true;
            base.ForceRefreshValuesCallback();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The device options are cast to R5408DeviceOptions. Scaled needs its option and a calc
        /// method other than "0", and volume needs only a calc method other than "0". Auxiliary is
        /// off only when its source display value is "11". Signal quality and user-defined follow
        /// their options alone. Nothing is updated after disposal.
        /// </summary>
        private void CheckOptions()
        {
            if (!this.disposed)
            {

                this.IsSignalQualityEnabled = ((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionSignalQualityEnabled;

                this.IsScaledEnabled = ((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionScaledVariableEnabled;
                this.IsScaledEnabled = this.IsScaledEnabled && !this.Parameters["PM_ScaledVar-CalcMethod"].DisplayValue.Equals("0");

                this.IsUserDefinedEnabled = ((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionUserDefinedVariableEnabled;

                this.IsVolumeEnabled = !this.Parameters["PM_Volume-VolCalcMethod"].DisplayValue.Equals("0");

                this.IsAuxiliaryEnabled = !this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue.Equals("11");
            }
        }

        private void UpdatePvRangeInfo()
        {
            if (this.disposed)
            {
                return;
            }

            bool pVOfDistance = false;
            int pV = -1;
            // Only a display value that parses to an int equal to FieldDeviceInfo.Ullage sets
            // distance mode. A null, unparsable or any other value keeps the level pair.
            if (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue != null && int.TryParse(this.Parameters["AoutCtrl-PVAssignment"].DisplayValue, out pV) && (FieldDeviceInfo)pV == FieldDeviceInfo.Ullage)
            {
                pVOfDistance = true;
            }

            this.IsPvDistance = pVOfDistance;

            double range0 = 0;
            double range100 = 0;

            var range0ParameterVM = this.Parameters["PM_RangeInfo-LevelAtLRV"];
            var range100ParameterVM = this.Parameters["PM_RangeInfo-LevelAtURV"];

            if (this.IsPvDistance)
            {
                range0ParameterVM = this.Parameters["PM_RangeInfo-UllageAtLRV"];
                range100ParameterVM = this.Parameters["PM_RangeInfo-UllageAtURV"];
            }

            // Only a boxed float is accepted. Null or any other type leaves the bound at 0; for
            // example, an unreadable URV gives Range100 = 0.
            if (range0ParameterVM.ValidatedDisplayValueConverted != null && range0ParameterVM.ValidatedDisplayValueConverted is float)
            {
                range0 = (float)range0ParameterVM.ValidatedDisplayValueConverted;
            }

            if (range100ParameterVM.ValidatedDisplayValueConverted != null && range100ParameterVM.ValidatedDisplayValueConverted is float)
            {
                range100 = (float)range100ParameterVM.ValidatedDisplayValueConverted;
            }

            this.Range0 = range0;
            this.Range100 = range100;
        }

        /// <summary>
        /// Does nothing after disposal; otherwise the mapping provider reads what it needs from the
        /// parameter collection.
        /// </summary>
        private void UpdateVariables()
        {
            if (this.disposed)
            {
                return;
            }

            this.MappingProvider.UpdateVariableData(this.Parameters);
        }

        #endregion
    }
}
