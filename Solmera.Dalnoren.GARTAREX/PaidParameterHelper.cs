using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX
{
	public class PaidParameterHelper : IPaidParameterHelper
	{
		/// <summary>
		/// Marks the variable a parameter selects as not supported when its paid option is not purchased (the pages
		/// that take an <see cref="IPaidParameterHelper"/>).
		/// </summary>
		/// <param name="parameter">The parameter that selects a device variable.</param>
		/// <param name="deviceOptions">The device options (<see cref="R5408DeviceOptions"/>).</param>
		public void CheckVariableAssignment(IParameterViewModel parameter, IFieldDeviceOptions deviceOptions)
		{
			// The explicit cast throws InvalidCastException for any other options type.
			CheckVariableAssignment(parameter, (R5408DeviceOptions)deviceOptions);
		}

		public static void CheckVariableAssignment(
			IParameterViewModel parameter,
			R5408DeviceOptions deviceOptions)
		{
			var variableEnabled = true;

			// Display values other than "5", "6" and "9", including null, leave the variable
			// enabled.
			switch (parameter.DisplayValue)
			{
				case "5":
					variableEnabled = deviceOptions.IsOptionSignalQualityEnabled; break;

				case "6":
					variableEnabled = deviceOptions.IsOptionScaledVariableEnabled; break;

				case "9":
					variableEnabled = deviceOptions.IsOptionUserDefinedVariableEnabled; break;
			}

			if (variableEnabled)
			{
				// Clearing on the enabled path removes a not-supported mark left by an earlier
				// selection.
				parameter.ErrorStatus.Quality.ClearSecondaryInfo();
			}
			else
			{
				var primaryText = ResourceManager.FindString("STR_VariableNotSupported");
				var secondaryText = ResourceManager.FindString("STR_UpgradeRequired");
				parameter.ErrorStatus.Quality
					.SetSecondaryInfo(primaryText, secondaryText, ErrorDetailsQualityState.Unknown);
			}
		}
	}
}
