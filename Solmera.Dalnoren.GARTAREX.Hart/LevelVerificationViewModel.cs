/*
 * Drives a level verification page. It registers the device values with their status entries,
 * display names, variable-map entries and tank geometry, and on load subscribes once to a
 * recurring feed of 15 of those values. Each refresh, normal or forced, first hands the parameter
 * collection to the mapping provider, then recomputes IsPvDistance and the Range0/Range100 bounds,
 * and only after that calls the base callback. A disposed flag, set before base disposal, turns
 * both update steps into no-ops once teardown starts.
 */
namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System.Linq;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls.Tank;

    public class LevelVerificationViewModel : DevicePageBase
    {
        /// <summary>
        /// Set first thing in Dispose and checked by both refresh helpers; it is never reset, so
        /// after disposal the refreshes do nothing here.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// True only when the output assignment parses to the integer 1; it selects the ullage
        /// range parameters instead of the level ones.
        /// </summary>
        private bool isPvDistance;
        /// <summary>
        /// Lower bound of the displayed range; it falls back to 0 when the chosen parameter holds
        /// no float value.
        /// </summary>
        private double range0;
        /// <summary>
        /// Upper bound, chosen and defaulted to 0 the same way as range0.
        /// </summary>
        private double range100;

        public LevelVerificationViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_LevelVerification";
            // Each device value is registered as a Value/Status pair, all read-only, together with
            // the output assignment, the three variable-map entries and the two display-name
            // entries.
            this.Parameters.AddParameter("CM_DvValues-PvPercOfRange_Value", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-PvPercOfRange_Status", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-Current_Value", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-Current_Status", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("AoutCtrl-PVAssignment", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_VarMap-V1", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_VarMap-V2", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_VarMap-V3", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-Level_Value", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-Level_Status", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-Ullage_Value", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-Ullage_Status", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-LevelRate_Value", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-LevelRate_Status", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-SignalStrength_Value", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-SignalStrength_Status", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-Volume_Value", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-Volume_Status", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Value", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-AuxPercOfRange_Status", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-SignalQuality_Value", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-SignalQuality_Status", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-ElecTemperature_Value", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-ElecTemperature_Status", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_Display-ScaledVarName", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-ScaledVariable_Value", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-ScaledVariable_Status", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_Display-UserVarName", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-UserDefVariable_Value", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_DvValues-UserDefVariable_Status", ParameterHandling.ReadOnly);
            // The tank geometry and range parameters are added without ReadOnly handling, unlike
            // the same keys on the smart echo configuration page.
            this.Parameters.AddParameter("PM_Tank-ReferenceHeight");
            this.Parameters.AddParameter("PM_Tank-ReferenceOffset");
            this.Parameters.AddParameter("PM_Tank-BottomOffset");
            this.Parameters.AddParameter("PM_Tank-AntennaType");
            this.Parameters.AddParameter("PM_Tank-MountingType");
            this.Parameters.AddParameter("PM_Tank-ProductType");
            this.Parameters.AddParameter("PM_Tank-TankShape");
            this.Parameters.AddParameter("PM_Tank-TankTopShape");
            this.Parameters.AddParameter("PM_Tank-TankBottomShape");
            this.Parameters.AddParameter("PM_Tank-TankEndShape");
            this.Parameters.AddParameter("PM_Tank-TankShapeHeight");
            this.Parameters.AddParameter("PM_Tank-TankShapeWidth");
            this.Parameters.AddParameter("PM_Tank-TankShapeLength");
            this.Parameters.AddParameter("PM_Tank-TopShapeHeight");
            this.Parameters.AddParameter("PM_Tank-BottomShapeHeight");
            this.Parameters.AddParameter("PM_Tank-EndShapeLength");
            this.Parameters.AddParameter("PM_Tank-AntennaExtensionLength");
            this.Parameters.AddParameter("PM_RangeInfo-LevelAtLRV");
            this.Parameters.AddParameter("PM_RangeInfo-LevelAtURV");
            this.Parameters.AddParameter("PM_RangeInfo-UllageAtLRV");
            this.Parameters.AddParameter("PM_RangeInfo-UllageAtURV");
            // One provider instance is created here and kept for the page's lifetime; every
            // refresh reuses it.
            this.MappingProvider = new R5408HartVariableMappingProvider();
        }

        public override string Name
        {
            get { return "LevelVerification"; }
        }

        public VariableMappingProvider MappingProvider { get; private set; }

        public bool IsPvDistance
        {
            get
            {
                return this.isPvDistance;
            }

            private set
            {
                this.Set("IsPvDistance", ref this.isPvDistance, value);
            }
        }

        public double Range0
        {
            get
            {
                return this.range0;
            }

            private set
            {
                this.Set("Range0", ref this.range0, value);
            }
        }

        public double Range100
        {
            get
            {
                return this.range100;
            }

            private set
            {
                this.Set("Range100", ref this.range100, value);
            }
        }

        /// <summary>
        /// Creates a subscription only when none exists yet, so repeated Load calls reuse the first
        /// one instead of stacking feeds; the id is stored before base.Load runs.
        /// </summary>
        public override void Load()
        {
            if (!this.Subscriptions.Any())
            {
                // Only these 15 parameters are in the feed; level rate, signal strength and
                // quality, auxiliary percentage, temperature, the user variable name, the output
                // assignment, the variable-map entries and the tank and range parameters are left
                // out.
                var parameters = new System.Collections.Generic.List<string>
                {
                    "CM_DvValues-Level_Value",
                    "CM_DvValues-Level_Status",
                    "CM_DvValues-Ullage_Value",
                    "CM_DvValues-Ullage_Status",
                    "CM_DvValues-Volume_Value",
                    "CM_DvValues-Volume_Status",
                    "CM_Display-ScaledVarName",
                    "CM_DvValues-ScaledVariable_Value",
                    "CM_DvValues-ScaledVariable_Status",
                    "CM_DvValues-UserDefVariable_Value",
                    "CM_DvValues-UserDefVariable_Status",
                    "CM_DvValues-PvPercOfRange_Value",
                    "CM_DvValues-PvPercOfRange_Status",
                    "CM_DvValues-Current_Value",
                    "CM_DvValues-Current_Status"
                };
                // The returned id goes into Subscriptions and is the only handle this class keeps
                // for the recurring feed.
                var subId = this.UipTools.Device.CreateSubscription(parameters, 5000, Solmera.Dalnoren.Framework.SubscriptionMode.Recurring, null);
                this.Subscriptions.Add(subId);
            }

            base.Load();
        }

        /// <summary>
        /// Variable mapping runs before the range update, and both run before the base refresh; the
        /// forced refresh below keeps the same order.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.UpdateVariables();
            this.UpdatePvRangeInfo();
            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            this.UpdateVariables();
            this.UpdatePvRangeInfo();
            base.ForceRefreshValuesCallback();
        }

        protected override void Dispose(bool disposing)
        {
            // Must be set before calling base.Dispose() to make sure UpdateVariables() do not accesses the object during Refresh
            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Passes the whole parameter collection to the mapping provider on each refresh; it is
        /// skipped once the page is disposed.
        /// </summary>
        private void UpdateVariables()
        {
            if (this.disposed == false)
            {
                this.MappingProvider.UpdateVariableData(this.Parameters);
            }
        }

        /// <summary>
        /// Picks the range pair from the output assignment: a display value that parses to 1
        /// selects the ullage pair, while null, non-numeric text or any other number keeps the
        /// level pair. For example, "1" reads UllageAtLRV/URV and "3" reads LevelAtLRV/URV.
        /// </summary>
        private void UpdatePvRangeInfo()
        {
            if (this.disposed == false)
            {
                var isPvDtmDist = false;
                // The -1 starting value is only a placeholder: TryParse overwrites it before the
                // comparison is ever reached.
                var val = -1;
                if (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue != null &&
                    int.TryParse(this.Parameters["AoutCtrl-PVAssignment"].DisplayValue, out val) && val == 1)
                {
                    isPvDtmDist = true;
                }

                this.IsPvDistance = isPvDtmDist;
                var lrv = 0d;
                var lrvParam = this.Parameters["PM_RangeInfo-LevelAtLRV"];
                var urv = 0d;
                var urvParam = this.Parameters["PM_RangeInfo-LevelAtURV"];
                if (this.IsPvDistance)
                {
                    lrvParam = this.Parameters["PM_RangeInfo-UllageAtLRV"];
                    urvParam = this.Parameters["PM_RangeInfo-UllageAtURV"];
                }

                // A null or non-float value, such as a boxed double, leaves the bound at 0; with a
                // 0.5f LRV and no usable URV, the bounds come out as 0.5 and 0.
                if (lrvParam.ValidatedDisplayValueConverted != null && lrvParam.ValidatedDisplayValueConverted is float)
                {
                    lrv = (float)lrvParam.ValidatedDisplayValueConverted;
                }

                if (urvParam.ValidatedDisplayValueConverted != null && urvParam.ValidatedDisplayValueConverted is float)
                {
                    urv = (float)urvParam.ValidatedDisplayValueConverted;
                }

                // Both bounds are assigned on every refresh, so a parameter that stops holding a
                // float resets its bound to 0.
                this.Range0 = lrv;
                this.Range100 = urv;
            }
        }
    }
}
