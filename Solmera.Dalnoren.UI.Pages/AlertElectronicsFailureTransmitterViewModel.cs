/*
 * Alert page model adding a second action string to AlertPageBase, resolved from a replaceable
 * resource key each time it is read.
 */
using Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline;

namespace Solmera.Dalnoren.UI.Pages
{
    public class AlertElectronicsFailureTransmitterViewModel : AlertPageBase
    {
        /// <summary>
        /// Default key; the getter is private, so callers can replace the key but only SecondAction
        /// reads it.
        /// </summary>
        public string SecondActionReference { private get; set; } = "STR_ActionReplaceTransmitterHousing";


        public override string Name
        {
            get { return "AlertElectronicsFailureTransmitter"; }
        }

        public string SecondAction
        {
            get { return ResourceManager.FindString(SecondActionReference); }
        }

        public AlertElectronicsFailureTransmitterViewModel(
          UipUiTools uipTools,
          IPage parentPage,
          AlertRecord alertRecord,
          IAlertInformationProvider infoProvider)
          : base(uipTools, parentPage, alertRecord, infoProvider)
        {
        }

        public override void Translate()
        {
            base.Translate();
            // After the base refresh, this notice makes bindings read SecondAction again and
            // resolve the current key anew.
            OnPropertyChanged("SecondAction");
        }
    }
}
