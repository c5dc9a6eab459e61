/*
 * Supplies the HART variant of the Verify Level page model. It registers the PV assignment and
 * four range parameters so that the PV range can follow whichever quantity the PV assignment
 * selects. Both refresh overrides share the isRefreshing guard and a progress dialog, invalidate
 * the four range values, refresh the echo list unless the device is write protected, and then hand
 * over to the base refresh. UpdatePvRangeInfo reads the PV assignment to choose between level and
 * ullage limits and writes them to Range0 and Range100.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using UI = Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Hart view model for the Verify Level wizard page.
    /// </summary>
    public class GsVerifyLevelHartViewModel : GsVerifyLevelViewModel
    {
        /// <summary>
        /// Guards against re-entry across both refresh overrides. A nested call returns without
        /// running operationCallback, and finally clears the flag even when the base refresh
        /// throws.
        /// </summary>
        bool isRefreshing = false;

        public GsVerifyLevelHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            // The PV assignment is registered with VolatileTime handling, while the four range
            // parameters use the default handling.
            Parameters.AddParameter("AoutCtrl-PVAssignment", ParameterHandling.VolatileTime);
            Parameters.AddParameter("PM_RangeInfo-LevelAtLRV");
            Parameters.AddParameter("PM_RangeInfo-LevelAtURV");
            Parameters.AddParameter("PM_RangeInfo-UllageAtLRV");
            Parameters.AddParameter("PM_RangeInfo-UllageAtURV");
        }

        public bool IsRangePercentLabelShown
        {
            get
            {
                return true;
            }
        }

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
            // The four range values are invalidated first, so they are already marked invalid when
            // the later base refresh runs.
            Parameters["PM_RangeInfo-LevelAtLRV"].DeviceParameter.Value.Invalidate();
            Parameters["PM_RangeInfo-LevelAtURV"].DeviceParameter.Value.Invalidate();
            Parameters["PM_RangeInfo-UllageAtLRV"].DeviceParameter.Value.Invalidate();
            Parameters["PM_RangeInfo-UllageAtURV"].DeviceParameter.Value.Invalidate();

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
            // Same invalidation as in RefreshValuesSync, but this path does not call
            // UpdateActualLevel.
            Parameters["PM_RangeInfo-LevelAtLRV"].DeviceParameter.Value.Invalidate();
            Parameters["PM_RangeInfo-LevelAtURV"].DeviceParameter.Value.Invalidate();
            Parameters["PM_RangeInfo-UllageAtLRV"].DeviceParameter.Value.Invalidate();
            Parameters["PM_RangeInfo-UllageAtURV"].DeviceParameter.Value.Invalidate();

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

            bool isPvDistance = false;
            int pv = -1;
            // A null or non-numeric display value leaves pv at -1 and keeps level limits; only a
            // parsed value of 1 selects distance. For example, "1" gives ullage limits, while "0"
            // or "2" gives level limits.
            if (Parameters["AoutCtrl-PVAssignment"].DisplayValue != null &&
                Int32.TryParse(Parameters["AoutCtrl-PVAssignment"].DisplayValue, out pv))
            {
                if (pv == 1)
                {
                    isPvDistance = true;
                }
            }
            IsPvDistance = isPvDistance;

            float lrv = 0;
            float urv = 0;

            // choose parameters depending on level or distance
            IParameterViewModel rangeLrv = Parameters["PM_RangeInfo-LevelAtLRV"];
            IParameterViewModel rangeUrv = Parameters["PM_RangeInfo-LevelAtURV"];
            if (IsPvDistance)
            {
                rangeLrv = Parameters["PM_RangeInfo-UllageAtLRV"];
                rangeUrv = Parameters["PM_RangeInfo-UllageAtURV"];
            }

            // Each limit falls back to 0 unless its validated value is a float. So an unreadable
            // LRV with a URV of 20 yields a range of 0 to 20.
            if (rangeLrv.ValidatedDisplayValueConverted != null && rangeLrv.ValidatedDisplayValueConverted is float)
            {
                lrv = Convert.ToSingle(rangeLrv.ValidatedDisplayValueConverted);
            }
            if (rangeUrv.ValidatedDisplayValueConverted != null && rangeUrv.ValidatedDisplayValueConverted is float)
            {
                urv = Convert.ToSingle(rangeUrv.ValidatedDisplayValueConverted);
            }

            this.Range0 = lrv;
            this.Range100 = urv;
        }
    }
}
