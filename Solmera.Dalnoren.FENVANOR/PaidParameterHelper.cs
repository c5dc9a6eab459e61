namespace Solmera.Dalnoren.FENVANOR
{
	using Solmera.Dalnoren.Framework;
	using Solmera.Dalnoren.UI;
	using Solmera.Dalnoren.UI.Pages;

	/// <summary>
	/// Checks variable assignments against the paid device options.
	/// </summary>
	public class PaidParameterHelper : IPaidParameterHelper
	{
		/// <summary>
		/// Clears the secondary error information when the assigned variable is supported by the device options,
		/// otherwise presents the missing option as secondary error information.
		/// </summary>
		/// <param name="parameter">The assigned variable parameter.</param>
		/// <param name="deviceOptions">The device options.</param>
		public void CheckVariableAssignment(IParameterViewModel parameter, IFieldDeviceOptions deviceOptions)
		{
			// Starts as supported, so any options object other than R3408DeviceOptions, and any
			// value other than 5, 6 or 9, is accepted.
			var supported = true;
			R3408DeviceOptions r3408PaidParameters = deviceOptions as R3408DeviceOptions;
			if (r3408PaidParameters != null)
			{
				// The match is on the exact display text. Only these three variables depend on a
				// paid option.
				switch (parameter.DisplayValue)
				{
					case "5":
						supported = r3408PaidParameters.IsOptionSignalQualityEnabled;
						break;
					case "6":
						supported = r3408PaidParameters.IsOptionScaledVariableEnabled;
						break;
					case "9":
						supported = r3408PaidParameters.IsOptionUserDefinedVariableEnabled;
						break;
					default:
						break;
				}
			}

			// Clearing on success removes an earlier not-supported message once a supported
			// variable is assigned.
			if (supported)
			{
				// resetSecondaryinfo
				parameter.ErrorStatus.Quality.ClearSecondaryInfo();
			}
			else
			{
				var missingOption = ResourceManager.FindString("STR_VariableNotSupported");
				var msgBoxOption = ResourceManager.FindString("STR_UpgradeRequired");
				parameter.ErrorStatus.Quality.SetSecondaryInfo(missingOption, msgBoxOption);
			}
		}
	}
}
