/*
 * Alert page model that adds a second action text to AlertPageBase, looked up from a settable key
 * and announced again after each Translate.
 */
using Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline;

namespace Solmera.Dalnoren.UI.Pages
{
    public class AlertElectronicsFailureSensorModuleViewModel : AlertPageBase
    {
        /// <summary>
        /// Default key; the getter is private, so callers can replace the key but only SecondAction
        /// reads it.
        /// </summary>
        public string SecondActionReference { private get; set; } = "STR_ActionReplaceSensorModule";


        public override string Name
        {
            get { return "AlertElectronicsFailureSensorModule"; }
        }

        public string SecondAction
        {
            get { return ResourceManager.FindString(SecondActionReference); }
        }

        public AlertElectronicsFailureSensorModuleViewModel(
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
            // SecondAction stores no text, so this notice makes bindings fetch it again.
            OnPropertyChanged("SecondAction");
        }
    }
}
