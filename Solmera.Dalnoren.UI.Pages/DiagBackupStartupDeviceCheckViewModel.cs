/*
 * Checks a backup file against the connected device before a restore. Navigate takes the file path
 * from the navigation path. The synchronous refresh reloads settings, reads the backup header into
 * fields, unlocks communication and calls the operation callback. The refresh callback then uses
 * those fields. It closes the UIP if the read failed, the device types differ, the software
 * revision is missing, or device files for a different revision fail to load. Otherwise it
 * navigates to the backup load page with the same file path. The fields are the only state passed
 * between the two refresh phases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Pages;
using FileAccess = Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class DiagBackupStartupDeviceCheckViewModel : DevicePageBase
    {
        /// <summary>
        /// Set in RefreshValuesSync when the backup cannot be read, and checked first in
        /// RefreshValuesCallback.
        /// </summary>
        private bool loadFailed = false;

        private string filePath = string.Empty;
        private string gswRevision = string.Empty;
        /// <summary>
        /// Holds the device type string from the backup header, not the connected device's type.
        /// </summary>
        private string deviceType = string.Empty;

        public DiagBackupStartupDeviceCheckViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Startup";
        }

        #region Public properties

        public override string Name
        {
            get
            {
                return NameProvider.DiagBackupStartupDeviceCheck;
            }
        }

        #endregion
        #region Overridden methods

        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            if (path.Contains("\\"))
            {
                filePath = path.Substring(path.IndexOf("\\") + 1);
            }

            // The file part has already been taken from the path, so the base receives an empty
            // path.
            base.Navigate(string.Empty, isBackAvailable, currentPage, history);
        }

        public override bool RefreshValues(Action operationCallback)
        {
            // The progress dialog is shown before the base refresh starts.
            base.UipTools.Dialog.Progress.Show();
            return base.RefreshValues(operationCallback);
        }

        protected override void RefreshValuesSync(Action operationCallback)
        {
            // RefreshSettings runs before the read. Among other steps, it initialises the file
            // access service with the restore folder from the settings.
            this.RefreshSettings();

            base.UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_Reading") + " " + filePath + "...");

            var fileReader = new BackupFileReader(base.UipTools);
            // On success, only the header's device type and version are kept. On failure, the flag
            // is set and the modal shows the file path as its details.
            if (fileReader.Read(filePath))
            {
                deviceType = fileReader.Header.DeviceType;
                gswRevision = fileReader.Header.Version;
            }
            else
            {
                loadFailed = true;
                MessageResult result = base.UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_RestoreConfigurationFailed"),
                    ResourceManager.FindString("STR_CantSaveFileNoAccess"),
                    filePath,
                    MessageButtonPreset.Ok,
                    MessageIcon.Info);
            }

            // Communication is unlocked and the callback is invoked whether or not the read
            // succeeded.
            base.UnlockCommunication();

            if (operationCallback != null)
            {
                operationCallback();
            }
        }

        protected override void RefreshValuesCallback()
        {
            // A failed read closes the UIP before any device comparison, because the header fields
            // would still be empty.
            if (loadFailed)
            {
                base.UipTools.CloseUip();
                return;
            }

            var uipDevInfo = base.UipTools.Device.DeviceInformation;
            // The file's type comes from its header string. The device's type comes from the
            // connected device's protocol, manufacturer id and device type, so both sides resolve
            // through DeviceTypeProvider before comparison.
            DeviceType typeFile = DeviceTypeProvider.GetDeviceType(deviceType);
            DeviceType typeUip = DeviceTypeProvider.GetDeviceType(uipDevInfo.Protocol, uipDevInfo.ManufacturerId, uipDevInfo.DeviceType);
            if (typeFile != typeUip)
            {
                MessageResult result = base.UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_RestoreConfigurationFailed"),
                    string.Format(ResourceManager.FindString("STR_RestoreDeviceTypeMismatchMsg"), deviceType),
                    string.Empty,
                    MessageButtonPreset.Ok,
                    MessageIcon.Info);

                base.UipTools.CloseUip();
                return;
            }

            var uipGswRevision = base.UipTools.Device.DeviceInformation.GswRevision;

            string messageLabel = string.Empty;
            string messageText = string.Empty;
            string messageDetails = string.Empty;

            // An empty revision in the header is treated as a read error, and the UIP is closed.
            if (String.IsNullOrEmpty(gswRevision))
            {
                base.UipTools.Dialog.Progress.Hide();
                messageLabel = ResourceManager.FindString("STR_CantInitializeRadarMaster");
                messageText = ResourceManager.FindString("STR_RadarMasterWillBeClosedCheckConnectionAndTryAgainMsg");
                messageDetails = ResourceManager.FindString("STR_ErrorReadingGaugeSoftwareRevisionMsg");
                MessageResult result = base.UipTools.Dialog.Message.ShowModal(
                    messageLabel, messageText, messageDetails,
                    MessageButtonPreset.Ok,
                    MessageIcon.Info);

                base.UipTools.CloseUip();
                return;
            }

            // string.Equals is an ordinal, case-sensitive comparison. For example, "1.2.0" against
            // "1.2.1" takes this branch, while equal revisions skip it and go straight to
            // navigation.
            if (!gswRevision.Equals(uipDevInfo.GswRevision))
            {
                // Load device info using data from backup file
                FieldDeviceInfo fileDevInfo = new SolmeraFieldDeviceInfo(
                        uipDevInfo.Protocol,
                        uipDevInfo.ManufacturerId,
                        uipDevInfo.DeviceType,
                        uipDevInfo.DeviceRevision,
                        gswRevision,
                        uipDevInfo.UipVersion);
                // The device info is reloaded with the backup's revision, and every other field is
                // taken from the connected device.
                base.UipTools.Device.LoadDeviceInfo(fileDevInfo, base.UipTools.DeviceAssembly);

                // Any state other than Idle after the reload counts as a failure to load device
                // files for that revision.
                if (base.UipTools.Device.Model.DeviceState != FieldDeviceState.Idle)
                {
                    base.UipTools.Dialog.Progress.Hide();
                    messageLabel = ResourceManager.FindString("STR_CantInitializeRadarMaster");
                    messageText = ResourceManager.FindString("STR_RadarMasterWillBeClosedCheckDeviceFilesAvailabilityAndTryAgainMsg");
                    messageDetails = String.Format(ResourceManager.FindString("STR_ErrorLoadingDeviceFilesMsg"), gswRevision);
                    MessageResult result = base.UipTools.Dialog.Message.ShowModal(
                        messageLabel, messageText, messageDetails,
                        MessageButtonPreset.Ok,
                        MessageIcon.Info);

                    base.UipTools.CloseUip();
                    return;
                }
            }

            // The target path is the load page name, then PostPathSeparator, then the same file
            // path, so the next page receives the file being restored.
            base.UipTools.Navigation.ExecuteNavigate(NameProvider.DiagBackupStartupDeviceLoad + Constants.Navigation.PostPathSeparator + filePath, false);
        }

        /// <summary>
        /// Reads the general settings, aligns the optional menu items with them, translates the UI
        /// and initialises file access with the restore folder. It then checks the settings file.
        /// Every error branch logs, shows a modal and shows progress again, and none stops the
        /// caller, so the backup read still goes ahead.
        /// </summary>
        private void RefreshSettings()
        {
            var generalSettings = (GeneralUipSettings)base.UipTools.Settings;
            generalSettings.ReadSettings();
            // SwitchOptionalItemsVisibility toggles the items, so it is called only when the
            // current state differs from the setting.
            if (base.UipTools.Navigation.Menu.IsOptionalShown != generalSettings.ShowMoreOptions)
            {
                base.UipTools.Navigation.Menu.SwitchOptionalItemsVisibility();
            }

            base.UipTools.Localization.Translate();

            var fileAccessSrv = (IUiFileAccessService)base.UipTools.FileAccess;
            fileAccessSrv.Init(generalSettings.RestoreFolderPath);
            // An OK result needs no action. PathNotFound, Readonly and any other state each lead
            // to a message that includes the root data folder path.
            var stateSettings = generalSettings.SaveSettingsCheckFile();
            string MsgText = string.Empty;
            switch (stateSettings)
            {
                case FileCheckState.PathNotFound:
                    Logger.Trace(TraceLevel.Error, "Path not found error while saving settings file.");
                    MsgText = ResourceManager.FindString("STR_CantAccessSettingsFileDetailsBegin") + " '" + fileAccessSrv.RootDataFolderPath + "'. " + ResourceManager.FindString("STR_CantAccessSettingsFileDetailsEnd");
                    base.UipTools.Dialog.Message.ShowModal(
                        ResourceManager.FindString("STR_CantAccessSettingsFile"),
                        ResourceManager.FindString("STR_CantAccessSettingsFileMessage"),
                        MsgText,
                        MessageButtonPreset.Ok, MessageIcon.Info);
                    // Progress is shown again after the modal, because the file read that follows
                    // runs under the progress dialog.
                    base.UipTools.Dialog.Progress.Show();
                    return;

                case FileCheckState.Readonly:
                    Logger.Trace(TraceLevel.Error, "Settings file is read only.");
                    base.UipTools.Dialog.Message.ShowModal(
                        ResourceManager.FindString("STR_CantSaveSettingsFile"),
                        ResourceManager.FindString("STR_CantSaveSettingsFileMessage"),
                        ResourceManager.FindString("STR_CantSaveSettingsFileDetails") + " '" + fileAccessSrv.RootDataFolderPath + "'.",
                        MessageButtonPreset.Ok, MessageIcon.Info);
                    base.UipTools.Dialog.Progress.Show();
                    break;
                case FileCheckState.OK:
                    break;
                default:
                    Logger.Trace(TraceLevel.Error, "Error while saving settings file.");
                    MsgText = ResourceManager.FindString("STR_CantAccessSettingsFileDetailsBegin") + " '" + fileAccessSrv.RootDataFolderPath + "'. " + ResourceManager.FindString("STR_CantAccessSettingsFileDetailsEnd");
                    base.UipTools.Dialog.Message.ShowModal(
                        ResourceManager.FindString("STR_CantAccessSettingsFile"),
                        ResourceManager.FindString("STR_CantAccessSettingsFileMessage"),
                        MsgText,
                        MessageButtonPreset.Ok, MessageIcon.Info);
                    base.UipTools.Dialog.Progress.Show();
                    break;
            }
        }

        #endregion
    }
}
