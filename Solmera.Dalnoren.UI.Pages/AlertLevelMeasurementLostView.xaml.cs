/*
 * Code-behind for an alert view that creates its XAML elements first and then runs
 * ResourceManager.CheckResources on the view.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for AlertLevelMeasurementLostView.xaml
    /// </summary>
    public partial class AlertLevelMeasurementLostView : LocalizableView
    {
        #region Construction and Initialization

        public AlertLevelMeasurementLostView() : base() 
        {
            // Required to initialize variables
            this.InitializeComponent();
            // The order matters: the check needs the elements InitializeComponent creates.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
