/*
 * Code-behind for the empty tank handling view. It builds the XAML component tree, then asks
 * ResourceManager to check the view's resources.
 */
using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for EmptyTankHandlingView.xaml
    /// </summary>
    public partial class EmptyTankHandlingView : LocalizableView
    {
        #region Constructors
        public EmptyTankHandlingView()
        {
            InitializeComponent();

            ResourceManager.CheckResources(this);
        }
        #endregion
    }
}
