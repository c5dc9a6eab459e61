/*
 * Code-behind for an alert view that builds its XAML-declared elements during construction, then
 * submits the view to ResourceManager.CheckResources.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertOtherNonCriticalErrorView.xaml
    /// </summary>
    public partial class AlertOtherNonCriticalErrorView : LocalizableView
    {
        #region Construction and Initialization

        public AlertOtherNonCriticalErrorView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // Kept after InitializeComponent so the view's content already exists here.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
