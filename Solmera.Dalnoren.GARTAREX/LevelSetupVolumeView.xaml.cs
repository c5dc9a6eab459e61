/*
 * Code-behind for the volume setup view: it builds the XAML content, then passes the view to
 * ResourceManager.CheckResources.
 */
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    public partial class LevelSetupVolumeView : LocalizableView
    {
        public LevelSetupVolumeView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
