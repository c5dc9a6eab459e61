namespace Solmera.Dalnoren.UI.Pages
{
    using Solmera.Dalnoren.Framework;

    /// <summary>
    /// View model builder class for creating save configuration report view model.
    /// </summary>
    public class ConfigurationReportViewModelBuilder : PageBuilder<ConfigurationReportViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationReportViewModelBuilder" /> type.
        /// Setting all parts in the builder to false (not used). Only used setters will set them to true.
        /// </summary>
        /// <param name="uipTools">UIP tools object.</param>
        /// <param name="parentPage">Parent page (default is the current device page).</param>
        public ConfigurationReportViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // Set all parts to false.
            this.Parts["SetTagReportParameters"] = false;
            // Each key matches the name of its setter, and that setter flips it to true. A part
            // stays false until its setter has been called on this builder.
            this.Parts["SetVersionParameters"] = false;

            // The FF doesn't require polling address setting.
            if (uipTools.Device.DeviceInformation.Protocol == ProtocolType.Hart)
            {
                // For any other protocol this key is never added here. It appears only if
                // SetHartPollingAddressParameter is called.
                this.Parts["SetHartPollingAddressParameter"] = false;
            }

            // Create product.
            this.Product = new ConfigurationReportViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Sets parameters that will be used for report generation. (Tag, report generation object). 
        /// </summary>
        /// <param name="tagParameter">Tag parameter name to show in the report.</param>
        /// <param name="reportCreator">Report generation creator object.</param>
        /// <returns>This builder</returns>
        public ConfigurationReportViewModelBuilder SetTagReportParameters(string tagParameter, IConfigurationReportCreator reportCreator)
        {
            // Add tag parameter.
            this.Product.TagParameter = this.AddParameter(tagParameter, ParameterHandling.Normal);

            // Report creator object.
            this.Product.ReportCreator = reportCreator;

            // Indicate that tag report parameters were set.
            this.Parts["SetTagReportParameters"] = true;

            // Returning the builder lets setters be chained.
            return this;
        }

        /// <summary>
        /// Sets the assembly number and software version parameters used for the backup.
        /// </summary>
        /// <param name="assemblyNumberParameter">The name of the undefined register that holds 
        /// the device assembly string.</param>
        /// <param name="softwareVersionParameter">The name of the undefined register that holds
        /// the device software version.</param>
        /// <returns>This builder</returns>
        public ConfigurationReportViewModelBuilder SetVersionParameters(string assemblyNumberParameter, string softwareVersionParameter)
        {
            // Add assembly serial number parameter.
            this.Product.AssemblySerialParameter = this.AddParameter(assemblyNumberParameter, ParameterHandling.Read);
            // Unlike the assembly number, the software version is stored only as a register name.
            // It is not added to the parameter collection.
            this.Product.SoftwareVersionNumberRegisterName = softwareVersionParameter;

            // Indicate that version parameters were set.
            this.Parts["SetVersionParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the HART polling address parameter.
        /// </summary>
        /// <param name="pollingAddressParameterName">The name of the HART polling address
        /// parameter.</param>
        /// <returns>This builder</returns>
        public ConfigurationReportViewModelBuilder SetHartPollingAddressParameter(string pollingAddressParameterName)
        {
            // Set the HART polling address register name.
            this.Product.HartPollingAddressRegisterName = pollingAddressParameterName;

            // Indicate that polling address was set.
            this.Parts["SetHartPollingAddressParameter"] = true;

            return this;
        }

        // Private Methods

        /// <summary>
        /// Add a parameter with the specified name to the view model, reuse existing parameter if exist.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="parameterHandling">The way parameter handled (Normal, Read, Write, Custom).</param>
        /// <returns>The parameter specified.</returns>
        private IParameterViewModel AddParameter(string parameterName, ParameterHandling parameterHandling)
        {
            // Add an parameter or reuse if exist to the view model.
            this.Product.Parameters.AddParameter(parameterName, parameterHandling);

            // The parameter is read back by name. When the name was already present, the caller
            // gets the entry already stored under it, not a second one.
            return this.Product.Parameters[parameterName];
        }
    }
}
