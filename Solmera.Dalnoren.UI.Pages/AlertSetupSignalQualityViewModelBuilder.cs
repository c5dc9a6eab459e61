namespace Solmera.Dalnoren.UI.Pages
{
    /// <inheritdoc cref="PageBuilder{TProduct}" />
    /// <summary>
    /// <para>This class is used to build product of type <see cref="AlertSetupSignalQualityViewModel"/>.</para>
    /// <para>The client MUST call <see cref="AlertSetupSignalQualityViewModelBuilder" />, <see cref="PageBuilder{TProduct}.Build" />
    /// and <see cref="DevicePageBuilder" />
    /// to get a valid object.</para>
    /// <para>Mandatory parts: <see cref="EnableSignalQuality"/>, <see cref="SignalQualityLimit"/>, <see cref="SignalQualityDeadband"/>,
    /// <see cref="SignalQualityValue"/>, <see cref="MinSignalQuality"/>, <see cref="MaxSignalQuality"/>, <see cref="TimeSinceLastReset"/>.</para>
    /// </summary>
    public class AlertSetupSignalQualityViewModelBuilder : PageBuilder<AlertSetupSignalQualityViewModel>
    {
        /// <inheritdoc cref="AlertSetupSignalQualityViewModelBuilder" />
        public AlertSetupSignalQualityViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // All seven parts are mandatory and start unmarked.
            Parts[nameof(EnableSignalQuality)] = false;
            Parts[nameof(SignalQualityLimit)] = false;
            Parts[nameof(SignalQualityDeadband)] = false;
            Parts[nameof(SignalQualityValue)] = false;
            Parts[nameof(MinSignalQuality)] = false;
            Parts[nameof(MaxSignalQuality)] = false;
            Parts[nameof(TimeSinceLastReset)] = false;
            Product = new AlertSetupSignalQualityViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Sets the parameter to enable/disable signal quality alert
        /// </summary>
        /// <param name="parameter"></param>
        public AlertSetupSignalQualityViewModelBuilder EnableSignalQuality(string parameter, string name)
        {
            // The parameter is added with the cache's default handling.
            Product.Parameters.AddParameter(parameter);
            Product.EnableSignalQualityParameter = Product.Parameters[parameter];
            // The name refers to a device option, not a parameter; assigning it evaluates the
            // option at once.
            Product.SignalQualityPropertyName = name;
            Parts[nameof(EnableSignalQuality)] = true;
            return this;
        }

        /// <summary>
        /// Sets the parameter defining limit that defines start of error
        /// </summary>
        /// <param name="parameter"></param>
        public AlertSetupSignalQualityViewModelBuilder SignalQualityLimit(string parameter)
        {
            // Limit and deadband are not invalidated by the page refresh.
            Product.Parameters.AddParameter(parameter);
            Product.SignalQualityLimitParameter = Product.Parameters[parameter];
            Parts[nameof(SignalQualityLimit)] = true;
            return this;
        }

        /// <summary>
        /// Sets the parameter defining the hysteresis for the limit
        /// </summary>
        /// <param name="parameter"></param>
        public AlertSetupSignalQualityViewModelBuilder SignalQualityDeadband(string parameter)
        {
            Product.Parameters.AddParameter(parameter);
            Product.SignalQualityDeadbandParameter = Product.Parameters[parameter];
            Parts[nameof(SignalQualityDeadband)] = true;
            return this;
        }

        /// <summary>
        /// Sets the parameter giving the current SQI value
        /// </summary>
        /// <param name="parameter"></param>
        public AlertSetupSignalQualityViewModelBuilder SignalQualityValue(string parameter)
        {
            // This is one of the four readings the page invalidates on every synchronous refresh.
            Product.Parameters.AddParameter(parameter);
            Product.SignalQualityValueParameter = Product.Parameters[parameter];
            Parts[nameof(SignalQualityValue)] = true;
            return this;
        }

        /// <summary>
        /// Sets the parameter giving the min SQI value since last time resetting was made
        /// </summary>
        /// <param name="parameter"></param>
        public AlertSetupSignalQualityViewModelBuilder MinSignalQuality(string parameter)
        {
            // The page invalidates this reading on every synchronous refresh.
            Product.Parameters.AddParameter(parameter);
            Product.MinSignalQualityParameter = Product.Parameters[parameter];
            Parts[nameof(MinSignalQuality)] = true;
            return this;
        }

        /// <summary>
        /// Sets the parameter giving the max SQI value since last time resetting was made
        /// </summary>
        /// <param name="parameter"></param>
        public AlertSetupSignalQualityViewModelBuilder MaxSignalQuality(string parameter)
        {
            // The page invalidates this reading on every synchronous refresh.
            Product.Parameters.AddParameter(parameter);
            Product.MaxSignalQualityParameter = Product.Parameters[parameter];
            Parts[nameof(MaxSignalQuality)] = true;
            return this;
        }

        /// <summary>
        /// Sets the parameter giving the time since last time min and max SQI value was resetted
        /// </summary>
        /// <param name="parameter"></param>
        public AlertSetupSignalQualityViewModelBuilder TimeSinceLastReset(string parameter)
        {
            Product.Parameters.AddParameter(parameter);
            // Assigning the property attaches the handler that keeps the displayed reset time
            // current.
            Product.TimeSinceLastResetParameter = Product.Parameters[parameter];
            Parts[nameof(TimeSinceLastReset)] = true;
            return this;
        }
    }
}
