/*
 * Wizard page model for analog output alarm and saturation currents. It registers six parameters,
 * passes them to an AlarmSaturationDataHandler, and derives from the selected alarm/saturation
 * type whether limit settings are enabled. A normal refresh calls Init on the handler. A forced
 * refresh, a translation and an apply without a write status error call its Refresh. The
 * PropertyChanged subscription on the type parameter is removed on dispose, and the handler is
 * disposed with the page.
 */
using Solmera.Dalnoren.UI;
using System.ComponentModel;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>
    /// View model for the alam and saturation handling with options.
    /// </summary>
    public class GsAlarmSaturationViewModel : WizardPageBase
    {
        private readonly AlarmSaturationDataHandler alarmSaturationHandler;
        private bool isAlarmSaturationLimitEnabled;

        /// <summary>
        /// Stops Dispose from running its cleanup twice and stops the type-change handler from
        /// acting after disposal.
        /// </summary>
        private bool disposed;

        public GsAlarmSaturationViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            this.Label.Reference = "STR_AlarmAndSaturation";

            this.Parameters.AddParameter("AoutCtrl-LowAlarmCurrent"); // Analog output low alarm current
            this.Parameters.AddParameter("AoutCtrl-HighAlarmCurrent"); // Analog output High alarm current
            this.Parameters.AddParameter("AoutCtrl-LowSaturationCurrent"); // Analog output low saturation alarm current
            this.Parameters.AddParameter("AoutCtrl-HighSaturationCurrent"); // Analog output high saturation alarm current
            this.Parameters.AddParameter("AoutCtrl-AlarmCurrentConfig"); // Alarm current configuration
            this.Parameters.AddParameter("AlarmSaturationTypeLocal"); // Generic Alarm/Saturation selection

            // The matching unsubscribe is in Dispose when disposing is true.
            this.Parameters["AlarmSaturationTypeLocal"].PropertyChanged += this.AlarmSaturationTypeChanged;

            // The handler takes the type, config, high alarm, high saturation, low saturation and
            // low alarm parameters in that order. This differs from the order in which they are
            // registered above.
            this.alarmSaturationHandler = new AlarmSaturationDataHandler(
                this.Parameters["AlarmSaturationTypeLocal"],
                this.Parameters["AoutCtrl-AlarmCurrentConfig"],
                this.Parameters["AoutCtrl-HighAlarmCurrent"],
                this.Parameters["AoutCtrl-HighSaturationCurrent"],
                this.Parameters["AoutCtrl-LowSaturationCurrent"],
                this.Parameters["AoutCtrl-LowAlarmCurrent"]);

            // Called once here on the config parameter; Translate and the refresh callbacks do not
            // repeat it.
            AlarmSaturationDataHandler.SetSimpleAlarmModeItemLabels(this.Parameters["AoutCtrl-AlarmCurrentConfig"]);
        }

        public override string Name
        {
            get
            {
                return "AlarmSaturation";
            }
        }

        /// <summary>
        /// False at start, and only set from AlarmSaturationTypeChanged. Set gets the property name
        /// as a string literal, so renaming the property means updating that literal.
        /// </summary>
        public bool IsAlarmSaturationLimitEnabled
        {
            get
            {
                return this.isAlarmSaturationLimitEnabled;
            }

            private set
            {
                this.Set("IsAlarmSaturationLimitEnabled", ref this.isAlarmSaturationLimitEnabled, value);
            }
        }

        public override void Translate()
        {
            // The handler is refreshed before the base translation runs.
            this.alarmSaturationHandler.Refresh();
            
            base.Translate();
        }

        protected override void Dispose(bool disposing)
        {
            // A repeated call returns at once, so the unsubscribe and the handler disposal happen
            // at most once.
            if (this.disposed)
            {
                return;
            }

            // Parameters and handler are touched only when disposing is true; with false, only the
            // flag is set and the base runs.
            if (disposing)
            {
                this.Parameters["AlarmSaturationTypeLocal"].PropertyChanged -= this.AlarmSaturationTypeChanged;
                this.alarmSaturationHandler.Dispose();
            }

            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Method is executed after each refresh operation.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // After a normal refresh the handler is initialized rather than refreshed, unlike the
            // forced refresh, translate and apply paths.
            this.alarmSaturationHandler.Init();
        }

        protected override void ForceRefreshValuesCallback()
        {
            this.alarmSaturationHandler.Refresh();
        }

        /// <summary>
        /// Method is executed after the changes were applied.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            // The handler is refreshed only when writing produced no status error; the base
            // callback runs in either case.
            if (!this.HasStatusErrorWrite)
            {
                this.alarmSaturationHandler.Refresh();
            }

            base.ApplyChangesCallback();
        }

        private void AlarmSaturationTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to changes of DisplayValueText, and ignores events that arrive after
            // disposal.
            if (!this.disposed && e.PropertyName == "DisplayValueText")
            {
                // DisplayValue is cast with as, so a null or non-string value reaches default and
                // enables the limits. For example, "1" sets false and "2" sets true.
                switch (this.Parameters["AlarmSaturationTypeLocal"].DisplayValue as string)
                {
                    case "0":
                    case "1":
                        {
                            this.IsAlarmSaturationLimitEnabled = false;
                            break;
                        }

                    default:
                        {
                            this.IsAlarmSaturationLimitEnabled = true;
                            break;
                        }
                }
            }
        }
    }
}
