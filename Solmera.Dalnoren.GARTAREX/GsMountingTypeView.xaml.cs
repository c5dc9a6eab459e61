using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;
using System.Windows;

namespace Solmera.Dalnoren.GARTAREX
{
  /// <summary>
  ///   View of the guided setup mounting type page.
  /// </summary>
  public partial class GsMountingTypeView : LocalizableView
  {
    /// <summary>
    ///   Initializes a new instance of the GsMountingTypeView class.
    /// </summary>
    public GsMountingTypeView()
    {
      // Builds the XAML-defined content first, so the resource check that follows inspects the
      // loaded view.
      this.InitializeComponent();

      // Check resources.
      ResourceManager.CheckResources(this);
    }
  }
}
