/*
 * Code-behind for the geometry page view: loads its XAML markup, then has ResourceManager check
 * the resources the view uses.
 */
namespace Solmera.Dalnoren.UI.Pages {
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Tank;
    using Solmera.Dalnoren.UI.Pages.Converters;
    using System.Windows;

    public partial class GsGeometryView : LocalizableView {
        public GsGeometryView() {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
