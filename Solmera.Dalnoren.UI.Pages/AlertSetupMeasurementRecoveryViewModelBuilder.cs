namespace Solmera.Dalnoren.UI.Pages
{
    /// <inheritdoc cref="PageBuilder{TProduct}" />
    /// <summary>
    /// <para>This class is used to build product of type <see cref="AlertSetupMeasurementRecoveryViewModel"/>.</para>
    /// <para>The client MUST call <see cref="AlertSetupMeasurementRecoveryViewModelBuilder" />, <see cref="PageBuilder{TProduct}.Build" />
    /// and <see cref="DevicePageBuilder" />
    /// to get a valid object.</para>
    /// <para>Mandatory parts: at least one of: <see cref="UsedMeasurementRecoveryTime" />, <see cref="DefaultEmptyTankHandling" />
    /// or <see cref="MeasurementRecoveryTime" />.</para>
    /// </summary>
    public class AlertSetupMeasurementRecoveryViewModelBuilder : PageBuilder<AlertSetupMeasurementRecoveryViewModel>
    {
        /// <inheritdoc cref="AlertSetupMeasurementRecoveryViewModelBuilder" />
        public AlertSetupMeasurementRecoveryViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // All three parts start unmarked; at least one must be supplied.
            Parts[nameof(UsedMeasurementRecoveryTime)] = false;
            Parts[nameof(DefaultEmptyTankHandling)] = false;
            Parts[nameof(MeasurementRecoveryTime)] = false;
            Product = new AlertSetupMeasurementRecoveryViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Sets the parameter for the default response time after measurement error
        /// </summary>
        /// <param name="parameter"></param>
        public AlertSetupMeasurementRecoveryViewModelBuilder UsedMeasurementRecoveryTime(string parameter)
        {
            // The name is kept separately because ApplyChangesCallback reads the parameter back by
            // name.
            Product.UsedMeasurementRecoveryTimeParameterName = parameter;
            Product.Parameters.AddParameter(parameter);
            // The page invalidates this parameter on every synchronous refresh.
            Product.UsedMeasurementRecoveryTimeParameter = Product.Parameters[parameter];
            Parts[nameof(UsedMeasurementRecoveryTime)] = true;
            return this;
        }

        /// <summary>
        /// Sets the parameter for the user defined measurement recovery time
        /// </summary>
        /// <param name="parameter"></param>
        public AlertSetupMeasurementRecoveryViewModelBuilder DefaultEmptyTankHandling(string parameter)
        {
            // The page reads and rewrites bit 1024 of this parameter whenever the local handling
            // value changes.
            Product.Parameters.AddParameter(parameter);
            Product.DefaultEmptyTankHandlingParameter = Product.Parameters[parameter];
            Parts[nameof(DefaultEmptyTankHandling)] = true;
            return this;
        }

        /// <summary>
        /// Sets the parameter for the measurement time after empty
        /// </summary>
        /// <param name="parameter"></param>
        public AlertSetupMeasurementRecoveryViewModelBuilder MeasurementRecoveryTime(string parameter)
        {
            // The page only exposes this parameter; its own logic never reads it.
            Product.Parameters.AddParameter(parameter);
            Product.MeasurementRecoveryTimeParameter = Product.Parameters[parameter];
            Parts[nameof(MeasurementRecoveryTime)] = true;
            return this;
        }
    }
}
