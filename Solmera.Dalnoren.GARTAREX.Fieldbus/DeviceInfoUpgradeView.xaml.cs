/*
 * Code-behind for a localizable view: builds the XAML content, then checks its resources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus {
	public partial class DeviceInfoUpgradeView : LocalizableView {
		public DeviceInfoUpgradeView() {
			this.InitializeComponent();
			ResourceManager.CheckResources(this);
		}
	}
}
