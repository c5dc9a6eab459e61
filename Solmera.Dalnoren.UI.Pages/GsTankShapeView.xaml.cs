/*
 * Code-behind for the tank shape view: loads the XAML, then lets ResourceManager check the
 * resources the view uses.
 */
using Solmera.Dalnoren.UI.Controls.Tank;
using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for GsTankShapeView.xaml
    /// </summary>
    public partial class GsTankShapeView : LocalizableView
    {
        public GsTankShapeView()
        {
            InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
