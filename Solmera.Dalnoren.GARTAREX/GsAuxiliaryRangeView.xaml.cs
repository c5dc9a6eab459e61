/*
 * Code-behind for the auxiliary range view: it builds the XAML-defined content, then passes the
 * view to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Interaction logic for GsAuxiliaryRangeView.xaml
    /// </summary>
    public partial class GsAuxiliaryRangeView : LocalizableView
    {
        public GsAuxiliaryRangeView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
