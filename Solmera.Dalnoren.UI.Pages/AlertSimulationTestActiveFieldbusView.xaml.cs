namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using UI;

    /// <summary>
    /// Interaction logic for AlertSimulationTestActiveFieldbusView.xaml
    /// </summary>
    public partial class AlertSimulationTestActiveFieldbusView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSimulationTestActiveFieldbusView"/> class.
        /// </summary>
        public AlertSimulationTestActiveFieldbusView()
        {
            this.InitializeComponent();
            // Order matters: InitializeComponent builds the XAML content that this view carries
            // into the check.
            ResourceManager.CheckResources(this);
        }
    }
}
