/*
 * Builds the read-only Guided Setup summary for the fieldbus device variant as an ordered list of
 * header and item entries. The constructor registers every parameter it reads as read-only and
 * subscribes to property changes on the device options. LoadValues reads one bitmask parameter and
 * uses it twice: for the Yes/No rows under the variables header, and to decide which optional
 * sections get appended. A change to the fieldbus write-protection flag rebuilds the list once it
 * has been loaded, and Dispose removes that subscription. The write-protect command forwards to a
 * shared device command and is enabled only while the flag is off.
 */
namespace Solmera.Dalnoren.GARTAREX
{
	using System.Collections.Generic;
	using System.ComponentModel;

	using Solmera.Dalnoren.Framework;
	using Solmera.Dalnoren.UI;

	/// <summary>
	/// Class GsSummaryFieldbusViewModel handles the fieldbus summary of GuidedSetup
	/// </summary>
	/// <seealso cref="GsSummaryViewModel" />
	public class GsSummaryFieldbusViewModel : GsSummaryViewModel
	{
		/// <summary>
		/// Guards Dispose so the options handler is removed at most once and the base class is not
		/// disposed a second time.
		/// </summary>
		private bool disposed;

		public GsSummaryFieldbusViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
			: base(uipTools, parentPage, isOptional)
		{
			// Every key that LoadValues reads through AddItem or the Parameters indexer is
			// registered here, so the two lists must stay in step.
			this.Parameters.AddParameter("RB.PD_TAG", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("CM_HostData-Scratch_49", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("MTB.LENGTH_UNITS", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("MTB.VOLUME_UNITS", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("MTB.TEMPERATURE_UNITS", ParameterHandling.ReadOnly);
			this.Parameters.AddParameter("MTB.VELOCITY_UNITS", ParameterHandling.ReadOnly);

			// Enablement comes from WriteProtectCommandCanExecute, which reads the current options
			// flag each time it is queried.
			this.WriteProtectCommand = new RelayCommand<string>(this.WriteProtectCommandExecute, this.WriteProtectCommandCanExecute);

			// The cast requires the device options to be R5408DeviceOptions; any other type throws
			// InvalidCastException here, and again in Dispose and LoadValues.
			R5408DeviceOptions options = (R5408DeviceOptions)this.UipTools.Device.Options;
			// The subscription keeps this view model reachable from the options object until
			// Dispose(true) detaches it.
			options.PropertyChanged += this.WriteProtectionChanged;
		}

		/// <summary>
		/// Gets the write protect command.
		/// </summary>
		public System.Windows.Input.ICommand WriteProtectCommand { get; }

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// A repeated Dispose call returns here without unsubscribing again or calling the
			// base.
			if (this.disposed)
			{
				return;
			}

			// The event is detached only on the managed path, because a finalizer-driven call must
			// not touch other managed objects.
			if (disposing)
			{
				R5408DeviceOptions options = (R5408DeviceOptions)this.UipTools.Device.Options;
				options.PropertyChanged -= this.WriteProtectionChanged;
			}

			this.disposed = true;

			// The base runs last, after this class's own handler has been removed.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Loads the values.
		/// </summary>
		/// <returns>List of device values.</returns>
		protected override List<SummaryEntryBase> LoadValues()
		{
			List<SummaryEntryBase> summaryEntries = new List<SummaryEntryBase>();

			// Entries are added in display order, so the position of each Add call decides where
			// its row appears in the summary.
			summaryEntries.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_Identification")));

			this.AddItem("RB.PD_TAG", summaryEntries);

			// Write protection is taken from the fieldbus-specific options flag, not from a device
			// parameter.
			summaryEntries.Add(new SummaryEntryItem(ResourceManager.FindString("STR_WriteProtection"), ((R5408DeviceOptions)this.UipTools.Device.Options).IsWriteProtectedFieldbusSoftware ? ResourceManager.FindString("STR_Enabled") : ResourceManager.FindString("STR_Disabled")));

			this.LoadIdentificationValues(summaryEntries);
			this.LoadAntennaValues(summaryEntries);

			summaryEntries.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_Variables")));

			uint variables = (uint)this.Parameters["CM_HostData-Scratch_49"].DeviceValue;
			// Each row tests one bit of the mask; for example, 145 (1 + 16 + 128) gives Yes for
			// Level, Volume and Scaled Variable and No for the other four rows.
			summaryEntries.Add(new SummaryEntryItem(ResourceManager.FindString("STR_Level"), (variables & 1) == 1 ? ResourceManager.FindString("STR_Yes") : ResourceManager.FindString("STR_No")));
			summaryEntries.Add(new SummaryEntryItem(ResourceManager.FindString("STR_Distance"), (variables & 2) == 2 ? ResourceManager.FindString("STR_Yes") : ResourceManager.FindString("STR_No")));
			summaryEntries.Add(new SummaryEntryItem(ResourceManager.FindString("STR_Volume"), (variables & 16) == 16 ? ResourceManager.FindString("STR_Yes") : ResourceManager.FindString("STR_No")));
			summaryEntries.Add(new SummaryEntryItem(ResourceManager.FindString("STR_ScaledVariable"), (variables & 128) == 128 ? ResourceManager.FindString("STR_Yes") : ResourceManager.FindString("STR_No")));
			// The rows do not follow bit order: bit 128 is tested before bit 64, and bit 512
			// before bit 1024.
			summaryEntries.Add(new SummaryEntryItem(ResourceManager.FindString("STR_SignalQuality"), (variables & 64) == 64 ? ResourceManager.FindString("STR_Yes") : ResourceManager.FindString("STR_No")));
			summaryEntries.Add(new SummaryEntryItem(ResourceManager.FindString("STR_AuxPercentOfRange"), (variables & 512) == 512 ? ResourceManager.FindString("STR_Yes") : ResourceManager.FindString("STR_No")));
			summaryEntries.Add(new SummaryEntryItem(ResourceManager.FindString("STR_UserDefinedVariable"), (variables & 1024) == 1024 ? ResourceManager.FindString("STR_Yes") : ResourceManager.FindString("STR_No")));

			this.AddItem("MTB.LENGTH_UNITS", summaryEntries);
			this.AddItem("MTB.VOLUME_UNITS", summaryEntries);
			this.AddItem("MTB.TEMPERATURE_UNITS", summaryEntries);
			this.AddItem("MTB.VELOCITY_UNITS", summaryEntries);

			// Geometry is always included; the four blocks after it depend on the same bits that
			// the Yes/No rows use.
			this.LoadGeometryValues(summaryEntries);

			// Sections are appended in the order volume, scaled, user-defined, auxiliary, which
			// differs from the row order above, where auxiliary comes before user-defined.
			if ((variables & 16) == 16)
			{
				this.LoadVolumeValues(summaryEntries);
			}

			if ((variables & 128) == 128)
			{
				this.LoadScaledVariableValues(summaryEntries);
			}

			if ((variables & 1024) == 1024)
			{
				this.LoadUserDefinedVariableValues(summaryEntries);
			}

			if ((variables & 512) == 512)
			{
				this.LoadAuxiliaryRangeValues(summaryEntries);
			}

			// Environment values are always the final section.
			this.LoadEnvironmentValues(summaryEntries);

			return summaryEntries;
		}

		/// <summary>
		/// Called when Write Protection changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
		private void WriteProtectionChanged(object sender, PropertyChangedEventArgs e)
		{
			// Changes to other option properties are ignored, and no reload happens before a first
			// load has filled Items.
			if (e.PropertyName.Equals("IsWriteProtectedFieldbusSoftware") && this.Items != null && this.Items.Count > 0)
			{
				this.BeginLoadValues();
			}
		}

		/// <summary>
		/// Executes the write protect command.
		/// </summary>
		/// <param name="str">String parameter.</param>
		private void WriteProtectCommandExecute(string str)
		{
			((IUiDeviceCommands)this.UipTools.Commands).ChangeWriteProtectionCommand.Execute(string.Empty);
		}

		/// <summary>
		/// Determines whether this write protect command can execute.
		/// </summary>
		/// <param name="param">Command parameter object.</param>
		/// <returns><c>true</c> if this command can execute; otherwise, <c>false</c>.</returns>
		private bool WriteProtectCommandCanExecute(object param)
		{
			// The command stays disabled while fieldbus write protection is on.
			return !((R5408DeviceOptions)this.UipTools.Device.Options).IsWriteProtectedFieldbusSoftware;
		}
	}
}
