namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Creates a builder for the <see cref="ProofTestViewModel"/> view model.
    /// </summary>
    /// <seealso cref="PageBuilder{T}" />
    public class ProofTestViewModelBuilder : PageBuilder<ProofTestViewModel>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ProofTestViewModelBuilder"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public ProofTestViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // Each part starts as false and becomes true only when its builder method is called.
            Parts["AlertInformation"] = false;
            Parts["DeviceOptions"] = false;
            Product = new ProofTestViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Adds the alert information.
        /// </summary>
        /// <param name="alertStatusMask">The alert status mask.</param>
        /// <param name="alertsCountMask">The alerts count mask.</param>
        /// <param name="alertSummaryParameter">The alert summary parameter.</param>
        /// <returns>The builder.</returns>
        public ProofTestViewModelBuilder AlertInformation(System.Collections.Generic.IDictionary<int, uint> alertStatusMask, uint alertsCountMask, string alertSummaryParameter)
        {
            // Entries are copied into the model's sorted dictionary, so they follow its descending
            // order whatever the input order; a key already present makes Add throw.
            foreach (var maskPair in alertStatusMask)
            {
                Product.AlertStatusMask.Add(maskPair);
            }

            Product.AlertsCountMask = alertsCountMask;
            // Assigning through the property subscribes the model to the parameter's DisplayValue
            // changes.
            Product.AlertSummaryParameter = AddParameter(alertSummaryParameter);
            Parts["AlertInformation"] = true;

            return this;
        }

        public ProofTestViewModelBuilder DeviceOptions(string deviceOptionsParameter, string proofTestOption)
        {
            Product.DeviceOptionsParameter = AddParameter(deviceOptionsParameter);
            Product.ProofTestOption = proofTestOption;
            Parts["DeviceOptions"] = true;

            return this;
        }

        /// <summary>
        /// Parameters are registered read-only unless stated otherwise; the instance stored in the
        /// collection is returned.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName, Framework.ParameterHandling parameterHandling = Framework.ParameterHandling.Read)
        {
            Product.Parameters.AddParameter(parameterName, parameterHandling);
            return Product.Parameters[parameterName];
        }
    }
}
