/*
 * Code-behind for a localizable view: the constructor builds the components declared in XAML
 * first, then passes the finished view to ResourceManager.CheckResources.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Interaction logic for PtMeasuredValueView.xaml
    /// </summary>
    public partial class PtMeasuredValueView : LocalizableView
    {
        public PtMeasuredValueView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
