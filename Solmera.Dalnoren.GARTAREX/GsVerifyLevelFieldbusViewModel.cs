/*
 * Supplies the Fieldbus variant of the Verify Level page model. It hides the range percent label,
 * wraps the base refresh paths in a progress dialog guarded by a flag, and takes the PV range from
 * the tank reference height. Both refresh overrides share the isRefreshing flag, so a call that
 * arrives while either refresh is running returns at once without invoking operationCallback. The
 * echo list is refreshed only when the device is not write protected.
 */
using System;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Fieldbus view model for the Verify Level wizard page.
    /// </summary>
    public class GsVerifyLevelFieldbusViewModel : GsVerifyLevelViewModel
    {
        /// <summary>
        /// Set for the duration of either refresh override and cleared in finally, so an exception
        /// from the base refresh does not block later refreshes.
        /// </summary>
        bool isRefreshing = false;

        public GsVerifyLevelFieldbusViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
        }

        public bool IsRangePercentLabelShown
        {
            get
            {
                return false;
            }
        }

        // override to drive custom refresh tasks
        protected override void RefreshValuesSync(Action operationCallback)
        {
            if (this.isRefreshing)
            {
                return;
            }
            this.isRefreshing = true;
            UipTools.Dialog.Progress.Show();
            try
            {
            // Unlike ForceRefreshValuesSync, this path updates the actual level before the echo
            // list and the base refresh.
            UpdateActualLevel(true);

            if (!((Solmera.Dalnoren.Framework.UipTools)UipTools).Device.Options.IsWriteProtected)
            {
                UpdateEchoesListTask();
            }

            base.RefreshValuesSync(operationCallback);
            }
            finally
            {
            UipTools.Dialog.Progress.Hide();
            this.isRefreshing = false;
            }
        }

        protected override void ForceRefreshValuesSync(Action operationCallback)
        {
            if (this.isRefreshing)
            {
                return;
            }
            this.isRefreshing = true;
            UipTools.Dialog.Progress.Show();
            try
            {
            if (!((Solmera.Dalnoren.Framework.UipTools)UipTools).Device.Options.IsWriteProtected)
            {
                UpdateEchoesListTask();
            }

            base.ForceRefreshValuesSync(operationCallback);
            }
            finally
            {
            UipTools.Dialog.Progress.Hide();
            this.isRefreshing = false;
            }
        }

        protected override void UpdatePvRangeInfo()
        {
            // update the PV range info from DD params
            float lrv = 0;
            float urv = 0;

            // Only the reference height is read. Range0 stays 0, and Range100 becomes the height
            // when its validated value is a float, otherwise 0. For example, a height of 12.5
            // gives a range of 0 to 12.5.
            IParameterViewModel rangeLrv = Parameters["PM_Tank-ReferenceHeight"];

            if (rangeLrv.ValidatedDisplayValueConverted != null && rangeLrv.ValidatedDisplayValueConverted is float)
            {
                urv = Convert.ToSingle(rangeLrv.ValidatedDisplayValueConverted);
            }

            this.Range0 = lrv;
            this.Range100 = urv;
        }
    }
}
