namespace Solmera.Dalnoren.FENVANOR
{
	using Solmera.Dalnoren.Framework;
	using Solmera.Dalnoren.UI.Controls;

	/// <summary>
	/// Provides device control specific information, such as antenna- and seal type.
	/// </summary>
	public class DeviceControlInformationProvider : IDeviceControlInformationProvider
	{
		/// <summary>
		/// Takes the factory configured antenna type from the device that is used as input to produce <see cref="DeviceControlAntennaType" /> for the conductor context.
		/// </summary>
		/// <param name="antennaType">The factory configured antenna type.</param>
		/// <param name="antennaExtensionLength">The antenna extension length</param>
		/// <returns>The <see cref="DeviceControlAntennaType" /></returns>
		public DeviceControlAntennaType ProvideAntennaType(string antennaType, object antennaExtensionLength)
		{
			// A null, empty, negative or non-numeric antennaType fails to parse and yields
			// Undetermined. The extension length does not affect the result.
			if (uint.TryParse(antennaType, out uint intAntennaType))
			{
				// Codes 1 to 4 must stay aligned with the same codes in ProvideSealType.
				switch (intAntennaType)
				{
					case 1:
						return DeviceControlAntennaType.BlindHornRetroFit39_37x36_9;
					case 2:
						return DeviceControlAntennaType.FlangedArleDuroid;
					case 3:
						return DeviceControlAntennaType.IsoflexPopeHornExtension8_3x6_1;
					case 4:
						return DeviceControlAntennaType.HighTemperatureVitonODxy;
				}
			}

			return DeviceControlAntennaType.Undetermined;
		}

		/// <summary>
		/// Takes the factory configured antenna type from the device that is used as input to produce <see cref="DeviceControlSealType" /> for the conductor context.
		/// </summary>
		/// <param name="antennaType">The factory configured antenna type.</param>
		/// <param name="antennaExtensionLength">The antenna extension length</param>
		/// <returns>The <see cref="DeviceControlSealType" /></returns>
		public DeviceControlSealType ProvideSealType(string antennaType, object antennaExtensionLength)
		{
			if (uint.TryParse(antennaType, out uint intAntennaType))
			{
				switch (intAntennaType)
				{
					case 1:
						return DeviceControlSealType.EPDExtension;
					case 2:
						return DeviceControlSealType.FlangedOperatingConditions;
					case 3:
						return DeviceControlSealType.EPDOperatingConditions;
					case 4:
						return DeviceControlSealType.Torque;
				}
			}

			// Unparsable or unmapped antenna types get EPDExtension, the same seal as type 1,
			// rather than an undetermined value.
			return DeviceControlSealType.EPDExtension;
		}
	}
}
