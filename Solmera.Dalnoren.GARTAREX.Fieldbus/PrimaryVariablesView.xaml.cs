/*
 * Code-behind for a localizable view: builds the XAML content, then checks its resources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus {
	public partial class PrimaryVariablesView : LocalizableView {
		public PrimaryVariablesView() {
			this.InitializeComponent();
			ResourceManager.CheckResources(this);
		}
	}
}
