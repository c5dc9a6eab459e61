/*
 * Code-behind for the localizable fieldbus identification view: it loads its XAML content, then
 * hands itself to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Pages
{
    public partial class IdentificationFieldbusView : LocalizableView
    {
        public IdentificationFieldbusView(  )
        {
            InitializeComponent( );
            ResourceManager.CheckResources( this );
        }
    }
}
