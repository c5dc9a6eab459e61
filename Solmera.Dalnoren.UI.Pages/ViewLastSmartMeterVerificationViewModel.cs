using System;

using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// A view model for the <see cref="ViewLastSmartMeterVerificationView"/> view.
    /// </summary>
    /// <seealso cref="SmvViewModelBase" />
    public class ViewLastSmartMeterVerificationViewModel : SmvViewModelBase
    {
        #region INIT

        /// <summary>
        /// Creates a view model for the <see cref="ViewLastSmartMeterVerificationView"/> view.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="deviceInfo">Device information</param>
        public ViewLastSmartMeterVerificationViewModel(UipUiTools uipTools, IPage parentPage, SmvDeviceInfo deviceInfo) 
            : base(uipTools, parentPage, deviceInfo)
        {
            Label.Reference = "STR_ViewMostRecentResult";
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets the name of the page.
        /// </summary>
        /// <value>The name.</value>
        public override string Name { get { return "ViewLastSmartMeterVerification"; } }

        #endregion

        #region METHODS

        /// <summary>
        /// Checks the navigate back confirmation.
        /// </summary>
        /// <returns>Indicator if navigate back command should be executed or not.</returns>
        public override bool CheckNavigateBackConfirmation()
        {
            // Going back from the configuration changes state returns to the results view; false
            // cancels leaving the page.
            if (State == SmvState.ConfigurationChanges)
            {
                ShowVerificationResults();
                return false;
            }

            return base.CheckNavigateBackConfirmation();
        }

        /// <summary>
        /// Refreshes the values callback.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // The progress dialog is hidden in both branches; when collection fails it is hidden
            // before navigating back.
            if (CollectVerificationResults())
            {
                ShowVerificationResults();
                UipTools.Dialog.Progress.Hide();
            }
            else
            {
                UipTools.Dialog.Progress.Hide();
                UipTools.Navigation.ExecuteNavigateBack();
            }
        }

        #endregion
    }
}
