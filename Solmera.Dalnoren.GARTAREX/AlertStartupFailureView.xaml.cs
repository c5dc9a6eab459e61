using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX;


/// <summary>
///     Interaction logic for AlertStartupFailureView.xaml.
/// </summary>
public partial class AlertStartupFailureView : LocalizableView
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="AlertStartupFailureView"/> class.
    /// </summary>
    public AlertStartupFailureView()
    {
        InitializeComponent();

        // Must follow InitializeComponent, because the element tree exists only after the XAML
        // loads.
        ResourceManager.CheckResources(this);
    }
}
