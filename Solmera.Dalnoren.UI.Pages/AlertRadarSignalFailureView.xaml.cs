namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using Framework;
    using UI;

    /// <summary>
    /// Interaction logic for AlertRadarSignalFailureView.xaml
    /// </summary>
    public partial class AlertRadarSignalFailureView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertRadarSignalFailureView"/> class.
        /// </summary>
        public AlertRadarSignalFailureView()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent; before it, the controls declared in the XAML do not
            // exist yet.
            ResourceManager.CheckResources(this);
        }
    }
}
