/*
 * Guided setup view code-behind: builds its XAML, then passes itself to
 * ResourceManager.CheckResources.
 */
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
	public partial class GuidedSetupView : LocalizableView
	{
		public GuidedSetupView()
		{
			InitializeComponent();
			ResourceManager.CheckResources( this );
		}
	}
}
