/*
 * Code-behind for the verify-level view: it builds the XAML content, then passes the view to
 * ResourceManager.CheckResources.
 */
using System.Windows;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    public partial class VerifyLevelView : LocalizableView
    {
        public VerifyLevelView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
