using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// View model of the PlanMate guided setup page to set the measured variables.
	/// </summary>
	public class GsVariablesFieldbusViewModel : WizardPageBase
	{
		/// <summary>
		/// Boolean indicating whether the instance has been disposed.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// Saved custom variable selection.
		/// </summary>
		private UInt32 savedSelection;

		/// <summary>
		/// Initializes a new instance of the <see cref="GsVariablesFieldbusViewModel" /> class
		/// </summary>
		public GsVariablesFieldbusViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
			: base(uipTools, parentPage, isOptional)
		{
			Label.Reference = "STR_Variables";

			// Scratch_49 holds the custom variable selection flags. This page only adjusts its two
			// lowest bits.
			Parameters.AddParameter("CM_HostData-Scratch_49");

			Parameters.AddParameter("MTB.LENGTH_UNITS");
			Parameters.AddParameter("MTB.VOLUME_UNITS");
			Parameters.AddParameter("MTB.TEMPERATURE_UNITS");
			Parameters.AddParameter("MTB.VELOCITY_UNITS");

			// Initialize units
			List<ParameterValidationEntry<uint>> units = new List<ParameterValidationEntry<uint>>()
			{
				new LocalizedEnumeratedParameterEntry(1010, "STR_MetersM"),
				new LocalizedEnumeratedParameterEntry(1012, "STR_CentimetersCm"),
				new LocalizedEnumeratedParameterEntry(1013, "STR_MillimetersMm"),
				new LocalizedEnumeratedParameterEntry(1018, "STR_FeetFt"),
				new LocalizedEnumeratedParameterEntry(1019, "STR_InchesIn")
			};
			((ValueWithItemsParameterValidation<uint>)Parameters["MTB.LENGTH_UNITS"].ValidationInfo).Items = units;

			// Each list sets the allowed unit codes and their label keys for one unit parameter.
			units = new List<ParameterValidationEntry<uint>>()
			{
				new LocalizedEnumeratedParameterEntry(1034, "STR_CubicMetersM3"),
				new LocalizedEnumeratedParameterEntry(1038, "STR_LitersL"),
				new LocalizedEnumeratedParameterEntry(1043, "STR_CubicFeetFt3"),
				new LocalizedEnumeratedParameterEntry(1042, "STR_CubicInchesIn3"),
				new LocalizedEnumeratedParameterEntry(1051, "STR_BarrelsBbl"),
				new LocalizedEnumeratedParameterEntry(1048, "STR_UsGallonsUsGal"),
				new LocalizedEnumeratedParameterEntry(1049, "STR_ImperialGallonsImpGal"),
				new LocalizedEnumeratedParameterEntry(1044, "STR_CubicYardsYd3"),
			};
			((ValueWithItemsParameterValidation<uint>)Parameters["MTB.VOLUME_UNITS"].ValidationInfo).Items = units;

			units = new List<ParameterValidationEntry<uint>>()
			{
				new LocalizedEnumeratedParameterEntry(1001, "STR_DegreeCelciusDegC"),
				new LocalizedEnumeratedParameterEntry(1002, "STR_DegreeFahrenheitDegF"),
			};
			((ValueWithItemsParameterValidation<uint>)Parameters["MTB.TEMPERATURE_UNITS"].ValidationInfo).Items = units;

			units = new List<ParameterValidationEntry<uint>>()
			{
				new LocalizedEnumeratedParameterEntry(1061, "STR_MetersPerSecondMS"),
				new LocalizedEnumeratedParameterEntry(1063, "STR_MetersPerHourMH"),
				new LocalizedEnumeratedParameterEntry(1067, "STR_FeetPerSecondFtS"),
				new LocalizedEnumeratedParameterEntry(1066, "STR_InchesPerSecondInS"),
				new LocalizedEnumeratedParameterEntry(1069, "STR_InchesPerMinuteInMin"),
			};
			((ValueWithItemsParameterValidation<uint>)Parameters["MTB.VELOCITY_UNITS"].ValidationInfo).Items = units;

			// Initialize unsupported variable
			IParameter unsupported = ParameterFactory.Create("UnsupportedParameter");
			// The UserDisconnect status with value 0 makes this parameter present as not read from
			// a device.
			var unsupportedReadResult = new ReadResult("UnsupportedParameter");
			unsupportedReadResult.SetResult(0u, ReadStatus.UserDisconnect, DateTime.Now);
			unsupported.Value.SetDeviceValue(unsupportedReadResult);
			this.UnsupportedParameter = new UndefinedParameterViewModel(unsupported, ParameterHandling.None);
			// The error texts are set here and again in Translate, so they follow the current
			// language.
			RefreshUnsupportedErrorStatus();

			// Register on custom variable selection changed
			Parameters["CM_HostData-Scratch_49"].PropertyChanged += VariableSelectionChanged;
		}


		/// <summary>
		/// Gets the name of the page.
		/// </summary>
		public override string Name { get { return "Variables"; } }


		/// <summary>
		/// Gets the unsupported variable for the selected device.
		/// </summary>
		public IParameterViewModel UnsupportedParameter { get; private set; }


		/// <summary>
		/// Translates the page.
		/// </summary>
		public override void Translate()
		{
			// The base translation runs first, then the unsupported parameter's own texts, then
			// its error strings are looked up again.
			base.Translate();

			// Translate the unsupported variable
			((ILocalizable)UnsupportedParameter).Translate();
			
			// Translate unsupported variable error status
			RefreshUnsupportedErrorStatus();
		}


		/// <summary>
		/// Disposes the resources of the view model.
		/// </summary>
		/// <param name="disposing">Boolean value whether the resouces should be disposed.</param>
		protected override void Dispose(bool disposing)
		{
			// Repeated calls return here, so the handler is removed at most once.
			if (disposed)
			{
				return;
			}

			if (disposing)
			{
				// Unregister events
				Parameters["CM_HostData-Scratch_49"].PropertyChanged -= VariableSelectionChanged;
			}

			// The flag is set even when disposing is false, so late events are still ignored.
			disposed = true;

			base.Dispose(disposing);
		}


		/// <summary>
		/// Called when page apply changes begins.
		/// </summary>
		protected override void ApplyChangesCallback()
		{
			// Prepare active units command
			((R5408UipUiCommands)this.UipTools.Commands).UpdatePresentationUnitsCommand.Execute(string.Empty);

			// Read device data to recalculate default UOM
			UipTools.Device.GetParameter("CM_Unit-LengthUnit").Value.Invalidate();
			// These invalidations run after the presentation units command and before the base
			// apply.
			UipTools.Device.GetParameter("CM_Unit-VolumeUnit").Value.Invalidate();
			UipTools.Device.GetParameter("CM_Unit-TemperatureUnit").Value.Invalidate();
			UipTools.Device.GetParameter("CM_Unit-VelocityUnit").Value.Invalidate();
			
			base.ApplyChangesCallback();
		}


		/// <summary>
		/// Updates the Custom Variable selection
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">The event data.</param>
		private void VariableSelectionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Property changes that arrive after disposal are ignored.
			if (disposed)
			{
				return;
			}

			// Only DisplayValueText changes are handled. Other property notifications from the
			// parameter are skipped.
			if (e.PropertyName == "DisplayValueText" && sender is IParameterViewModel)
			{
				// A failed parse leaves scratch49 at 0, which counts as no selection.
				UInt32 scratch49 = 0;
				UInt32.TryParse(Parameters["CM_HostData-Scratch_49"].DisplayValue, out scratch49);

				// Change corresponding flags in scratch 49
				UInt32 mask = 3;
				// change marks the low bits that differ from the last saved value. If a change
				// clears both bits, the bit that was not just changed is set. Example: saved 1,
				// new 0, so change is 1, setOther is 2 and the result is 2. If saved 3 and new 0,
				// setOther is 0 and the value stays 0.
				UInt32 change = (scratch49 & mask) ^ (savedSelection & mask);
				if (change != 0 && (scratch49 & mask) == 0)
				{
					UInt32 setOther = mask - change;
					scratch49 = scratch49 | setOther;
				}

				// The value is always written back, even when no bit was forced.
				Parameters["CM_HostData-Scratch_49"].DisplayValue = scratch49.ToString();

				// savedSelection starts at 0, so the first change is compared against no
				// selection.
				savedSelection = scratch49;
			}
		}


		/// <summary>
		/// Translates the unsupported parameter error status fields: fault title, fault description and recommended actions
		/// </summary>
		private void RefreshUnsupportedErrorStatus()
		{
			// Fault title
			string faultTitle = ResourceManager.FindString("STR_VariableNotSupported");

			// Fault description for unsupported parameters
			string description = ResourceManager.FindString("STR_UpgradeRequired");
			// The Failure state marks the unsupported variable as an error and shows the title and
			// the upgrade description.
			UnsupportedParameter.ErrorStatus.Quality.SetSecondaryInfo(faultTitle, description, Solmera.Dalnoren.UI.ErrorDetailsQualityState.Failure);
		}
	}
}
