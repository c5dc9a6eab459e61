namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using Framework;
    using UI;

    /// <summary>
    /// Interaction logic for AlertStartupFailureView.xaml
    /// </summary>
    public partial class AlertStartupFailureView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertStartupFailureView"/> class.
        /// </summary>
        public AlertStartupFailureView()
        {
            this.InitializeComponent();
            // Must come after InitializeComponent, which creates the elements declared in this
            // view's XAML.
            ResourceManager.CheckResources(this);
        }
    }
}
