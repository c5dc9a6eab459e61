/*
 * Code-behind for the localizable HART revisions view: it loads its XAML content, then hands
 * itself to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Pages
{
    public partial class DeviceInfoRevisionsHartView : LocalizableView
    {
        public DeviceInfoRevisionsHartView(  )
        {
            InitializeComponent( );
            ResourceManager.CheckResources( this );
        }
    }
}
