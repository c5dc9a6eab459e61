using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX
{
  /// <summary>
  ///   View of the guided setup operational mode page.
  /// </summary>
  public partial class GsOperationalModeView : LocalizableView
  {
    /// <summary>
    ///   Initializes a new instance of the GsOperationalModeView class.
    /// </summary>
    public GsOperationalModeView()
    {
      // Builds the XAML-defined content first, so the resource check that follows inspects the
      // loaded view.
      this.InitializeComponent();

      // Check resources.
      ResourceManager.CheckResources(this);
    }
  }
}
