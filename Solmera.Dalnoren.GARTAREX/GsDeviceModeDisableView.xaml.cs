/*
 * Code-behind for the device-mode disable page: loads the XAML layout, then has ResourceManager
 * check this view's resources.
 */
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.GARTAREX
{
  public partial class GsDeviceModeDisableView : LocalizableView
  {
    public GsDeviceModeDisableView()
    {
      InitializeComponent();
      ResourceManager.CheckResources(this);
    }
  }
}
