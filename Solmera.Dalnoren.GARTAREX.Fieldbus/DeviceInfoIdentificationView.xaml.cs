/*
 * Code-behind for a localizable view: builds the XAML content, then checks its resources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus {
	public partial class DeviceInfoIdentificationView : LocalizableView {
		/// <summary>
		/// Resources are checked only after InitializeComponent has created the XAML content.
		/// </summary>
		public DeviceInfoIdentificationView() {
			this.InitializeComponent();
			ResourceManager.CheckResources(this);
		}
	}
}
