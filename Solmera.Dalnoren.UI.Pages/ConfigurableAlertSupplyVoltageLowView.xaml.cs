namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using Framework;
    using UI;

    /// <summary>
    /// Interaction logic for ConfigurableAlertSupplyVoltageLowView.xaml
    /// </summary>
    public partial class ConfigurableAlertSupplyVoltageLowView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurableAlertSupplyVoltageLowView"/> class.
        /// </summary>
        public ConfigurableAlertSupplyVoltageLowView()
        {
            this.InitializeComponent();
            // Kept after InitializeComponent so the XAML-built content exists when the view is
            // handed to the check.
            ResourceManager.CheckResources(this);
        }
    }
}
