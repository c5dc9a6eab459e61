/*
 * Builds a SafetyModeEnableViewModel step by step. The constructor creates the product and marks
 * the DeviceStatus, SisMessage and SisStatus parts as not yet supplied. Each fluent method
 * registers the named device parameters on the product's collection, assigns them to the matching
 * properties and flags its part as supplied. The SIS message parameter uses ReadFirst handling;
 * the other parameters use ReadOnce.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using Solmera.Dalnoren.Framework;

    public class SafetyModeEnableViewModelBuilder : PageBuilder<SafetyModeEnableViewModel>
    {
        public SafetyModeEnableViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            this.Parts["DeviceStatus"] = false;
            this.Parts["SisMessage"] = false;
            this.Parts["SisStatus"] = false;

            this.Product = new SafetyModeEnableViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Supplies the operational-mode and write-protect parameters that EnableSafetyMode rereads
        /// after a successful command.
        /// </summary>
        public SafetyModeEnableViewModelBuilder DeviceStatus(string operationalMode, string writeProtectStatus)
        {
            this.Product.OperationalModeParameter = this.AddParameter(operationalMode, ParameterHandling.ReadOnce);
            this.Product.WriteProtectStatusParameter = this.AddParameter(writeProtectStatus, ParameterHandling.ReadOnce);

            this.Parts["DeviceStatus"] = true;
            return this;
        }

        public SafetyModeEnableViewModelBuilder SisMessage(string message)
        {
            this.Product.SisMessageParameter = this.AddParameter(message, ParameterHandling.ReadFirst);

            this.Parts["SisMessage"] = true;
            return this;
        }

        /// <summary>
        /// Assigning through the view model's setters subscribes it to changes of both values,
        /// which keeps CounterAndTimestamp current.
        /// </summary>
        public SafetyModeEnableViewModelBuilder SisStatus(string sisTimestamp, string sisCounter)
        {
            this.Product.SisTimestampParameter = this.AddParameter(sisTimestamp, ParameterHandling.ReadOnce);
            this.Product.SisCounterParameter = this.AddParameter(sisCounter, ParameterHandling.ReadOnce);

            this.Parts["SisStatus"] = true;
            return this;
        }

        /// <summary>
        /// Returns the instance held by the page's parameter collection, so each property refers to
        /// the same object the page refreshes and applies.
        /// </summary>
        private IParameterViewModel AddParameter(string name, ParameterHandling handling)
        {
            this.Product.Parameters.AddParameter(name, handling);
            return this.Product.Parameters[name];
        }
    }
}
