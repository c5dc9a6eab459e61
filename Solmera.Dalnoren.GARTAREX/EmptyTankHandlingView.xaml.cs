namespace Solmera.Dalnoren.GARTAREX
{
    using System.Windows;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.Framework;


    /// <summary>
    /// Interaction logic for EmptyTankHandlingView.xaml
    /// </summary>
    public partial class EmptyTankHandlingView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyTankHandlingView"/> class.
        /// </summary>
        public EmptyTankHandlingView()
        {
            // InitializeComponent runs first, so the XAML content is already built when
            // CheckResources is called on this view.
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
