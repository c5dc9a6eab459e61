using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Concrete <see cref="PageBuilder{TProduct}"/> for a <see cref="SmartMeterVerificationViewModel"/>.
    /// </summary>
    public sealed class SmartMeterVerificationViewModelBuilder : PageBuilder<SmartMeterVerificationViewModel>
    {
        #region --Constructor--
        /// <summary>
        /// Initializes a new instance of the <see cref="SmartMeterVerificationViewModelBuilder"/> class.
        /// </summary>
        /// <param name="uipTools">The PAP TOols to use.</param>
        /// <param name="parentPage">The parent page for this page.</param>
        public SmartMeterVerificationViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // Initialize the build steps.
            this.Parts["SetSchedulerStatus"] = false;
            // Every key set to false here must match the string that the corresponding Set method
            // marks true, or that step is tracked under a separate entry.
            this.Parts["SetRecurrenceTime"] = false;
            this.Parts["SetTimeUntilNextRun"] = false;
            this.Parts["SetProfessionalOption"] = false;

            // Create the actual parent Product required to build.
            this.Product = new SmartMeterVerificationViewModel(uipTools, parentPage);
        }
        #endregion

        #region --Methods--
        /// <summary>
        /// Sets the Product.SchedulerStatus property to the given parameter.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <returns>The builder instance.</returns>
        public SmartMeterVerificationViewModelBuilder SetSchedulerStatus(string name)
        {
            // The parameter must be added before the indexer lookup on the next line, otherwise
            // the lookup by name has nothing to find. The property setter then attaches the change
            // handler.
            this.Product.Parameters.AddParameter(name);
            this.Product.SchedulerStatusParameter = this.Product.Parameters[name];

            this.Parts["SetSchedulerStatus"] = true;
            // Returning the builder allows calls to be chained.
            return this;
        }

        /// <summary>
        /// Sets the Product.RecurrenceTime property to the given parameter.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <returns>The builder instance.</returns>
        public SmartMeterVerificationViewModelBuilder SetRecurrenceTime(string name)
        {
            this.Product.Parameters.AddParameter(name);
            // Same order as in SetSchedulerStatus: add the parameter, look it up by name, then
            // assign so the handler gets attached.
            this.Product.RecurrenceTimeParameter = this.Product.Parameters[name];

            this.Parts["SetRecurrenceTime"] = true;
            return this;
        }

        /// <summary>
        /// Sets the Product.TimeUntilNextRun property to the given parameter.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <returns>The builder instance.</returns>
        public SmartMeterVerificationViewModelBuilder SetTimeUntilNextRun(string name)
        {
            this.Product.Parameters.AddParameter(name);
            // Same order as in SetSchedulerStatus: add the parameter, look it up by name, then
            // assign so the handler gets attached.
            this.Product.TimeUntilNextRunParameter = this.Product.Parameters[name];

            this.Parts["SetTimeUntilNextRun"] = true;
            return this;
        }

        /// <summary>
        /// Sets the ProfessionalOptionName property to the given specific option name.
        /// </summary>
        /// <param name="optionName">The option name to set.</param>
        /// <returns>The builder instance.</returns>
        public SmartMeterVerificationViewModelBuilder SetProfessionalOption(string optionName)
        {
            // Used as the option key by the view model's option handler and refresh, so it must be
            // set before the first refresh.
            this.Product.ProfessionalOptionName = optionName;
            this.Parts["SetProfessionalOption"] = true;
            return this;
        }
        #endregion
    }
}
