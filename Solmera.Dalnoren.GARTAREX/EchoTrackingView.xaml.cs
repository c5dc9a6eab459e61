namespace Solmera.Dalnoren.GARTAREX
{
    using System.Windows;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.Framework;

    /// <summary>
    /// Interaction logic for EchoTrackingView.xaml
    /// </summary>
    public partial class EchoTrackingView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EchoTrackingView"/> class.
        /// </summary>
        public EchoTrackingView()
        {
            // InitializeComponent runs first, so the XAML content is already built when
            // CheckResources is called on this view.
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
