/*
 * Code-behind for the volume view: it builds the XAML content, then has ResourceManager check the
 * view's resources.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for GsVolumeView.xaml
    /// </summary>
    public partial class GsVolumeView : LocalizableView
    {
        public GsVolumeView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
