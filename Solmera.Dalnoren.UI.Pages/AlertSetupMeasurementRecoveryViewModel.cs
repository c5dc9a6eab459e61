/*
 * Runs the measurement recovery page, mirroring bit 1024 of the empty tank handling parameter into
 * a local on/off parameter the view can bind to. On refresh, or after an apply with no write
 * error, RefreshPage copies the bit into the local parameter. When the local value changes,
 * OnParameterChanged writes the bit back into the device parameter's display value and updates
 * IsMeasUserDefined. The local cache and its handler are created in the constructor and released
 * in Dispose. DefaultEmptyTankHandlingParameter and UsedMeasurementRecoveryTimeParameter must be
 * set before any refresh.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <inheritdoc />
    /// <summary>
    /// View Model (VM) for the optional/configurable "Alert Measurement Recovery" Settings page
    /// </summary>
    public class AlertSetupMeasurementRecoveryViewModel : DevicePageBase
    {
        /// <summary>
        /// Tracks the local toggle: after construction only OnParameterChanged changes it, setting
        /// it true when the local value is not "0".
        /// </summary>
        private bool isMeasUserDefined;
        private bool disposed;
        /// <summary>
        /// Holds only the local MeasRecoveryHandlingLocal parameter, apart from Parameters. This
        /// page owns it and disposes it.
        /// </summary>
        private ParameterCache localParameters;

        /// <inheritdoc cref="DevicePageBase.DevicePageBase" />  
        [SuppressMessage("ReSharper", "SA1401", Justification = "Used by Builder")]
        internal AlertSetupMeasurementRecoveryViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = DalnorenStrings.STR_MeasurementRecovery;
            localParameters = new ParameterCache(UipTools.Device);
            this.localParameters.AddParameter("MeasRecoveryHandlingLocal");
            // Dispose detaches this handler before it disposes the cache.
            this.localParameters["MeasRecoveryHandlingLocal"].PropertyChanged += OnParameterChanged;
            this.isMeasUserDefined = false;
        }

        /// <summary>
        /// If used, the parameter defining the default response time after measurement error
        /// </summary>
        public IParameterViewModel UsedMeasurementRecoveryTimeParameter { get; internal set; }

        /// <summary>
        /// If used, the parameter defining if user defined time is used after empties
        /// </summary>
        public IParameterViewModel DefaultEmptyTankHandlingParameter { get; internal set; }

        /// <summary>
        /// If used, the parameter defining recovery time if user defined
        /// </summary>
        public IParameterViewModel MeasurementRecoveryTimeParameter { get; internal set; }

        /// <inheritdoc />
        public override string Name => "MeasurementRecovery";

        /// <summary>
        /// Gets or sets a value indicating whether or not the measurement recovery is user defined or not
        /// </summary>
        public bool IsMeasUserDefined
        {
            get
            {
                return this.isMeasUserDefined;
            }

            set
            {
                Set(ref this.isMeasUserDefined, value);
            }
        }

        /// <summary>
        /// Gets the local parameters holding "MeasRecoveryHandlingLocal", whether the default recovery time after empty is used. 0=On, 1=Off
        /// </summary>
        public ParameterCache LocalParameters => localParameters;

        /// <summary>
        /// Stored as a name because ApplyChangesCallback asks the device to read the parameter by
        /// name.
        /// </summary>
        internal string UsedMeasurementRecoveryTimeParameterName { get; set; }

        /// <inheritdoc cref="TranslatableBase.Translate" />
        public override void Translate()
        {
            // The local cache is not part of Parameters, so it is translated explicitly.
            LocalParameters.Translate();
            base.Translate();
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
                this.localParameters["MeasRecoveryHandlingLocal"].PropertyChanged -= OnParameterChanged;
                localParameters.Dispose();
            }

            disposed = true;
            base.Dispose(disposing);
        }

        /// <inheritdoc />
        protected override void RefreshValuesCallback()
        {
            // Both refresh callbacks sync the local toggle before calling the base callback.
            RefreshPage();
            base.RefreshValuesCallback();
        }

        /// <inheritdoc />
        protected override void ForceRefreshValuesCallback()
        {
            RefreshPage();
            base.ForceRefreshValuesCallback();
        }

        /// <inheritdoc />
        protected override void RefreshValuesSync(System.Action operationCallback)
        {
            // The used recovery time value is invalidated before the base refresh runs.
            UsedMeasurementRecoveryTimeParameter.DeviceParameter.Value.Invalidate();
            base.RefreshValuesSync(operationCallback);
        }

        /// <inheritdoc />
        protected override void ApplyChangesCallback()
        {
            // Queues a device read of the used recovery time after changes are applied.
            UipTools.Device.ReadParameters(new System.Collections.Generic.List<string> { UsedMeasurementRecoveryTimeParameterName }, QueuePriority.Normal);
            // On a write error the local toggle keeps the value the user set.
            if (!HasStatusErrorWrite)
            {
                RefreshPage();
            }

            base.ApplyChangesCallback();
        }

        private void RefreshPage()
        {
            // A display value that does not parse as uint leaves the local parameter unchanged.
            bool parseValueSuccess = uint.TryParse(DefaultEmptyTankHandlingParameter.DisplayValue, out uint valueAsInt);

            if (parseValueSuccess)
            {
                // If bit 1024 is set the local value becomes 0, and if it is clear it becomes 1.
                // For example, 1536 & 1024 = 1024 gives 0, and 512 gives 1. If this raises a
                // DisplayValue change, OnParameterChanged writes back the same bit.
                this.localParameters["MeasRecoveryHandlingLocal"].DeviceParameter.Value.SetDeviceValue((valueAsInt & 1024u) == 1024u ? 0 : 1);
            }
        }

        private void OnParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayValue changes of the local parameter are handled.
            switch (e.PropertyName)
            {
                case nameof(IParameterViewModel.DisplayValue):
                    bool parseValueSuccess = uint.TryParse(DefaultEmptyTankHandlingParameter.DisplayValue, out uint valueAsInt);
                    if (parseValueSuccess)
                    {
                        // Local "0" sets bit 1024 and clears IsMeasUserDefined, and any other
                        // value does the opposite. For example, 512 with "0" becomes 1536, and
                        // 1536 with "1" becomes 512.
                        if (this.localParameters["MeasRecoveryHandlingLocal"].DisplayValue == "0")
                        {
                            valueAsInt |= 1024u;
                            IsMeasUserDefined = false;
                        }
                        else
                        {
                            valueAsInt &= ~1024u;
                            IsMeasUserDefined = true;
                        }

                        // Only bit 1024 differs from the parsed value, and every other bit is
                        // kept.
                        DefaultEmptyTankHandlingParameter.DisplayValue = valueAsInt.ToString();
                    }

                    break;
            }
        }
    }
}
