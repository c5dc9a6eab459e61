/*
 * Backs the page that shows every live measured variable of a level device, with tank geometry and
 * the block modes of three blocks. The constructor registers the parameters and attaches
 * block-mode change handlers, which Dispose detaches again. Load subscribes once to the live
 * values. Each refresh recomputes which optional variables are visible and the 0–100% range, then
 * hands the parameters to the mapping provider. A disposed flag makes the update helpers do
 * nothing once Dispose has run, since refresh callbacks or mode events may still arrive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus {
	public class AllVariablesViewModel : DevicePageBase {
		#region Fields

		private bool isScaledEnabled;
		private bool isUserDefinedEnabled;
		private bool isVolumeEnabled;
		private bool isSignalQualityEnabled;
		private bool isAuxiliaryEnabled;
		private double range0;
		private double range100;

		private bool tankControlRenderEnabled;

		private bool disposed;

		/// <summary>
		/// Starts at -1 and changes only after all three block mode values have parsed as unsigned
		/// integers.
		/// </summary>
		private int deviceBlockMode;

		#endregion

		#region Constructors

		public AllVariablesViewModel(UipUiTools uipTools, IPage parentPage) :
			base(uipTools, parentPage) {
			// Keeps -1 while no block mode has been worked out, so it is told apart from any
			// computed mode.
			this.deviceBlockMode = -1;

			this.Label.Reference = "STR_AllVariables";
			// Live values, names and option selectors are display-only; the tank geometry and
			// alert summary below use the default handling.
			this.Parameters.AddParameter("CM_DvValues-Level_Value", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-Level_Status", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-Ullage_Value", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-Ullage_Status", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-LevelRate_Value", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-LevelRate_Status", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-SignalStrength_Value", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-SignalStrength_Status", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-Volume_Value", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-Volume_Status", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-SignalQuality_Value", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-SignalQuality_Status", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_Display-ScaledVarName", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-ScaledVariable_Value", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-ScaledVariable_Status", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Value", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Status", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_Display-UserVarName", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-UserDefVariable_Value", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-UserDefVariable_Status", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-ElecTemperature_Value", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_DvValues-ElecTemperature_Status", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("PM_LevelMeasInfo-SurfaceSNR", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("CM_HostData-Scratch_49", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("RB.PD_TAG", ParameterHandling.IsDisplayOnly);

			this.Parameters.AddParameter("PM_Volume-VolCalcMethod", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("PM_ScaledVar-CalcMethod", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("PM_MeasVars-POR_SourceDV", ParameterHandling.IsDisplayOnly);

			// Registered but not subscribed in Load; only the reference height is read here, to
			// set Range100.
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

			this.Parameters.AddParameter("AlertBitTree-AlertSummary");

			// These three are also in the Load subscription list, and the handlers attached to
			// them below must match the removals in Dispose.
			this.Parameters.AddParameter("RB.MODE_BLK.ACTUAL", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("MTB.MODE_BLK.ACTUAL", ParameterHandling.IsDisplayOnly);
			this.Parameters.AddParameter("RTB.MODE_BLK.ACTUAL", ParameterHandling.IsDisplayOnly);

			// listen to changes of the block mode parameters
			((INotifyPropertyChanged) this.Parameters["RB.MODE_BLK.ACTUAL"]).PropertyChanged +=
				this.OnBlockModeChanged;
			((INotifyPropertyChanged) this.Parameters["MTB.MODE_BLK.ACTUAL"]).PropertyChanged +=
				this.OnBlockModeChanged;
			((INotifyPropertyChanged) this.Parameters["RTB.MODE_BLK.ACTUAL"]).PropertyChanged +=
				this.OnBlockModeChanged;

			// add fieldbus variable data mapping provider
			this.MappingProvider = new R5408FieldbusVariableMappingProvider(7);
		}

		#endregion

		#region Properties

		public override string Name {
			get { return "AllVariables"; }
		}

		/// <summary>
		/// The visibility flags have private setters and are written only by CheckOptions; Set
		/// raises the change notification under the given name.
		/// </summary>
		public bool IsScaledEnabled {
			get { return this.isScaledEnabled; }
			private set { this.Set("IsScaledEnabled", ref this.isScaledEnabled, value); }
		}

		public bool IsUserDefinedEnabled {
			get { return this.isUserDefinedEnabled; }
			private set { this.Set("IsUserDefinedEnabled", ref this.isUserDefinedEnabled, value); }
		}

		public bool IsVolumeEnabled {
			get { return this.isVolumeEnabled; }
			private set { this.Set("IsVolumeEnabled", ref this.isVolumeEnabled, value); }
		}

		public bool IsSignalQualityEnabled {
			get { return this.isSignalQualityEnabled; }
			private set { this.Set("IsSignalQualityEnabled", ref this.isSignalQualityEnabled, value); }
		}

		public bool IsAuxiliaryEnabled {
			get { return this.isAuxiliaryEnabled; }
			private set { this.Set("IsAuxiliaryEnabled", ref this.isAuxiliaryEnabled, value); }
		}

		/// <summary>
		/// Range0 is always set to 0; Range100 comes from the tank reference height.
		/// </summary>
		public double Range0 {
			get { return this.range0; }
			private set { this.Set("Range0", ref this.range0, value); }
		}

		public double Range100 {
			get { return this.range100; }
			private set { this.Set("Range100", ref this.range100, value); }
		}

		/// <summary>
		/// Stays false until the first refresh callback, so the tank control draws only once values
		/// have been computed.
		/// </summary>
		public bool TankControlRenderEnabled {
			get { return this.tankControlRenderEnabled; }
			private set { this.Set("TankControlRenderEnabled", ref this.tankControlRenderEnabled, value); }
		}

		/// <summary>
		/// Holds a VariableMappingProvider.BlockMode value cast to int, or -1 before the first
		/// successful parse.
		/// </summary>
		public int DeviceBlockMode {
			get { return this.deviceBlockMode; }
			private set { this.Set("DeviceBlockMode", ref this.deviceBlockMode, value); }
		}

		/// <summary>
		/// Get-only and assigned once in the constructor, so every refresh feeds the same provider
		/// instance.
		/// </summary>
		public VariableMappingProvider MappingProvider { get; }

		#endregion

		#region Methods

		public override void Load() {
			// Creates the subscription only on the first Load; later Loads reuse it, so the device
			// is not subscribed twice. Only live values and block modes are in the list.
			if (this.Subscriptions.Count == 0) {
				var parameterList = new List<string> {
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

				SubscriptionId requiredDataSubscriptionId = this.UipTools.Device.CreateSubscription(parameterList);
				this.Subscriptions.Add(requiredDataSubscriptionId);
			}

			// The subscription is added before base.Load runs, so it exists when base.Load runs.
			base.Load();
		}

		/// <summary>
		/// Raises change events on the dropdown-backed parameters so bound text is read again after
		/// a language switch.
		/// </summary>
		public override void Translate() {
			// refresh ValueText of items in dropdown lists
			this.Parameters["PM_MeasVars-POR_SourceDV"].RaisePropertyChanged("DisplayValue"); 
			this.Parameters["CM_Display-ScaledVarName"].RaisePropertyChanged("DisplayValueText");
			this.Parameters["CM_Display-UserVarName"].RaisePropertyChanged("DisplayValueText");

			base.Translate();
		}

		protected override void Dispose(bool disposing) {
			// A second Dispose returns at once, so the handlers are not removed twice and
			// base.Dispose runs only once.
			if (this.disposed) {
				return;
			}

			// Handlers are detached only on explicit disposal, not from a finalizer path.
			if (disposing) {
				// stop listening for changes of the block mode parameters
				((INotifyPropertyChanged) this.Parameters["RB.MODE_BLK.ACTUAL"]).PropertyChanged -=
					this.OnBlockModeChanged;
				((INotifyPropertyChanged) this.Parameters["MTB.MODE_BLK.ACTUAL"]).PropertyChanged -=
					this.OnBlockModeChanged;
				((INotifyPropertyChanged) this.Parameters["RTB.MODE_BLK.ACTUAL"]).PropertyChanged -=
					this.OnBlockModeChanged;
			}

			// Set before base.Dispose, so later refresh or mode callbacks skip their work.
			this.disposed = true;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Options and range are worked out before the mapping provider gets the parameters, and
		/// rendering is switched on only after all three have run.
		/// </summary>
		protected override void RefreshValuesCallback() {
			this.CheckOptions();
			this.UpdatePvRangeInfo();
			this.UpdateVariables();
			this.TankControlRenderEnabled = true;

			base.RefreshValuesCallback();
		}

		/// <summary>
		/// Same steps as the normal refresh, so a forced refresh leaves the page in the same state.
		/// </summary>
		protected override void ForceRefreshValuesCallback() {
			this.CheckOptions();
			this.UpdatePvRangeInfo();
			this.UpdateVariables();
			this.TankControlRenderEnabled = true;

			base.ForceRefreshValuesCallback();
		}

		/// <summary>
		/// The device options object is cast to R5408DeviceOptions; a different type would throw
		/// here.
		/// </summary>
		private void CheckOptions() {
			if (this.disposed) {
				return;
			}

			IsSignalQualityEnabled = ((R5408DeviceOptions) this.UipTools.Device.Options).IsOptionSignalQualityEnabled;
			// Scaled needs both the device option and a calculation method other than "0"; for
			// example, option on with method "0" gives false.
			IsScaledEnabled = ((R5408DeviceOptions) this.UipTools.Device.Options).IsOptionScaledVariableEnabled;
			// Scaled Variable is only enabled if scaling method is not "none"
			IsScaledEnabled = IsScaledEnabled && !this.Parameters["PM_ScaledVar-CalcMethod"].DisplayValue.Equals("0");
			IsUserDefinedEnabled = ((R5408DeviceOptions) this.UipTools.Device.Options).IsOptionUserDefinedVariableEnabled;
			// Volume depends only on the calculation method, not on any device option.
			IsVolumeEnabled = !this.Parameters["PM_Volume-VolCalcMethod"].DisplayValue.Equals("0");
			// Auxiliary Variable is only enabled when "Source for AUX" is not "NotUsed" (index 11)
			IsAuxiliaryEnabled = !this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue.Equals("11");
		}

		/// <summary>
		/// If the reference height's validated converted value is not a float, such as null or
		/// another type, upper stays 0 and the range becomes 0..0. A float 12.5 gives 0..12.5.
		/// </summary>
		private void UpdatePvRangeInfo() {
			if (this.disposed) {
				return;
			}

			// Range 100%: PM_Tank-ReferenceHeight Value
			double upper = 0d;
			IParameterViewModel pmTankReferenceHeight = this.Parameters["PM_Tank-ReferenceHeight"];
			if ((pmTankReferenceHeight.ValidatedDisplayValueConverted != null) &&
				(pmTankReferenceHeight.ValidatedDisplayValueConverted is float)) {
				upper = (float) pmTankReferenceHeight.ValidatedDisplayValueConverted;
			}

			this.Range0 = 0d;
			this.Range100 = upper;
		}

		/// <summary>
		/// The whole parameter collection is passed, so the provider reads whichever values it
		/// needs.
		/// </summary>
		private void UpdateVariables() {
			if (this.disposed) {
				return;
			}

			// pass the variable data to the variable mapping provider to compute the actual variable mappings
			this.MappingProvider.UpdateVariableData(this.Parameters);
		}

		/// <summary>
		/// Other property change notifications from the same parameters are ignored, so only a new
		/// displayed value triggers a recompute.
		/// </summary>
		private void OnBlockModeChanged(object sender, PropertyChangedEventArgs e) {
			// only handle the DisplayValue change events
			if (e.PropertyName != "DisplayValue") {
				return;
			}

			this.UpdateDeviceBlockMode();
		}

		/// <summary>
		/// All three display values must parse, or DeviceBlockMode keeps its earlier value (-1 at
		/// first). The mode is out-of-service only if each value has the bit 8 set. For example, 8,
		/// 9 and 8 give out-of-service, while 8, 16 and 8 give NoFunctionBlockObjects.
		/// </summary>
		private void UpdateDeviceBlockMode() {
			const int maskOos = 8;

			if (this.disposed) {
				return;
			}

			if (UInt32.TryParse(this.Parameters["RB.MODE_BLK.ACTUAL"].DisplayValue, out uint actualRb) &&
				UInt32.TryParse(this.Parameters["MTB.MODE_BLK.ACTUAL"].DisplayValue, out uint actualMtb) &&
				UInt32.TryParse(this.Parameters["RTB.MODE_BLK.ACTUAL"].DisplayValue, out uint actualRtb)) {
				// Starts from NoFunctionBlockObjects and switches only when all three blocks have
				// the bit set.
				int newBlockMode = (int) VariableMappingProvider.BlockMode.NoFunctionBlockObjects;
				if (((actualRb & maskOos) == maskOos) && ((actualMtb & maskOos) == maskOos) &&
					((actualRtb & maskOos) == maskOos)) {
					// resource, measurement and transducer block object are in OOS mode
					newBlockMode = (int) VariableMappingProvider.BlockMode.MeasurementTransducerFunctionBlockObjectsOutOfService;
				}

				// Assigned on every successful parse; Set raises the change notification under the
				// given name.
				this.DeviceBlockMode = newBlockMode;
			}
		}

		#endregion
	}
}
