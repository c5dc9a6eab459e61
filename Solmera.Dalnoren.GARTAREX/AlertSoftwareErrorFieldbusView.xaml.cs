using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX;


/// <summary>
///     Interaction logic for AlertSoftwareErrorFieldbusView.xaml.
/// </summary>
public partial class AlertSoftwareErrorFieldbusView : LocalizableView
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="AlertSoftwareErrorFieldbusView"/> class.
    /// </summary>
    public AlertSoftwareErrorFieldbusView()
    {
        InitializeComponent();

        // Runs after InitializeComponent so the check sees the elements and bindings loaded from
        // the XAML.
        ResourceManager.CheckResources(this);
    }
}
