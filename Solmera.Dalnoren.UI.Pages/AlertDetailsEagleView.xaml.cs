/*
 * Code-behind for a localizable view that keeps its list box's selected item scrolled into view,
 * both when the list box loads and whenever its selection changes.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using UI;

    /// <summary>
    /// Interaction logic for AlertDetailsEagleView.xaml
    /// </summary>
    public partial class AlertDetailsEagleView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertDetailsEagleView"/> class.
        /// </summary>
        public AlertDetailsEagleView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstBox.SelectedItem != null)
            {
                lstBox.ScrollIntoView(lstBox.SelectedItem);
            }
        }

        /// <summary>
        /// Repeats the selection-changed step on load, so an item that is already selected when the
        /// list appears is also brought into view.
        /// </summary>
        private void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (lstBox.SelectedItem != null)
            {
                lstBox.ScrollIntoView(lstBox.SelectedItem);
            }
        }
    }
}
