/*
 * Keeps the user defined low alert page's parameters and keeps unit mapping and assignment checks
 * in step with the chosen alert variable. Assigning AlertVariableParameter attaches
 * VariableAssignmentChanged. When that parameter's display text changes, the units of all page
 * parameters are remapped and PaidParameterHelper rechecks the assignment against the device
 * options. Load runs the same check once. Unload and Dispose clear the variable's secondary
 * quality info, and Dispose also detaches the handler. AlertVariableParameter and
 * PaidParameterHelper must be set before Load.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <inheritdoc cref="DevicePageBase" />  
    /// <summary>
    /// View Model (VM) for the optional/configurable User Defined Low Alert Settings page
    /// </summary>
    public class AlertSetupLowUserDefinedViewModel : DevicePageBase
    {
        /// <inheritdoc cref="DevicePageBase.DevicePageBase" />  
        [SuppressMessage("ReSharper", "SA1401", Justification = "AlertVariableParameter causes notification in the backing variable")]
        internal AlertSetupLowUserDefinedViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = DalnorenStrings.STR_LowUserDefinedAlert;
        }

        /// <inheritdoc />
        public override string Name => "LowUserDefinedAlert";

        /// <summary>
        /// Gets the AlertEnable parameter
        /// </summary>
        public IParameterViewModel EnableAlertParameter { get; internal set; }

        /// <summary>
        /// Backing field. The setter hooks the change handler, and Dispose unhooks it from the
        /// instance held here.
        /// </summary>
        private IParameterViewModel alertVariableParameter;

        /// <summary>
        /// Gets the AlertVariable parameter
        /// </summary>
        public IParameterViewModel AlertVariableParameter
        {
            get
            {
                return alertVariableParameter;
            }

            internal set
            {
                // The handler is attached only when Set reports that the value changed.
                if (Set(ref alertVariableParameter, value))
                {
                    AlertVariableParameter.PropertyChanged += VariableAssignmentChanged;
                }
            }
        }

        /// <summary>
        /// Gets the AlertLimit parameter
        /// </summary>
        public IParameterViewModel AlertLimitParameter { get; internal set; }

        /// <summary>
        /// Gets the AlertDeadband parameter
        /// </summary>
        public IParameterViewModel AlertDeadbandParameter { get; internal set; }

        /// <summary>
        /// Once true, Unload, Dispose and the change handler leave the parameter alone.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// May stay null, and UpdateDynamicUnitsParameters then skips the remapping.
        /// </summary>
        internal DynamicUnitParameterHandler UnitHandler { get; set; }
        internal IPaidParameterHelper PaidParameterHelper { get; set; }

        /// <inheritdoc />
        public override void Load()
        {
            base.Load();
            // The handler only reacts to later changes, so the current assignment is checked once
            // here.
            PaidParameterHelper.CheckVariableAssignment(AlertVariableParameter, UipTools.Device.Options);
        }

        /// <inheritdoc />
        public override void Unload()
        {
            // After disposal the parameter is not touched again.
            if (!disposed)
            {
                AlertVariableParameter.ErrorStatus.Quality.ClearSecondaryInfo();
            }

            base.Unload();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Removing the handler stops the parameter from calling into this page after disposal.
            if (disposing)
            {
                AlertVariableParameter.ErrorStatus.Quality.ClearSecondaryInfo();
                AlertVariableParameter.PropertyChanged -= VariableAssignmentChanged;
            }

            // Set before base.Dispose, so a notification raised during base cleanup is ignored by
            // the handler.
            disposed = true;
            base.Dispose(disposing);
        }

        private void VariableAssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only display text changes matter, and other property notifications are ignored.
            if (!disposed && e.PropertyName == nameof(IParameterViewModel.DisplayValueText))
            {
                // Units are remapped for every page parameter first, and only then is the
                // assignment checked.
                UpdateDynamicUnitsParameters();
                var parameter = sender as IParameterViewModel;

                // The check uses the sender rather than the field, and it is skipped if the sender
                // is not an IParameterViewModel.
                if (parameter != null)
                {
                    PaidParameterHelper.CheckVariableAssignment(parameter, UipTools.Device.Options);
                }
            }
        }

        private void UpdateDynamicUnitsParameters()
        {
            UnitHandler?.UpdateUnitMapping(Parameters, true);
        }
    }
}
