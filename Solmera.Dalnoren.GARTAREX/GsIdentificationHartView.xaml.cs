/*
 * Code-behind that loads the XAML layout, then checks its resources with ResourceManager.
 */
namespace Solmera.Dalnoren.GARTAREX
{
	using Solmera.Dalnoren.UI;

	public partial class GsIdentificationHartView
	{
		public GsIdentificationHartView()
		{
			this.InitializeComponent();

			ResourceManager.CheckResources(this);
		}
	}
}
