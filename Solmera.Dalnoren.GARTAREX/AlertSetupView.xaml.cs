using System.Windows;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Interaction logic for AlertSetupView.xaml
    /// </summary>
    public partial class AlertSetupView : UI.LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSetupView"/> class.
        /// </summary>
        public AlertSetupView()
        {
            InitializeComponent();
            // Called after InitializeComponent, so the elements built from the XAML exist when
            // this view is checked.
            UI.ResourceManager.CheckResources(this);
        }
    }
}
