using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX;


/// <summary>
///     Interaction logic for AlertSimulationTestActiveHartView.xaml.
/// </summary>
public partial class AlertSimulationTestActiveHartView : LocalizableView
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="AlertSimulationTestActiveHartView"/> class.
    /// </summary>
    public AlertSimulationTestActiveHartView()
    {
        InitializeComponent();

        // Runs after InitializeComponent so the check sees the elements and bindings loaded from
        // the XAML.
        ResourceManager.CheckResources(this);
    }
}
