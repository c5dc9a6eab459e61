namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using Framework;
    using UI;

    /// <summary>
    /// Interaction logic for AlertSafetyModeNotActivatedView.xaml
    /// </summary>
    public partial class AlertSafetyModeNotActivatedView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSafetyModeNotActivatedView"/> class.
        /// </summary>
        public AlertSafetyModeNotActivatedView()
        {
            this.InitializeComponent();
            // Called only after InitializeComponent, so the check sees the elements the XAML
            // creates.
            ResourceManager.CheckResources(this);
        }
    }
}
