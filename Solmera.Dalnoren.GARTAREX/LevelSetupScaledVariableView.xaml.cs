/*
 * Code-behind for a localizable view whose only logic is the constructor, which loads the XAML
 * markup and then calls ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using System.Windows;
    using System.Windows.Controls;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    
    public partial class LevelSetupScaledVariableView : LocalizableView
    {
        #region Constructor

        public LevelSetupScaledVariableView()
        {
            this.InitializeComponent();

            ResourceManager.CheckResources(this);
        }
        #endregion

    }
}
