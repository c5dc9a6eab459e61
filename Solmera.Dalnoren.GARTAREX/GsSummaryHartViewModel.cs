/*
 * Builds the read-only Guided Setup summary for the HART device variant as an ordered list of
 * header and item entries. The constructor registers the 21 parameters it reads as read-only.
 * RefreshValuesSync invalidates three cached device values before the base refresh so that these
 * are read again. LoadValues adds identification, SIS, loop and variable-mapping rows. It then
 * appends an optional section whenever the PV assignment or any of V1 to V3 has a matching display
 * code. Unlike the fieldbus summary, this class does not subscribe to option changes. Its
 * write-protect command navigates to a page rather than running a device command.
 */
namespace Solmera.Dalnoren.GARTAREX
{
	using System.Collections.Generic;

	using Solmera.Dalnoren.Framework;
	using Solmera.Dalnoren.UI;

	/// <summary>
	/// Class GsSummaryHartViewModel handles the HART summary of GuidedSetup
	/// </summary>
	/// <seealso cref="GsSummaryViewModel" />
	public class GsSummaryHartViewModel : GsSummaryViewModel
	{
		public GsSummaryHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
			: base(uipTools, parentPage, isOptional)
		{
			// Every key used in LoadValues and the label properties is registered here, so the two
			// lists must stay in step.
			this.Parameters.AddParameter("CM_HART-Tag", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("CM_HART-LongTag", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("CM_HART-Descriptor", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("CM_HART-Message", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("CM_HART-Date", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("PM_SystemInfo-OperationalMode", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("AddressLocal", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("LoopCurrentMode", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("AoutCtrl-LowAlarmCurrent", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("AoutCtrl-HighAlarmCurrent", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("AoutCtrl-AlarmCurrentConfig", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("AoutCtrl-PVAssignment", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("AoutCtrl-LowerRangeValue", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("AoutCtrl-UpperRangeValue", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("CM_VarMap-V1", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("CM_VarMap-V2", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("CM_VarMap-V3", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("CM_Unit-LengthUnit", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("CM_Unit-VolumeUnit", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("CM_Unit-TemperatureUnit", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("CM_Unit-VelocityUnit", ParameterHandling.ReadOnly);

			// Enablement depends on the generic IsWriteProtected flag through
			// WriteProtectCommandCanExecute.
			this.WriteProtectCommand = new RelayCommand<string>(this.WriteProtectCommandExecute, this.WriteProtectCommandCanExecute);
		}

		/// <summary>
		/// Gets the write protect command.
		/// </summary>
		public System.Windows.Input.ICommand WriteProtectCommand { get; }

		/// <summary>
		/// Gets the upper range value label
		/// </summary>
		public string UpperRangeValueLabel
		{
			get
			{
				// The label is built from the PV assignment's display text plus a fixed English
				// suffix, so "Level" becomes "Level at 100%"; the suffix is not looked up as a
				// resource string.
				return this.Parameters["AoutCtrl-PVAssignment"].DisplayValueText + " at 100%";
			}
		}

		/// <summary>
		/// Gets the lower range value label
		/// </summary>
		public string LowerRangeValueLabel
		{
			get
			{
				// This mirrors UpperRangeValueLabel but with the 0% suffix, so both range rows
				// name the variable that is currently assigned.
				return this.Parameters["AoutCtrl-PVAssignment"].DisplayValueText + " at 0%";
			}
		}

		/// <summary>
		/// Refresh values synchronous.
		/// </summary>
		/// <param name="operationCallback">Callback</param>
		protected override void RefreshValuesSync(System.Action operationCallback)
		{
			// Invalidating these values makes the following base refresh read the range and
			// operational mode from the device instead of reusing cached values.
			this.Parameters["AoutCtrl-LowerRangeValue"].DeviceParameter.Value.Invalidate();
			this.Parameters["AoutCtrl-UpperRangeValue"].DeviceParameter.Value.Invalidate();
			this.Parameters["PM_SystemInfo-OperationalMode"].DeviceParameter.Value.Invalidate();

			// The base refresh must run after the invalidations, or it would still see the old
			// cached values.
			base.RefreshValuesSync(operationCallback);
		}

		/// <summary>
		/// Loads the values.
		/// </summary>
		/// <returns>List of device values.</returns>
		protected override List<SummaryEntryBase> LoadValues()
		{
			List<SummaryEntryBase> summaryEntries = new List<SummaryEntryBase>();

			summaryEntries.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_Identification")));

			this.AddItem("CM_HART-Tag", summaryEntries);
			this.AddItem("CM_HART-LongTag", summaryEntries);
			this.AddItem("CM_HART-Descriptor", summaryEntries);
			this.AddItem("CM_HART-Message", summaryEntries);
			this.AddItem("CM_HART-Date", summaryEntries);

			// This reads the generic IsWriteProtected flag, whereas the fieldbus summary uses its
			// fieldbus-specific flag.
			summaryEntries.Add(new SummaryEntryItem(ResourceManager.FindString("STR_WriteProtection"), this.UipTools.Device.Options.IsWriteProtected ? ResourceManager.FindString("STR_Enabled") : ResourceManager.FindString("STR_Disabled")));

			// The two SIS rows appear only when SIS is enabled; an OperationalMode above zero
			// shows as Safety SIS, and zero or below as Control/Monitoring.
			if (((R5408DeviceOptions)this.UipTools.Device.Options).IsSisEnabled)
			{
				summaryEntries.Add(new SummaryEntryItem(ResourceManager.FindString("STR_OperationalMode"), ((R5408DeviceOptions)this.UipTools.Device.Options).OperationalMode > 0 ? ResourceManager.FindString("STR_SafetySIS") : ResourceManager.FindString("STR_ControlMonitoring")));
				summaryEntries.Add(new SummaryEntryItem(ResourceManager.FindString("STR_SafetyMode"), ((R5408DeviceOptions)this.UipTools.Device.Options).IsSafetyModeEnabled ? ResourceManager.FindString("STR_Enabled") : ResourceManager.FindString("STR_Disabled")));
			}

			this.LoadIdentificationValues(summaryEntries);
			this.LoadAntennaValues(summaryEntries);

			summaryEntries.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_Variables")));

			// These two rows use resource labels with the parameters' display text, while AddItem
			// rows take their label from the parameter itself.
			summaryEntries.Add(new SummaryEntryItem(ResourceManager.FindString("STR_HartAddress"), this.Parameters["AddressLocal"].DisplayValueText));
			summaryEntries.Add(new SummaryEntryItem(ResourceManager.FindString("STR_CommunicationInterface"), this.Parameters["LoopCurrentMode"].DisplayValueText));

			// This is a string comparison on the display value: the alarm row is added only when
			// it is exactly "1".
			if (this.Parameters["LoopCurrentMode"].DisplayValue == "1")
			{
				// The alarm row text is derived from the configuration parameter together with the
				// high and low alarm current parameters.
				string alarmModeItemValue = AlarmSaturationDataHandler.GetAlarmModeItemLabel(this.Parameters["AoutCtrl-AlarmCurrentConfig"], this.Parameters["AoutCtrl-HighAlarmCurrent"], this.Parameters["AoutCtrl-LowAlarmCurrent"]);
				summaryEntries.Add(new SummaryEntryItem(this.Parameters["AoutCtrl-AlarmCurrentConfig"].Label.Value, alarmModeItemValue));
			}

			this.AddItem("AoutCtrl-PVAssignment", summaryEntries);
			// The custom labels come from the properties above, so they must be read after the PV
			// assignment value has loaded.
			this.AddCustomItemWithUnits("AoutCtrl-UpperRangeValue", this.UpperRangeValueLabel, summaryEntries);
			this.AddCustomItemWithUnits("AoutCtrl-LowerRangeValue", this.LowerRangeValueLabel, summaryEntries);
			this.AddItem("CM_VarMap-V1", summaryEntries);
			this.AddItem("CM_VarMap-V2", summaryEntries);
			this.AddItem("CM_VarMap-V3", summaryEntries);
			this.AddItem("CM_Unit-LengthUnit", summaryEntries);
			this.AddItem("CM_Unit-VolumeUnit", summaryEntries);
			this.AddItem("CM_Unit-TemperatureUnit", summaryEntries);
			this.AddItem("CM_Unit-VelocityUnit", summaryEntries);

			// Geometry is always included, and the optional sections that follow depend on the
			// variable assignments.
			this.LoadGeometryValues(summaryEntries);

			// A code matching in any one of the four assignments is enough; for example, PV "4"
			// with V1 "6" adds both the volume and the scaled-variable sections.
			if (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue == "4"
				|| this.Parameters["CM_VarMap-V1"].DisplayValue == "4"
				|| this.Parameters["CM_VarMap-V2"].DisplayValue == "4"
				|| this.Parameters["CM_VarMap-V3"].DisplayValue == "4")
			{
				this.LoadVolumeValues(summaryEntries);
			}

			if (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue == "6"
				|| this.Parameters["CM_VarMap-V1"].DisplayValue == "6"
				|| this.Parameters["CM_VarMap-V2"].DisplayValue == "6"
				|| this.Parameters["CM_VarMap-V3"].DisplayValue == "6")
			{
				this.LoadScaledVariableValues(summaryEntries);
			}

			// Codes are checked in the order 4, 6, 9, 8, so the user-defined section is placed
			// before the auxiliary-range section.
			if (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue == "9"
				|| this.Parameters["CM_VarMap-V1"].DisplayValue == "9"
				|| this.Parameters["CM_VarMap-V2"].DisplayValue == "9"
				|| this.Parameters["CM_VarMap-V3"].DisplayValue == "9")
			{
				this.LoadUserDefinedVariableValues(summaryEntries);
			}

			if (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue == "8"
				|| this.Parameters["CM_VarMap-V1"].DisplayValue == "8"
				|| this.Parameters["CM_VarMap-V2"].DisplayValue == "8"
				|| this.Parameters["CM_VarMap-V3"].DisplayValue == "8")
			{
				this.LoadAuxiliaryRangeValues(summaryEntries);
			}

			// Environment values are always the final section.
			this.LoadEnvironmentValues(summaryEntries);

			return summaryEntries;
		}

		/// <summary>
		/// Executes the write protect command.
		/// </summary>
		/// <param name="str">String parameter.</param>
		private void WriteProtectCommandExecute(string str)
		{
			// This only opens the write-protection page; the protection state is not changed here.
			this.UipTools.Navigation.ExecuteNavigate("WriteProtectionEnable", true);
		}

		/// <summary>
		/// Determines whether this write protect command can execute.
		/// </summary>
		/// <param name="param">Command parameter object.</param>
		/// <returns><c>true</c> if this command can execute; otherwise, <c>false</c>.</returns>
		private bool WriteProtectCommandCanExecute(object param)
		{
			// The command stays disabled while the device reports write protection.
			return !this.UipTools.Device.Options.IsWriteProtected;
		}
	}
}
