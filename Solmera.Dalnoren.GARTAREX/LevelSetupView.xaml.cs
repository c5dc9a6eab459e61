/*
 * Code-behind whose constructor loads the view's XAML markup and then passes the view to
 * ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.UI;
    using System.Windows;
    using System.Windows.Controls;

    public partial class LevelSetupView : LocalizableView
    {
        #region Constructor

        public LevelSetupView()
        {
            this.InitializeComponent();

            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
