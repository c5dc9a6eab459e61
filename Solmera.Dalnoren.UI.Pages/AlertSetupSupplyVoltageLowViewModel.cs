using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    /// <inheritdoc />
    /// <summary>
    /// View Model (VM) for the optional/configurable Supply Voltage Low Alert Settings page
    /// </summary>
    public class AlertSetupSupplyVoltageLowViewModel : DevicePageBase
    {
        private bool isSupplyVoltageDisabled;
        private bool disposed;

        /// <summary>
        /// Unlike the builder-made pages, this one takes the parameter and option names directly.
        /// </summary>
        public AlertSetupSupplyVoltageLowViewModel(UipUiTools uipTools, IPage parentPage, string alertMode, string alertOption)
            : base(uipTools, parentPage)
        {
            Label.Reference = DalnorenStrings.STR_SupplyVoltageLowAlert;
            // The alert mode is added as ReadWrite so the page can change it.
            Parameters.AddParameter(alertMode, ParameterHandling.ReadWrite);
            AlertModeParameter = Parameters[alertMode];
            // The option name must be set before UpdateSoftwareOptions, which reads it.
            SupplyVoltageOption = alertOption;
            // The initial state is computed before subscribing, so it does not wait for an option
            // event.
            UpdateSoftwareOptions();
            UipTools.Device.Options.PropertyChanged += OnDeviceOptionsChanged;
        }

        /// <inheritdoc />
        public override string Name => "SupplyVoltageLowAlert";

        /// <summary>
        /// Gets the parameter setting the Alert Mode
        /// </summary>
        public IParameterViewModel AlertModeParameter { get; private set; }

        /// <summary>
        /// Gets the name of the supply voltage software option
        /// </summary>
        public string SupplyVoltageOption { get; private set; }

        /// <summary>
        ///  Gets a value indicating whether Supply Voltage Low is disabled
        /// </summary>
        public bool IsSupplyVoltageDisabled
        {
            get
            {
                return this.isSupplyVoltageDisabled;
            }

            private set
            {
                Set(ref this.isSupplyVoltageDisabled, value);
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                this.UipTools.Device.Options.PropertyChanged -= OnDeviceOptionsChanged;
            }

            disposed = true;
            base.Dispose(disposing);
        }

        private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the configured supply voltage option triggers an update.
            if (e.PropertyName == SupplyVoltageOption)
            {
                UpdateSoftwareOptions();
            }
        }

        private void UpdateSoftwareOptions()
        {
            this.IsSupplyVoltageDisabled = !UipTools.Device.Options.GetBoolOption(SupplyVoltageOption);
        }
    }
}
