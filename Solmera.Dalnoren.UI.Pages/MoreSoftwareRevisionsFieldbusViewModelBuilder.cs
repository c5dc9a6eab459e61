namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Page builder for the MoreSoftwareRevisionsFieldbusViewModel page view.
    /// </summary>
    public class MoreSoftwareRevisionsFieldbusViewModelBuilder : PageBuilder<MoreSoftwareRevisionsFieldbusViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the MoreSoftwareRevisionsFieldbusViewModelBuilder class.
        /// </summary>
        /// <param name="uipTools">UIP tools.</param>
        /// <param name="parentPage">Parent page.</param>
        public MoreSoftwareRevisionsFieldbusViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // All five parts start unset. Each builder method marks only its own part true.
            this.Parts["TransmitterApplicationRevision"] = false;
            this.Parts["TransmitterBootRevision"] = false;
            this.Parts["SensorModuleApplicationRevision"] = false;
            this.Parts["SensorModuleBootRevision"] = false;
            this.Parts["FieldbusOutputBoardApplicationRevision"] = false;

            // The product is created here so every builder method can register its parameter on
            // it.
            this.Product = new MoreSoftwareRevisionsFieldbusViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Sets the Transmitter Application Revision.
        /// </summary>
        /// <param name="revision">Revision parameter name.</param>
        /// <returns>This object.</returns>
        public MoreSoftwareRevisionsFieldbusViewModelBuilder TransmitterApplicationRevision(string revision)
        {
            // The parameter is registered first, then read back by the same name to fill the
            // accessor. Default handling is used, not the read-only handling of the Bluetooth
            // parameters.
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
        public MoreSoftwareRevisionsFieldbusViewModelBuilder TransmitterBootRevision(string revision)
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
        public MoreSoftwareRevisionsFieldbusViewModelBuilder SensorModuleApplicationRevision(string revision)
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
        public MoreSoftwareRevisionsFieldbusViewModelBuilder SensorModuleBootRevision(string revision)
        {
            this.Product.Parameters.AddParameter(revision);
            this.Product.SensorModuleBootRevisionParameter = this.Product.Parameters[revision];

            this.Parts["SensorModuleBootRevision"] = true;
            return this;
        }

        /// <summary>
        /// Sets the application revision for the fieldbus output board.
        /// </summary>
        /// <param name="revision">Revision parameter name.</param>
        /// <returns>This object.</returns>
        public MoreSoftwareRevisionsFieldbusViewModelBuilder FieldbusOutputBoardApplicationRevision(string revision)
        {
            this.Product.Parameters.AddParameter(revision);
            // The fieldbus output board revision takes the place of the analog output revision in
            // the HART variant.
            this.Product.FieldbusOutputBoardApplicationRevisionParameter = this.Product.Parameters[revision];

            this.Parts["FieldbusOutputBoardApplicationRevision"] = true;
            return this;
        }
    }
}
