/*
 * Code-behind with no state: the constructor loads the XAML markup, then passes the view to
 * ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.UI;
    using System.Windows;
    using System.Windows.Controls;
    
    /// <summary>
    /// Interaction logic for LevelSetupGeometryView.xaml
    /// </summary>
    public partial class LevelSetupGeometryView : LocalizableView
    {
        #region Constructor

        public LevelSetupGeometryView()
        {
            this.InitializeComponent();

            // Called only after InitializeComponent has loaded the markup.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
