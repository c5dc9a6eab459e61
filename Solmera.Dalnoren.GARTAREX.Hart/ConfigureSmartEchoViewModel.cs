/*
 * Backs a device page that shows tank geometry read-only next to one editable level parameter, and
 * keeps a numeric copy of that level plus the range bounds used for a tank display. The
 * constructor registers the parameters and hooks the level parameter's PropertyChanged event,
 * which copies each new validated value into SmartEchoLevel. Each refresh, normal or forced,
 * recomputes IsPvDistance, Range0 and Range100 from the output assignment and the range
 * parameters, then enables tank rendering before the base callback runs. Applying changes shows a
 * progress dialog that ApplyChangesCallback hides again, and disposal detaches the event handler
 * once.
 */
namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System;
    using System.ComponentModel;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;

    public class ConfigureSmartEchoViewModel : DevicePageBase
    {
        /// <summary>
        /// Guards Dispose so the event handler is detached at most once; UpdatePvDistanceAndRanges
        /// also stops working once it is set.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Numeric copy of the level parameter's validated value, pushed in by the PropertyChanged
        /// handler rather than read on demand.
        /// </summary>
        private double smartLevel;
        /// <summary>
        /// True only when the output assignment parses as the integer 1, which switches the range
        /// source to the ullage parameters.
        /// </summary>
        private bool isPvDistance;
        /// <summary>
        /// Lower bound for the tank display; it is 0 whenever the chosen range parameter holds no
        /// float value.
        /// </summary>
        private double range0;
        private double range100;
        /// <summary>
        /// Starts false and is set true by the first refresh, so rendering waits until the range
        /// bounds have been computed at least once.
        /// </summary>
        private bool tankControlRenderEnabled;

        public ConfigureSmartEchoViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_ConfigureSmartEcho";
            this.Parameters.AddParameter("PM_Tank-ReferenceHeight", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-ReferenceOffset", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-BottomOffset", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-AntennaType", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-MountingType", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-ProductType", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-TankShape", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-TankTopShape", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-TankBottomShape", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-TankEndShape", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-TankShapeHeight", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-TankShapeWidth", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-TankShapeLength", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-TopShapeHeight", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-BottomShapeHeight", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-EndShapeLength", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_Tank-AntennaExtensionLength", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_RangeInfo-LevelAtLRV", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_RangeInfo-LevelAtURV", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_RangeInfo-UllageAtLRV", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_RangeInfo-UllageAtURV", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("AoutCtrl-PVAssignment", ParameterHandling.ReadOnly);
            // Every other parameter is registered read-only, but this one uses default handling;
            // it is then fetched back by the same key so the page can follow its changes.
            this.Parameters.AddParameter("PM_Sip-HLA_RR_Level");
            this.SmartEchoLevelParameter = this.Parameters["PM_Sip-HLA_RR_Level"];
            // Detached in Dispose(true); until then the parameter holds a reference to this page
            // through the handler.
            this.SmartEchoLevelParameter.PropertyChanged += this.SmartEchoLevelParameter_PropertyChanged;
        }

        public override string Name
        {
            get { return "ConfigureSmartEcho"; }
        }

        public IParameterViewModel SmartEchoLevelParameter { get; private set; }

        /// <summary>
        /// The public setter lets bindings write the value, but the parameter handler overwrites it
        /// whenever the parameter's display value changes and a converted value exists.
        /// </summary>
        public double SmartEchoLevel
        {
            get
            {
                return this.smartLevel;
            }

            set
            {
                this.Set("SmartEchoLevel", ref this.smartLevel, value);
            }
        }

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

        public bool TankControlRenderEnabled
        {
            get
            {
                return this.tankControlRenderEnabled;
            }

            private set
            {
                this.Set("TankControlRenderEnabled", ref this.tankControlRenderEnabled, value);
            }
        }

        /// <summary>
        /// Recomputes the distance flag and range bounds from the latest parameter values and
        /// enables tank rendering, all before handing over to the base refresh.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.UpdatePvDistanceAndRanges();
            this.TankControlRenderEnabled = true;
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// A forced refresh runs the same two steps as a normal one, so both paths leave the bounds
        /// current.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.UpdatePvDistanceAndRanges();
            this.TankControlRenderEnabled = true;
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Base disposal runs first; the flag then limits handler removal to the first call, and
        /// removal happens only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.SmartEchoLevelParameter.PropertyChanged -= this.SmartEchoLevelParameter_PropertyChanged;
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Shows the progress dialog before the base starts applying; ApplyChangesCallback is the
        /// only place in this class that hides it.
        /// </summary>
        protected override void ApplyChangesCommandExecute(string str)
        {
            this.UipTools.Dialog.Progress.Show();
            base.ApplyChangesCommandExecute(str);
        }

        protected override void ApplyChangesCallback()
        {
            // Hides the dialog shown in ApplyChangesCommandExecute before the base completion
            // logic runs.
            this.UipTools.Dialog.Progress.Hide();
            base.ApplyChangesCallback();
        }

        private void SmartEchoLevelParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the two display-value notifications trigger an update; every other property
            // name is ignored.
            if (e.PropertyName == "DisplayValueText" || e.PropertyName == "DisplayValue")
            {
                var param = sender as IParameterViewModel;
                // The value is read from SmartEchoLevelParameter and cast to float, so it must be
                // a boxed float; a null value leaves SmartEchoLevel unchanged, and a boxed 12.5f
                // becomes 12.5 as a double.
                if (param != null && this.SmartEchoLevelParameter.ValidatedDisplayValueConverted != null)
                {
                    this.SmartEchoLevel = Convert.ToDouble((float)this.SmartEchoLevelParameter.ValidatedDisplayValueConverted);
                }
            }
        }

        /// <summary>
        /// Returns at once after disposal; otherwise recomputes the flag and both bounds from
        /// whatever values the parameters hold now.
        /// </summary>
        private void UpdatePvDistanceAndRanges()
        {
            if (this.disposed == false)
            {
                var isPvDtmDist = false;
                int val;
                // Null, non-numeric text or any number other than 1 keeps the level pair: "1"
                // selects UllageAtLRV/URV, while "0", "2" or "abc" select LevelAtLRV/URV.
                if (this.Parameters["AoutCtrl-PVAssignment"].DisplayValue != null &&
                    int.TryParse(this.Parameters["AoutCtrl-PVAssignment"].DisplayValue, out val) && val == 1)
                {
                    isPvDtmDist = true;
                }

                this.IsPvDistance = isPvDtmDist;
                var lrv = 0d;
                IParameterViewModel lrvParam = this.Parameters["PM_RangeInfo-LevelAtLRV"];
                var urv = 0d;
                IParameterViewModel urvParam = this.Parameters["PM_RangeInfo-LevelAtURV"];
                if (this.IsPvDistance)
                {
                    lrvParam = this.Parameters["PM_RangeInfo-UllageAtLRV"];
                    urvParam = this.Parameters["PM_RangeInfo-UllageAtURV"];
                }

                // Only a boxed float is taken; null or any other type, even a boxed double such as
                // 2.5, leaves the bound at 0.
                if (lrvParam.ValidatedDisplayValueConverted is float)
                {
                    lrv = (float) lrvParam.ValidatedDisplayValueConverted;
                }

                if (urvParam.ValidatedDisplayValueConverted is float)
                {
                    urv = (float) urvParam.ValidatedDisplayValueConverted;
                }

                // Both bounds are assigned on every refresh, so a parameter that loses its float
                // value resets its bound to 0.
                this.Range0 = lrv;
                this.Range100 = urv;
            }
        }
    }
}
