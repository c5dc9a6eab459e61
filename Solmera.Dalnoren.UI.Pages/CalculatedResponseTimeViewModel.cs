namespace Solmera.Dalnoren.UI.Pages
{
    using System.Diagnostics.CodeAnalysis;

    /// <inheritdoc />
    /// <summary>
    /// View Model (VM) for the optional/configurable Calculated Response Time Settings page
    /// </summary>
    public class CalculatedResponseTimeViewModel : DevicePageBase
    {
        /// <inheritdoc cref="DevicePageBase.DevicePageBase" />  
        [SuppressMessage("ReSharper", "SA1401", Justification = "IMeasVarOutOfRangePolicyParameter causes notification for IsOutOfRangePolicyConfigurable")]
        public CalculatedResponseTimeViewModel(UipUiTools uipTools, IPage parentPage, string responseTime)
            : base(uipTools, parentPage)
        {
            Label.Reference = DalnorenStrings.STR_CalculatedResponseTime;
            // The response time is the page's only parameter and uses default handling.
            Parameters.AddParameter(responseTime);
            ResponseTime = Parameters[responseTime];
        }

        /// <inheritdoc />
        public override string Name => "CalculatedResponseTime";

        /// <summary>
        /// Gets the setting value. Primarily to get a value for a PV that doesn't have a MeasVar value
        /// </summary>
        public IParameterViewModel ResponseTime { get; }

        /// <inheritdoc />
        protected override void RefreshValuesSync(System.Action operationCallback)
        {
            // The value is marked stale before the base refresh runs.
            ResponseTime.DeviceParameter.Value.Invalidate();
            base.RefreshValuesSync(operationCallback);
        }
    }
}
