using System;
using System.Collections.Generic;

using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// A view model for the <see cref="ViewHistorySmartMeterVerificationView"/> view.
    /// </summary>
    /// <seealso cref="SmvViewModelBase" />
    public class ViewHistorySmartMeterVerificationViewModel : SmvViewModelBase
    {
        /// <summary>
        /// Set by CollectVerificationCondensedResults. It is null when the read failed and empty
        /// when the device has no result.
        /// </summary>
        List<SmartMeterVerificationRecord> records;
        SmartMeterVerificationSummaryResultViewModel smartMeterVerificationHistoryPage;
        bool disposed;

        #region INIT

        /// <summary>
        /// Creates a view model for the <see cref="ViewHistorySmartMeterVerificationView"/>.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="deviceInfo">Device information</param>
        public ViewHistorySmartMeterVerificationViewModel(UipUiTools uipTools, IPage parentPage, SmvDeviceInfo deviceInfo) 
            : base(uipTools, parentPage, deviceInfo)
        {
            Label.Reference = "STR_ViewHistoricalResults";
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets the name of the page.
        /// </summary>
        /// <value>The name.</value>
        public override string Name { get { return "ViewHistorySmartMeterVerification"; } }

        /// <summary>
        /// Gets or sets the smart meter verification history page.
        /// </summary>
        /// <value>The smart meter verification history page.</value>
        SmartMeterVerificationSummaryResultViewModel SmartMeterVerificationHistoryPage
        {
            get { return smartMeterVerificationHistoryPage; }
            // Moves the event subscription from the old page to the new one, so only the page held
            // here reaches OnRecordDetailsSelected. Setting null only detaches.
            set
            {
                if (smartMeterVerificationHistoryPage != null)
                {
                    smartMeterVerificationHistoryPage.RecordDetailsSelected -= OnRecordDetailsSelected;
                }
                smartMeterVerificationHistoryPage = value;
                if (smartMeterVerificationHistoryPage != null)
                {
                    smartMeterVerificationHistoryPage.RecordDetailsSelected += OnRecordDetailsSelected;
                }
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Checks the navigate back confirmation.
        /// </summary>
        /// <returns>Indicator if navigate back command should be executed or not.</returns>
        public override bool CheckNavigateBackConfirmation()
        {
            // Back steps within this page first: from configuration changes to the results, and
            // from a basic record to the summary. False keeps the navigation from leaving the
            // page.
            if (State == SmvState.ConfigurationChanges)
            {
                ShowVerificationResults();
                return false;
            }

            if (State == SmvState.RecordBasic)
            {
                ShowVerificationCondensedResults();
                return false;
            }

            return base.CheckNavigateBackConfirmation();
        }

        /// <summary>
        /// Refreshes the values callback.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            if (CollectVerificationCondensedResults())
            {
                // A new summary page is built on each refresh. The setter detaches the previous
                // one.
                SmartMeterVerificationHistoryPage = new SmartMeterVerificationSummaryResultViewModel(UipTools, this, records);
                ShowVerificationCondensedResults();
                UipTools.Dialog.Progress.Hide();
            }
            else
            {
                // The page is left when no records could be shown. The user has already seen the
                // reason in the message from CollectVerificationCondensedResults.
                UipTools.Dialog.Progress.Hide();
                UipTools.Navigation.ExecuteNavigateBack();
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Setting null removes the handler from the summary page.
                SmartMeterVerificationHistoryPage = null;
            }

            disposed = true;
            base.Dispose(disposing);
        }

        #region READ RESULTS

        /// <summary>
        /// Collects the verification condensed results.
        /// </summary>
        /// <returns>Indicator if data are collected or not.</returns>
        bool CollectVerificationCondensedResults()
        {
            // Every path that returns false hides this progress before its message. The true path
            // leaves it to the caller.
            UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_ReadingDataFromDeviceMsg"));

            SmartMeterVerificationReader smvReader = new SmartMeterVerificationReader(UipTools);
            records = smvReader.ReadCondensedRecords();
            if (records != null)
            {
                // An empty list means the device had no result, which is reported differently from
                // a failed read (null).
                if (records.Count <= 0)
                {
                    string title = ResourceManager.FindString("STR_ReadingDataFromDeviceFailedMsg");
                    string msg = ResourceManager.FindString("STR_VerificationResultNotAvalilableErrorMsg");

                    UipTools.Dialog.Progress.Hide();
                    UipTools.Dialog.Message.ShowModal(title, msg, string.Empty, MessageButtonPreset.Ok, MessageIcon.Warning);
                    return false;
                }

                return true;
            }
            else
            {
                string title = ResourceManager.FindString("STR_ReadingDataFromDeviceFailedMsg");
                string msg = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");

                UipTools.Dialog.Progress.Hide();
                UipTools.Dialog.Message.ShowModal(title, msg, string.Empty, MessageButtonPreset.Ok, MessageIcon.Warning);
                return false;
            }
        }
        #endregion

        #region SHOW RESULTS

        /// <summary>
        /// Shows the verification condensed results.
        /// </summary>
        void ShowVerificationCondensedResults()
        {
            var oldPage = CurrentPage;

            CurrentPage = SmartMeterVerificationHistoryPage;
            // The old page is disposed only after it has been replaced, so CurrentPage never holds
            // a disposed page.
            oldPage?.Dispose();

            IsResultShown = true;
            // In the Summary state CheckNavigateBackConfirmation defers to the base, so the next
            // back leaves the page.
            State = SmvState.Summary;
        }
        #endregion

        #endregion
    }
}
