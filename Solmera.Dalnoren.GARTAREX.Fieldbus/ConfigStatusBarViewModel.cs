/*
 * Backs the status bar that the startup page attaches to the root page. It shows the executing
 * assembly's version and an INI version parsed from the device's GswRevision. Initialize
 * subscribes to the alert summary with a 5000 interval. A handler attached in the constructor and
 * removed in Dispose rewrites the DataManager's stored header whenever the device tag's
 * DeviceValue differs from the tag stored there, keeping every other header field.
 */
using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.Database.GARTAREX;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.GARTAREX.Fieldbus;
using Solmera.Dalnoren.UI;
using System;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    public class ConfigStatusBarViewModel : DevicePageBase
	{
		/// <summary>
		/// Guards Dispose so that the handler is detached and base.Dispose is called only once.
		/// </summary>
		private bool disposed;

        public ConfigStatusBarViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
		{
			Label.Reference = "STR_StatusBar";

			// Set version info
			VersionInfo = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

			// Add all variables to be refreshed
			Parameters.AddParameter("CM_Factory-FinalAssemblySerialNo_0", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_Factory-ModelCode_0", ParameterHandling.ReadOnly);
			Parameters.AddParameter("RB.PD_TAG", ParameterHandling.ReadOnly);
			// The handler is attached straight after the parameter is added, because the indexer
			// lookup relies on that registration; Dispose detaches the same handler.
			Parameters["RB.PD_TAG"].PropertyChanged += DeviceTagValueChanged;
			Parameters.AddParameter("DeviceInfo-ApplSWVerNum", ParameterHandling.ReadOnly);
			Parameters.AddParameter("AlertBitTree-AlertSummary", ParameterHandling.ReadOnly);

			// Parse the GSW revision parameter string
			var iniHeader = IniFileInfo.FromConvertedString(((SolmeraFieldDeviceInfo)uipTools.Device.DeviceInformation).GswRevision);
			IniVersion = iniHeader.FormattedVersionString;
		}

		#region Properties

		/// <summary>
		/// Gets the name of the current page.
		/// </summary>
		public override string Name
		{
			get { return "StatusBar"; }
		}

		public string VersionInfo { get; }

		public string IniVersion { get; }

		#endregion

		#region Methods

		public override void Translate()
		{
			// Refresh device tag display value
			Parameters["RB.PD_TAG"].RaisePropertyChanged("DisplayValue");

			base.Translate();
		}
		
		protected override void Initialize()
		{
			// Initialize subscription for status bar
			var subscribedParameters = new List<string>
			{
				"AlertBitTree-AlertSummary"
			};

			// The subscription id is kept in Subscriptions before base.Initialize runs.
			var id = UipTools.Device.CreateSubscription(subscribedParameters, 5000, SubscriptionMode.Always, null);
			Subscriptions.Add(id);

			base.Initialize();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}

			if (disposing)
			{
				Parameters["RB.PD_TAG"].PropertyChanged -= DeviceTagValueChanged;
			}

			disposed = true;
			base.Dispose(disposing);
		}

		private void DeviceTagValueChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender is ParameterViewModelBase parameter)
			{
				// Only DeviceValue changes are acted on; other property notifications from the tag
				// are ignored.
				if (e.PropertyName != "DeviceValue")
				{
					return;
				}

				// Get stored database header
				var headerToCheck = ((DatabaseManager)UipTools.CustomTools["DataManager"]).GetHeader();
				// If no header is stored yet, nothing happens. Otherwise a copy is written in
				// which only Tag is replaced by the device value as-is.
				if (headerToCheck != null && headerToCheck.Tag != parameter.DeviceValue.ToString())
				{
					var dbHeader = new DbHeader
					{
						ProtocolType = headerToCheck.ProtocolType,
						Manufacturer = headerToCheck.Manufacturer,
						DeviceType = headerToCheck.DeviceType,
						SerialNumber = headerToCheck.SerialNumber,
						ModelCode = headerToCheck.ModelCode,
						Tag = parameter.DeviceValue.ToString(),
						DeviceRevision = headerToCheck.DeviceRevision,
						DbFormat = headerToCheck.DbFormat
					};

					((DatabaseManager)UipTools.CustomTools["DataManager"]).SetHeader(dbHeader);				
				}
			}
		}

		#endregion
	}
}
