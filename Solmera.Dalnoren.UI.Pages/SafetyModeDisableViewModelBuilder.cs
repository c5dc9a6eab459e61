/*
 * Fluent builder that creates a SafetyModeDisableViewModel and wires device parameters into it;
 * each part method registers its parameters write-only, stores the returned view models on the
 * product and marks its Parts flag true.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
	public class SafetyModeDisableViewModelBuilder : PageBuilder<SafetyModeDisableViewModel>
	{
		public SafetyModeDisableViewModelBuilder(UipUiTools uipTools, IPage parentPage)
		{
			// The chained assignment sets all three part flags to false before any part is added.
			Parts[nameof(DeviceStatus)] = 
			Parts[nameof(SisMessage)] =
			Parts[nameof(SisStatus)] = false;

			Product = new SafetyModeDisableViewModel(uipTools, parentPage);
		}

		#region Create parts

		public SafetyModeDisableViewModelBuilder DeviceStatus(string operationalMode, string writeProtectStatus)
		{
			Product.OperationalModeParameter = AddParameter(operationalMode, ParameterHandling.WriteOnly);
			Product.WriteProtectStatusParameter = AddParameter(writeProtectStatus, ParameterHandling.WriteOnly);
			Parts[nameof(DeviceStatus)] = true;

			return this;
		}

		public SafetyModeDisableViewModelBuilder SisMessage(string message)
		{
			Product.SisMessageParameter = AddParameter(message, ParameterHandling.WriteOnly);
			Parts[nameof(SisMessage)] = true;

			return this;
		}

		public SafetyModeDisableViewModelBuilder SisStatus(string sisTimestamp, string sisCounter)
		{
			// Assigning these properties attaches the product's counter-and-timestamp handler to
			// each parameter.
			Product.SisTimestampParameter = AddParameter(sisTimestamp, ParameterHandling.WriteOnly);
			Product.SisCounterParameter = AddParameter(sisCounter, ParameterHandling.WriteOnly);
			Parts[nameof(SisStatus)] = true;

			return this;
		}

		#endregion

		#region Internals

		/// <summary>
		/// Registers the name in the product's parameter collection, then returns the view model
		/// stored under that same name.
		/// </summary>
		private IParameterViewModel AddParameter(string name, ParameterHandling handling)
		{
			Product.Parameters.AddParameter(name, handling);
			return Product.Parameters[name];
		}

		#endregion
	}
}
