using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX;


/// <summary>
///     Interaction logic for AlertUnknownView.xaml.
/// </summary>
public partial class AlertUnknownView : LocalizableView
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="AlertUnknownView"/> class.
    /// </summary>
    public AlertUnknownView()
    {
        InitializeComponent();

        // Must follow InitializeComponent, which builds the element tree from the XAML.
        ResourceManager.CheckResources(this);
    }
}
