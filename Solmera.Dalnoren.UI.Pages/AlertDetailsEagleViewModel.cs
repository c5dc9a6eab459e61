namespace Solmera.Dalnoren.UI.Pages
{
    using System.Collections.Generic;
    using System.Linq;
    using Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline;
    using UI;

    /// <summary>
    /// Alert Details Eagle view model.
    /// </summary>
    public abstract class AlertDetailsEagleViewModel : DevicePageBase
    {
        /// <summary>
        /// Code and details from the last path that parsed. Translate reloads the list with them,
        /// so they persist when a later path is too short.
        /// </summary>
        private uint alertCode;
        private uint alertDetails;

        private bool isNoActiveAlertsVisible;
        /// <summary>
        /// Starts empty rather than null, so Translate can run before any Navigate.
        /// </summary>
        private IList<AlertPageBase> alertList = new List<AlertPageBase>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertDetailsEagleViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        protected AlertDetailsEagleViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_AlertDetails";
        }

        /// <summary>
        /// Gets the name of this view model.
        /// </summary>
        /// <value>The name of the view model.</value>
        public override string Name
        {
            get { return "AlertDetails"; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the 'no item active' message should be visible.
        /// </summary>
        public bool IsNoActiveAlertsVisible
        {
            get
            {
                return this.isNoActiveAlertsVisible;
            }

            private set
            {
                this.Set("IsNoActiveAlertsVisible", ref this.isNoActiveAlertsVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets the alert list.
        /// </summary>
        public IList<AlertPageBase> AlertList
        {
            get
            {
                return this.alertList;
            }

            private set
            {
                this.Set("AlertList", ref this.alertList, value);
            }
        }

        /// <summary>
        /// Gets or sets value if for the Active alert list or the History alert list
        /// </summary>
        protected bool IsActive { get; set; }

        /// <summary>
        /// Apply the navigation path to this view model.
        /// Derived classes may parse the path and update their state accordingly.
        /// Typically used to update the alert index being looked at.
        /// </summary>
        /// <param name="path">The navigation path.</param>
        /// <param name="isBackAvailable">If set to <c>true</c> a back button is available.</param>
        /// <param name="currentPage">Current page next to path navigation</param>
        /// <param name="history">Back buttons path history.</param>
        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            // Pathformat = "EagleAlertDetails" \ activeOrHistory \ AlertCode \ AlertDetail
            string[] parts = path.Split('\\');

            //the path may not always be big enough, usually when navigating back into this page from one level above
            //in that case skip out without updating the alert code etc
            if (parts.Count() >= 4)
            {
                // This method never sets IsActive false, so a History path leaves any earlier true
                // value in place.
                if (parts[1] == "Active")
                {
                    this.IsActive = true;
                }

                // Use parsed values to get the respective time and page information for each
                uint tempAlertCode;
                uint tempAlertDetails;
                // Both numbers must parse, or code, details and list keep their earlier values.
                // The title update below then reads the last element of history, which must not be
                // empty.
                if (uint.TryParse(parts[2], out tempAlertCode) && uint.TryParse(parts[3], out tempAlertDetails))
                {
                    this.alertCode = tempAlertCode;
                    this.alertDetails = tempAlertDetails;
                    this.AlertList = this.GetAlertDetailsList(this.alertCode, this.alertDetails);

                    if ((this.alertList != null) && (this.alertList.Count > 0))
                    {
                        // Only the first record is selected here, and other records are not
                        // deselected. Translate later restores the selection by index.
                        this.alertList[0].AlertRecord.IsSelected = true;
                    }

                    // Change the title to points to the correct heading
                    history[history.Count - 1].Label.Reference = this.Label.Reference;
                }
            }

            // The path is consumed here, so the base always gets an empty path. This also runs
            // when the path had too few parts.
            base.Navigate(string.Empty, isBackAvailable, currentPage, history);
        }

        /// <summary>
        /// translated the page after language change
        /// </summary>
        public override void Translate()
        {
            base.Translate();

            // Store the index so it can be restored after the refresh
            int selectedIndex = -1;
            // Only the first selected index is kept, and it stays -1 if nothing is selected.
            for (int i = 0; i < this.AlertList.Count; i++)
            {
                if (this.AlertList[i].AlertRecord.IsSelected)
                {
                    selectedIndex = i;
                    break;
                }
            }

            // Selection survives by position only. If the reloaded list is shorter or in another
            // order, a different record or none ends up selected.
            this.AlertList = this.GetAlertDetailsList(this.alertCode, this.alertDetails);

            // the first item may no longer be active, so deselect all - then restore selection
            foreach (var record in this.AlertList)
            {
                // Clearing first leaves nothing selected when selectedIndex is -1 or out of range.
                record.AlertRecord.IsSelected = false;
            }

            if ((selectedIndex >= 0) && (selectedIndex < this.AlertList.Count))
            {
                this.AlertList[selectedIndex].AlertRecord.IsSelected = true;
            }
        }

        /// <summary>
        /// Retrieve the database specific data necessary to display the alert information page.
        /// </summary>
        /// <param name="alertCode">Alert code.</param>
        /// <param name="alertDetails">Generic alert details (meaning varies based on Alert Code).</param>
        /// <returns>List of alert records, in order list of previous times an alert happened.</returns>
        protected abstract List<AlertPageBase> GetAlertDetailsList(uint alertCode, uint alertDetails);
    }
}
