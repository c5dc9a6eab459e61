namespace Solmera.Dalnoren.GARTAREX
{
    using System.Windows;
    using System.Windows.Controls;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Interaction logic for AlertSetupSignalQualityView.
    /// </summary>
    public partial class AlertSetupSignalQualityView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSetupSignalQualityView"/> class.
        /// </summary>
        public AlertSetupSignalQualityView()
        {
            // Must stay first: the XAML elements exist only after InitializeComponent, so the
            // resource check below would find nothing before it.
            this.InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
