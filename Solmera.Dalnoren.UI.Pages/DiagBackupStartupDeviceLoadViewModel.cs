namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls.Dialog;

    /// <summary>
    /// Startup page that loads a backup file instead of reading the live device. It fills the
    /// status bar from the file header, then navigates to DiagOverview.
    /// </summary>
    public class DiagBackupStartupDeviceLoadViewModel : DevicePageBase
    {
        #region Private fields

        private readonly string modelCodeParameterName = string.Empty;
        private readonly StatusBarViewModelInfo statusBarInfo = new StatusBarViewModelInfo();
        private string filePath = string.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagBackupStartupDeviceLoadViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">UipTools</param>
        /// <param name="parentPage">Parent page</param>
        /// <param name="modelCodeParameterName">Model code parameter name</param>
        public DiagBackupStartupDeviceLoadViewModel(UipUiTools uipTools, IPage parentPage, string modelCodeParameterName)
            : base(uipTools, parentPage)
        {
            // Init title
            this.Label.Reference = "STR_Startup";
            this.modelCodeParameterName = modelCodeParameterName;
            this.Parameters.AddParameter("LengthUnit_m", ParameterHandling.Normal);
            this.Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.Normal);
            this.Parameters.AddParameter("VelocityUnit_m/s", ParameterHandling.Normal);
            this.Parameters.AddParameter("TemperatureUnit_C", ParameterHandling.Normal);
        }

        #endregion

        #region DevicePageBase overrides

        /// <summary>
        /// Gets internal name of the page.
        /// </summary>
        public override string Name => "DiagBackupStartupDeviceLoad";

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
                // Everything after the first backslash is the file path, so "X\C:\dir\a.bak" gives
                // "C:\dir\a.bak". Without a backslash, filePath keeps its previous value, which
                // starts empty.
                this.filePath = path.Substring(path.IndexOf("\\") + 1);
            }

            // The base receives an empty path, so the file path part is never passed on as
            // navigation.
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
            return base.RefreshValues(operationCallback);
        }

        /// <summary>
        /// Refresh values.
        /// </summary>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Restore runs after this refresh request, so the values from the file are written
            // last.
            this.Parameters.ForceRefresh();

            // Load configuration from backup file.
            this.Restore(this.filePath);

            // Communication is unlocked only once the file values are in place.
            this.UnlockCommunication();

            operationCallback?.Invoke();
        }

        /// <summary>
        /// Callback method of the RefreshValues. Called after RefreshValues is finished.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Need to do refresh here, since for example IsReadOnly can be set or unset from file just before this,
            // and this can change items behavior.
            this.UipTools.PresentationUnits?.Update(PresentationUnitsType.AllChanged);

            // Set status bar information and show the page.
            IRootPage rootPage = (IRootPage)this.UipTools.Navigation.RootPage;
            // This uses whatever Restore put in statusBarInfo. If the read failed, it holds only
            // its defaults.
            rootPage.StatusBar = new StatusBarViewModel(this.UipTools, (IPage)rootPage, this.statusBarInfo);
            rootPage.StatusBar.Init();

            // Hide animated dialog.
            this.UipTools.Dialog.Progress.Hide();

            // Navigation happens after the progress dialog is hidden, on success and on failure
            // alike.
            this.UipTools.Navigation.ExecuteNavigate("DiagOverview");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Read file and update Settings.
        /// </summary>
        /// <param name="fileName">File path name</param>
        private void Restore(string fileName)
        {
            // Every parameter is first set to NoResponse with a null value. Parameters missing
            // from the file, or stored there with a null value, then show "No Data" rather than an
            // older value.
            IReadOnlyDictionary<string, IParameter> parameters = this.UipTools.Device.GetAllParameters();
            foreach (KeyValuePair<string, IParameter> p in parameters)
            {
                // Set "No Data" as a started default state.
                ReadResult readResult = new ReadResult(p.Value.Info.Name);
                readResult.SetResult(null, ReadStatus.NoResponse, DateTime.Now);
                p.Value.Value.SetDeviceValue(readResult);
            }

            // Load parameters from file.
            BackupFileReader readFile = new BackupFileReader(this.UipTools);
            if (readFile.Read(this.filePath))
            {
                this.statusBarInfo.UipVersion = this.UipTools.Device.DeviceInformation.UipVersion;
                ProtocolType protocol = ProtocolTypeProvider.GetProtocolType(readFile.Header.Protocol);
                this.statusBarInfo.Protocol = ProtocolTypeProvider.GetShortName(protocol);
                DeviceType deviceType = DeviceTypeProvider.GetDeviceType(readFile.Header.DeviceType);
                this.statusBarInfo.DeviceType = DeviceTypeProvider.GetFullName(deviceType);
                this.statusBarInfo.SoftwareRevision = IniFileInfo.FromConvertedString(readFile.Header.Version).FormattedVersionString;
                this.statusBarInfo.SerialNumber = readFile.Header.UnitID;

                this.statusBarInfo.IniVersion = IniFileInfo.FromConvertedString(readFile.Header.IniVersion).FormattedVersionString;
                // An empty tag in the header leaves the status bar tag at its default.
                if (!string.IsNullOrEmpty(readFile.Header.DeviceTag))
                {
                    this.statusBarInfo.Tag = readFile.Header.DeviceTag;
                }

                foreach (BackupItem item in readFile.Items)
                {
                    IParameter parameter;
                    // Backup items whose name matches no device parameter are skipped.
                    if (parameters.TryGetValue(item.Name, out parameter) == true)
                    {
                        if (item.Value != null)
                        {
                            ReadResult readResult = new ReadResult(parameter.Info.Name);
                            readResult.SetResult(item.Value, ReadStatus.Ok, DateTime.Now);
                            parameter.Value.SetDeviceValue(readResult);
                        }

                        // The model code comes from the item named by modelCodeParameterName. If
                        // that item is missing or null, ModelCode keeps its default.
                        if (item.Name.Equals(this.modelCodeParameterName) && item.Value != null)
                        {
                            this.statusBarInfo.ModelCode = item.Value.ToString();
                        }
                    }
                }
            }
            else
            {
                // After this message the page still goes on to the callback. All parameters stay
                // NoResponse and the status bar shows defaults.
                this.UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_RestoreConfigurationFailed"), ResourceManager.FindString("STR_CantSaveFileNoAccess"), this.filePath, MessageButtonPreset.Ok, MessageIcon.Warning);
            }
        }

        #endregion
    }
}
