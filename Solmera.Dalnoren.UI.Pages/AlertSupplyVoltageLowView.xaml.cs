namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using Framework;
    using UI;

    /// <summary>
    /// Interaction logic for AlertSupplyVoltageLowView.xaml
    /// </summary>
    public partial class AlertSupplyVoltageLowView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSupplyVoltageLowView"/> class.
        /// </summary>
        public AlertSupplyVoltageLowView()
        {
            this.InitializeComponent();
            // Placed after InitializeComponent so the view is passed in with its XAML content
            // loaded.
            ResourceManager.CheckResources(this);
        }
    }
}
