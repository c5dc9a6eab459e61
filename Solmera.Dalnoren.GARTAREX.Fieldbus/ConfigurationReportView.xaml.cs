namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Interaction logic for ConfigurationReportView.xaml
    /// </summary>
    public partial class ConfigurationReportView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the ConfigurationReportView class.
        /// </summary>
        public ConfigurationReportView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so the elements declared in the XAML exist when
            // checked.
            ResourceManager.CheckResources(this);
        }
    }
}
