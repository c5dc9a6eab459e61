/*
 * Startup page that reads the device hardware configuration and uses one bit of it to show or hide
 * the Communications menu entry. The constructor registers the parameter for reading. On each
 * value refresh, the override runs the base refresh first and then updates the menu entry.
 */
using System.Linq;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    public class ConfigStartupDeviceSpecificViewModel : StartupViewModelBase
    {
        private const string DeviceConfigParameter = @"DeviceInfo-DeviceHWConfig";

        public ConfigStartupDeviceSpecificViewModel(UipUiTools uipTools, IPage parentPage, StartupInitInfo initInfo)
            : base(uipTools, parentPage, initInfo)
        {
            Parameters.AddParameter(DeviceConfigParameter, ParameterHandling.Read);
        }

        public override string Name => "StartupDeviceSpecific";

        protected override void RefreshValuesCallback()
        {
            base.RefreshValuesCallback();

            UpdateCommunicationsItem();
        }

        private void UpdateCommunicationsItem()
        {
            var deviceHwConfig = (uint)Parameters[DeviceConfigParameter].DeviceValue;

            var communicationsEntry = UipTools.Navigation.Menu.MenuItems.First(i => i.Name == "Communications");
            // Bit 0x4000 decides visibility: a config of 0x4001 shows the entry and 0x0001 hides
            // it. First throws if no entry has this name, and UserInterfaceViewModel defines one
            // only in offline mode.
            communicationsEntry.IsVisible = (deviceHwConfig & 0x4000u) != 0;
        }
    }
}
