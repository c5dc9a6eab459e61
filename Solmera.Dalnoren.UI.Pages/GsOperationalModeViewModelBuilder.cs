/*
 * Builder that creates a GsOperationalModeViewModel and sets the names the page uses to read the
 * device, marking each step in Parts. OperationalMode stores the parameter name and also registers
 * it in Product.Parameters with ReadAndWriteMap, while SisOptions only stores the two option
 * names.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public class GsOperationalModeViewModelBuilder : PageBuilder<GsOperationalModeViewModel>
    {
        public GsOperationalModeViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional)
        {
            Parts["OperationalMode"] = false;
            Parts["SisOptions"] = false;

            Product = new GsOperationalModeViewModel(uipTools, parentPage, isOptional);
        }

        public GsOperationalModeViewModelBuilder OperationalMode(string operationalMode)
        {
            Product.OperationalModeParameter = operationalMode;
            AddParameter(operationalMode, Framework.ParameterHandling.ReadAndWriteMap);
            Parts["OperationalMode"] = true;
            return this;
        }

        public GsOperationalModeViewModelBuilder SisOptions(string operationalModeOption, string sisEnabledOption)
        {
            Product.OperationalModeOption = operationalModeOption;
            Product.SisEnabledOption = sisEnabledOption;
            Parts["SisOptions"] = true;
            return this;
        }

        /// <summary>
        /// Registers the name exactly as given and returns the entry looked up by that name;
        /// OperationalMode ignores the returned entry.
        /// </summary>
        private IParameterViewModel AddParameter(string name, Framework.ParameterHandling handling)
        {
            Product.Parameters.AddParameter(name, handling);
            return Product.Parameters[name];
        }
    }
}
