/*
 * Builds a CalibrateAnalogOutViewModel and, through AnalogOutputInformation, binds three read-only
 * device parameters to it by name. The Parts flag for that step starts false in the constructor
 * and becomes true once the call has run. The call returns the builder so further calls can be
 * chained.
 */
using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Page builder, use it to specify on-device parameters and the device data templates.
    /// </summary>
    public class CalibrateAnalogOutViewModelBuilder : PageBuilder<CalibrateAnalogOutViewModel>
    {
        #region Ctor

        public CalibrateAnalogOutViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            Parts["AnalogOutputInformation"] = false;
            Product = new CalibrateAnalogOutViewModel(uipTools, parentPage);
        }
        #endregion

        /// <summary>
        /// Informs the build process to create Analog Output Root View.
        /// </summary>
        /// <returns>The page builder.</returns>
        public CalibrateAnalogOutViewModelBuilder AnalogOutputInformation(string currentValue, string currentStatus, string analogOutputStatus)
        {
            // The three names become read-only parameters and also, in the same order,
            // RefreshParametersList, which the view model re-reads after each device command.
            Product.CurrentValueParameter = AddParameter(currentValue, Solmera.Dalnoren.Framework.ParameterHandling.Read);
            Product.CurrentStatusParameter = AddParameter(currentStatus, Solmera.Dalnoren.Framework.ParameterHandling.Read);
            Product.AnalogOutputStatusParameter = AddParameter(analogOutputStatus, Solmera.Dalnoren.Framework.ParameterHandling.Read);
            Product.RefreshParametersList = new List<string> { currentValue, currentStatus, analogOutputStatus };

            Parts["AnalogOutputInformation"] = true;
            return this;
        }

        /// <summary>
        /// Registers the name on the product's parameter collection and returns the entry looked up
        /// by that same name.
        /// </summary>
        private IParameterViewModel AddParameter(string name, Framework.ParameterHandling handling)
        {
            Product.Parameters.AddParameter(name, handling);
            return Product.Parameters[name];
        }
    }
}
