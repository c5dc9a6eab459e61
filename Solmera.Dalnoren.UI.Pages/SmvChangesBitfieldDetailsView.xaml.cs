using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for SmvChangesBitfieldDetailsView.xaml.
    /// </summary>
    public partial class SmvChangesBitfieldDetailsView : LocalizableView
    {
        #region --Constructors--
        /// <summary>
        /// Initializes a new instance of the <see cref="SmvChangesBitfieldDetailsView"/> class.
        /// Do not use this directly.
        /// </summary>
        public SmvChangesBitfieldDetailsView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so that the elements created from XAML exist when the
            // resources are checked.
            ResourceManager.CheckResources(this);
        }
        #endregion
    }
}
