/*
 * Startup page that reads a database file's header and checks it against the connected device
 * before the echo-curve data is loaded. Navigate takes the file path from the navigation path.
 * RefreshValuesSync then reloads UI settings and reads the file through the shared
 * DatabaseManager, recording either the header or a failure flag. RefreshValuesCallback runs
 * afterwards and acts on those two fields. A read failure, a missing header, a manufacturer or
 * device-type mismatch, or a firmware revision that cannot be loaded shows a warning and closes
 * the UIP; otherwise control passes to DiagEchoCurveStartupDeviceLoad with the same path.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using Solmera.Dalnoren.Database;
    using Solmera.Dalnoren.Database.GARTAREX;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls.Dialog;

    public class DiagEchoCurveStartupDeviceCheckViewModel : DevicePageBase
    {
        #region Private fields

        /// <summary>
        /// Stays null until GetHeader succeeds; RefreshValuesCallback treats null as an unreadable
        /// header.
        /// </summary>
        private DbHeader header;
        /// <summary>
        /// Set on every read-failure path in RefreshValuesSync; when true, RefreshValuesCallback
        /// closes the UIP without any header checks.
        /// </summary>
        private bool loadFailed;
        /// <summary>
        /// Database file path taken from the navigation path; it keeps its previous value when the
        /// path has no backslash.
        /// </summary>
        private string filePath = string.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagEchoCurveStartupDeviceCheckViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">UipTools</param>
        /// <param name="parentPage">Parent page</param>
        public DiagEchoCurveStartupDeviceCheckViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Init title
            this.Label.Reference = "STR_Startup";
        }

        #endregion

        #region DevicePageBase overrides

        /// <summary>
        /// Gets internal name of the page.
        /// </summary>
        public override string Name => "DiagEchoCurveStartupDeviceCheck";

        /// <summary>
        /// This is called before the page is displayed to navigate to other page without displaying it.
        /// Inherited from the IPage and implemnted in the PageBase.
        /// </summary>
        /// <param name="path">Path</param>
        /// <param name="isBackAvailable">Is BackButton enabled</param>
        /// <param name="currentPage">Current page</param>
        /// <param name="history">List of visited pages (for internal navigation)</param>
        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            // Need to check for previous menu ID and optional arguments.
            if (path.Contains("\\"))
            {
                // Everything after the first backslash is the path. For example, "X\C:\data\a.db"
                // gives "C:\data\a.db", so backslashes inside the file path survive.
                this.filePath = path.Substring(path.IndexOf("\\") + 1);
            }

            // The base receives an empty path, so the file-path argument is not treated as a
            // sub-page.
            base.Navigate(string.Empty, isBackAvailable, currentPage, history);
        }

        /// <summary>
        /// Refreshes the data from the device.
        /// Normally it calls device.Parameters.ForceRefresh() inside.
        /// </summary>
        /// <param name="operationCallback">operationCallback</param>
        /// <returns>Result of the base refresh</returns>
        public override bool RefreshValues(Action operationCallback)
        {
            // The progress dialog is up before the base refresh starts; RefreshValuesSync later
            // shows it again with the file name.
            this.UipTools.Dialog.Progress.Show();
            return base.RefreshValues(operationCallback);
        }

        /// <summary>
        /// Refresh values.
        /// </summary>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Settings, menu visibility and translations are refreshed before the file is read,
            // and any settings warning appears first.
            this.RefreshSettings();

            // Show and start animated dialog.
            this.UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_Reading") + " " + this.filePath + "...");

            try
            {
                // An empty path, for example from navigation without a backslash, or a file that
                // does not exist, is reported without throwing.
                if (!string.IsNullOrEmpty(this.filePath) && System.IO.File.Exists(this.filePath))
                {
                    // Any exception from this lookup and cast, Run or GetHeader falls into the
                    // catch below and marks the load as failed.
                    DatabaseManager databaseManager = (DatabaseManager)this.UipTools.CustomTools["DataManager"];
                    databaseManager.Run(this.filePath, false);

                    // Only this line sets header, so the header stays null whenever Run or the
                    // lookup throws.
                    this.header = databaseManager.GetHeader();
                }
                else
                {
                    this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_OpenDataFileFailed"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), this.filePath, MessageButtonPreset.Ok, MessageIcon.Warning);
                    this.loadFailed = true;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the file path before the user is told.
                Logger.Trace(ex, "Error while reading database file '{0}'.", this.filePath);

                // Both branches show the same warning and set the flag, so every exception ends
                // the startup.
                if (ex is System.IO.IOException)
                {
                    this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_OpenDataFileFailed"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), this.filePath, MessageButtonPreset.Ok, MessageIcon.Warning);
                    this.loadFailed = true;
                }
                else
                {
                    this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_OpenDataFileFailed"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), this.filePath, MessageButtonPreset.Ok, MessageIcon.Warning);
                    this.loadFailed = true;
                }
            }

            // Runs on success and on failure alike, because exceptions are caught above.
            this.UnlockCommunication();

            operationCallback?.Invoke();
        }

        /// <summary>
        /// Callback method of the RefreshValues. Called after RefreshValues is finished.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // The user has already seen a warning in RefreshValuesSync, so the UIP closes here
            // with no second message.
            if (this.loadFailed)
            {
                this.UipTools.CloseUip();
                return;
            }

            FieldDeviceInfo deviceInfo = this.UipTools.Device.DeviceInformation;
            // With no header the default DeviceType is used; the null-header branch below is
            // checked first, so this value is never compared in that case.
            DeviceType dbDeviceType = this.header == null ? default(DeviceType) : DeviceTypeProvider.GetDeviceType(this.header.ProtocolType, this.header.Manufacturer, this.header.DeviceType);
            // The connected device's type comes from the same three keys, so the two types compare
            // like for like.
            DeviceType deviceType = DeviceTypeProvider.GetDeviceType(deviceInfo.Protocol, deviceInfo.ManufacturerId, deviceInfo.DeviceType);

            string caption = string.Empty;
            string message = string.Empty;
            string details = string.Empty;

            // The checks run in order, and only the first mismatch sets the message.
            if (this.header == null)
            {
                // Database header cannot be read.
                caption = ResourceManager.FindString("STR_OpenDataFileFailed");
                message = ResourceManager.FindString("STR_DatabaseHeaderReadError");
            }
            else if (this.header.Manufacturer != deviceInfo.ManufacturerId)
            {
                // Database holds data from different device manufacturer.
                caption = ResourceManager.FindString("STR_OpenDataFileFailed");
                // The message reports the database's manufacturer.
                message = string.Format(ResourceManager.FindString("STR_DatabaseManufacturerMismatchMsg"), this.header.Manufacturer);
            }
            else if (dbDeviceType != deviceType)
            {
                // Database holds data from different device type.
                caption = ResourceManager.FindString("STR_OpenDataFileFailed");
                // The message reports the database's raw device type.
                message = string.Format(ResourceManager.FindString("STR_DatabaseDeviceTypeMismatchMsg"), this.header.DeviceType);
            }
            else if (!this.header.DeviceRevision.Equals(deviceInfo.GswRevision))
            {
                // Database holds data from different device firmware version.
                FieldDeviceInfo newDeviceInfo = new SolmeraFieldDeviceInfo(deviceInfo.Protocol, deviceInfo.ManufacturerId, deviceInfo.DeviceType, deviceInfo.DeviceRevision, this.header.DeviceRevision, deviceInfo.UipVersion);
                this.UipTools.Device.LoadDeviceInfo(newDeviceInfo, this.UipTools.DeviceAssembly);
                // Whether the reload worked is judged only from the model state afterwards; when
                // it is FirmwareIdentified, no message is set and startup goes on.
                if (this.UipTools.Device.Model.DeviceState != FieldDeviceState.FirmwareIdentified)
                {
                    caption = ResourceManager.FindString("STR_CantInitializeRadarMaster");
                    message = ResourceManager.FindString("STR_RadarMasterWillBeClosedCheckDeviceFilesAvailabilityAndTryAgainMsg");
                    // The details name the database revision whose device files could not be
                    // loaded.
                    details = string.Format(ResourceManager.FindString("STR_ErrorLoadingDeviceFilesMsg"), this.header.DeviceRevision);
                }
            }

            // A non-empty message is the only error signal; caption and details are used only with
            // it.
            if (!string.IsNullOrEmpty(message))
            {
                // Hides the open dialog before the warning.
                this.UipTools.Dialog.Hide();
                this.UipTools.Dialog.Message.ShowModal(caption, message, details, MessageButtonPreset.Ok, MessageIcon.Warning);
                this.UipTools.CloseUip();
            }
            else
            {
                // The load page's Navigate takes everything after the first backslash, so it gets
                // back this same filePath.
                this.UipTools.Navigation.ExecuteNavigate("DiagEchoCurveStartupDeviceLoad\\" + this.filePath);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Checks if settings file can be written and refreshes the settings to new decimal place, units and column visibility.
        /// </summary>
        private void RefreshSettings()
        {
            // The cast assumes the UIP settings are GeneralUipSettings; any other type throws
            // here.
            GeneralUipSettings settings = (GeneralUipSettings)this.UipTools.Settings;

            settings.ReadSettings();

            // The switch flips visibility, so it is called only when the menu state and the
            // setting differ.
            if (this.UipTools.Navigation.Menu.IsOptionalShown != settings.ShowMoreOptions)
            {
                this.UipTools.Navigation.Menu.SwitchOptionalItemsVisibility();
            }

            // Translates again after the settings are read.
            this.UipTools.Localization.Translate();

            var fileService = (IUiFileAccessService)this.UipTools.FileAccess;
            // The file service is set up on RestoreFolderPath before the check; the messages below
            // show its RootDataFolderPath.
            fileService.Init(settings.RestoreFolderPath);

            FileCheckState state = settings.SaveSettingsCheckFile();
            string details = string.Empty;

            switch (state)
            {
                case FileCheckState.NoAccessRights:
                    Logger.Trace(TraceLevel.Error, "Path not found error while saving settings file.");
                    details = ResourceManager.FindString("STR_CantAccessSettingsFileDetailsBegin") + " '" + fileService.RootDataFolderPath + "'. " + ResourceManager.FindString("STR_CantAccessSettingsFileDetailsEnd");
                    this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantAccessSettingsFile"), ResourceManager.FindString("STR_CantAccessSettingsFileMessage"), details, MessageButtonPreset.Ok, MessageIcon.Warning);

                    // The progress dialog is shown again after the message, because the refresh
                    // goes on.
                    this.UipTools.Dialog.Progress.Show();
                    break;
                case FileCheckState.PathNotFound:
                    Logger.Trace(TraceLevel.Error, "Settings file is read only.");
                    this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantSaveSettingsFile"), ResourceManager.FindString("STR_CantSaveSettingsFileMessage"), ResourceManager.FindString("STR_CantSaveSettingsFileDetails") + " '" + fileService.RootDataFolderPath + "'.", MessageButtonPreset.Ok, MessageIcon.Warning);
                    this.UipTools.Dialog.Progress.Show();
                    break;
                // A writable settings file needs no message.
                case FileCheckState.Ok:
                    break;
                // Any other state gets the same access warning as NoAccessRights.
                default:
                    Logger.Trace(TraceLevel.Error, "Error while saving settings file.");
                    details = ResourceManager.FindString("STR_CantAccessSettingsFileDetailsBegin") + " '" + fileService.RootDataFolderPath + "'. " + ResourceManager.FindString("STR_CantAccessSettingsFileDetailsEnd");
                    this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_CantAccessSettingsFile"), ResourceManager.FindString("STR_CantAccessSettingsFileMessage"), details, MessageButtonPreset.Ok, MessageIcon.Warning);
                    this.UipTools.Dialog.Progress.Show();
                    break;
            }
        }

        #endregion
    }
}
