namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System;
    using System.IO;

    using Solmera.Dalnoren.Database;
    using Solmera.Dalnoren.Database.GARTAREX;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Dialog;
    using Solmera.Dalnoren.UI.Converters;

    /// <summary>
    /// Config startup device load.
    /// </summary>
    public class ConfigStartupDeviceLoadViewModel : DevicePageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigStartupDeviceLoadViewModel" /> class.
        /// </summary>
        /// <param name="uipTools">The UIP uiTools.</param>
        /// <param name="parentPage">The page parent.</param>
        public ConfigStartupDeviceLoadViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Startup";
            // Every entry uses Refresh handling so that ForceRefresh in RefreshValuesSync reads
            // it. RefreshValuesCallback and CheckDeviceDataFolder look up OperationTime,
            // ApplSWVerNum, ModelCode_0 and Tag in this collection, so those entries must stay
            // registered.
            this.Parameters.AddParameter("LengthUnit_m", ParameterHandling.Refresh); // Set range
            this.Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.Refresh); // Set range
            this.Parameters.AddParameter("VelocityUnit_m/s", ParameterHandling.Refresh); // Set range
            this.Parameters.AddParameter("TemperatureUnit_C", ParameterHandling.Refresh); // Set range
            this.Parameters.AddParameter("CM_Unit-LengthUnit", ParameterHandling.Refresh); // Change unit
            this.Parameters.AddParameter("CM_Unit-VolumeUnit", ParameterHandling.Refresh); // Change unit
            this.Parameters.AddParameter("CM_Unit-VelocityUnit", ParameterHandling.Refresh); // Change unit
            this.Parameters.AddParameter("CM_Unit-TemperatureUnit", ParameterHandling.Refresh); // Change unit
            this.Parameters.AddParameter("PM_Tank-ReferenceHeight", ParameterHandling.Refresh); // Change reference height
            this.Parameters.AddParameter("PM_Tank-ReferenceOffset", ParameterHandling.Refresh); // Change reference height
            this.Parameters.AddParameter("PM_Tank-BottomOffset", ParameterHandling.Refresh); // Change bottom offset
            this.Parameters.AddParameter("PM_Tank-PipeDiameter", ParameterHandling.Refresh); // Change bottom offset
            this.Parameters.AddParameter("PM_Tank-AntennaType", ParameterHandling.Refresh); // Change antenna type
            this.Parameters.AddParameter("PM_Tank-MountingType", ParameterHandling.Refresh); // Change mounting type
            this.Parameters.AddParameter("PM_Tank-ProductType", ParameterHandling.Refresh); // Change product type
            this.Parameters.AddParameter("PM_Tank-TankShape", ParameterHandling.Refresh); // Change tank shape type
            this.Parameters.AddParameter("PM_Tank-TankTopShape", ParameterHandling.Refresh); // Change tank top shape type
            this.Parameters.AddParameter("PM_Tank-TankBottomShape", ParameterHandling.Refresh); // Change tank bottom shape type
            this.Parameters.AddParameter("PM_Tank-TankEndShape", ParameterHandling.Refresh); // Change tank end shape type
            this.Parameters.AddParameter("PM_Tank-TankShapeHeight", ParameterHandling.Refresh); // Change tank height
            this.Parameters.AddParameter("PM_Tank-TankShapeWidth", ParameterHandling.Refresh); // Change tank width
            this.Parameters.AddParameter("PM_Tank-TankShapeLength", ParameterHandling.Refresh); // Change tank length
            this.Parameters.AddParameter("PM_Tank-TopShapeHeight", ParameterHandling.Refresh); // Change tank top height
            this.Parameters.AddParameter("PM_Tank-BottomShapeHeight", ParameterHandling.Refresh); // Change tank bottom height
            this.Parameters.AddParameter("PM_Tank-EndShapeLength", ParameterHandling.Refresh); // Change tank end length
            this.Parameters.AddParameter("AoutCtrl-LowerRangeValue", ParameterHandling.Refresh); // Change URV/LRV
            this.Parameters.AddParameter("AoutCtrl-UpperRangeValue", ParameterHandling.Refresh); // Change URV/LRV
            this.Parameters.AddParameter("PM_RangeInfo-LevelAtLRV", ParameterHandling.Refresh); // Change LRV
            this.Parameters.AddParameter("PM_RangeInfo-LevelAtURV", ParameterHandling.Refresh); // Change URV
            this.Parameters.AddParameter("PM_RangeInfo-UllageAtLRV", ParameterHandling.Refresh); // LRV
            this.Parameters.AddParameter("PM_RangeInfo-UllageAtURV", ParameterHandling.Refresh); // URV
            this.Parameters.AddParameter("AoutCtrl-PVAssignment", ParameterHandling.Refresh); // URV
            this.Parameters.AddParameter("CM_VarMap-V1", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_VarMap-V2", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_VarMap-V3", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-Current_Value", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-Current_Status", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-Level_Value", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-Level_Status", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-Ullage_Value", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-Ullage_Status", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-LevelRate_Value", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-LevelRate_Status", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-SignalStrength_Value", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-SignalStrength_Status", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-Volume_Value", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-Volume_Status", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-SignalQuality_Value", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-SignalQuality_Status", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_Display-ScaledVarUnit", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-ScaledVariable_Value", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-ScaledVariable_Status", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-PvPercOfRange_Value", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-PvPercOfRange_Status", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Value", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Status", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-UserDefVariable_Value", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-UserDefVariable_Status", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-ElecTemperature_Value", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_DvValues-ElecTemperature_Status", ParameterHandling.Refresh); // Device variables
            this.Parameters.AddParameter("CM_HART-Tag", ParameterHandling.Refresh); // Status bar
            this.Parameters.AddParameter("CM_HART-LongTag", ParameterHandling.Refresh); // Status bar
            this.Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.Refresh); // About boot/application strings
            this.Parameters.AddParameter("DeviceInfo-ApplSWVerNum", ParameterHandling.Refresh); // About boot/application strings
            this.Parameters.AddParameter("Status-WriteProtectStatus", ParameterHandling.Refresh); // To check right password
            this.Parameters.AddParameter("CM_Factory-FinalAssemblySerialNo_0", ParameterHandling.Refresh); // Dat file name + Status bar + Conversion
            this.Parameters.AddParameter("CM_Factory-ModelCode_0", ParameterHandling.Refresh); // Dat file name + Conversion
            this.Parameters.AddParameter("AlertBitTree-AlertSummary", ParameterHandling.Refresh); // To show active alert box
            this.Parameters.AddParameter("PM_SystemInfo-OperationTime", ParameterHandling.Refresh); // To show active alert box
            this.Parameters.AddParameter("CM_MeasCtrl-ShortTermWriteInterval", ParameterHandling.Refresh); // Immediate (?) Short term elapsed time
            this.Parameters.AddParameter("CM_MeasCtrl-LongTermWriteIntervalFactor", ParameterHandling.Refresh); // Immediate (?) Long term elapsed time
        }

        /// <summary>
        /// Gets the page reference.
        /// </summary>
        /// <value>
        /// The page reference.
        /// </value>
        public override string Name
        {
            get
            {
                return "StartupDeviceLoad";
            }
        }

        /// <summary>
        /// Refresh values from device.
        /// </summary>
        /// <param name="operationCallback">The operation callback.</param>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // All registered parameters are read here, before the callback runs. The callback
            // rejects the startup if any read failed.
            this.Parameters.ForceRefresh();
            this.UnlockCommunication();
            if (operationCallback != null)
            {
                operationCallback();
            }
        }

        /// <summary>
        /// Refresh values callback.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // A failed read of the startup parameters is fatal. The UIP is closed after the modal
            // message, and the return skips the database start and the navigation.
            if (this.HasStatusErrorRead)
            {
                this.UipTools.Dialog.Progress.Hide();
                string title = ResourceManager.FindString("STR_CantInitializeRadarMaster");
                string message = ResourceManager.FindString("STR_RadarMasterWillBeClosedCheckConnectionAndTryAgainMsg");
                string details = ResourceManager.FindString("STR_ErrorReadingCriticalParametersMsg");
                this.UipTools.Dialog.Message.ShowModal(title, message, details, MessageButtonPreset.AcceptButton, MessageIcon.Error);
                this.UipTools.CloseUip();
                return;
            }

            var time = (McuTimestampConverterTool)this.UipTools.CustomTools["McuTimestampConverter"];
            // The OperationTime value and its read timestamp set the origin of the timestamp
            // converter. The value is cast to uint, so a boxed value of any other type throws.
            time.SetOrigin((uint)this.Parameters["PM_SystemInfo-OperationTime"].DeviceParameter.Value.DeviceValue, this.Parameters["PM_SystemInfo-OperationTime"].DeviceParameter.Value.Timestamp, 200);

            // This explicit cast throws if Commands is not an R5408HartUipUiCommands.
            var commands = (R5408HartUipUiCommands)this.UipTools.Commands;
            (commands as UiCommands).UpdatePresentationUnitsCommand.Execute(string.Empty);

            // Each startup load replaces the root page's status bar with a new instance and
            // initializes it after it is assigned.
            var page = this.UipTools.Navigation.RootPage;
            page.StatusBar = new ConfigStatusBarViewModel(this.UipTools, page);
            page.StatusBar.Init();

            // Set the DeviceDataFolderPath + finalAssemblySerialNumber
            this.CheckDeviceDataFolder();

            // CheckDeviceDataFolder calls Run and SetHeader on every path, so the serial number
            // checked here is read after the header was set.
            var converter = new XmlFileConverter();

            var databaseManager = (DatabaseManager)this.UipTools.CustomTools["DataManager"];
            int count;
            // In the first branch the convert page hides the progress dialog itself, after
            // conversion. Otherwise it is hidden here.
            if (converter.IsNeedToConvert(databaseManager.GetHeader()?.SerialNumber, out count))
            {
                this.UipTools.Navigation.ExecuteNavigate("StartupDeviceConvert", false);
            }
            else
            {
                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Navigation.ExecuteNavigate("Overview\\PrimaryVariables", false);
            }
        }

        /// <summary>
        /// Check the device data file path, and start the DB.
        /// </summary>
        private void CheckDeviceDataFolder()
        {
            // Get the manager.
            IFileAccessService service = this.UipTools.FileAccess;

            // Set the final assembly parameter value.
            var finalAssemblyParam = this.UipTools.Device.GetParameter("CM_Factory-FinalAssemblySerialNo_0");
            // A null DeviceValue casts to null and is caught below. A value of any other
            // non-string type makes the cast throw.
            string finalAssemblySerialNumber = (string)finalAssemblyParam.Value.DeviceValue;
            // An empty serial number is reported but does not stop startup. Null is turned into
            // empty so the replacement below never gets null, and the database then runs without a
            // file.
            if (string.IsNullOrEmpty(finalAssemblySerialNumber))
            {
                Logger.Trace(TraceLevel.Warning, "Final Assembly Serial Number is invalid.");
                this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_FinalAssemblyInvalid"), ResourceManager.FindString("STR_FinalAssemblyInvalidMessage"), string.Empty, MessageButtonPreset.AcceptButton, MessageIcon.Error);
                finalAssemblySerialNumber = string.Empty;
            }

            // The serial number becomes the database file name, so characters not allowed in file
            // names are replaced by '_'.
            finalAssemblySerialNumber = finalAssemblySerialNumber.ReplaceForbiddenCharsForFileName('_');

            // Set the revision parameters.
            string revision = (string)new GswRevisionConverter().Convert(this.Parameters["DeviceInfo-ApplSWVerNum"].DeviceValue.ToString(), null, null, null);

            // Remove the '.' in it, to have a 3-digit string.
            int dotIndex = revision.IndexOf(".");
            // Only the first dot is removed: "1.23" becomes "123", while "1.2.3" would become
            // "12.3".
            if (dotIndex >= 0)
            {
                revision = revision.Remove(dotIndex, 1);
            }

            // This header will be used to create a new DB if the target file is not available.
            var header = new DbHeader()
            {
                ProtocolType = ProtocolType.Hart,
                Manufacturer = 38,
                DeviceType = 9850,
                SerialNumber = finalAssemblySerialNumber,
                ModelCode = this.Parameters["CM_Factory-ModelCode_0"].DeviceValue.ToString().Trim(),
                Tag = this.Parameters["CM_HART-Tag"].DeviceValue.ToString().Trim(),
                DeviceRevision = revision,
                DbFormat = 1
            };

            // The path is joined to the file name without adding a separator, so it must already
            // end with one. For example, "Data\" + "AB12" + ".rmdb" gives "Data\AB12.rmdb".
            string path = service.DeviceDataFolderPath;

            // The folder is created and checked even when the serial number is empty, though the
            // result is used only in the else branch.
            FileCheckState folderCheck = service.CreateAndCheckDirectory(path, true);
            // The device counts as online only when it is both connected and online. The same flag
            // goes to every Run call.
            bool isOnline = this.UipTools.Connection.IsConnected && this.UipTools.Connection.IsOnline;

            // This condition is true when this method is called the first time with online device. Then DB can't be loaded, because FinalAssemblySerialNo  is empty and so the filename can't be build.
            // Later in offline mode this method will be called again and replaces DB with a valid one.
            if (string.IsNullOrEmpty(finalAssemblySerialNumber))
            {
                // Start the database with an empty path i.e. a volatile database.
                ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).Run(isOnline);
                ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).SetHeader(header);
            }
            else
            {
                // Only a read/write folder leads to a file-based database. Every other outcome
                // shows a message and runs a database with no path, using the same header.
                switch (folderCheck)
                {
                    // OK.
                    case FileCheckState.ReadWriteData:
                        // The file name is the sanitized serial number plus ".rmdb". The same
                        // string is passed to Run below.
                        switch (service.CheckPathForAccess(path + finalAssemblySerialNumber + ".rmdb", false, false))
                        {
                            // A missing file is treated like a writable one. Run is given the file
                            // path, and the header above is used to create a new database.
                            case FileCheckState.Unavailable:
                            case FileCheckState.ReadWriteData:
                                ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).Run(path + finalAssemblySerialNumber + ".rmdb", isOnline);
                                ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).SetHeader(header);
                                break;

                            // A read-only file is not opened. The database runs with no path, as
                            // in the empty serial number case.
                            case FileCheckState.ReadOnlyData:
                                {
                                    Logger.Trace(TraceLevel.Warning, "Device data file is read only.");
                                    this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveDeviceData"), ResourceManager.FindString("STR_CantSaveDeviceDataMessage"), ResourceManager.FindString("STR_CantSaveDeviceDataDetails") + " '" + path + "'.", MessageButtonPreset.AcceptButton, MessageIcon.Error);
                                    ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).Run(isOnline);
                                    ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).SetHeader(header);
                                    break;
                                }

                            // Any other file state is handled like a read-only file, but with the
                            // access error message.
                            default:
                                {
                                    Logger.Trace(TraceLevel.Warning, "Error while checking device data file access.");
                                    this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantAccessDeviceData"), ResourceManager.FindString("STR_CantAccessDeviceDataMessage"), ResourceManager.FindString("STR_CantAccessDeviceDataDetailsBegin") + " '" + path + "'. " + ResourceManager.FindString("STR_CantAccessDeviceDataDetailsEnd"), MessageButtonPreset.AcceptButton, MessageIcon.Error);
                                    ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).Run(isOnline);
                                    ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).SetHeader(header);
                                    break;
                                }
                        }

                        break;

                    // Folder read only.
                    case FileCheckState.ReadOnlyData:
                        {
                            Logger.Trace(TraceLevel.Warning, "Device data folder is read only.");
                            this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveDeviceData"), ResourceManager.FindString("STR_CantSaveDeviceDataMessage"), ResourceManager.FindString("STR_CantSaveDeviceDataDetails") + " '" + path + "'.", MessageButtonPreset.AcceptButton, MessageIcon.Error);
                            ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).Run(isOnline);
                            ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).SetHeader(header);
                            break;
                        }

                    // Any other folder state gets the access error message and a database with no
                    // path.
                    default:
                        {
                            Logger.Trace(TraceLevel.Warning, "Error while checking device data folder access.");
                            this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantAccessDeviceData"), ResourceManager.FindString("STR_CantAccessDeviceDataMessage"), ResourceManager.FindString("STR_CantAccessDeviceDataDetailsBegin") + " '" + path + "'. " + ResourceManager.FindString("STR_CantAccessDeviceDataDetailsEnd"), MessageButtonPreset.AcceptButton, MessageIcon.Error);
                            ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).Run(isOnline);
                            ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).SetHeader(header);
                            break;
                        }
                }
            }
        }
    }
}
