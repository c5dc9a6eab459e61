/*
 * Runs the startup step once the device is connected. The constructor registers a fixed list of
 * read-only device parameters. RefreshValuesSync forces them to be read and then invokes the
 * completion callback. RefreshValuesCallback then takes one of two paths. If reading the status
 * failed, it shows a warning and closes the UIP. Otherwise it sets the origin of the timestamp
 * converter, updates the presentation units, attaches a status bar to the root page and prepares
 * the per-device data file, and only then navigates to "Overview\\PrimaryVariables".
 * CheckDeviceDataFolder builds a database header from the serial number, software revision, model
 * code and tag. Unless the serial number is missing, it starts the shared DataManager on every
 * path, with a file path only when the folder and file checks allow it.
 */
using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.Database.GARTAREX;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Converters;
using Solmera.Dalnoren.GARTAREX.Fieldbus;
using System;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    public class ConfigStartupDeviceLoadViewModel : DevicePageBase
    {
        /// <summary>
        /// Initializes a new instance of the ConfigStartupDeviceLoadViewModel class.
        /// </summary>
        /// <param name="uipTools">
        /// UIP tools object.
        /// </param>
        /// <param name="parentPage">
        /// ViewModel of parent page.
        /// </param>
		public ConfigStartupDeviceLoadViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
		{
			Label.Reference = "STR_Startup";

			// Add all variables to be refreshed
			Parameters.AddParameter("LengthUnit_m", ParameterHandling.ReadOnly);
			Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.ReadOnly);
			Parameters.AddParameter("VelocityUnit_m/s", ParameterHandling.ReadOnly);
			Parameters.AddParameter("TemperatureUnit_C", ParameterHandling.ReadOnly);
			Parameters.AddParameter("MTB.LENGTH_UNITS", ParameterHandling.ReadOnly);
			Parameters.AddParameter("MTB.VOLUME_UNITS", ParameterHandling.ReadOnly);
			Parameters.AddParameter("MTB.VELOCITY_UNITS", ParameterHandling.ReadOnly);
			Parameters.AddParameter("MTB.TEMPERATURE_UNITS", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-ReferenceHeight", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-ReferenceOffset", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-BottomOffset", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-PipeDiameter", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-AntennaType", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-MountingType", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-ProductType", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-TankShape", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-TankTopShape", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-TankBottomShape", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-TankEndShape", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-TankShapeHeight", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-TankShapeWidth", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-TankShapeLength", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-TopShapeHeight", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-BottomShapeHeight", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_Tank-EndShapeLength", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_HostData-Scratch_49", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-Level_Value", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-Level_Status", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-Ullage_Value", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-Ullage_Status", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-LevelRate_Value", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-LevelRate_Status", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-SignalStrength_Value", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-SignalStrength_Status", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-Volume_Value", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-Volume_Status", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-SignalQuality_Value", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-SignalQuality_Status", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_Display-ScaledVarUnit", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-ScaledVariable_Value", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-ScaledVariable_Status", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Value", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Status", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-UserDefVariable_Value", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-UserDefVariable_Status", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-ElecTemperature_Value", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_DvValues-ElecTemperature_Status", ParameterHandling.ReadOnly);
			Parameters.AddParameter("RB.PD_TAG", ParameterHandling.ReadOnly);
			Parameters.AddParameter("RB.FEATURE_SEL", ParameterHandling.ReadOnly);
			Parameters.AddParameter("RB.WRITE_LOCK", ParameterHandling.ReadOnly);
			Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.ReadOnly);
			Parameters.AddParameter("DeviceInfo-ApplSWVerNum", ParameterHandling.ReadOnly);
			Parameters.AddParameter("Status-WriteProtectStatus", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_Factory-FinalAssemblySerialNo_0", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_Factory-ModelCode_0", ParameterHandling.ReadOnly);
			Parameters.AddParameter("AlertBitTree-AlertSummary", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_SystemInfo-OperationTime", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_MeasCtrl-ShortTermWriteInterval", ParameterHandling.ReadOnly);
			Parameters.AddParameter("CM_MeasCtrl-LongTermWriteIntervalFactor", ParameterHandling.ReadOnly);
			Parameters.AddParameter("RB.MODE_BLK.TARGET", ParameterHandling.ReadOnly);
			Parameters.AddParameter("RB.MODE_BLK.ACTUAL", ParameterHandling.ReadOnly);
			Parameters.AddParameter("MTB.MODE_BLK.TARGET", ParameterHandling.ReadOnly);
			Parameters.AddParameter("MTB.MODE_BLK.ACTUAL", ParameterHandling.ReadOnly);
			Parameters.AddParameter("RTB.MODE_BLK.TARGET", ParameterHandling.ReadOnly);
			Parameters.AddParameter("RTB.MODE_BLK.ACTUAL", ParameterHandling.ReadOnly);
		}

		#region Properties

		/// <summary>
		/// Gets the name of the current page.
		/// </summary>
		public override string Name
		{
			get { return "StartupDeviceLoad"; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Refreshes view model by reading variables from device.
		/// </summary>
		/// <param name="operationCallback">
		/// Callback to execute when refresh completed.
		/// </param>
		protected override void RefreshValuesSync(Action operationCallback)
		{
			// Communication is unlocked only after ForceRefresh returns, and the callback runs
			// last.
			Parameters.ForceRefresh();
			UnlockCommunication();

			// A null callback is simply skipped; the refresh and unlock still happen.
			if (operationCallback != null)
			{
				operationCallback();
			}
		}

		/// <summary>
		/// Callback to be raised on async refresh completed.
		/// </summary>
		protected override void RefreshValuesCallback()
		{			
			// On a status read error the method returns before any setup. That means no timestamp
			// origin, status bar, data file or navigation. The progress dialog is hidden first so
			// that the modal warning is not shown behind it.
			if (HasStatusErrorRead)
			{
                // Device status error
                UipTools.Dialog.Progress.Hide();

				// Show error message box
				var caption = ResourceManager.FindString("STR_CantInitializeRadarMaster");
				var message = ResourceManager.FindString("STR_RadarMasterWillBeClosedCheckConnectionAndTryAgainMsg");
                var details = ResourceManager.FindString("STR_ErrorReadingCriticalParametersMsg");
                UipTools.Dialog.Message.ShowModal(caption, message, details, MessageButtonPreset.Ok, MessageIcon.Warning);
				
				// ShowModal blocks until the message is acknowledged, so the UIP closes only after
				// that.
				UipTools.CloseUip();
				return;
			}

			// Set origin for timestamp sync tool
			var mcuConvertTool = (McuTimestampConverterTool)UipTools.CustomTools["McuTimestampConverter"];
            // This is an unboxing cast, so the boxed DeviceValue must be exactly a uint or an
            // InvalidCastException is thrown.
            var mcuTimestamp = (uint)Parameters["PM_SystemInfo-OperationTime"].DeviceParameter.Value.DeviceValue;
            // The value's own Timestamp is paired with the counter value, so SetOrigin receives
            // the device time together with the moment it was read.
            var mcuTimestampRequestTime = Parameters["PM_SystemInfo-OperationTime"].DeviceParameter.Value.Timestamp;
            mcuConvertTool.SetOrigin(mcuTimestamp, mcuTimestampRequestTime, 200);

			// Update presentation units
			((R5408FieldbusUipUiCommands)UipTools.Commands).UpdatePresentationUnitsCommand.Execute(string.Empty);

			// Add status bar
			var rootPage = UipTools.Navigation.RootPage;
			// The status bar belongs to the root page rather than to this page. Init is called
			// straight after the assignment so that it starts with the root page.
			rootPage.StatusBar = new ConfigStatusBarViewModel(UipTools, rootPage);
			rootPage.StatusBar.Init();
			
			// Check and prepare device data folder
			CheckDeviceDataFolder();
            // The progress dialog is hidden only after the folder check, so any warnings raised by
            // CheckDeviceDataFolder appear while progress is still shown.
            UipTools.Dialog.Progress.Hide();
            
            // Show Home page
			UipTools.Navigation.ExecuteNavigate("Overview\\PrimaryVariables", false);
		}
		
		/// <summary>
		/// Chooses how the shared DataManager is started: on the device's own data file when the
		/// folder and file are usable, or via Run(isOnline) without a path, after a warning, in
		/// every other case.
		/// </summary>
		private void CheckDeviceDataFolder()
		{
			var fileAccess = UipTools.FileAccess;

			// Get serial number
			var serialNumber = (string)UipTools.Device.GetParameter("CM_Factory-FinalAssemblySerialNo_0").Value.DeviceValue;
			// A null or empty serial number ends the method after the warning, so in that case
			// DataManager is neither run nor given a header.
			if (string.IsNullOrEmpty(serialNumber))
			{
				Logger.Trace(TraceLevel.Warning, "Final Assembly Serial Number is invalid.");
				UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_FinalAssemblyInvalid"), 
                    ResourceManager.FindString("STR_FinalAssemblyInvalidMessage"), 
                    string.Empty, 
                    MessageButtonPreset.Ok, 
                    MessageIcon.Warning);
				return;
			}

			// Forbidden characters are replaced with '_' because the serial number becomes the
			// data file name at the file path step below.
			serialNumber = serialNumber.ReplaceForbiddenCharsForFileName('_');

			// Get GSW revision
			var gswRevisionConverter = new GswRevisionConverter();
			var gswRevisionParameter = Parameters["DeviceInfo-ApplSWVerNum"].DeviceValue;
			var gswRevision = (string)gswRevisionConverter.Convert(gswRevisionParameter.ToString(), null, null, null);
			// Only the first point is removed: a converted revision of "1.2.3" becomes "12.3",
			// while "12" stays unchanged.
			var indexOfPoint = gswRevision.IndexOf(".");
			if (indexOfPoint >= 0)
			{
				// Remove the point in the GSW revision
				gswRevision = gswRevision.Remove(indexOfPoint, 1);
			}

			// ModelCode and Tag are trimmed of surrounding whitespace. The manufacturer and device
			// type are fixed constants, and the database format is set to 1.
			var dbHeader = new DbHeader
			{
				ProtocolType = ProtocolType.Fieldbus,
				Manufacturer = 0x1151,
				DeviceType = 0x5408,
				SerialNumber = serialNumber,
				ModelCode = Parameters["CM_Factory-ModelCode_0"].DeviceValue.ToString().Trim(),
				Tag = Parameters["RB.PD_TAG"].DeviceValue.ToString().Trim(),
				DeviceRevision = gswRevision,
				DbFormat = 1
			};

			// Get and check directory
			var directoryPath = fileAccess.DeviceDataFolderPath;
			// The folder check result selects the branch below. isOnline is true only when the
			// connection is both connected and online.
			var resultWrite = fileAccess.CreateAndCheckDirectory(directoryPath, true);
			var isOnline = UipTools.Connection.IsConnected && UipTools.Connection.IsOnline;

			switch (resultWrite)
			{
                case FileCheckState.Success:
					// The path is built by plain concatenation, so DeviceDataFolderPath must
					// already end with a separator: a folder "Data\\" and serial "A_1" give
					// "Data\\A_1.rmdb".
					var filePath = directoryPath + serialNumber + ".rmdb";
					var dataAccess = fileAccess.CheckPathForAccess(filePath, false, false);

					switch (dataAccess)
					{
						// A file that already exists and one not yet created are both opened at
						// filePath. In every branch Run comes before SetHeader.
						case FileCheckState.Success:
						case FileCheckState.FileDoesNotExist:
							var dataManager = (DatabaseManager)UipTools.CustomTools["DataManager"];
							dataManager.Run(filePath, isOnline);
							dataManager.SetHeader(dbHeader);
							break;

                        // If the file is read-only, a warning is shown and DataManager runs with
                        // isOnline only, without a file path.
                        case FileCheckState.FileReadOnly:
							Logger.Trace(TraceLevel.Warning, "Device data file is read only.");
							UipTools.Dialog.Message.ShowModal(
                                ResourceManager.FindString("STR_CantSaveDeviceData"), 
                                ResourceManager.FindString("STR_CantSaveDeviceDataMessage"), 
                                ResourceManager.FindString("STR_CantSaveDeviceDataDetails") + " '" + directoryPath + "'.", 
                                MessageButtonPreset.Ok, 
                                MessageIcon.Warning);

                            ((DatabaseManager)UipTools.CustomTools["DataManager"]).Run(isOnline);
							((DatabaseManager)UipTools.CustomTools["DataManager"]).SetHeader(dbHeader);
							break;

						// Any other file check result gets the generic access warning, then the
						// same path-less start.
						default:
							Logger.Trace(TraceLevel.Warning, "Error while checking device data file access.");
							UipTools.Dialog.Message.ShowModal(
                                ResourceManager.FindString("STR_CantAccessDeviceData"), 
                                ResourceManager.FindString("STR_CantAccessDeviceDataMessage"), 
                                ResourceManager.FindString("STR_CantAccessDeviceDataDetailsBegin") + " '" + directoryPath + "'. " + ResourceManager.FindString("STR_CantAccessDeviceDataDetailsEnd"), 
                                MessageButtonPreset.Ok, 
                                MessageIcon.Warning);

                            ((DatabaseManager)UipTools.CustomTools["DataManager"]).Run(isOnline);
							((DatabaseManager)UipTools.CustomTools["DataManager"]).SetHeader(dbHeader);
							break;
					}
					break;

                // If the folder itself is read-only, the file check is skipped and the same
                // path-less start follows the warning.
                case FileCheckState.FileReadOnly:
					Logger.Trace(TraceLevel.Warning, "Device data folder is read only.");
					UipTools.Dialog.Message.ShowModal(
                        ResourceManager.FindString("STR_CantSaveDeviceData"), 
                        ResourceManager.FindString("STR_CantSaveDeviceDataMessage"), 
                        ResourceManager.FindString("STR_CantSaveDeviceDataDetails") + " '" + directoryPath + "'.", 
                        MessageButtonPreset.Ok, 
                        MessageIcon.Warning);

                    ((DatabaseManager)UipTools.CustomTools["DataManager"]).Run(isOnline);
					((DatabaseManager)UipTools.CustomTools["DataManager"]).SetHeader(dbHeader);
					break;

                // Any other folder check result shows the generic access warning, naming the
                // folder, before the path-less start.
                default:
					Logger.Trace(TraceLevel.Warning, "Error while checking device data folder access.");
					UipTools.Dialog.Message.ShowModal(
                        ResourceManager.FindString("STR_CantAccessDeviceData"), 
                        ResourceManager.FindString("STR_CantAccessDeviceDataMessage"), 
                        ResourceManager.FindString("STR_CantAccessDeviceDataDetailsBegin") + " '" + directoryPath + "'. " + ResourceManager.FindString("STR_CantAccessDeviceDataDetailsEnd"), 
                        MessageButtonPreset.Ok, 
                        MessageIcon.Warning);

                    ((DatabaseManager)UipTools.CustomTools["DataManager"]).Run(isOnline);
					((DatabaseManager)UipTools.CustomTools["DataManager"]).SetHeader(dbHeader);
					break;
			}
		}

		#endregion
	}
}
