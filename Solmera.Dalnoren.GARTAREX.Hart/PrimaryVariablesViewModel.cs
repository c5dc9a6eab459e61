using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Chart;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
	/// <summary>
	/// Interaction logic for PrimaryVariablesViewModel
	/// </summary>
	public class PrimaryVariablesViewModel : DevicePageBase
	{
        #region Private members

        /// <summary>
        /// Mirrors the ShowAllVariables setting. It is restored in Load and written back whenever
        /// the property changes.
        /// </summary>
        private bool allVariablesShown;
        private bool isScaledEnabled;
        private bool isUserDefinedEnabled;
        private bool isVolumeEnabled;
        private bool isSignalQualityEnabled;
        private bool isAuxiliaryEnabled;
        // Specifies if the device is in distance units or not
        private bool isPvDistance;

        // Range0 for P/V
        private double range0;
        // Range100 for P/V
        private double range100;

        // No attempts to render tank control until it is needed for the first time
        private bool tankControlRenderEnabled;

        /// <summary>
        /// Set by Dispose. The refresh helpers check it and return so they do no work after
        /// disposal.
        /// </summary>
        private bool disposed;

        #endregion

        /// <summary>
        /// Registers every parameter this page reads. The CM_DvValues ids and SurfaceSNR are also
        /// subscribed in Load, and the whole collection is passed to the mapping provider on each
        /// refresh.
        /// </summary>
        public PrimaryVariablesViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Page title
            this.Label.Reference = "STR_PrimaryVariables";

            // Initialize parameters used in this view.

            Parameters.AddParameter("CM_DvValues-Current_Value", ParameterHandling.ConvertChangeUnit);
            // Values and statuses are registered in pairs. The subscription list in Load holds the
            // same pairs.
            Parameters.AddParameter("CM_DvValues-Current_Status", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-Level_Value", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-Level_Status", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-Ullage_Value", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-Ullage_Status", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-LevelRate_Value", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-LevelRate_Status", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-SignalStrength_Value", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-SignalStrength_Status", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-Volume_Value", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-Volume_Status", ParameterHandling.ConvertChangeUnit);

            Parameters.AddParameter("CM_DvValues-SignalQuality_Value", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-SignalQuality_Status", ParameterHandling.ConvertChangeUnit);

            Parameters.AddParameter("CM_Display-ScaledVarName", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-ScaledVariable_Value", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-ScaledVariable_Status", ParameterHandling.ConvertChangeUnit);

            Parameters.AddParameter("CM_DvValues-PvPercOfRange_Value", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-PvPercOfRange_Status", ParameterHandling.ConvertChangeUnit);

            Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Value", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Status", ParameterHandling.ConvertChangeUnit);

            Parameters.AddParameter("CM_Display-UserVarName", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-UserDefVariable_Value", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-UserDefVariable_Status", ParameterHandling.ConvertChangeUnit);

            Parameters.AddParameter("CM_DvValues-ElecTemperature_Value", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_DvValues-ElecTemperature_Status", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("PM_LevelMeasInfo-SurfaceSNR", ParameterHandling.ConvertChangeUnit);

            // UpdatePvRangeInfo reads this. An integer value of 1 switches the page to distance
            // mode and to the ullage range pair.
            Parameters.AddParameter("AoutCtrl-PVAssignment", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_VarMap-V1", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_VarMap-V2", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_VarMap-V3", ParameterHandling.ConvertChangeUnit);

            Parameters.AddParameter("CM_HART-Tag", ParameterHandling.ConvertChangeUnit);
            Parameters.AddParameter("CM_HART-LongTag", ParameterHandling.ConvertChangeUnit);

            Parameters.AddParameter("PM_Volume-VolCalcMethod", ParameterHandling.ConvertChangeUnit); // For use with IsVolumeEnabled
            Parameters.AddParameter("PM_ScaledVar-CalcMethod", ParameterHandling.ConvertChangeUnit); // For use with IsScaledEnabled
            Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.ConvertChangeUnit);
            // CheckOptions compares this with "11", and Translate raises DisplayValue on it after
            // a language change.
            Parameters.AddParameter("PM_MeasVars-POR_SourceDV", ParameterHandling.ConvertChangeUnit);

            // Info for tank control
            Parameters.AddParameter("PM_Tank-ReferenceHeight");
            // These tank parameters are registered without a handling mode. UpdateVariables passes
            // them to the mapping provider as part of Parameters.
            Parameters.AddParameter("PM_Tank-ReferenceOffset");
            Parameters.AddParameter("PM_Tank-BottomOffset");
            Parameters.AddParameter("PM_Tank-AntennaType");
            Parameters.AddParameter("PM_Tank-MountingType");
            Parameters.AddParameter("PM_Tank-ProductType");
            Parameters.AddParameter("PM_Tank-TankShape");
            Parameters.AddParameter("PM_Tank-TankTopShape");
            Parameters.AddParameter("PM_Tank-TankBottomShape");
            Parameters.AddParameter("PM_Tank-TankEndShape");
            Parameters.AddParameter("PM_Tank-TankShapeHeight");
            Parameters.AddParameter("PM_Tank-TankShapeWidth");
            Parameters.AddParameter("PM_Tank-TankShapeLength");
            Parameters.AddParameter("PM_Tank-TopShapeHeight");
            Parameters.AddParameter("PM_Tank-BottomShapeHeight");
            Parameters.AddParameter("PM_Tank-EndShapeLength");
            Parameters.AddParameter("PM_Tank-AntennaExtensionLength");

            // Range min and max
            Parameters.AddParameter("PM_RangeInfo-LevelAtLRV");
            // Both the level pair and the ullage pair are registered because UpdatePvRangeInfo
            // picks one of them on each refresh.
            Parameters.AddParameter("PM_RangeInfo-LevelAtURV");
            Parameters.AddParameter("PM_RangeInfo-UllageAtLRV");
            Parameters.AddParameter("PM_RangeInfo-UllageAtURV");

            // Alert summary
            Parameters.AddParameter("AlertBitTree-AlertSummary");

            // MappingProvider has no setter, so this instance is the only one for the page's
            // lifetime.
            MappingProvider = new R5408HartVariableMappingProvider();
        }

        /// <summary>
        /// Gets the name of the page. Used to identify e.g the dashboard item.
        /// </summary>
        public override string Name
        {
            get
            {
                // This fixed key identifies the page, for example its dashboard item. Renaming it
                // breaks that identification.
                return "PrimaryVariables";
            }
        }

        /// <summary>
        /// Gets or sets wheter all variables should be shown or just the chart and percent of range.
        /// </summary>
        public bool AllVariablesShown
        {
            get { return this.allVariablesShown; }
            // The setting is written and LogoShown is raised only when Set reports a change.
            set { if (this.Set("AllVariablesShown", ref this.allVariablesShown, value)) {
                    ((R5408UipSettings)this.UipTools.Settings).ShowAllVariables = this.allVariablesShown;
                    this.RaisePropertyChanged("LogoShown"); } }
        }

        /// <summary>
        /// Is Logo Shown
        /// </summary>
        public bool LogoShown
        {
            // This has no backing field. Its change notification comes only from the
            // AllVariablesShown setter.
            get { return !this.allVariablesShown; }
        }

        /// <summary>
        /// Gets or sets the variable Scaled Variable enabled
        /// </summary>
        public bool IsScaledEnabled
        {
            get { return this.isScaledEnabled; }
            private set { this.Set("IsScaledEnabled", ref this.isScaledEnabled, value); }
        }

        /// <summary>
        /// Gets or sets the variable User Defined Variable enabled
        /// </summary>
        public bool IsUserDefinedEnabled
        {
            get { return this.isUserDefinedEnabled; }
            private set { this.Set("IsUserDefinedEnabled", ref this.isUserDefinedEnabled, value); }
        }

        /// <summary>
        /// Gets or sets the variable Volume enabled
        /// </summary>
        public bool IsVolumeEnabled
        {
            get { return this.isVolumeEnabled; }
            private set { this.Set("IsVolumeEnabled", ref this.isVolumeEnabled, value); }
        }

        /// <summary>
        /// Gets or sets the variable Signal Quality enabled
        /// </summary>
        public bool IsSignalQualityEnabled
        {
            get { return this.isSignalQualityEnabled; }
            private set { this.Set("IsSignalQualityEnabled", ref this.isSignalQualityEnabled, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is auxiliary enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is auxiliary enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsAuxiliaryEnabled
        {
            get { return this.isAuxiliaryEnabled; }
            private set { this.Set("IsAuxiliaryEnabled", ref this.isAuxiliaryEnabled, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is pv distance.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is pv distance; otherwise, <c>false</c>.
        /// </value>
        public bool IsPvDistance
        {
            get { return this.isPvDistance; }
            private set { this.Set("IsPvDistance", ref this.isPvDistance, value); }
        }

        /// <summary>
        /// Gets the range at 0
        /// </summary>
        public double Range0
        {
            // The value is in the units of whichever range pair UpdatePvRangeInfo chose. It is 0
            // when that value was not a float.
            get { return this.range0; }
            private set { this.Set("Range0", ref this.range0, value); }
        }

        /// <summary>
        /// Gets the range at 100
        /// </summary>
        public double Range100
        {
            get { return this.range100; }
            private set { this.Set("Range100", ref this.range100, value); }
        }

        /// <summary>
        /// Is rendering of the tank control enabled?
        /// </summary>
        public bool TankControlRenderEnabled
        {
            get { return this.tankControlRenderEnabled; }
            // Only the refresh callbacks set this, and always to true. Nothing here sets it back
            // to false.
            private set { this.Set("TankControlRenderEnabled", ref this.tankControlRenderEnabled, value); }
        }

        /// <summary>
        /// Gets the mapping provider for the tank control.
        /// </summary>
        public VariableMappingProvider MappingProvider { get; }

        #region public methods

        /// <summary>
        /// Creates the value subscriptions if needed and loads the page.
        /// </summary>
        public override void Load()
        {
            // Check if subscriptions have not been created. 
            // If Load is called multiple times then they can not be created twice.
            if (this.Subscriptions.Count == 0)
            {
                // Subscriptions
                List<string> list = new List<string>()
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
                    "PM_LevelMeasInfo-SurfaceSNR",
                };

                // One subscription covers every id in the list. Each of these ids is also
                // registered in the constructor.
                SubscriptionId subscription_id = this.UipTools.Device.CreateSubscription(list, 5000, SubscriptionMode.Enabled, null);
                this.Subscriptions.Add(subscription_id);
            }

            // Get all variables shown value          
            this.AllVariablesShown = ((R5408UipSettings)this.UipTools.Settings).ShowAllVariables;

            // The base load runs after the subscription exists and AllVariablesShown has been
            // restored from settings.
            base.Load();
        }

        /// <summary>
        /// Interface to the method that will be called when language is changed / UI is being translated.
        /// </summary>
        public override void Translate()
        {
            // Sets the value of the parameter to its translation
            Parameters["PM_MeasVars-POR_SourceDV"].RaisePropertyChanged("DisplayValue");

            // Tag variable
            Parameters["CM_HART-Tag"].RaisePropertyChanged("DisplayValue");
            // The name parameters notify DisplayValueText, not DisplayValue, so bindings on that
            // property refresh after a language change.
            Parameters["CM_Display-ScaledVarName"].RaisePropertyChanged("DisplayValueText");
            Parameters["CM_Display-UserVarName"].RaisePropertyChanged("DisplayValueText");

            base.Translate();
        }

        #endregion public methods

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A repeated Dispose returns here, so the base class is disposed only once.
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Refresh values callback
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Options and ranges are refreshed first, then the mapping provider gets the current
            // parameters. The render flag is set only after that, so the tank control has data the
            // first time it renders.
            this.CheckOptions();
            UpdatePvRangeInfo();
            this.UpdateVariables();

            // Mark that it is time to render the tank control
            this.TankControlRenderEnabled = true;

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Forces the refresh of value
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            // This is the same sequence as RefreshValuesCallback. Keep the two in step.
            this.CheckOptions();
            UpdatePvRangeInfo();
            this.UpdateVariables();

            // Mark that it is time to render the tank control
            this.TankControlRenderEnabled = true;

            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Checks available options
        /// </summary>
        private void CheckOptions()
        {
            if (this.disposed)
            {
                return;
            }

            // Signal Quality
            this.IsSignalQualityEnabled = ((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionSignalQualityEnabled;

            // Scaled Variable
            this.IsScaledEnabled = ((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionScaledVariableEnabled;
            // The scaled variable needs both the device option and a calculation method other than
            // "0".
            this.IsScaledEnabled = this.IsScaledEnabled && !this.Parameters["PM_ScaledVar-CalcMethod"].DisplayValue.Equals("0"); // Calc. method not disabled

            // User Defined Variable
            this.IsUserDefinedEnabled = ((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionUserDefinedVariableEnabled;

            // Volume
            this.IsVolumeEnabled = !this.Parameters["PM_Volume-VolCalcMethod"].DisplayValue.Equals("0"); // Calc. method not disabled

            // Auxiliary
            this.IsAuxiliaryEnabled = !this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue.Equals("11"); // Not Scaled Var
        }

        /// <summary>
        /// Updates the pv range info.
        /// Checks wether distance or level should display the current level 
        /// </summary>
        private void UpdatePvRangeInfo()
        {
            if (this.disposed)
            {
                return;
            }

            // Distance mode is used only when PVAssignment parses as the integer 1. A missing or
            // unparsable value leaves level mode.
            bool isPvDistance = false;

            int pvAssignment = -1;
            if (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue != null && int.TryParse(this.Parameters["AoutCtrl-PVAssignment"].DisplayValue, out pvAssignment))
            {
                if (pvAssignment == 1)
                {
                    isPvDistance = true;
                }  
            }

            // IsPvDistance is assigned before it is read below to choose the range pair.
            this.IsPvDistance = isPvDistance;

            // Both ranges stay 0 when the chosen parameter has no validated float value.
            double range0 = 0;
            double range100 = 0;


            IParameterViewModel rangeLrv = this.Parameters["PM_RangeInfo-LevelAtLRV"];
            IParameterViewModel rangeUrv = this.Parameters["PM_RangeInfo-LevelAtURV"];


            // In distance mode the ullage LRV/URV pair replaces the level pair.
            if (this.IsPvDistance)
            {
                rangeLrv = this.Parameters["PM_RangeInfo-UllageAtLRV"];
                rangeUrv = this.Parameters["PM_RangeInfo-UllageAtURV"];
            }
            
            // Convert to float

            if (rangeLrv.ValidatedDisplayValueConverted != null && rangeLrv.ValidatedDisplayValueConverted is float)
            {
                // The check requires a boxed float exactly. Any other numeric type leaves the
                // range at 0.
                range0 = (float)rangeLrv.ValidatedDisplayValueConverted;
            }

            if (rangeUrv.ValidatedDisplayValueConverted != null && rangeUrv.ValidatedDisplayValueConverted is float)
            {
                range100 = (float)rangeUrv.ValidatedDisplayValueConverted;
            }

            this.Range0 = range0;
            this.Range100 = range100;
        }
        
        /// <summary>
        /// Updates the variables.
        /// </summary>
        private void UpdateVariables()
        {
            if (this.disposed)
            {
                return;
            }
            
            // The whole parameter collection is passed, including the tank and range parameters.
            this.MappingProvider.UpdateVariableData(this.Parameters);
        }        
    }
}
