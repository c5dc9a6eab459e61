/*
 * After InitializeComponent loads the XAML content, the view is passed to
 * ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.FENVANOR
{
    using Solmera.Dalnoren.UI;

    using System.Windows;

    /// <summary>
    /// Interaction logic for LevelSetupView.xaml
    /// </summary>
    public partial class LevelSetupView
    {
        #region Constructors and Destructors

        public LevelSetupView()
        {
            this.InitializeComponent();  

            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
