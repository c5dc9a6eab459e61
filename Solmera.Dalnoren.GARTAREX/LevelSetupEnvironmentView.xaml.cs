/*
 * Code-behind for a localizable WPF view whose constructor loads its XAML markup and then hands
 * the view to ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.UI;
    using System.Windows;
    using System.Windows.Controls;

    public partial class LevelSetupEnvironmentView : LocalizableView
    {
        #region Constructor

        public LevelSetupEnvironmentView()
        {
            this.InitializeComponent();

            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
