/*
 * Creates a LoopTestViewModel and lets the caller attach its analog output parameters in one
 * fluent call. Each name is registered as a read-only device parameter on the product. The same
 * three names also become the product's refresh list, which the view model reads again from the
 * device after each successful fixed current mode change. Parts records whether that call was
 * made.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Represents a builder for the Loop Test view model.
    /// </summary>
    /// <seealso cref="Solmera.Dalnoren.UI.Pages.PageBuilder{Solmera.Dalnoren.UI.Pages.LoopTestViewModel}" />
    public class LoopTestViewModelBuilder : PageBuilder<LoopTestViewModel>
    {
        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors", Justification = "")]
        public LoopTestViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // Starts false and becomes true only when AnalogOutputInformation runs.
            Parts["AnalogOutputInformation"] = false;
            Product = new LoopTestViewModel(uipTools, parentPage);
        }

        public LoopTestViewModelBuilder AnalogOutputInformation(string currentValue, string currentStatus, string analogOutputStatus)
        {
            Product.CurrentValueParameter = AddParameter(currentValue, ParameterHandling.Read);
            Product.CurrentStatusParameter = AddParameter(currentStatus, ParameterHandling.Read);
            // The view model's one-minute timer reads this status and checks bit 0x0008 to see
            // whether the device is still in fixed current mode.
            Product.AnalogOutputStatusParameter = AddParameter(analogOutputStatus, ParameterHandling.Read);

            Product.RefreshParametersList = new List<string>
            {
                currentValue,
                currentStatus,
                analogOutputStatus
            };

            Parts["AnalogOutputInformation"] = true;

            return this;
        }

        [SuppressMessage("Documentation", "SA1011:Closing square brackets must be spaced correctly", Justification = "Multi-value output not yet supported.")]
        private IParameterViewModel AddParameter(string name, ParameterHandling handling)
        {
            // Registers the name first, so the indexer below finds the view model created for it.
            Product.Parameters.AddParameter(name, handling);
            return Product.Parameters[name];
        }
    }
}
