/*
 * Abstract base for pages that show one alert record. The constructor copies the record and asks
 * the information provider for four texts, keyed by the alert code and details. Translate later
 * fetches the same four texts again through notifying setters. Two commands turn a route prefix,
 * given as the command parameter, into a navigation path built from the record's active state,
 * code, details or Id.
 */
using System.Windows.Input;
using Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline;

namespace Solmera.Dalnoren.UI.Pages
{
    public abstract class AlertPageBase : DevicePageBase
    {
        #region Fields

        /// <summary>
        /// A private copy made in the constructor. The two command handlers and Translate read the
        /// code, details, Id and IsActive from it.
        /// </summary>
        private readonly AlertRecord alertRecord;
        private readonly IAlertInformationProvider infoProvider;
        private readonly ICommand showDetailsCommand;
        private readonly ICommand showEchoCurveCommand;
        private string alertHeader;
        private string alertDescription;
        private string subAlertHeader;
        private string subAlertDescription;
        #endregion

        #region Constructors
        protected AlertPageBase(UipUiTools uipTools, IPage parentPage,
            AlertRecord alertRecord, IAlertInformationProvider infoProvider)
            : base(uipTools, parentPage)
        {
            // Builds a new AlertRecord from the caller's values instead of keeping the passed
            // reference. A null alertRecord throws here, before any other field is set.
            this.alertRecord = new AlertRecord(alertRecord.Id, alertRecord.PercentValue, alertRecord.Timestamp, 
                    alertRecord.TimeSelectionInterval, alertRecord.EndTimestamp, 
                    alertRecord.AlertCategory, alertRecord.AlertCode, alertRecord.AlertDetails, alertRecord.IsActive);

            showDetailsCommand = new RelayCommand<string>(ShowDetailsCommandExecute);
            showEchoCurveCommand = new RelayCommand<string>(ShowEchoCurveCommandExecute);

            // The first texts go straight into the fields and skip the Set-based setters that
            // Translate uses. A null infoProvider fails at the first Provide call.
            this.infoProvider = infoProvider;
            alertHeader = this.infoProvider.ProvideAlertHeader(this.alertRecord.AlertCode);
            alertDescription = this.infoProvider.ProvideAlertDescription(this.alertRecord.AlertCode);
            subAlertHeader = this.infoProvider.ProvideSubAlertHeader(this.alertRecord.AlertCode, this.alertRecord.AlertDetails);
            subAlertDescription = this.infoProvider.ProvideSubAlertDescription(this.alertRecord.AlertCode, this.alertRecord.AlertDetails);
        }
        #endregion

        #region Properties

        public AlertRecord AlertRecord { get { return alertRecord; } }
        
        public string AlertHeader
        {
            get { return alertHeader;  }
            // The string passed to Set matches the property name. Keep the two in step if a
            // property is renamed.
            protected set { Set("AlertHeader", ref alertHeader, value); }
        }

        public string AlertDescription
        {
            get { return alertDescription; }
            protected set { Set("AlertDescription", ref alertDescription, value); }
        }

        public string SubAlertHeader
        {
            get { return subAlertHeader; }
            protected set { Set("SubAlertHeader", ref subAlertHeader, value); }
        }

        public string SubAlertDescription
        {
            get { return subAlertDescription; }
            protected set { Set("SubAlertDescription", ref subAlertDescription, value); }
        }

        public ICommand ShowDetailsCommand { get { return showDetailsCommand; } }

        public ICommand ShowEchoCurveCommand
        {
            get { return showEchoCurveCommand; }
        }

        // Indicates whether the AlertItem contains just simple Alert information
        // or additionally the subAlert information (for instance HART or IO-Link alerts)
        public bool IsSimpleAlertItem
        {
            // Only a negative code counts as simple. For example, -1 gives true, while 0 or 12
            // give false, which makes IsExpandedAlertItem true.
            get { return AlertRecord.AlertCode < 0; }
        }

        public bool IsExpandedAlertItem
        {
            get { return !IsSimpleAlertItem; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Asks the provider again with the unchanged code and details and assigns each text
        /// through its setter. base.Translate is called only after all four texts are updated.
        /// </summary>
        public override void Translate()
        {
            AlertHeader = infoProvider.ProvideAlertHeader(alertRecord.AlertCode);
            AlertDescription = infoProvider.ProvideAlertDescription(alertRecord.AlertCode);
            SubAlertHeader = infoProvider.ProvideSubAlertHeader(alertRecord.AlertCode, alertRecord.AlertDetails);
            SubAlertDescription = infoProvider.ProvideSubAlertDescription(alertRecord.AlertCode, alertRecord.AlertDetails);
            base.Translate();
        }

        // Specifing a Kind of Navigation specific Route for the SubAlert
        private void ShowDetailsCommandExecute(string detailsPath)
        {
            // The command parameter is the route prefix. Example: prefix Alerts, code 12 and
            // details 3 give Alerts\Active\12\3 for an active record and Alerts\History\12\3
            // otherwise. The path goes to NavigatePage.
            string navigationPath = detailsPath;
            if (alertRecord.IsActive)
            {
                navigationPath = navigationPath + "\\Active";
            }
            else
            {
                navigationPath = navigationPath + "\\History";
            }
            navigationPath = navigationPath + "\\" + alertRecord.AlertCode.ToString() + "\\" + alertRecord.AlertDetails.ToString();
            UipTools.Navigation.NavigatePage.Execute(navigationPath);
        }

        // Specifing a Kind of Navigation specific Route for the Echo Curve 
        private void ShowEchoCurveCommandExecute(string echoCurvePath)
        {
            // Active records are addressed by AlertCode and history records by Id, for example
            // Echo\Active\12 versus Echo\History\40. Unlike the details command, this one uses
            // NavigateRoot.
            string navigationPath = echoCurvePath;
            if (alertRecord.IsActive)
            {
                navigationPath = navigationPath + "\\Active\\" + alertRecord.AlertCode.ToString();
            }
            else
            {
                navigationPath = navigationPath + "\\History";
                navigationPath = navigationPath + "\\" + alertRecord.Id.ToString();
            }
            UipTools.Navigation.NavigateRoot.Execute(navigationPath);
        }

        #endregion

    }
}
