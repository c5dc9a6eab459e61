using System.Windows;

using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR
{
    /// <summary>
    /// Interaction logic for ExpertOptionsView.xaml.
    /// </summary>
    public partial class ExpertOptionsView : LocalizableView
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ExpertOptionsView">ExpertOptionsView</see> class.
        /// </summary>
        public ExpertOptionsView ()
        {
            // InitializeComponent must run first so the XAML-defined content exists before its
            // resources are checked.
            this.InitializeComponent ();

            // Checks this view's resources only after the XAML content has been loaded.
            ResourceManager.CheckResources (this);
        }
    }
}
