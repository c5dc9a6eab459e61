/*
 * Code-behind for the all-variables view: it loads its XAML, then passes itself to
 * ResourceManager.CheckResources.
 */
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// Interaction logic for AllVariablesView.xaml
    /// </summary>
    public partial class AllVariablesView : LocalizableView
    {
        public AllVariablesView()
        {
            InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
