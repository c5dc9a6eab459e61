using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// The first startup page of the device mode: reads the UIP settings and applies them (more options shown or
    /// not, language, data folder), checks that the settings file can be written, then goes on to the next startup page.
    /// </summary>
    public class StartupRefreshSettingsViewModel : StartupViewModelBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="StartupRefreshSettingsViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">UipTools</param>
        /// <param name="parentPage">Parent page</param>
        /// <param name="initInfo">Init info (the next startup page)</param>
        public StartupRefreshSettingsViewModel(UipUiTools uipTools, IPage parentPage, StartupInitInfo initInfo)
            : base(uipTools, parentPage, initInfo)
        {
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets internal name of the page.
        /// </summary>
        public override string Name
        {
            get
            {
                return NameProvider.StartupRefreshSettings;
            }
        }

        #endregion

        #region Overridden methods

        /// <summary>
        /// Reads and applies the settings (runs off the UI thread).
        /// </summary>
        /// <param name="operationCallback">Completion of the operation.</param>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // The settings are read and applied before communication is unlocked, and the callback
            // reports completion only after both steps.
            this.RefreshSettings();

            this.UnlockCommunication();

            // The callback is optional; a null callback just skips the completion notice.
            if (operationCallback != null)
            {
                operationCallback();
            }
        }

        #endregion

        #region Private methods

        private void RefreshSettings()
        {
            // The direct cast throws InvalidCastException if the settings object is not a
            // GeneralUipSettings. ReadSettings must run before ShowMoreOptions is compared below.
            var generalSettings = (GeneralUipSettings)this.UipTools.Settings;
            generalSettings.ReadSettings();
            // SwitchOptionalItemsVisibility toggles the current state, so it is only called when
            // the menu differs from the setting. Calling it on a match would flip the menu away
            // from the setting.
            if (this.UipTools.Navigation.Menu.IsOptionalShown != generalSettings.ShowMoreOptions)
            {
                this.UipTools.Navigation.Menu.SwitchOptionalItemsVisibility();
            }

            // Runs after ReadSettings so that the language just read is applied.
            this.UipTools.Localization.Translate();

            var fileAccessSrv = (IUiFileAccessService)this.UipTools.FileAccess;
            // The file service is initialised with the folder from the settings before the check,
            // so the check and the path shown in the dialogs refer to that folder.
            fileAccessSrv.Init(generalSettings.DefaultSavePath);
            var stateSettings = generalSettings.SaveSettingsCheckFile();
            string msgText;
            // OK goes on silently. Any other state is logged as an error and shown as a modal
            // message, and the progress dialog is shown again afterwards.
            switch (stateSettings)
            {
                case FileCheckState.OK:
                    break;

                case FileCheckState.Readonly:
                    Logger.Trace(TraceLevel.Error, "Settings file is read only.");
                    this.UipTools.Dialog.Message.ShowModal(
                        ResourceManager.FindString("STR_CantSaveSettingsFile"),
                        ResourceManager.FindString("STR_CantSaveSettingsFileMessage"),
                        ResourceManager.FindString("STR_CantSaveSettingsFileDetails") + " '" + fileAccessSrv.RootDataFolderPath + "'.",
                        MessageButtonPreset.Ok,
                        MessageIcon.Info);
                    // Shown again after the modal message so the startup progress stays visible.
                    this.UipTools.Dialog.Progress.Show();
                    break;

                // Every state other than OK and Readonly, including any added later, is reported
                // as an access failure. The actual state is written to the log.
                default:
                    Logger.Trace(TraceLevel.Error, "Error while saving settings file: {0}.", stateSettings);
                    msgText = ResourceManager.FindString("STR_CantAccessSettingsFileDetailsBegin") + " '" + fileAccessSrv.RootDataFolderPath + "'. " + ResourceManager.FindString("STR_CantAccessSettingsFileDetailsEnd");
                    this.UipTools.Dialog.Message.ShowModal(
                        ResourceManager.FindString("STR_CantAccessSettingsFile"),
                        ResourceManager.FindString("STR_CantAccessSettingsFileMessage"),
                        msgText,
                        MessageButtonPreset.Ok,
                        MessageIcon.Info);
                    this.UipTools.Dialog.Progress.Show();
                    break;
            }
        }

        #endregion
    }
}
