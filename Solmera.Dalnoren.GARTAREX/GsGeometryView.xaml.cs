/*
 * Code-behind that loads the XAML layout, then checks its resources with ResourceManager.
 */
namespace Solmera.Dalnoren.GARTAREX
{
	using Solmera.Dalnoren.UI;

	public partial class GsGeometryView
	{
		public GsGeometryView()
		{
			this.InitializeComponent();

			ResourceManager.CheckResources(this);
		}
	}
}
