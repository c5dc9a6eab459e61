namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using Solmera.Dalnoren.Database;
    using Solmera.Dalnoren.Database.GARTAREX;
    using Solmera.Dalnoren.Framework;

    /// <summary>
    /// Startup page that takes its status bar data from the database header held in
    /// CustomTools["DataManager"], then navigates to DiagEchoCurve.
    /// </summary>
    public class DiagEchoCurveStartupDeviceLoadViewModel : DevicePageBase
    {
        #region Private fields

        private string filePath = string.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagEchoCurveStartupDeviceLoadViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">UipTools</param>
        /// <param name="parentPage">Parent page</param>
        public DiagEchoCurveStartupDeviceLoadViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Init title
            this.Label.Reference = "STR_Startup";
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
        public override string Name => "DiagEchoCurveStartupDeviceLoad";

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
                // The text after the first backslash is stored, and an empty path goes to the
                // base. filePath is not read anywhere else in this class.
                this.filePath = path.Substring(path.IndexOf("\\") + 1);
            }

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
            // Nothing is restored here; the values shown come from the database rather than from a
            // file.
            this.Parameters.ForceRefresh();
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

            // The direct cast throws if the "DataManager" entry is of another type.
            DatabaseManager databaseManager = (DatabaseManager)this.UipTools.CustomTools["DataManager"];
            DbHeader header = databaseManager.GetHeader();

            // Set status bar & header information and show the page.
            IRootPage rootPage = (IRootPage)this.UipTools.Navigation.RootPage;
            // A new info object is built on every callback, so no field from an earlier run is
            // carried over.
            StatusBarViewModelInfo statusBarInfo = new StatusBarViewModelInfo();
            if (!string.IsNullOrEmpty(header.Tag))
            {
                statusBarInfo.Tag = header.Tag;
            }

            statusBarInfo.UipVersion = this.UipTools.Device.DeviceInformation.UipVersion;
            statusBarInfo.Protocol = ProtocolTypeProvider.GetShortName(header.ProtocolType);
            // The device type is resolved from protocol, manufacturer and device type together.
            DeviceType deviceType = DeviceTypeProvider.GetDeviceType(header.ProtocolType, header.Manufacturer, header.DeviceType);
            statusBarInfo.DeviceType = DeviceTypeProvider.GetFullName(deviceType);
            statusBarInfo.SoftwareRevision = IniFileInfo.FromConvertedString(header.DeviceRevision).FormattedVersionString;
            statusBarInfo.SerialNumber = header.SerialNumber;
            statusBarInfo.ModelCode = header.ModelCode;
            // The status bar is replaced before the progress dialog is hidden and the page moves
            // on.
            rootPage.StatusBar = new StatusBarViewModel(this.UipTools, (IPage)rootPage, statusBarInfo);
            rootPage.StatusBar.Init();

            // Hide animated dialog.
            this.UipTools.Dialog.Progress.Hide();

            this.UipTools.Navigation.ExecuteNavigate("DiagEchoCurve");
        }

        #endregion
    }
}
