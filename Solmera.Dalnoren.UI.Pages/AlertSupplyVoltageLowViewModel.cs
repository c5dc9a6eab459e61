using Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Page of the supply voltage low alert: its header and description, and those of its details, come from the
    /// device's alert information provider.
    /// </summary>
    public class AlertSupplyVoltageLowViewModel : AlertPageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSupplyVoltageLowViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page (the alerts page).</param>
        /// <param name="alertRecord">The alert.</param>
        /// <param name="infoProvider">The device's alert texts.</param>
        public AlertSupplyVoltageLowViewModel(
          UipUiTools uipTools,
          IPage parentPage,
          AlertRecord alertRecord,
          IAlertInformationProvider infoProvider)
          : base(uipTools, parentPage, alertRecord, infoProvider)
        {
        }

        /// <summary>
        /// Gets the name of this view model.
        /// </summary>
        public override string Name
        {
            // Every alert page shown here returns its own constant name and adds nothing else to
            // the base. Apart from its type, this string is the only thing that sets the page
            // apart from the other alert pages.
            get { return "AlertSupplyVoltageLow"; }
        }
    }
}
