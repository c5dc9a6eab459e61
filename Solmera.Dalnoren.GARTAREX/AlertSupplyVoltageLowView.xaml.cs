using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX;


/// <summary>
///     Interaction logic for AlertSupplyVoltageLowView.xaml.
/// </summary>
public partial class AlertSupplyVoltageLowView : LocalizableView
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="AlertSupplyVoltageLowView"/> class.
    /// </summary>
    public AlertSupplyVoltageLowView()
    {
        InitializeComponent();

        // Must follow InitializeComponent, because the element tree exists only after the XAML
        // loads.
        ResourceManager.CheckResources(this);
    }
}
