/*
 * Code-behind for the general device setup view: builds its XAML content, then passes itself to
 * ResourceManager.CheckResources.
 */
using System.Windows;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
	public partial class DeviceSetupGeneralView : LocalizableView
    {
		public DeviceSetupGeneralView()
		{
			InitializeComponent();
			ResourceManager.CheckResources( this );
		}

    }
}
