/*
 * Code-behind for the echo curve view: it opens the status details popup from a command or a
 * button click and writes selected-time binding updates back to their source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for DiagEchoCurveEagleView.xaml
    /// </summary>
    public partial class DiagEchoCurveEagleView : LocalizableView, IComponentConnector
    {
        public DiagEchoCurveEagleView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);

            StatusCommand = new RelayCommand<string>(p => { this.ExecuteStatusCommand(); });
            // Gives the timeline keyboard focus as soon as the view is built.
            TimelineInstance.Focus();
        }

        public ICommand StatusCommand { get; internal set; }

        private void OnVmSelectedTimeUpdated(object sender, DataTransferEventArgs args)
        {
            // Writes the target's current value back to the source of the binding that raised this
            // transfer event.
            var bindingExpr = BindingOperations.GetBindingExpression((DependencyObject)args.Source, args.Property);
            bindingExpr.UpdateSource();
        }

        private void ExecuteStatusCommand()
        {
            StatusDetailsPopup.IsOpen = true;
        }

        /// <summary>
        /// Same effect as StatusCommand, for the status button's click handler.
        /// </summary>
        private void DeviceStatusButtonClick(object sender, RoutedEventArgs e)
        {
            StatusDetailsPopup.IsOpen = true;
        }
    }
}
