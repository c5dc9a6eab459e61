namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using UI;

    /// <summary>
    /// Interaction logic for AlertUnknownView.xaml
    /// </summary>
    public partial class AlertUnknownView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertUnknownView"/> class.
        /// </summary>
        public AlertUnknownView()
        {
            this.InitializeComponent();
            // Follows InitializeComponent, which first builds this view's XAML-declared element
            // tree.
            ResourceManager.CheckResources(this);
        }
    }
}
