using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Chart;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX
{
  /// <summary>
  ///   View of the guided setup scaled variable page.
  /// </summary>
  public partial class GsScaledVariableView : LocalizableView
  {
    /// <summary>
    ///   Initializes a new instance of the GsScaledVariableView class.
    /// </summary>
    public GsScaledVariableView()
    {
      // Builds the XAML-defined content first, so the resource check that follows inspects the
      // loaded view.
      this.InitializeComponent();

      // Check resources.
      ResourceManager.CheckResources(this);
    }
  }
}
