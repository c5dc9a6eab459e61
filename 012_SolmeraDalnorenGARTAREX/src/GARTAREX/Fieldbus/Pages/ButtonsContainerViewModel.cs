using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    /// <summary>
    /// The container page ("Container\&lt;page&gt;"): shows the single page that the second level of the path names,
    /// e.g. a page that a button of another page opens, with that page's label.
    /// </summary>
    public class ButtonsContainerViewModel : TabbedDevicePageBase
    {
        #region Constructors And Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonsContainerViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public ButtonsContainerViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Container";
        }

        #endregion

        #region Public Overrides

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Container"; }
        }

        /// <summary>
        /// Creates the page the path names ("Container\&lt;page&gt;") and shows it.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="isBackAvailable">True if the user may go back.</param>
        /// <param name="currentPage">The page shown now.</param>
        /// <param name="history">The navigation history.</param>
        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            IPage currentPageTmp = null;

            string[] levels = path.Split('\\');
            if (levels.Count() > 1)
            {
                switch (levels[1])
                {
                    //CONFIGURE
                    case "General":
                        currentPageTmp = new DeviceSetupGeneralViewModel(UipTools, this);
                        break;

                    case "Antenna":
                        currentPageTmp = new GsAntennaViewModel(UipTools, this, false);
                        break;

                    case "Security":
                        currentPageTmp = new DeviceSetupSecurityViewModelBuilder(UipTools, this)
                            .DeviceOptions("DeviceInfo-SwFuncActive")
                            .WriteProtection("Status-WriteProtectStatus", "IsWriteProtectedSoftware", "IsWriteProtectedHardware")
                            .Build();
                        break;

                    //INFORMATION
                    case "Revisions":
                        currentPageTmp = new DeviceInfoRevisionsViewModel(UipTools, this);
                        break;

                    case "MoreSoftwareRevisions":
                        currentPageTmp = new MoreSoftwareRevisionsFieldbusViewModelBuilder(UipTools, this)
                            .TransmitterApplicationRevision("BoardInfo-McuC_FirmwareVersion")
                            .TransmitterBootRevision("BoardInfo-McuC_BootVersion")
                            .SensorModuleApplicationRevision("BoardInfo-McuP_FirmwareVersion")
                            .SensorModuleBootRevision("BoardInfo-McuP_BootVersion")
                            .FieldbusOutputBoardApplicationRevision("BoardInfo-McuH_FirmwareVersion")
                            .Build();
                        break;

                    case "Upgrade":
                        currentPageTmp = new DeviceInfoUpgradeViewModel(UipTools, this);
                        break;
                }
            }

            if (currentPageTmp == null)
            {
                currentPageTmp = new EmptyViewModel(UipTools, this);
            }

            CurrentPageInternal = currentPageTmp;
            Label.Reference = currentPageTmp.Label.Reference;
            history[history.Count - 1].Label.Reference = currentPageTmp.Label.Reference;

            base.Navigate(string.Empty, isBackAvailable, currentPage, history);
        }

        #endregion
    }
}
