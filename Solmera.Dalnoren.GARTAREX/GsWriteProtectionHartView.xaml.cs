namespace Solmera.Dalnoren.GARTAREX
{
    using System.Windows;

    using Solmera.Dalnoren.UI;

    using Solmera.Dalnoren.Framework;

    /// <summary>
    /// Interaction logic for GsWriteProtectionHartView.xaml
    /// </summary>
    public partial class GsWriteProtectionHartView : LocalizableView
    {
       /// <summary>
        /// Initializes a new instance of the <see cref="GsWriteProtectionHartView"/> class.
        /// </summary>
        public GsWriteProtectionHartView()
        {
            // InitializeComponent runs first, so the XAML content is already built when
            // CheckResources is called on this view.
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
