namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using Framework;
    using UI;

    /// <summary>
    /// Interaction logic for AlertSoftwareErrorHartView.xaml
    /// </summary>
    public partial class AlertSoftwareErrorHartView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSoftwareErrorHartView"/> class.
        /// </summary>
        public AlertSoftwareErrorHartView()
        {
            this.InitializeComponent();
            // Runs once InitializeComponent has loaded the XAML, so the view's named elements
            // already exist.
            ResourceManager.CheckResources(this);
        }
    }
}
