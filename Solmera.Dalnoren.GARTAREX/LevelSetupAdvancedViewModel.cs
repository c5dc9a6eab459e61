namespace Solmera.Dalnoren.GARTAREX
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using Framework;
	using UI;

	/// <summary>
	/// LevelSetupAdvancedView.xaml View Model class.
	/// </summary>
	public class LevelSetupAdvancedViewModel : DevicePageBase
	{
		/// <summary>
		/// Value - User defined variable is disabled.
		/// </summary>
		private bool isUserDefinedVariableDisabled;

		/// <summary>
		/// Value - Dispose.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// Flag for SmartProof test.
		/// </summary>
		private bool isSmartProofTestVisible;

		/// <summary>
		/// Flag for SmartProof test.
		/// </summary>
		private bool isSmartProofTestDisabled;

		/// <summary>
		/// Initializes a new instance of the <see cref="LevelSetupAdvancedViewModel"/> class.
		/// </summary>
		/// <param name="uipTools">The Uip Tools.</param>
		/// <param name="parentPage">The parent page.</param>
		public LevelSetupAdvancedViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
		{
			this.Label.Reference = "STR_Advanced";

			// These keys are looked up again below through the Parameters indexer, so the names
			// must match exactly.
			this.Parameters.AddParameter("PM_Tank-UserLevelOffset");
			this.Parameters.AddParameter("PM_MeasVars-UserDef_SourceIreg");
			this.Parameters.AddParameter("CM_Display-UserVarUnit");
			this.Parameters.AddParameter("CM_Display-UserVarName");
			this.Parameters.AddParameter("CM_DvValues-UserDefVariable_Value");

			// Subscribe on device options change.
			this.UipTools.Device.Options.PropertyChanged += this.OnDeviceOptionsChanged;

			// Apply custom parameter parsing and validation.
			((ParameterViewModelBase)this.Parameters["CM_Display-UserVarUnit"]).ValidateValue = DisplayValidator.ValidateValue;
			((ParameterViewModelBase)this.Parameters["CM_Display-UserVarName"]).ValidateValue = DisplayValidator.ValidateValue;

			// Check if SmartProofTest is supported (for GSW >= 1C0 and Protocol = HART).
			string dspFileVersion = ((SolmeraFieldDeviceInfo)this.UipTools.Device.DeviceInformation).GswRevision;
			// The file name is built from the GSW revision. A revision of 1C0 gives File_1C0.ini,
			// which compares equal to the reference and passes.
			IniFileInfo currDeviceFileInfo = new IniFileInfo("File_" + dspFileVersion + ".ini", DeviceFileLocationType.BuiltIn);
			IniFileInfo referenceFile = new IniFileInfo("File_1C0.ini", DeviceFileLocationType.BuiltIn);
			// Computed once here and never updated later. UpdateSoftwareOptions is not called in
			// the constructor, so IsSmartProofTestDisabled stays false until the first refresh.
			this.IsSmartProofTestVisible = ((currDeviceFileInfo.CompareTo(referenceFile) >= 0) && (this.UipTools.Device.DeviceInformation.Protocol == ProtocolType.Hart));
		}

		#region Properties

		/// <inheritdoc />
		public override string Name
		{
			get
			{
				return "Advanced";
			}
		}

		/// <summary>
		/// Gets a value indicating whether user defined variable is disabled.
		/// </summary>
		public bool IsUserDefinedVariableDisabled
		{
			get
			{
				return this.isUserDefinedVariableDisabled;
			}

			private set
			{
				// Only UpdateSoftwareOptions sets this, from the device option.
				this.Set("IsUserDefinedVariableDisabled", ref this.isUserDefinedVariableDisabled, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether smart proof test is visible.
		/// </summary>
		public bool IsSmartProofTestVisible
		{
			get
			{
				return this.isSmartProofTestVisible;
			}

			set
			{
				this.Set("IsSmartProofTestVisible", ref this.isSmartProofTestVisible, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether smart proof test is disabled.
		/// </summary>
		public bool IsSmartProofTestDisabled
		{
			get
			{
				return this.isSmartProofTestDisabled;
			}

			set
			{
				this.Set("IsSmartProofTestDisabled", ref this.isSmartProofTestDisabled, value);
			}
		}
		#endregion

		/// <inheritdoc />
		protected override void RefreshValuesCallback()
		{
			// Flags are recomputed before the base refresh runs.
			this.UpdateSoftwareOptions();

			base.RefreshValuesCallback();
		}

		/// <inheritdoc />
		protected override void ForceRefreshValuesCallback()
		{
			this.UpdateSoftwareOptions();

			base.ForceRefreshValuesCallback();
		}

		/// <inheritdoc />
		protected override void ApplyChangesCallback()
		{
			// Refresh the value.
			this.UipTools.Device.ReadParameters(new List<string> { "CM_DvValues-UserDefVariable_Value" }, QueuePriority.Low);

			// The read is queued at low priority before the base apply runs.
			base.ApplyChangesCallback();
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		/// <param name="disposing">True - dispose.</param>
		protected override void Dispose(bool disposing)
		{
			// Guards against repeated calls, so the handler is removed and base Dispose runs only
			// once.
			if (this.disposed)
			{
				return;
			}

			// Until the handler is removed, the device options object keeps a reference to this
			// view model.
			if (disposing)
			{
				// Unsubscribe on device options change.
				this.UipTools.Device.Options.PropertyChanged -= this.OnDeviceOptionsChanged;
			}

			this.disposed = true;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Handle the device options.
		/// </summary>
		/// <param name="sender">The sender object.</param>
		/// <param name="e">The event arguments.</param>
		private new void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
		{
			// Other option names are ignored; only these two feed the flags.
			if (e.PropertyName == "IsOptionUserDefinedVariableEnabled" ||
				e.PropertyName == "IsOptionHighLevelVerificationEnabled")
			{
				// The SmartProof flag also depends on IsSmartProofTestVisible, which option
				// changes never alter.
				this.UpdateSoftwareOptions();
			}
		}

		/// <summary>
		/// Update the software options.
		/// </summary>
		private void UpdateSoftwareOptions()
		{
			// User define variable.
			this.IsUserDefinedVariableDisabled = !((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionUserDefinedVariableEnabled;

			// SmartProofTest specified password.
			this.IsSmartProofTestDisabled = !((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionHighLevelVerificationEnabled && IsSmartProofTestVisible;
		}
	}
}
