/*
 * Code-behind for the localizable HART identification view: it loads its XAML content, then hands
 * itself to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Pages
{
    public partial class IdentificationHartView : LocalizableView
    {
        public IdentificationHartView(  )
        {
            InitializeComponent( );
            ResourceManager.CheckResources( this );
        }
    }
}
