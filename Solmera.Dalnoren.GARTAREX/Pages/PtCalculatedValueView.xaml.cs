/*
 * Loads the calculated-value view's markup and checks its localized resources.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
	public partial class PtCalculatedValueView : LocalizableView
	{
		public PtCalculatedValueView()
		{
			InitializeComponent();
			ResourceManager.CheckResources(this);
		}
	}
}
