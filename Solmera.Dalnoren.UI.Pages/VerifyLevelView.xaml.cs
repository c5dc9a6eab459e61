/*
 * Code-behind for the verify level view: it builds the XAML content, then checks the view's
 * localized resources.
 */
using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
    public partial class VerifyLevelView : LocalizableView  
    {
        public VerifyLevelView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
