/*
 * Code-behind for the device-mode enable page: loads the XAML layout, then checks this view's
 * resources.
 */
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.GARTAREX
{
  public partial class GsDeviceModeEnableView : LocalizableView
  {
    public GsDeviceModeEnableView()
    {
      InitializeComponent();
      ResourceManager.CheckResources(this);
    }
  }
}
