using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX;


/// <summary>
///     Interaction logic for AlertSimulationTestActiveFieldbusView.xaml.
/// </summary>
public partial class AlertSimulationTestActiveFieldbusView : LocalizableView
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="AlertSimulationTestActiveFieldbusView"/> class.
    /// </summary>
    public AlertSimulationTestActiveFieldbusView()
    {
        InitializeComponent();

        // Runs after InitializeComponent so the check sees the elements and bindings loaded from
        // the XAML.
        ResourceManager.CheckResources(this);
    }
}
