/*
 * Tab page for communication settings. It holds one Bluetooth sub-page, which is built from three
 * device parameters (radio status, connection status and radio UID), and opens on that page.
 */
using System.Linq;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    public class CommunicationsViewModel : TabbedDevicePageBase
    {
        public CommunicationsViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Communications";

            // sub-pages
            Pages.Add(new BluetoothViewModelBuilder(uipTools, this)
                .SetBluetoothParameters("CM_BLE-ble_radio_status", "CM_BLEComInfo-ble_connection_status", "CM_BLEComInfo-ble_radio_uid_0")
                .Build());

            // Pages.First() depends on the Bluetooth page being added just above; on an empty list
            // it would throw.
            CurrentPageInternal = Pages.First();
        }

        public override string Name => "Communications";
    }
}
