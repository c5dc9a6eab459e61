/*
 * Fluent builder that creates an OperationalModeViewModel and hands it the parameter name and
 * option name it needs; each part method records in Parts that it was supplied, and both flags
 * start as false in the constructor.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
	public class OperationalModeViewModelBuilder : PageBuilder<OperationalModeViewModel>
	{

		public OperationalModeViewModelBuilder(UipUiTools uipTools, IPage parentPage)
		{
			Parts[nameof(OperationalMode)] = false;
			Parts[nameof(SisOptions)] = false;

			Product = new OperationalModeViewModel(uipTools, parentPage);
		}

		#region Create parts

		public OperationalModeViewModelBuilder OperationalMode(string operationalMode)
		{
			// The plain name is kept because the view model passes it to ReadParameters after a
			// successful write.
			Product.OperationalModeParameter = operationalMode; // save this to be sent to the ViewModel
			AddParameter(operationalMode, ParameterHandling.WriteOnly);
			Parts[nameof(OperationalMode)] = true;

			return this;
		}

		public OperationalModeViewModelBuilder SisOptions(string operationalModeOption)
		{
			// The option name is not registered as a parameter; the view model reads it through
			// Device.Options.GetUintOption.
			Product.OperationalModeOption = operationalModeOption;
			Parts[nameof(SisOptions)] = true;

			return this;
		}

		#endregion

		#region Internals

		private IParameterViewModel AddParameter(string name, ParameterHandling handling)
		{
			Product.Parameters.AddParameter(name, handling);
			return Product.Parameters[name];
		}

		#endregion
	}
}
