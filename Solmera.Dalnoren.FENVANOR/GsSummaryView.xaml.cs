namespace Solmera.Dalnoren.FENVANOR
{
    using Solmera.Dalnoren.UI;
    using System.Windows;

    /// <summary>
    /// Interaction logic for GsSummaryView.xaml
    /// </summary>
    public partial class GsSummaryView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GsSummaryView" /> class.
        /// </summary>
        public GsSummaryView()
        {
            this.InitializeComponent();
            // Resources are checked after InitializeComponent, once the XAML elements exist.
            ResourceManager.CheckResources(this);
        }
    }
}
