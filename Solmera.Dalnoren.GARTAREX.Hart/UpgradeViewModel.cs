using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Representation model of Upgrade page
    /// </summary>
    public class UpgradeViewModel : DevicePageBase
    {
        private const string MinimumGswFileName = "File_1C0.ini";
        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="isHeaderVisible">Make the header visible</param>
        public UpgradeViewModel(UipUiTools uipTools, IPage parentPage, bool isHeaderVisible)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Upgrade";
            IsHeaderVisible = isHeaderVisible;

            Parameters.AddParameter("DeviceInfo-SwFuncActive");

            var gswParameter = UipTools.Device.DeviceInformation.GswRevision;
            // The file name comes from the device's GSW revision; a revision "1D0" gives
            // "File_1D0.ini".
            IniFileInfo gswIniFileInfo = new IniFileInfo(string.Concat("File_", gswParameter, ".ini"), DeviceFileLocationType.DeviceTypeFile);
            IniFileInfo iniFileInfo = new IniFileInfo(MinimumGswFileName, DeviceFileLocationType.DeviceTypeFile);
            // Both files use the device-type location, so only the names differ in the comparison.
            // Smart proof test is shown only when the device's file ranks at or above the minimum
            // file under IniFileInfo's ordering.
            IsSmartProofTestVisible = gswIniFileInfo.CompareTo(iniFileInfo) >= 0;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Upgrade"; }
        }

        public bool IsHeaderVisible { get; }

        public bool IsSmartProofTestVisible { get; }
    }
}
