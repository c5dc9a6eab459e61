/*
 * Code-behind for the enable-safety-mode page: initializes the XAML-defined layout, then has
 * ResourceManager check the view's resources.
 */
using System.Windows;
using System.Windows.Controls;

using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.GARTAREX
{
  public partial class GsEnableSafetyModeView : LocalizableView
  {
    public GsEnableSafetyModeView()
    {
      InitializeComponent();
      ResourceManager.CheckResources( this );
    }
  } 
}
