/*
 * Shows a device's primary measured variables, tank geometry and an overall block mode on one
 * page. The constructor registers every parameter the page reads and hooks the three block-mode
 * parameters so that a change in their display value recomputes DeviceBlockMode. Load creates one
 * device subscription for the live values and restores the show-all setting. Each refresh callback
 * runs CheckOptions, UpdatePvRangeInfo and UpdateVariables in that order and then enables tank
 * rendering. Dispose unhooks the mode handlers and sets a flag that every update method checks
 * before touching Parameters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    /// <summary>
    /// Encapsulates basic 5408 info such as Variables and Sensor Options.
    /// </summary>
    public class PrimaryVariablesViewModel : DevicePageBase
    {
        /// <summary>
        /// Backing field for AllVariablesShown; LogoShown is always its inverse, and changes are
        /// also written back to the R5408UipSettings.
        /// </summary>
        private bool allVariablesShown;

        /// <summary>
        /// Option flags, recomputed by CheckOptions on every refresh; they only change through the
        /// private setters.
        /// </summary>
        private bool isScaledEnabled;
        private bool isUserDefinedEnabled;
        private bool isVolumeEnabled;
        private bool isSignalQualityEnabled;
        private bool isAuxiliaryEnabled;

        /// <summary>
        /// Bounds shown as the PV range: Range0 stays 0 and Range100 follows the tank reference
        /// height, see UpdatePvRangeInfo.
        /// </summary>
        private double range0;
        private double range100;

        /// <summary>
        /// Starts false and is set to true by the first refresh callback; nothing in this class
        /// sets it back to false.
        /// </summary>
        private bool tankControlRenderEnabled;
        /// <summary>
        /// Set once by Dispose; the update methods and Dispose itself return early when it is true.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Stays -1 until all three block-mode display values parse as unsigned integers in
        /// UpdateDeviceBlockMode.
        /// </summary>
        private int deviceBlockMode = -1;

        public PrimaryVariablesViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_PrimaryVariables";

            #region Parameter setup

            // Registering a name here makes it reachable through the Parameters indexer used
            // later; only the live values and block modes are also put into the subscription
            // created in Load.
            Parameters.AddParameter("CM_DvValues-Level_Value", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-Level_Status", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-Ullage_Value", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-Ullage_Status", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-LevelRate_Value", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-LevelRate_Status", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-SignalStrength_Value", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-SignalStrength_Status", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-Volume_Value", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-Volume_Status", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-SignalQuality_Value", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-SignalQuality_Status", ParameterHandling.Raw);
            Parameters.AddParameter("CM_Display-ScaledVarName", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-ScaledVariable_Value", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-ScaledVariable_Status", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Value", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Status", ParameterHandling.Raw);
            Parameters.AddParameter("CM_Display-UserVarName", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-UserDefVariable_Value", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-UserDefVariable_Status", ParameterHandling.Raw);

            Parameters.AddParameter("CM_DvValues-ElecTemperature_Value", ParameterHandling.Raw);
            Parameters.AddParameter("CM_DvValues-ElecTemperature_Status", ParameterHandling.Raw);

            // CalcMethod, VolCalcMethod and POR_SourceDV are read by CheckOptions to decide which
            // optional variables are shown.
            Parameters.AddParameter("PM_LevelMeasInfo-SurfaceSNR", ParameterHandling.Raw);
            Parameters.AddParameter("CM_HostData-Scratch_49", ParameterHandling.Raw);
            Parameters.AddParameter("RB.PD_TAG", ParameterHandling.Raw);
            Parameters.AddParameter("PM_Volume-VolCalcMethod", ParameterHandling.Raw);
            Parameters.AddParameter("PM_ScaledVar-CalcMethod", ParameterHandling.Raw);

            Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.Raw);
            Parameters.AddParameter("PM_MeasVars-POR_SourceDV", ParameterHandling.Raw);

            // ReferenceHeight is read by UpdatePvRangeInfo, which uses it only when its converted
            // value is a float.
            Parameters.AddParameter("PM_Tank-ReferenceHeight", ParameterHandling.Units);
            Parameters.AddParameter("PM_Tank-ReferenceOffset", ParameterHandling.Units);
            Parameters.AddParameter("PM_Tank-BottomOffset", ParameterHandling.Units);

            Parameters.AddParameter("PM_Tank-AntennaType", ParameterHandling.Raw);
            Parameters.AddParameter("PM_Tank-MountingType", ParameterHandling.Raw);
            Parameters.AddParameter("PM_Tank-ProductType", ParameterHandling.Raw);
            Parameters.AddParameter("PM_Tank-TankShape", ParameterHandling.Raw);
            Parameters.AddParameter("PM_Tank-TankTopShape", ParameterHandling.Raw);
            Parameters.AddParameter("PM_Tank-TankBottomShape", ParameterHandling.Raw);
            Parameters.AddParameter("PM_Tank-TankEndShape", ParameterHandling.Raw);

            Parameters.AddParameter("PM_Tank-TankShapeHeight", ParameterHandling.Units);
            Parameters.AddParameter("PM_Tank-TankShapeWidth", ParameterHandling.Units);
            Parameters.AddParameter("PM_Tank-TankShapeLength", ParameterHandling.Units);
            Parameters.AddParameter("PM_Tank-TopShapeHeight", ParameterHandling.Units);
            Parameters.AddParameter("PM_Tank-BottomShapeHeight", ParameterHandling.Units);
            Parameters.AddParameter("PM_Tank-EndShapeLength", ParameterHandling.Units);
            Parameters.AddParameter("PM_Tank-AntennaExtensionLength", ParameterHandling.Units);

            Parameters.AddParameter("AlertBitTree-AlertSummary");

            // The three mode parameters must be registered before the handlers below attach, and
            // each must implement INotifyPropertyChanged for the cast-and-subscribe to succeed.
            Parameters.AddParameter("RB.MODE_BLK.ACTUAL", ParameterHandling.Raw);
            Parameters.AddParameter("MTB.MODE_BLK.ACTUAL", ParameterHandling.Raw);
            Parameters.AddParameter("RTB.MODE_BLK.ACTUAL", ParameterHandling.Raw);

            (Parameters["RB.MODE_BLK.ACTUAL"] as INotifyPropertyChanged).PropertyChanged += OnBlockModeChanged;
            (Parameters["MTB.MODE_BLK.ACTUAL"] as INotifyPropertyChanged).PropertyChanged += OnBlockModeChanged;
            (Parameters["RTB.MODE_BLK.ACTUAL"] as INotifyPropertyChanged).PropertyChanged += OnBlockModeChanged;

            #endregion

            // Created once here and used by UpdateVariables to map the current parameters into
            // variable data.
            MappingProvider = new R5408FieldbusVariableMappingProvider(7);
        }

        /// <summary>
        /// Name of the page.
        /// </summary>
        public override string Name
        {
            get
            {
                return "PrimaryVariables";
            }
        }

        /// <summary>
        /// Toggling this persists the choice in the settings and notifies LogoShown, which has no
        /// backing field of its own.
        /// </summary>
        public bool AllVariablesShown
        {
            get
            {
                return this.allVariablesShown;
            }
            set
            {
                // Settings and LogoShown are touched only when Set returns true; a value equal to
                // the current one leaves both alone.
                if (this.Set("AllVariablesShown", ref this.allVariablesShown, value))
                {
                    ((R5408UipSettings)UipTools.Settings).ShowAllVariables = this.allVariablesShown;
                    this.RaisePropertyChanged("LogoShown");
                }
            }
        }

        /// <summary>
        /// Getter for LogoShown
        /// </summary>
        public bool LogoShown
        {
            // Computed on read, so AllVariablesShown must raise its change notification by hand.
            get
            {
                return !this.allVariablesShown;
            }
        }

        /// <summary>
        /// Scaled Variable option is enabled
        /// </summary>
        public bool IsScaledEnabled
        {
            get
            {
                return this.isScaledEnabled;
            }
            // Written only by CheckOptions during a refresh.
            private set
            {
                this.Set("IsScaledEnabled", ref this.isScaledEnabled, value);
            }
        }

        /// <summary>
        /// User Defined Variable option is enabled
        /// </summary>
        public bool IsUserDefinedEnabled
        {
            get
            {
                return this.isUserDefinedEnabled;
            }
            private set
            {
                this.Set("IsUserDefinedEnabled", ref this.isUserDefinedEnabled, value);
            }
        }

        /// <summary>
        /// Volume is active
        /// </summary>
        public bool IsVolumeEnabled
        {
            get
            {
                return this.isVolumeEnabled;
            }
            private set
            {
                this.Set("IsVolumeEnabled", ref this.isVolumeEnabled, value);
            }
        }

        /// <summary>
        /// Signal Quality option is enabled
        /// </summary>
        public bool IsSignalQualityEnabled
        {
            get
            {
                return this.isSignalQualityEnabled;
            }
            private set
            {
                this.Set("IsSignalQualityEnabled", ref this.isSignalQualityEnabled, value);
            }
        }

        /// <summary>
        /// Auxiliary variable is enabled
        /// </summary>
        public bool IsAuxiliaryEnabled
        {
            get
            {
                return this.isAuxiliaryEnabled;
            }
            private set
            {
                this.Set("IsAuxiliaryEnabled", ref this.isAuxiliaryEnabled, value);
            }
        }

        /// <summary>
        /// Current PV Range 0
        /// </summary>
        public double Range0
        {
            get
            {
                return this.range0;
            }
            private set
            {
                this.Set("Range0", ref this.range0, value);
            }
        }

        /// <summary>
        /// Current PV Range 100
        /// </summary>
        public double Range100
        {
            get
            {
                return this.range100;
            }
            private set
            {
                this.Set("Range100", ref this.range100, value);
            }
        }

        /// <summary>
        /// Determines whether to render the tank control currently.
        /// </summary>
        public bool TankControlRenderEnabled
        {
            get
            {
                return this.tankControlRenderEnabled;
            }
            private set
            {
                this.Set("TankControlRenderEnabled", ref this.tankControlRenderEnabled, value);
            }
        }

        /// <summary>
        /// 0 = out of service in all blocks, 1 = active, -1 unknown
        /// </summary>
        public int DeviceBlockMode
        {
            get
            {
                return this.deviceBlockMode;
            }
            // Written only by UpdateDeviceBlockMode, and only after all three block modes have
            // parsed.
            private set
            {
                this.Set("DeviceBlockMode", ref this.deviceBlockMode, value);
            }
        }

        /// <summary>
        /// Get-only auto property, assigned once in the constructor.
        /// </summary>
        public VariableMappingProvider MappingProvider
        {
            get;
        }

        /// <summary>
        /// Load Callback
        /// </summary>
        public override void Load()
        {
            // Subscribes only when none exists yet, so calling Load again does not create a second
            // subscription for the same parameters.
            if (this.Subscriptions.Count == 0)
            {
                // Twenty live value/status names, the surface SNR and the three block modes; the
                // tank geometry and option parameters are not part of this subscription.
                var paramList = new List<string>() { 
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
                    "CM_DvValues-AuxPercOfRange_Value",
                    "CM_DvValues-AuxPercOfRange_Status",
                    "CM_DvValues-UserDefVariable_Value",
                    "CM_DvValues-UserDefVariable_Status",
                    "CM_DvValues-ElecTemperature_Value",
                    "CM_DvValues-ElecTemperature_Status",
                    "PM_LevelMeasInfo-SurfaceSNR",
                    "RB.MODE_BLK.ACTUAL",
                    "MTB.MODE_BLK.ACTUAL",
                    "RTB.MODE_BLK.ACTUAL"
                };

                // The returned id is kept in Subscriptions, which is what the Count check above
                // relies on.
                var sId = UipTools.Device.CreateSubscription(paramList, 5000);
                this.Subscriptions.Add(sId);
            }

            // Reloads the stored choice on each Load; the setter writes it back to the settings
            // only if it differs from the current field.
            this.AllVariablesShown = ((R5408UipSettings)UipTools.Settings).ShowAllVariables;
            base.Load();
        }

        /// <summary>
        /// Raises DisplayValue or DisplayValueText on three parameters so their localized text is
        /// reread, then lets the base translate the rest of the page.
        /// </summary>
        public override void Translate()
        {
            // Trigger update in sensor models which can not react on translate
            ((ObservableObject)Parameters["PM_MeasVars-POR_SourceDV"]).RaisePropertyChanged("DisplayValue");
            ((ObservableObject)Parameters["CM_Display-ScaledVarName"]).RaisePropertyChanged("DisplayValueText");
            ((ObservableObject)Parameters["CM_Display-UserVarName"]).RaisePropertyChanged("DisplayValueText");
            base.Translate();
        }

        /// <summary>
        /// Handlers are removed only when disposing is true, but the flag is set in both cases, so
        /// a second call neither unhooks again nor reaches base.Dispose twice.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                (Parameters["RB.MODE_BLK.ACTUAL"] as INotifyPropertyChanged).PropertyChanged -= OnBlockModeChanged;
                (Parameters["MTB.MODE_BLK.ACTUAL"] as INotifyPropertyChanged).PropertyChanged -= OnBlockModeChanged;
                (Parameters["RTB.MODE_BLK.ACTUAL"] as INotifyPropertyChanged).PropertyChanged -= OnBlockModeChanged;
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Options are checked before the variables are updated, and rendering is enabled only
        /// after the range and variables have been filled in.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.CheckOptions();
            this.UpdatePvRangeInfo();
            this.UpdateVariables();
            this.TankControlRenderEnabled = true;
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Does the same steps in the same order as RefreshValuesCallback.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.CheckOptions();
            this.UpdatePvRangeInfo();
            this.UpdateVariables();
            this.TankControlRenderEnabled = true;
            base.ForceRefreshValuesCallback();
        }

        private void CheckOptions()
        {
            if (!this.disposed)
            {
                // Each flag is read from the device options cast to R5408DeviceOptions, except
                // volume and auxiliary, which come from parameter display values.
                this.IsSignalQualityEnabled = ((R5408DeviceOptions)UipTools.Device.Options).IsOptionSignalQualityEnabled;
                this.IsScaledEnabled = ((R5408DeviceOptions)UipTools.Device.Options).IsOptionScaledVariableEnabled;
                // The scaled variable needs both the device option and a calculation method other
                // than "0"; for example, the option is on but CalcMethod is "0", so the second
                // assignment turns the flag to false.
                this.IsScaledEnabled = this.IsScaledEnabled && (!Parameters["PM_ScaledVar-CalcMethod"].DisplayValue.Equals("0"));
                this.IsUserDefinedEnabled = ((R5408DeviceOptions)UipTools.Device.Options).IsOptionUserDefinedVariableEnabled;
                this.IsVolumeEnabled = !Parameters["PM_Volume-VolCalcMethod"].DisplayValue.Equals("0"); // Volume VolCalcMethod 0 means "Inactive"
                this.IsAuxiliaryEnabled = !Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue.Equals("11"); // Auxiliary variable enabled <=> "Source DV" is not equals "Auxiliary variable"
            }
        }

        private void UpdatePvRangeInfo()
        {
            if (this.disposed)
            {
                return;
            }

            // Defaults to 0.0, so a reference height that is missing or not boxed as a float gives
            // a range of 0 to 0.
            double pvRange = 0.0;
            IParameterViewModel pvRangeVm = Parameters["PM_Tank-ReferenceHeight"];

            // Only a boxed float is accepted; a double or a string value leaves pvRange at 0.0.
            if (pvRangeVm.ValidatedDisplayValueConverted != null && pvRangeVm.ValidatedDisplayValueConverted is float)
            {
                pvRange = (float)pvRangeVm.ValidatedDisplayValueConverted;
            }

            // The lower bound is always 0, so the range runs from zero up to the reference height.
            this.Range0 = 0;
            this.Range100 = pvRange;
        }

        private void UpdateVariables()
        {
            if (this.disposed)
            {
                return;
            }

            // Hands the whole parameter collection to the mapping provider created in the
            // constructor.
            this.MappingProvider.UpdateVariableData(this.Parameters);
        }

        private void OnBlockModeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to DisplayValue changes; notifications for other properties of the mode
            // parameters are ignored.
            if (e.PropertyName == "DisplayValue")
            {
                this.UpdateDeviceBlockMode();
            }
        }

        private void UpdateDeviceBlockMode()
        {
            if (this.disposed)
            {
                return;
            }

            uint resourceBlockMode;
            uint transducerBlockMode;
            uint relayBlockMode;

            // With the short-circuiting &&, a failed parse stops the chain and leaves
            // DeviceBlockMode at its previous value, or at -1 if none of the earlier updates
            // succeeded.
            if (uint.TryParse(Parameters["RB.MODE_BLK.ACTUAL"].DisplayValue, out resourceBlockMode) &&
                uint.TryParse(Parameters["MTB.MODE_BLK.ACTUAL"].DisplayValue, out transducerBlockMode) &&
                uint.TryParse(Parameters["RTB.MODE_BLK.ACTUAL"].DisplayValue, out relayBlockMode))
            {
                int mode = 1; // active

                // All three modes must have the 8 bit set to give 0; for example RB=8, MTB=9 and
                // RTB=16 give 8, 8 and 0 when masked, so mode stays 1.
                if ((resourceBlockMode & 8) == 8 && (transducerBlockMode & 8) == 8 && (relayBlockMode & 8) == 8)
                {
                    mode = 0; // OOS in all blocks
                }

                this.DeviceBlockMode = mode;
            }
        }
    }
}
