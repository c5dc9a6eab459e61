using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX;


/// <summary>
///     Interaction logic for AlertSoftwareErrorHartView.xaml.
/// </summary>
public partial class AlertSoftwareErrorHartView : LocalizableView
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="AlertSoftwareErrorHartView"/> class.
    /// </summary>
    public AlertSoftwareErrorHartView()
    {
        InitializeComponent();

        // Must follow InitializeComponent, because the element tree exists only after the XAML
        // loads.
        ResourceManager.CheckResources(this);
    }
}
