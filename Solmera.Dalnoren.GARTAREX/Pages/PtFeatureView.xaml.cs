namespace Solmera.Dalnoren.GARTAREX.Pages
{
  using System.Windows;
  using System.Windows.Controls;
  using Solmera.Dalnoren.UI;

  public partial class PtFeatureView : LocalizableView
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PtFeatureView"/> class.
    /// </summary>
    public PtFeatureView()
    {
      this.InitializeComponent();
      // Must follow InitializeComponent so the XAML-defined content exists before this check runs.
      ResourceManager.CheckResources(this);
    }
  }
}
