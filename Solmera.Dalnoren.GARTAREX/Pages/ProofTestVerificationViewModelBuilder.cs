/*
 * Creates a ProofTestVerificationViewModel up front and lets callers configure it through four
 * chained part methods. Each part method writes into the product and marks its entry in Parts as
 * done. The alert and device option parts also register a polled parameter on the product, and
 * assigning that parameter hooks the product's change handler.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <inheritdoc />
    public class ProofTestVerificationViewModelBuilder : PageBuilder<ProofTestVerificationViewModel>
    {
        public ProofTestVerificationViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // Parts start false and flip to true only when the matching method runs.
            this.Parts[nameof(this.AlertInformation)] = false;
            this.Parts[nameof(this.DeviceOptions)] = false;
            this.Parts[nameof(this.AnalogOutputStatus)] = false;
            this.Parts[nameof(this.AnalogOutputRegisters)] = false;
            this.Product = new ProofTestVerificationViewModel(uipTools, parentPage);
        }

        public ProofTestVerificationViewModelBuilder AlertInformation(
            IDictionary<int, uint> alertStatusMask,
            uint alertsCountMask,
            string alertSummaryParameter)
        {
            // Entries are added one by one into the product's sorted map. A key already present
            // makes Add throw, so calling this twice with overlapping keys fails.
            foreach (var item in alertStatusMask)
            {
                this.Product.AlertStatusMask.Add(item);
            }
            this.Product.AlertsCountMask = alertsCountMask;
            // Assigning the registered parameter subscribes the product to DisplayValue changes of
            // the alert summary.
            this.Product.AlertSummaryParameter = this.AddParameter(alertSummaryParameter);
            this.Parts[nameof(this.AlertInformation)] = true;

            return this;
        }

        public ProofTestVerificationViewModelBuilder DeviceOptions(
            string deviceOptionsParameter,
            string proofTestOption)
        {
            // Registered the same way as the alert summary; ProofTestOption names the boolean
            // option that is read when this parameter changes.
            this.Product.DeviceOptionsParameter = this.AddParameter(deviceOptionsParameter);
            this.Product.ProofTestOption = proofTestOption;
            this.Parts[nameof(this.DeviceOptions)] = true;
            return this;
        }

        public ProofTestVerificationViewModelBuilder AnalogOutputStatus(
            uint multiDropModeStatus)
        {
            // Stored as a mask, and IsDeviceInMultidrop needs all of its bits set.
            this.Product.MultiDropModeStatus = multiDropModeStatus;
            this.Parts[nameof(this.AnalogOutputStatus)] = true;

            return this;
        }

        public ProofTestVerificationViewModelBuilder AnalogOutputRegisters(
            string analogOutputStatusRegister)
        {
            this.Product.AnalogOutputStatusRegister = analogOutputStatusRegister;
            this.Parts[nameof(this.AnalogOutputRegisters)] = true;

            return this;
        }

        /// <summary>
        /// Polling is the default handling. The parameter is fetched back from the product's
        /// collection after being added, so callers get the product's own instance.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName,
            ParameterHandling parameterHandling = ParameterHandling.Poll)
        {
            this.Product.Parameters.AddParameter(parameterName, parameterHandling);
            return this.Product.Parameters[parameterName];
        }
    }
}
