/*
 * Builds the upgrade page. It registers one dynamic parameter and, once at construction, decides
 * whether the smart proof test part is shown by comparing the device's GSW revision file info
 * against a fixed minimum. Nothing shown recomputes that flag later.
 */
using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    public class DeviceInfoUpgradeViewModel : DevicePageBase
    {
        #region Constructors

        public DeviceInfoUpgradeViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Upgrade";

            this.Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.Dynamic);

            string gswRevision = ((SolmeraFieldDeviceInfo)this.UipTools.Device.DeviceInformation).GswRevision;
            // The file name is built from the revision text; for example, a revision of "X" gives
            // "File_X.ini".
            IniFileInfo currentGswFileInfo = new IniFileInfo("File_" + gswRevision + ".ini", DeviceFileLocationType.MemorySystemAndFileSystem);
            IniFileInfo minimumSmartProofTestFileInfo = new IniFileInfo("File_1C0.ini", DeviceFileLocationType.MemorySystemAndFileSystem);

            // True when the current file info compares equal to or greater than File_1C0.ini.
            this.IsSmartProofTestVisible = (currentGswFileInfo.CompareTo(minimumSmartProofTestFileInfo) >= 0);
        }

        #endregion

        #region Public Properties

        public override string Name
        {
            get { return "Upgrade"; }
        }

        /// <summary>
        /// An auto-property, so setting it later raises no change notification.
        /// </summary>
        public bool IsSmartProofTestVisible
        {
            get;
            set;
        }

        #endregion
    }
}
