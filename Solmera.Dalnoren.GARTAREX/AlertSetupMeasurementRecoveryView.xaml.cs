namespace Solmera.Dalnoren.GARTAREX
{
    using System.Windows;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Interaction logic for AlertSetupMeasurementRecoveryView.
    /// </summary>
    public partial class AlertSetupMeasurementRecoveryView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSetupMeasurementRecoveryView"/> class.
        /// </summary>
        public AlertSetupMeasurementRecoveryView()
        {
            // Must stay first: the XAML elements exist only after InitializeComponent, so the
            // resource check below would find nothing before it.
            this.InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
