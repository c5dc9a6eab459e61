/*
 * Page view model for a high user-defined alert, exposing its enable, variable, limit and deadband
 * parameters once the builder fills them in. When the variable parameter's display text changes,
 * it remaps the dynamic units of the page's parameters and runs the paid-parameter check again;
 * Load runs the same check once. Unload and Dispose clear the variable's secondary quality info,
 * and Dispose also detaches the change handler. The disposed flag stops Unload and the handler
 * from touching the parameter after disposal.
 */
using System.ComponentModel;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public class AlertSetupHighUserDefinedViewModel : DevicePageBase
    {
        private IParameterViewModel alertVariableParameter;
        private bool disposed;

        internal AlertSetupHighUserDefinedViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            Label.Reference = "STR_HighUserDefinedAlert";
        }

        public override string Name
        {
            get { return "HighUserDefinedAlert"; }
        }

        public IParameterViewModel EnableAlertParameter { get; internal set; }

        public IParameterViewModel AlertVariableParameter
        {
            get { return alertVariableParameter; }
            internal set
            {
                if (Set("AlertVariableParameter", ref alertVariableParameter, value))
                {
                    AlertVariableParameter.PropertyChanged += VariableAssignmentChanged;
                }
            }
        }

        public IParameterViewModel AlertLimitParameter { get; internal set; }

        public IParameterViewModel AlertDeadbandParameter { get; internal set; }

        internal DynamicUnitParameterHandler UnitHandler { get; set; }

        internal IPaidParameterHelper PaidParameterHelper { get; set; }

        public override void Load()
        {
            base.Load();
            // Requires the builder to have set both PaidParameterHelper and AlertVariableParameter
            // before the page loads.
            PaidParameterHelper.CheckVariableAssignment(AlertVariableParameter, UipTools.Device.Options);
        }

        public override void Unload()
        {
            // Skipped after Dispose, which has already cleared the quality info and detached the
            // handler.
            if (!disposed)
            {
                AlertVariableParameter.ErrorStatus.Quality.ClearSecondaryInfo();
            }
            base.Unload();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                AlertVariableParameter.ErrorStatus.Quality.ClearSecondaryInfo();
                AlertVariableParameter.PropertyChanged -= VariableAssignmentChanged;
            }

            disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only DisplayValueText changes act: units are remapped first, then the sender is checked
        /// again against the device options.
        /// </summary>
        private void VariableAssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (disposed)
                return;

            if (e.PropertyName == "DisplayValueText")
            {
                UpdateDynamicUnitsParameters();
                if (sender is IParameterViewModel variableParameter)
                {
                    PaidParameterHelper.CheckVariableAssignment(variableParameter, UipTools.Device.Options);
                }
            }
        }

        private void UpdateDynamicUnitsParameters()
        {
            // Does nothing when the builder set no unit handler; true keeps display values the
            // user has already edited through the remapping.
            UnitHandler?.UpdateUnitMapping(Parameters, true);
        }
    }
}
