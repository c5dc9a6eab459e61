/*
 * Drives the settings page for a high user-defined alert. The constructor registers the alert and
 * unit parameters, fills the source variable's list of choices, and subscribes to the source
 * parameter and to four presentation-unit parameters. When the source's display text changes,
 * VariableAssignmentChanged does one of two things for the limit and deadband: it points their
 * units at two range-unit parameters and fills those from the matching unit family, or it gives
 * them a fixed unit text. PresentationUnitsChanged keeps the presentation range unit in step
 * afterwards. Dispose writes the limit's original units back, and the disposed flag turns both
 * handlers into no-ops after that.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// ViewModel for a cointainer V element (Level, Ullage, Volume, etc.)
	/// 
	/// This class implements the logic associated with a screen element defined
	/// as a UserDefined Alert setup, including the limit value associated with the
	/// condition, and the controlling user defined value.
	/// </summary>
	public class AlertSetupHighUserDefinedViewModel : DevicePageBase
	{
		/// <summary>
		/// Set only by Dispose. Dispose, Unload and both handlers check it, so the parameters are
		/// left alone once the page is torn down.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// The limit's ConstantUnit text as it stood at construction. Dispose writes it back to
		/// both the limit and the deadband.
		/// </summary>
		private string savedConstantUnit;
		/// <summary>
		/// The limit's DeviceUnit reference as it stood at construction. Dispose restores it on the
		/// deadband as well, so both end with the limit's original unit.
		/// </summary>
		private IParameter savedDeviceUnit;

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="uipTools">Services available to ViewModels</param>
		/// <param name="parentPage">Reference to the ViewModel for the parent configuration or service page</param>
		public AlertSetupHighUserDefinedViewModel(UipUiTools uipTools, IPage parentPage)
			: base(uipTools, parentPage)
		{
			// Resource key for the page label.
			Label.Reference = "STR_HighUserDefinedAlert";

			// the basic and limit values associated with the alert
			Parameters.AddParameter("PM_MeasVars-UDA_High_Ctrl");
			// The source variable. Its DisplayValueText changes drive VariableAssignmentChanged,
			// and its list of choices is replaced below.
			Parameters.AddParameter("PM_MeasVars-UDA_High_SourceDV");
			Parameters.AddParameter("PM_MeasVars-UDA_High_Limit");
			// Only the deadband gets the device's range unit converter. The limit keeps whatever
			// converter it is created with.
			Parameters.AddParameter("PM_MeasVars-UDA_High_Deadband");
			Parameters["PM_MeasVars-UDA_High_Deadband"].UnitConverter = UipTools.Device.RangeUnitConverter;

			// units associated with the limit value
			Parameters.AddParameter("CM_Display-ScaledVarUnit", ParameterHandling.ReadOnly); // for validaiton below
			// Their device parameters become the limit's and deadband's unit when the source is
			// the scaled variable or the user variable.
			Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.ReadOnly); // for validaiton below
			// The handlers write into these two range-unit parameters. The limit and deadband
			// point their units at them for sources 0, 1, 2, 4 and 10.
			Parameters.AddParameter("DeviceHighAlertRangeUnit", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PresentationHighAlertRangeUnit", ParameterHandling.ReadOnly);
			// Each fixed unit parameter is paired with a Presentation parameter of the same
			// quantity. The handlers copy device values from a pair into the range-unit
			// parameters.
			Parameters.AddParameter("LengthUnit_m", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PresentationLengthUnit", ParameterHandling.ReadOnly);
			Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PresentationVolumeUnit", ParameterHandling.ReadOnly);
			Parameters.AddParameter("VelocityUnit_m/s", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PresentationVelocityUnit", ParameterHandling.ReadOnly);
			Parameters.AddParameter("TemperatureUnit_C", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PresentationTemperatureUnit", ParameterHandling.ReadOnly);

			// Choices in display order. The first number of each entry is the code that both
			// switch statements match, as text, against the source's DisplayValue.
			List<ParameterValidationEntry<uint>> entries = new List<ParameterValidationEntry<uint>>()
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
				new LocalizedEnumeratedParameterEntry(8, "STR_AuxPercentOfRange"),
				new LocalizedEnumeratedParameterEntry(9, "STR_UserDefinedVariable")
			};

			// we don't want power users to see this variable
			if (UipTools.Device.DeviceInformation.Protocol == ProtocolType.HART)
			{
				// The list starts with eleven entries, and index 9 holds the Aux percent entry
				// (code 8). Inserting here puts code 7 between Signal Strength and Aux, giving
				// twelve choices on HART.
				int index = 9;
				entries.Insert(index, new LocalizedEnumeratedParameterEntry(7, "STR_PvPercentOfRange"));
			}
			((ValueWithItemsParameterValidation<uint>)Parameters["PM_MeasVars-UDA_High_SourceDV"].ValidationInfo).Items = entries;

			// setup an event dependency for variable assignment
			((INotifyPropertyChanged)Parameters["PM_MeasVars-UDA_High_SourceDV"]).PropertyChanged += VariableAssignmentChanged;

			((INotifyPropertyChanged)Parameters["PresentationLengthUnit"]).PropertyChanged += PresentationUnitsChanged;
			((INotifyPropertyChanged)Parameters["PresentationVolumeUnit"]).PropertyChanged += PresentationUnitsChanged;
			((INotifyPropertyChanged)Parameters["PresentationVelocityUnit"]).PropertyChanged += PresentationUnitsChanged;
			((INotifyPropertyChanged)Parameters["PresentationTemperatureUnit"]).PropertyChanged += PresentationUnitsChanged;

			// save the values that have to be momentarily changed below
			savedConstantUnit = Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.ConstantUnit;
			// Read once here so that Dispose can undo the unit changes the handlers make to the
			// limit and deadband.
			savedDeviceUnit = Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.DeviceUnit;
        }

		#endregion

		#region IPage Implementation

		/// <summary> 
		/// The addressable name of the page.
		/// </summary>
		public override string Name
		{
			get { return "HighUserDefinedAlert"; }
		}

		/// <summary>
		/// After base loading, this checks the current source assignment once against the device
		/// options. The handler repeats the check on each later display change. Options must be an
		/// R5408DeviceOptions, or the cast throws.
		/// </summary>
		public override void Load()
		{
			base.Load();

			PaidParameterHelper.CheckVariableAssignment(
					Parameters["PM_MeasVars-UDA_High_SourceDV"],
					(R5408DeviceOptions)UipTools.Device.Options);
		}

		public override void Unload()
		{
            // Dispose already clears this secondary info, so a disposed page skips it here.
            // base.Unload runs in either case.
            if (!disposed)
			{
				Parameters["PM_MeasVars-UDA_High_SourceDV"].ErrorStatus.Quality.ClearSecondaryInfo();
			}

			base.Unload();
		}

		#endregion

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
            // Returning early on a second call means the saved units are reapplied and the
            // handlers removed only once.
            if (disposed) { return; }

            if (disposing)
            {
				// The same clearing as in Unload. It is done here too because Unload skips it once
				// disposed is set.
				Parameters["PM_MeasVars-UDA_High_SourceDV"].ErrorStatus.Quality.ClearSecondaryInfo();

				((INotifyPropertyChanged)Parameters["PM_MeasVars-UDA_High_SourceDV"]).PropertyChanged -= VariableAssignmentChanged;

                ((INotifyPropertyChanged)Parameters["PresentationLengthUnit"]).PropertyChanged -= PresentationUnitsChanged;
                ((INotifyPropertyChanged)Parameters["PresentationVolumeUnit"]).PropertyChanged -= PresentationUnitsChanged;
                ((INotifyPropertyChanged)Parameters["PresentationVelocityUnit"]).PropertyChanged -= PresentationUnitsChanged;
                ((INotifyPropertyChanged)Parameters["PresentationTemperatureUnit"]).PropertyChanged -= PresentationUnitsChanged;

				// Puts back the units captured in the constructor. The deadband receives the
				// limit's saved values, since no separate deadband units are kept.
				Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.DeviceUnit = savedDeviceUnit;
				Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.ConstantUnit = savedConstantUnit;
				Parameters["PM_MeasVars-UDA_High_Deadband"].DeviceParameter.Unit.DeviceUnit = savedDeviceUnit;
				Parameters["PM_MeasVars-UDA_High_Deadband"].DeviceParameter.Unit.ConstantUnit = savedConstantUnit;
            }

			// Set whether or not disposing is true, so the handlers stop acting in both cases
			// before the base class disposes.
			disposed = true;
			base.Dispose(disposing);
        }

		#endregion

		#region Event Handlers

		/// <summary>
		/// Sets the engineering units for the high limit value parameter following a change
		/// to the select setup alert source variable parameter.
		/// </summary>
		/// <param name="sender">object raising the event</param>
		/// <param name="e">.NET event arguments</param>
		private void VariableAssignmentChanged(object sender, PropertyChangedEventArgs e)
		{
            if (disposed) { return; }

            // Other property names are ignored. Only DisplayValueText changes cause units to be
            // reassigned.
            if(e.PropertyName == "DisplayValueText") // Publisher is non-standard in its use of this event
			{
				IParameterViewModel vm = sender as IParameterViewModel;
				if (vm != null)
				{
					// Re-runs the assignment check on whichever parameter raised the event. The
					// units below are recomputed even if the sender is not an IParameterViewModel.
					PaidParameterHelper.CheckVariableAssignment(vm, (R5408DeviceOptions)UipTools.Device.Options);
				}

				// Both texts are read before any unit changes, so the values shown under the old
				// units can be assigned back at the end.
				string sDisplayValue = Parameters["PM_MeasVars-UDA_High_Limit"].DisplayValue;
				string deadBandValue = Parameters["PM_MeasVars-UDA_High_Deadband"].DisplayValue;

				// Clears any fixed unit left by a previous source, such as "%" or mV. Only cases
				// 3, 7, 8 and the default of the second switch set one again.
				Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.ConstantUnit = string.Empty;
				Parameters["PM_MeasVars-UDA_High_Deadband"].DeviceParameter.Unit.ConstantUnit = string.Empty;

				// The first pass decides what the unit references point at. Codes 0, 1, 2, 4 and
				// 10 use the range-unit parameters; every other text gets null units.
				switch (Parameters["PM_MeasVars-UDA_High_SourceDV"].DisplayValue)
				{
					case "0": // Level
					case "1": // Ullage
					case "2": // LevelRate
					case "4": // Volume
					case "10": // ElectronicsTemperature

						// Only the references are set here. The second switch fills the values of
						// the range-unit parameters they point to.
						Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.DeviceUnit = Parameters["DeviceHighAlertRangeUnit"].DeviceParameter;
						Parameters["PM_MeasVars-UDA_High_Limit"].PresentationUnit = Parameters["PresentationHighAlertRangeUnit"].DeviceParameter;

						Parameters["PM_MeasVars-UDA_High_Deadband"].DeviceParameter.Unit.DeviceUnit = Parameters["DeviceHighAlertRangeUnit"].DeviceParameter;
						Parameters["PM_MeasVars-UDA_High_Deadband"].PresentationUnit = Parameters["PresentationHighAlertRangeUnit"].DeviceParameter;

						break;

					// Codes 3, 5, 6, 7, 8, 9, 11 and any unknown text land here. For codes 6 and
					// 9, the second switch gives a device unit back.
					default:

						Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.DeviceUnit = null;
						Parameters["PM_MeasVars-UDA_High_Limit"].PresentationUnit = null;

						Parameters["PM_MeasVars-UDA_High_Deadband"].DeviceParameter.Unit.DeviceUnit = null;
						Parameters["PM_MeasVars-UDA_High_Deadband"].PresentationUnit = null;

						break;
				}

				// we now need to specify the units for the setup parameters
				switch (Parameters["PM_MeasVars-UDA_High_SourceDV"].DisplayValue)
				{
					// The second pass fills the range-unit parameters or sets a fixed unit text.
					// For example, source "2" copies the presentation velocity unit into the
					// presentation range unit, and the m/s unit into the device range unit.
					case "0": // Level
					case "1": // Ullage

						Parameters["PresentationHighAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
						Parameters["DeviceHighAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);

						break;

					case "2": // Level Rate

						Parameters["PresentationHighAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
						Parameters["DeviceHighAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);

						break;

					case "3": // Signal Strength

						Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
						Parameters["PM_MeasVars-UDA_High_Deadband"].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");

						break;

					case "4": // Volume

						Parameters["PresentationHighAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
						Parameters["DeviceHighAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);

						break;

					// Empty text, the same value already set before the switch, so no unit is
					// shown.
					case "5": // Signal Quality

						Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.ConstantUnit = string.Empty;
						Parameters["PM_MeasVars-UDA_High_Deadband"].DeviceParameter.Unit.ConstantUnit = string.Empty;

						break;

					// Overrides the null from the first pass with the scaled-variable unit
					// parameter as the device unit, and leaves no presentation unit.
					case "6": // Scaled Variable

						Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
						Parameters["PM_MeasVars-UDA_High_Limit"].PresentationUnit = null;

						Parameters["PM_MeasVars-UDA_High_Deadband"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
						Parameters["PM_MeasVars-UDA_High_Deadband"].PresentationUnit = null;

						break;

					// Both percent codes get a literal "%". Code 7 is handled on any protocol,
					// even though it is only listed on HART.
					case "7": // PV % Range
					case "8": // Aux % Range

						Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.ConstantUnit = "%";
						Parameters["PM_MeasVars-UDA_High_Deadband"].DeviceParameter.Unit.ConstantUnit = "%";

						break;

					case "9": // User Variable

						Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-UserVarUnit"].DeviceParameter;
						Parameters["PM_MeasVars-UDA_High_Limit"].PresentationUnit = null;

						Parameters["PM_MeasVars-UDA_High_Deadband"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-UserVarUnit"].DeviceParameter;
						Parameters["PM_MeasVars-UDA_High_Deadband"].PresentationUnit = null;

						break;

					case "10": // Electronics Temperature

						Parameters["PresentationHighAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
						Parameters["DeviceHighAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);

						break;

					case "11": // None

						Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.ConstantUnit = string.Empty;
						Parameters["PM_MeasVars-UDA_High_Deadband"].DeviceParameter.Unit.ConstantUnit = string.Empty;

						break;

					// Any other text, including one that is not a number, gets the literal "UOM".
					default:
						// should be rare, if ever seen
						Parameters["PM_MeasVars-UDA_High_Limit"].DeviceParameter.Unit.ConstantUnit = "UOM";
						Parameters["PM_MeasVars-UDA_High_Deadband"].DeviceParameter.Unit.ConstantUnit = "UOM";

						break;
				}

				// restore previously set values
				if (sDisplayValue != "...")
				{
					// A captured "..." is not written back. Any other text is assigned to the
					// limit under its new units.
					Parameters["PM_MeasVars-UDA_High_Limit"].DisplayValue = sDisplayValue;
				}
				// The deadband follows the same "..." rule as the limit, checked independently.
				if (deadBandValue != "...")
				{
					Parameters["PM_MeasVars-UDA_High_Deadband"].DisplayValue = deadBandValue;
				}
			}
		}

		/// <summary>
		/// Keeps the presentation range unit equal to the presentation unit of the source's family
		/// whenever any of the four presentation units changes. Sources other than 0, 1, 2, 4 and
		/// 10 are ignored.
		/// </summary>
		private void PresentationUnitsChanged(object sender, PropertyChangedEventArgs e)
		{
            if (disposed) { return; }

            if (e.PropertyName == "DisplayValueText") // Publisher is non-standard in its use of this event
			{
				switch (Parameters["PM_MeasVars-UDA_High_SourceDV"].DisplayValue)
				{
					case "0": // Level
					case "1": // Ullage

						// object.Equals compares the device values by value and accepts null, so
						// the write happens only when they differ. For example, with source "1", a
						// volume-unit change finds the length unit still equal and writes nothing.
						if (!object.Equals(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue, Parameters["PresentationHighAlertRangeUnit"].DeviceParameter.Value.DeviceValue))
						{
							Parameters["PresentationHighAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
						}

						break;

					case "2": // Level Rate

						if (!object.Equals(Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue, Parameters["PresentationHighAlertRangeUnit"].DeviceParameter.Value.DeviceValue))
						{
							Parameters["PresentationHighAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
						}

						break;

					case "4": // Volume

						if (!object.Equals(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue, Parameters["PresentationHighAlertRangeUnit"].DeviceParameter.Value.DeviceValue))
						{
							Parameters["PresentationHighAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
						}

						break;

					case "10": // Electronics Temperature

						if (!object.Equals(Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue, Parameters["PresentationHighAlertRangeUnit"].DeviceParameter.Value.DeviceValue))
						{
							Parameters["PresentationHighAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
						}

						break;
				}
			}
		}

		#endregion
	}
}
