/*
 * Code-behind for a localizable alerts view. On load it scrolls the list box to any selected item,
 * and a data-transfer handler pushes a bound property's current value back to its source.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline;
    using UI;

    /// <summary>
    /// Interaction logic for AlertsEagleView.xaml
    /// </summary>
    public partial class AlertsEagleView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertsEagleView"/> class.
        /// </summary>
        public AlertsEagleView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }

        private void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (lstBox.SelectedItem != null)
            {
                lstBox.ScrollIntoView(lstBox.SelectedItem);
            }
        }

        private void OnVmSelectedTimeUpdated(object sender, DataTransferEventArgs args)
        {
            // Finds the binding from the element and property that raised the event, so one
            // handler can serve any binding that routes its transfer event here.
            BindingExpression be = BindingOperations.GetBindingExpression((DependencyObject)args.Source, args.Property);
            // Writes the control's value to the source right away rather than waiting for the
            // binding's own update trigger.
            be.UpdateSource();
        }
    }
}
