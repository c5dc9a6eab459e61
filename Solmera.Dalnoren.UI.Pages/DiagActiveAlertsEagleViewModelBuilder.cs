/*
 * Builds a DiagActiveAlertsEagleViewModel through chained calls. Each call sets one input on the
 * product and marks its entry in Parts as done; the constructor first marks both entries as not
 * done.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class DiagActiveAlertsEagleViewModelBuilder : PageBuilder<DiagActiveAlertsEagleViewModel>
    {
        public DiagActiveAlertsEagleViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            Parts["AlertInformation"] = false;
            Parts["AlertParameters"] = false;

            Product = new DiagActiveAlertsEagleViewModel(uipTools, parentPage);
        }

        public DiagActiveAlertsEagleViewModelBuilder AlertInformation(IAlertInformationProvider infoProvider)
        {
            Product.AlertInformationProvider = infoProvider;
            Parts["AlertInformation"] = true;
            return this;
        }

        public DiagActiveAlertsEagleViewModelBuilder AlertParameters(string alertSummaryParameter)
        {
            // A null name leaves AlertSummaryParameter null.
            Product.AlertSummaryParameter = AddParameter(alertSummaryParameter);
            Parts["AlertParameters"] = true;
            return this;
        }

        /// <summary>
        /// Returns null for a null name without touching the collection. Otherwise it registers the
        /// name with the given handling, read-write by default, and returns the entry it just
        /// created.
        /// </summary>
        protected IParameterViewModel AddParameter(string name, ParameterHandling handling = ParameterHandling.ReadWrite)
        {
            if (name == null)
            {
                return null;
            }
            
            Product.Parameters.AddParameter(name, handling);
            return Product.Parameters[name];
        }
    }
}
