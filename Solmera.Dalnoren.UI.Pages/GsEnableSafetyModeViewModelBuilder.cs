using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// The GsEnableSafetyModeViewModelBuilder class.
    /// </summary>
    public class GsEnableSafetyModeViewModelBuilder : PageBuilder<GsEnableSafetyModeViewModel>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GsEnableSafetyModeViewModelBuilder"/> class.
        /// </summary>
        /// <param name="uipTools">The UipTools.</param>
        /// <param name="parentPage">The parentPage.</param>
        /// <param name="isOptional">It specify if this page must be skipped.</param>
        public GsEnableSafetyModeViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional)
        {
            // All four parts start unset; each fluent method flags only its own part once the
            // product is filled in.
            Parts["DeviceStatus"] = false;
            Parts["SisMessage"] = false;
            Parts["SisStatus"] = false;
            Parts["SisOptions"] = false;
            Product = new GsEnableSafetyModeViewModel(uipTools, parentPage, isOptional);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Add statuses from the device.
        /// </summary>
        /// <param name="operationalMode">The operational mode parameter.</param>
        /// <param name="writeProtectStatus">The WriteProtect status parameter.</param>
        /// <returns>GsEnableSafetyModeViewModelBuilder instance.</returns>
        public GsEnableSafetyModeViewModelBuilder DeviceStatus(string operationalMode, string writeProtectStatus)
        {
            // AddParameter returns the list's own entry, so the property and the page's parameter
            // list share one view model.
            Product.OperationalModeParameter = AddParameter(operationalMode, ParameterHandling.ReadFromDevice);
            Product.WriteProtectStatusParameter = AddParameter(writeProtectStatus, ParameterHandling.ReadFromDevice);
            Parts["DeviceStatus"] = true;

            return this;
        }

        /// <summary>
        /// Add SisMessage parameter.
        /// </summary>
        /// <param name="message">SIS message parameter.</param>
        /// <returns>GsEnableSafetyModeViewModelBuilder instance.</returns>
        public GsEnableSafetyModeViewModelBuilder SisMessage(string message)
        {
            Product.SisMessageParameter = AddParameter(message, ParameterHandling.ReadFromDevice);
            Parts["SisMessage"] = true;

            return this;
        }

        /// <summary>
        /// Add additional SisTimestamp and Counter parameters.
        /// </summary>
        /// <param name="sisTimestamp">SisTimestamp parameter.</param>
        /// <param name="sisCounter">SisCounter parameter.</param>
        /// <returns>GsEnableSafetyModeViewModelBuilder instance.</returns>
        public GsEnableSafetyModeViewModelBuilder SisStatus(string sisTimestamp, string sisCounter)
        {
            // Assigning through these setters hooks PropertyChanged, so the counter text follows
            // these parameters. They must be set before any refresh or apply.
            Product.SisTimestampParameter = AddParameter(sisTimestamp, ParameterHandling.ReadFromDevice);
            Product.SisCounterParameter = AddParameter(sisCounter, ParameterHandling.ReadFromDevice);
            Parts["SisStatus"] = true;

            return this;
        }

        /// <summary>
        /// Add Options.
        /// </summary>
        /// <param name="sisEnabledOption">SisEnabled option.</param>
        /// <param name="operationalModeOption">OperationalMode option.</param>
        /// <returns>GsEnableSafetyModeViewModelBuilder instance.</returns>
        public GsEnableSafetyModeViewModelBuilder SisOptions(string sisEnabledOption, string operationalModeOption)
        {
            // Only names are stored. CheckValidity reads the device options by these names, so
            // this must be called before the page is validated.
            Product.SisEnabledOption = sisEnabledOption;
            Product.OperationalModeOption = operationalModeOption;
            Parts["SisOptions"] = true;

            return this;
        }

        /// <summary>
        /// Adds the name to the product's parameter list and returns the entry stored under that
        /// name.
        /// </summary>
        private IParameterViewModel AddParameter(string name, ParameterHandling handling)
        {
            Product.Parameters.AddParameter(name, handling);
            return Product.Parameters[name];
        }

        #endregion Methods
    }
}
