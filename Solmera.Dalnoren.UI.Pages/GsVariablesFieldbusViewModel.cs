/*
 * Wizard page view model for choosing fieldbus variables and their units. A builder fills in the
 * unit parameters, the device unit parameter names and the mask strings. The page keeps a fixed
 * placeholder parameter that shows a warning for unsupported variables. It also watches the host
 * data scratch parameter and adjusts the two low selection bits of its value. Applying changes
 * refreshes presentation units and invalidates the four device unit parameters. Dispose detaches
 * the scratch handler and sets a flag that makes any later events be ignored.
 */
using Solmera.Dalnoren.Framework;
using System;
using System.ComponentModel;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsVariablesFieldbusViewModel : WizardPageBase
    {
        //===========================constructor==========================
        //=========================internal========================
        internal GsVariablesFieldbusViewModel(
            UipUiTools uipTools,
            IPage parentPage,
            bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            this.Label.Reference = "STR_Variables";
            // Builds a standalone placeholder parameter whose device value is 0, with status OK
            // and the current time. It is wrapped with handling None, so it can be shown with a
            // warning instead of a real device value.
            IParameter newUnsupportedParameter = ParameterFactory.Create("UnsupportedParameter");
            ReadResult readResult = new ReadResult("UnsupportedParameter");
            readResult.SetResult(default(uint), ReadStatus.OK, DateTime.Now);
            newUnsupportedParameter.Value.SetDeviceValue(readResult);
            this.UnsupportedParameter = new UndefinedParameterViewModel(newUnsupportedParameter, ParameterHandling.None);
            // The warning text is read from resources here and again on every Translate, so it
            // follows language changes.
            RefreshUnsupportedErrorStatus();
        }
        //========================public=========================
        public override string Name => "Variables";
        public IParameterViewModel UnsupportedParameter { get; } 
        /// <summary>
        /// Assigning a different, non-null parameter subscribes VariableSelectionChanged to its
        /// property changes; Dispose unsubscribes the current parameter.
        /// </summary>
        public IParameterViewModel HostDataScratchParameter 
        { 
            get
            {
                return this.hostDataScratchParameter;
            }
            
            internal set
            {
                if (this.HostDataScratchParameter != value)
                {
                    this.hostDataScratchParameter = value;
                    if (this.HostDataScratchParameter != null)
                    {
                        this.HostDataScratchParameter.PropertyChanged += this.VariableSelectionChanged;
                    }
                }
            }
        }
        public IParameterViewModel FieldbusLengthUnitsParameter { get; internal set; }
        public IParameterViewModel FieldbusVolumeUnitsParameter { get; internal set; }
        public IParameterViewModel FieldbusTemperatureUnitsParameter { get; internal set; }
        public IParameterViewModel FieldbusVelocityUnitsParameter { get; internal set; }
        public string MapLevelString { get; internal set; }
        public string MapDistanceString { get; internal set; }
        public string MapVolumeString { get; internal set; }
        public string MapScaledVariableString { get; internal set; }
        public string MapSignalQualityString { get; internal set; }
        public string MapPercentRangeAuxiliaryString { get; internal set; }
        public string MapUserDefinedVariableString { get; internal set; }
        //============================variables==========================
        internal string LengthUnitsParameterName { private get; set; }
        internal string VolumeUnitsParameterName { private get; set; }
        internal string TemperatureUnitsParameterName { private get; set; }
        internal string VelocityUnitsParameterName { private get; set; }

        //============================functions=======================

        //========================internal============================
        public override void Translate()
        {
            base.Translate();
            ((ILocalizable)UnsupportedParameter).Translate();
            RefreshUnsupportedErrorStatus();
        }

        protected override void Dispose(bool disposing)
        {
            // A repeated call returns here, so the handler is detached and base Dispose runs only
            // once.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                HostDataScratchParameter.PropertyChanged -= this.VariableSelectionChanged;
            }

            // The flag is set before base.Dispose, and from then on VariableSelectionChanged
            // ignores every event that arrives.
            this.disposed = true;
            base.Dispose(disposing);
        }

        protected override void ApplyChangesCallback()
        {
            // The ?. operator skips the update when PresentationUnits is null. Each named device
            // unit parameter then has Invalidate called on its value, before the base callback
            // runs.
            UipTools.PresentationUnits?.Update();
            UipTools.Device.GetParameter(LengthUnitsParameterName).Value.Invalidate();
            UipTools.Device.GetParameter(VolumeUnitsParameterName).Value.Invalidate();
            UipTools.Device.GetParameter(TemperatureUnitsParameterName).Value.Invalidate();
            UipTools.Device.GetParameter(VelocityUnitsParameterName).Value.Invalidate();
            base.ApplyChangesCallback();
        }
        //========================private=============================
        private void VariableSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.disposed)
            {
                return;
            }
            // Only changes to the displayed text are handled; all other property notifications are
            // ignored.
            if (e.PropertyName == "DisplayValueText")
            {
                IParameterViewModel par = sender as IParameterViewModel;
                if (par != null)
                {
                    uint newValue;
                    // If parsing fails, newValue stays 0. Only bits 0 and 1 are compared with the
                    // previous selection, and the higher bits pass through unchanged.
                    uint.TryParse(this.HostDataScratchParameter.DisplayValue, out newValue);
                    // xorResult holds the low bits that changed. Example: saved 1 and new 0 give
                    // xor 1 with both low bits clear, so lastSelected is 3-1=2 and newValue
                    // becomes 2. Clearing the only selected bit therefore selects the other bit.
                    // If both bits were set (saved 3) and both are cleared, xor is 3 and
                    // lastSelected is 0, so nothing is added.
                    uint xorResult = (newValue & 3) ^ (this.savedSelection & 3);
                    if (xorResult != 0 && (newValue & 3) == 0)
                    {
                        uint lastSelected = 3 - xorResult;
                        newValue = newValue | lastSelected;
                    }
                    // The value, adjusted or not, is written back, and savedSelection keeps it as
                    // the baseline for the next change.
                    this.HostDataScratchParameter.DisplayValue = newValue.ToString();
                    this.savedSelection = newValue;
                }
            }
        }

        private void RefreshUnsupportedErrorStatus()
        {
            // Both strings are looked up at call time and attached as Warning-level secondary info
            // on the placeholder's error status.
            string messageToDisplay = ResourceManager.FindString("STR_VariableNotSupported");
            string advice = ResourceManager.FindString("STR_UpgradeRequired");
            this.UnsupportedParameter.ErrorStatus.Quality.SetSecondaryInfo(messageToDisplay, advice, ErrorDetailsQualityState.Warning);
        }
        //========================ATTRIBUT============================
        private uint savedSelection = 0;
        /// <summary>
        /// Checked by both Dispose and VariableSelectionChanged; savedSelection above starts at 0,
        /// which means no low bits were selected before the first change.
        /// </summary>
        private bool disposed = false;
        private IParameterViewModel hostDataScratchParameter;
    }
}
