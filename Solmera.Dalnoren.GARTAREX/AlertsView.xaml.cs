using Solmera.Dalnoren.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solmera.Dalnoren.GARTAREX;


/// <summary>
///     Interaction logic for AlertsView.xaml
/// </summary>
public partial class AlertsView : LocalizableView
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="AlertsView"/> class.
    /// </summary>
    public AlertsView()
    {
        InitializeComponent();

        ResourceManager.CheckResources(this);
    }

    /// <summary>
    /// On Loaded the list is laid out, so scrolling to the selected alert can take effect.
    /// </summary>
    private void ListBox_Loaded(object sender, RoutedEventArgs e)
    {
        // Ensure current alert is visible.

        if (lstBox.SelectedItem != null)
        {
            // With no selection there is nothing to scroll to, so the list keeps its position.
            lstBox.ScrollIntoView(lstBox.SelectedItem);
        }
    }

    private void OnVmSelectedTimeUpdated(object sender, DataTransferEventArgs args)
    {
        // The event source must be a DependencyObject, and its binding is looked up for the
        // property named in the event.
        BindingExpression bindingExpression = BindingOperations.GetBindingExpression((DependencyObject)args.Source, args.Property);
        // Pushes the target's current value back to the view model without waiting for the
        // binding's own update trigger.
        bindingExpression.UpdateSource();
    }
}
