using Solmera.Dalnoren.Database;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
	public static class PaidParameterHelper
	{
		public static void CheckVariableAssignment(
			IParameterViewModel parameter,
			R5408DeviceOptions deviceOptions)
		{
			var variableEnabled = true;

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
