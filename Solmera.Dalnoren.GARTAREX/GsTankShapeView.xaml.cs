using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// First page of the PlanMate that sets the tank shape.
	/// </summary>
	public partial class GsTankShapeView : LocalizableView
	{
		public GsTankShapeView()
		{
			// Resources are checked only after InitializeComponent has loaded the XAML content.
			InitializeComponent();
			ResourceManager.CheckResources(this);
		}
	}
}
