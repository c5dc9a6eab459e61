namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using UI;

    /// <summary>
    /// Interaction logic for AlertSimulationTestActiveHartView.xaml
    /// </summary>
    public partial class AlertSimulationTestActiveHartView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSimulationTestActiveHartView"/> class.
        /// </summary>
        public AlertSimulationTestActiveHartView()
        {
            this.InitializeComponent();
            // Kept after InitializeComponent so the view is checked with its XAML elements already
            // in place.
            ResourceManager.CheckResources(this);
        }
    }
}
