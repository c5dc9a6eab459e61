/*
 * Sets up the upgrade page with a read-only DeviceInfo-SwFuncActive parameter and decides once, at
 * construction, whether the smart proof test is shown. The decision compares an ini file info
 * named from the device's GswRevision with a fixed reference file info.
 */
namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
 
    public class MaintenanceUpgradeViewModel : DevicePageBase
    {
        public MaintenanceUpgradeViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Upgrade";

            this.Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.ReadOnly);

            string gswRevision = ((SolmeraFieldDeviceInfo)this.UipTools.Device.DeviceInformation).GswRevision;
            IniFileInfo file1 = new IniFileInfo("File_" + gswRevision + ".ini", DeviceFileLocationType.SpecialCharDefined);
            IniFileInfo file2 = new IniFileInfo("File_1C0.ini", DeviceFileLocationType.SpecialCharDefined);

            // Visible when the revision's file info compares equal to or after the reference;
            // nothing recomputes the property later.
            this.IsSmartProofTestVisible = file1.CompareTo(file2) >= 0;
        }

        public override string Name
        {
            get
            {
                return "Upgrade";
            }
        }

        public bool IsSmartProofTestVisible { get; set; }
    }
}
