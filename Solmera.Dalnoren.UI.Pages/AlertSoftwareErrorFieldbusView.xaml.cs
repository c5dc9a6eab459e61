namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using Framework;
    using UI;

    /// <summary>
    /// Interaction logic for AlertSoftwareErrorFieldbusView.xaml
    /// </summary>
    public partial class AlertSoftwareErrorFieldbusView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSoftwareErrorFieldbusView"/> class.
        /// </summary>
        public AlertSoftwareErrorFieldbusView()
        {
            this.InitializeComponent();
            // Follows InitializeComponent; the XAML-defined content of this view exists only from
            // that point on.
            ResourceManager.CheckResources(this);
        }
    }
}
