/*
 * Code-behind for a localizable WPF view. The constructor builds the XAML-defined content first,
 * then passes the finished view to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AllVariablesView.xaml
    /// </summary>
    public partial class AllVariablesView : LocalizableView
    {
        public AllVariablesView(  )
        {
            InitializeComponent( );
            ResourceManager.CheckResources( this );
        }
    }
}
