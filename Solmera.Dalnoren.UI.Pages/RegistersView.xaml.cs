/*
 * Code-behind for the registers view. It builds the XAML component tree, then asks ResourceManager
 * to check the view's resources.
 */
using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for RegistersView.xaml
    /// </summary>
    public partial class RegistersView : LocalizableView
    {
        #region Constructors
        public RegistersView()
        {
            InitializeComponent();

            ResourceManager.CheckResources(this);
        }
        #endregion
    }
}
