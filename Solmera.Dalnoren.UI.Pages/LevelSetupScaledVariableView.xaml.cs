using System.Windows.Controls;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for LevelSetupScaledVariableView.xaml.
    /// </summary>
    public partial class LevelSetupScaledVariableView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LevelSetupScaledVariableView"/> class.
        /// </summary>
        public LevelSetupScaledVariableView()
        {
            // InitializeComponent must run first so the XAML content and resources exist when
            // CheckResources inspects this view.
            InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
