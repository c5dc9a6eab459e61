namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Page builder for the MoreSoftwareRevisionsHartViewModel page view.
    /// </summary>
    public class MoreSoftwareRevisionsHartViewModelBuilder : PageBuilder<MoreSoftwareRevisionsHartViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the MoreSoftwareRevisionsHartViewModelBuilder class.
        /// </summary>
        /// <param name="uipTools">UIP tools.</param>
        /// <param name="parentPage">Parent page.</param>
        public MoreSoftwareRevisionsHartViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // All five parts start unset. Each builder method marks only its own part true.
            this.Parts["TransmitterApplicationRevision"] = false;
            this.Parts["TransmitterBootRevision"] = false;
            this.Parts["SensorModuleApplicationRevision"] = false;
            this.Parts["SensorModuleBootRevision"] = false;
            this.Parts["AnalogOutputApplicationRevision"] = false;

            // The product is created here so every builder method can register its parameter on
            // it.
            this.Product = new MoreSoftwareRevisionsHartViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Sets the Transmitter Application Revision.
        /// </summary>
        /// <param name="revision">Revision parameter name.</param>
        /// <returns>This object.</returns>
        public MoreSoftwareRevisionsHartViewModelBuilder TransmitterApplicationRevision(string revision)
        {
            // The parameter is registered first, then read back by the same name to fill the
            // accessor.
            this.Product.Parameters.AddParameter(revision);
            this.Product.TransmitterApplicationRevisionParameter = this.Product.Parameters[revision];

            // Returning this lets the builder calls be chained.
            this.Parts["TransmitterApplicationRevision"] = true;
            return this;
        }

        /// <summary>
        /// Sets the Transmitter Boot Revision.
        /// </summary>
        /// <param name="revision">Revision parameter name.</param>
        /// <returns>This object.</returns>
        public MoreSoftwareRevisionsHartViewModelBuilder TransmitterBootRevision(string revision)
        {
            this.Product.Parameters.AddParameter(revision);
            this.Product.TransmitterBootRevisionParameter = this.Product.Parameters[revision];

            this.Parts["TransmitterBootRevision"] = true;
            return this;
        }

        /// <summary>
        /// Sets the application revision for the sensor module.
        /// </summary>
        /// <param name="revision">Revision parameter name.</param>
        /// <returns>This object.</returns>
        public MoreSoftwareRevisionsHartViewModelBuilder SensorModuleApplicationRevision(string revision)
        {
            this.Product.Parameters.AddParameter(revision);
            this.Product.SensorModuleApplicationRevisionParameter = this.Product.Parameters[revision];

            this.Parts["SensorModuleApplicationRevision"] = true;
            return this;
        }

        /// <summary>
        /// Sets the boot revision for the sensor module.
        /// </summary>
        /// <param name="revision">Revision parameter name.</param>
        /// <returns>This object.</returns>
        public MoreSoftwareRevisionsHartViewModelBuilder SensorModuleBootRevision(string revision)
        {
            this.Product.Parameters.AddParameter(revision);
            this.Product.SensorModuleBootRevisionParameter = this.Product.Parameters[revision];

            this.Parts["SensorModuleBootRevision"] = true;
            return this;
        }

        /// <summary>
        /// Sets the application revision for the analog output.
        /// </summary>
        /// <param name="revision">Revision parameter name.</param>
        /// <returns>This object.</returns>
        public MoreSoftwareRevisionsHartViewModelBuilder AnalogOutputApplicationRevision(string revision)
        {
            this.Product.Parameters.AddParameter(revision);
            // The analog output revision takes the place of the fieldbus output board revision in
            // the fieldbus variant.
            this.Product.AnalogOutputApplicationRevisionParameter = this.Product.Parameters[revision];

            this.Parts["AnalogOutputApplicationRevision"] = true;
            return this;
        }
    }
}
