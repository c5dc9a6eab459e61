/*
 * Abstract wizard-page base for tank geometry, shared by the HART and fieldbus variants. It
 * registers the tank dimension, shape, mounting and antenna parameters. It keeps two view-facing
 * states: a Default/Full tank preset toggled by a command, with a label naming the other choice,
 * and a TankHeightDisplayValueDelay/CalculateTankHeight pair. A forced refresh turns that pair off
 * (0, false) before the base refresh starts, and both refresh callbacks turn it back on (1, true)
 * once values have arrived.
 */
namespace Solmera.Dalnoren.GARTAREX
{
	using System;
	using System.Windows.Input;

	using Solmera.Dalnoren.UI;
	using Solmera.Dalnoren.UI.Controls.Tank;

	public abstract class GsGeometryViewModel : WizardPageBase
	{
		private string tankPresetLabel;
		private TankViewPresetsType tankPreset;
		private double tankHeightDisplayValueDelay;
		private bool calculateTankHeight;

		public GsGeometryViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
			: base(uipTools, parentPage, isOptional)
		{
			this.Label.Reference = "STR_Geometry";
			this.tankPreset = TankViewPresetsType.Default;
			// Starts in Default with the "more options" label; Translate and the toggle keep the
			// label in step with the preset.
			this.tankPresetLabel = ResourceManager.FindString("STR_MoreOptions");

			// The command's string argument is ignored.
			this.SwitchTankPresetCommand = new RelayCommand<string>(p => this.ExecuteSwitchTankPresetCommand());

			this.Parameters.AddParameter("PM_Tank-ReferenceHeight");
			this.Parameters.AddParameter("PM_Tank-ReferenceOffset");
			this.Parameters.AddParameter("PM_Tank-BottomOffset");
			this.Parameters.AddParameter("PM_Tank-PipeDiameter");
			this.Parameters.AddParameter("PM_Tank-AntennaType");
			this.Parameters.AddParameter("PM_Tank-MountingType");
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
		}

		public override string Name
		{
			get { return "Geometry"; }
		}

		public ICommand SwitchTankPresetCommand { get; private set; }

		public string TankPresetLabel
		{
			get { return this.tankPresetLabel; }
			set { this.Set("TankPresetLabel", ref this.tankPresetLabel, value); }
		}

		public TankViewPresetsType TankPreset
		{
			get { return this.tankPreset; }
			set { this.Set("TankPreset", ref this.tankPreset, value); }
		}

		public double TankHeightDisplayValueDelay
		{
			get { return this.tankHeightDisplayValueDelay; }
			set { this.Set("TankHeightDisplayValueDelay", ref this.tankHeightDisplayValueDelay, value); }
		}

		public bool CalculateTankHeight
		{
			get { return this.calculateTankHeight; }
			set { this.Set("CalculateTankHeight", ref this.calculateTankHeight, value); }
		}

		public override bool ForceRefreshValues(Action operationCallback)
		{
			// Cleared before the base refresh so the pair stays off until a refresh callback sets
			// it again.
			this.TankHeightDisplayValueDelay = 0;
			this.CalculateTankHeight = false;

			return base.ForceRefreshValues(operationCallback);
		}

		public override void Translate()
		{
			// Resolves the label in the current language from the current preset.
			this.TankPresetLabel = this.TankPreset == TankViewPresetsType.Full
			                           ? ResourceManager.FindString("STR_FewerOptions")
			                           : ResourceManager.FindString("STR_MoreOptions");
			base.Translate();
		}

		protected override void RefreshValuesCallback()
		{
			this.TankHeightDisplayValueDelay = 1;
			this.CalculateTankHeight = true;

			base.RefreshValuesCallback();
		}

		protected override void ForceRefreshValuesCallback()
		{
			this.TankHeightDisplayValueDelay = 1;
			this.CalculateTankHeight = true;

			base.ForceRefreshValuesCallback();
		}

		private void ExecuteSwitchTankPresetCommand()
		{
			// Any preset other than Default switches back to Default.
			if (this.TankPreset == TankViewPresetsType.Default)
			{
				this.TankPreset = TankViewPresetsType.Full;
				this.TankPresetLabel = ResourceManager.FindString("STR_FewerOptions");
			}
			else
			{
				this.TankPreset = TankViewPresetsType.Default;
				this.TankPresetLabel = ResourceManager.FindString("STR_MoreOptions");
			}
		}
	}
}
