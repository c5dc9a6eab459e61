namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Builder class for the fieldbus device type.
    /// </summary>
    public class DiagOverviewViewModelFieldbusBuilder : DiagOverviewViewModelBuilderBase<DiagOverviewViewModelFieldbus>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiagOverviewViewModelFieldbusBuilder"/> class.
        /// </summary>
        /// <param name="uipTools">The Uip tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public DiagOverviewViewModelFieldbusBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // Adds the fieldbus-only tag part next to the shared parts that the base constructor
            // registered. Product is created here because the base builder never creates one.
            this.Parts[nameof(this.SetTagParameter)] = false;
            this.Product = new DiagOverviewViewModelFieldbus(uipTools, parentPage);
        }

        #region Methods

        /// <summary>
        /// Sets the Tag parameter.
        /// </summary>
        /// <param name="tagParameterName">Name of the tag parameter.</param>
        /// <returns>The builder.</returns>
        public DiagOverviewViewModelFieldbusBuilder SetTagParameter(string tagParameterName)
        {
            this.Product.TagParameter = this.AddParameter(tagParameterName);
            this.Parts[nameof(this.SetTagParameter)] = true;

            return this;
        }
        #endregion
    }
}
