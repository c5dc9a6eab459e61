/*
 * Backs the upgrade page: it sets the page label and fixed name, and registers the active software
 * function parameter for display only.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus {
	public class DeviceInfoUpgradeViewModel : DevicePageBase {
		public DeviceInfoUpgradeViewModel(UipUiTools uipTools, IPage parentPage)
			: base(uipTools, parentPage) {
			this.Label.Reference = "STR_Upgrade";

			this.Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.IsDisplayOnly);
		}

		public override string Name {
			get { return "Upgrade"; }
		}
	}
}
